using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using Indbo.Models;
using Microsoft.Data.Sqlite;
using Util;

namespace Indbo.DAL.Sqlite;

/// <summary>
/// Holds no open connection between calls; the only shared state is the active path.
/// </summary>
public sealed class SqliteDatabase
{
    private const int CurrentSchemaVersion = 3;
    /// <summary>
    /// Each text is parsed by DefaultLookupEntries, and its id is its position in this list, so "05
    /// Køkken" becomes id 5 with name "Køkken".
    /// </summary>
    private static readonly IReadOnlyList<string> DefaultGroups = new[]
    {
        "00 Gruppe ikke defineret",
        "01 Bil, motor, tilbehør",
        "02 Diverse",
        "03 Særligt indbo (smykker...)",
        "04 Have, Hobby",
        "05 Køkken",
        "06 Møbler, lamper, tæpper",
        "07 Tv, hifi",
        "08 Elektronik",
        "09 PC, Mobil, tablets"
    };

    /// <summary>
    /// Parsed the same way as DefaultGroups: position gives the id and the leading number with its
    /// space is dropped from the name.
    /// </summary>
    private static readonly IReadOnlyList<string> DefaultLocations = new[]
    {
        "00 lokale ukendt",
        "01 stue",
        "02 køkken",
        "03 værelse",
        "04 bad",
        "05 kontor"
    };

    /// <summary>
    /// Guards only activePath; database work itself is not serialized by this lock.
    /// </summary>
    private readonly object sync = new();
    private string? activePath;

    public string? ActivePath
    {
        get { lock (sync) { return activePath; } }
    }

    /// <summary>
    /// Picks a database at startup from the registry value "LastSavedDb", falling back to a file
    /// named IndboDB.db in the user's documents folder, which is created with default lookups if
    /// missing.
    /// </summary>
    public void Initialize()
    {
        var lastDb = Registry.ReadKeyValueFromRegistry("IndboCore", "LastSavedDb");

        // A remembered XML path is redirected to a .db file with the same name, for example
        // Inventory.xml to Inventory.db, and the XML is imported only when that file does not
        // exist yet.
        if (!string.IsNullOrWhiteSpace(lastDb) &&
            string.Equals(Path.GetExtension(lastDb), ".xml", StringComparison.OrdinalIgnoreCase) &&
            File.Exists(lastDb))
        {
            var sqlitePath = Path.ChangeExtension(lastDb, ".db");

            if (!File.Exists(sqlitePath))
            {
                ImportXml(lastDb!, sqlitePath);
                return;
            }

            Open(sqlitePath);
            return;
        }

        // Any other remembered path that still exists is opened as SQLite without checking its
        // extension.
        if (!string.IsNullOrWhiteSpace(lastDb) && File.Exists(lastDb))
        {
            Open(lastDb!);
            return;
        }

        var defaultPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "IndboDB.db");
        if (!File.Exists(defaultPath))
        {
            Create(defaultPath, new ObservableCollection<Item>(), DefaultLookupEntries(DefaultGroups), DefaultLookupEntries(DefaultLocations));
            return;
        }

        Open(defaultPath);
    }

    /// <summary>
    /// Sets the active path only after the schema check and seeding succeed, so a failed open
    /// leaves the previous database active.
    /// </summary>
    public void Open(string path)
    {
        var fullPath = Path.GetFullPath(path);
        if (!File.Exists(fullPath))
            throw new FileNotFoundException("The selected SQLite database does not exist.", fullPath);

        // Uses a direct connection because OpenActiveConnection would target the old active path.
        using (var connection = CreateConnection(fullPath))
        {
            connection.Open();
            EnsureSchema(connection);
            // Files whose groups or locations table is empty get the default entries so items
            // always have something to reference.
            SeedDefaultLookupsIfEmpty(connection);
        }

        SetActivePath(fullPath);
    }

    /// <summary>
    /// Builds a new file from the given collections in one transaction and makes it active. If any
    /// step fails, the partly written file is deleted and the exception is rethrown.
    /// </summary>
    public void Create(string path, ObservableCollection<Item> items, IEnumerable<LookupEntry> groups, IEnumerable<LookupEntry> locations)
    {
        var fullPath = Path.GetFullPath(path);
        // Refuses to overwrite; callers must remove an existing file first.
        if (File.Exists(fullPath))
            throw new IOException($"A file already exists at '{fullPath}'.");

        var directory = Path.GetDirectoryName(fullPath);
        if (!string.IsNullOrEmpty(directory))
            Directory.CreateDirectory(directory);

        try
        {
            using (var connection = CreateConnection(fullPath))
            {
                connection.Open();
                // Also turns on foreign keys for this connection, so every item's group and
                // location id must already be present in the lookups saved just before it.
                EnsureSchema(connection);

                // Lookups are written before items because the items table references them.
                using (var transaction = connection.BeginTransaction())
                {
                    SaveLookups(connection, transaction, "groups", groups);
                    SaveLookups(connection, transaction, "locations", locations);
                    SaveItems(connection, transaction, items);
                    transaction.Commit();
                }
            }

            SetActivePath(fullPath);
        }
        catch
        {
            // The connection is disposed before this runs, and pooling is off, so the file is not
            // held open when it is deleted.
            if (File.Exists(fullPath))
                File.Delete(fullPath);
            throw;
        }
    }

    public void CreateEmpty(string path)
    {
        Create(path, new ObservableCollection<Item>(), DefaultLookupEntries(DefaultGroups), DefaultLookupEntries(DefaultLocations));
    }

    /// <summary>
    /// Converts an XML inventory plus optional legacy lookup text files next to it into a new
    /// SQLite file at destinationPath, which becomes active.
    /// </summary>
    public void ImportXml(string sourcePath, string destinationPath)
    {
        ObservableCollection<Item>? items;
        using (var stream = File.OpenRead(sourcePath))
        {
            var serializer = new XmlSerializer(typeof(ObservableCollection<Item>));
            // A document that deserializes to null is treated as an empty item list below.
            items = (ObservableCollection<Item>?)serializer.Deserialize(stream);
        }
        // The lookup files are looked for in the "groups" and "location" folders beside the XML
        // file, and the defaults are used when they are missing or contain only blank lines.
        var groups = ReadLegacyLookup(sourcePath, Path.Combine("groups", "groups.dk.txt"), DefaultGroups);
        var locations = ReadLegacyLookup(sourcePath, Path.Combine("location", "location.dk.txt"), DefaultLocations);
        // AddMissingReferences adds placeholder entries for ids used by items but absent from the
        // lookups, so the foreign keys do not reject the import.
        Create(
            destinationPath,
            items ?? new ObservableCollection<Item>(),
            AddMissingReferences(groups, items, true),
            AddMissingReferences(locations, items, false));
    }

    /// <summary>
    /// Same flow as ImportXml, but the caller has already parsed the items; the lookup files are
    /// still resolved relative to sourcePath.
    /// </summary>
    public void ImportCsv(string sourcePath, string destinationPath, ObservableCollection<Item> items)
    {
        var groups = ReadLegacyLookup(sourcePath, Path.Combine("groups", "groups.dk.txt"), DefaultGroups);
        var locations = ReadLegacyLookup(sourcePath, Path.Combine("location", "location.dk.txt"), DefaultLocations);
        Create(destinationPath, items, AddMissingReferences(groups, items, true), AddMissingReferences(locations, items, false));
    }

    /// <summary>
    /// Copies the whole active database to a new path with SQLite's online backup and then makes
    /// the copy active.
    /// </summary>
    public void SaveAs(string destinationPath)
    {
        var source = ActivePath;
        if (string.IsNullOrWhiteSpace(source))
            throw new InvalidOperationException("No database is currently open.");

        var destination = Path.GetFullPath(destinationPath);
        // Both paths are full paths here, so the same file named with different letter case is
        // detected and nothing is done.
        if (string.Equals(source, destination, StringComparison.OrdinalIgnoreCase))
            return;

        // ReadWriteCreate mode lets the destination connection create the target file when it does
        // not exist yet.
        using (var sourceDb = CreateConnection(source))
        using (var destinationDb = CreateConnection(destination))
        {
            sourceDb.Open();
            destinationDb.Open();
            sourceDb.BackupDatabase(destinationDb);
        }

        SetActivePath(destination);
    }

    /// <summary>
    /// Reads every item row into a new collection; NULL text columns become empty strings.
    /// </summary>
    public ObservableCollection<Item> LoadItems()
    {
        using var connection = OpenActiveConnection();
        using var command = connection.CreateCommand();
        // item_id as the second sort key keeps rows that share a number in the order they were
        // inserted.
        command.CommandText =
            @"SELECT number, name, group_id, product, model, date, number_of_items,
                                               price, price_today, location_id, supplier, description, note,
                                               serial_number, picture_link, picture2_link, document_link,
                                               weblink, weblink2, weblink3
                                        FROM items ORDER BY number, item_id;";
        using var reader = command.ExecuteReader();
        var items = new ObservableCollection<Item>();
        while (reader.Read())
        {
            var item = new Item
            {
                Number = reader.GetInt32(0),
                Name = ReadString(reader, 1),
                Group = reader.GetInt32(2),
                Product = ReadString(reader, 3),
                Model = ReadString(reader, 4),
                NumberOfItems = reader.GetInt32(6),
                Price = reader.GetDouble(7),
                PriceToday = reader.GetDouble(8),
                Location = reader.GetInt32(9),
                Supplier = ReadString(reader, 10),
                Description = ReadString(reader, 11),
                Note = ReadString(reader, 12),
                SerialNumber = ReadString(reader, 13),
                PictureLink = ReadString(reader, 14),
                Picture2Link = ReadString(reader, 15),
                DocumentLink = ReadString(reader, 16),
                Weblink = ReadString(reader, 17),
                Weblink2 = ReadString(reader, 18),
                Weblink3 = ReadString(reader, 19)
            };
            // The date text written by SaveItems in round-trip ("o") format is handed back through
            // DateSerialized.
            item.DateSerialized = ReadString(reader, 5);
            items.Add(item);
        }
        return items;
    }
    /// <summary>
    /// Returns the counter that the triggers from EnsureRevisionTracking raise by one for each
    /// inserted, updated or deleted row in items, groups or locations. Two equal readings mean none
    /// of those tables changed in between.
    /// </summary>
    public long GetDataRevision()
    {
        using var connection = OpenActiveConnection();
        using var command = connection.CreateCommand();
        command.CommandText = "SELECT revision FROM database_revision WHERE id = 1;";
        return Convert.ToInt64(command.ExecuteScalar(), CultureInfo.InvariantCulture);
    }


    /// <summary>
    /// Replaces every stored item with the given collection in one transaction, so a failing row,
    /// such as one with an unknown group id, rolls back the deletion too.
    /// </summary>
    public void StoreItems(ObservableCollection<Item> items)
    {
        using var connection = OpenActiveConnection();
        using var transaction = connection.BeginTransaction();
        SaveItems(connection, transaction, items);
        transaction.Commit();
    }

    /// <summary>
    /// Keys are ids and values are display texts of the form "NN name", built by LoadLookups.
    /// </summary>
    public Dictionary<int, string> GetGroups() => LoadLookups("groups");
    public Dictionary<int, string> GetLocations() => LoadLookups("locations");

    public void SaveGroups(IEnumerable<LookupEntry> groups) => SaveLookupEntries("groups", groups);
    public void SaveLocations(IEnumerable<LookupEntry> locations) => SaveLookupEntries("locations", locations);
    /// <summary>
    /// Shared body of SaveGroups and SaveLocations; the table name is inserted into SQL text, so it
    /// must be one of the two fixed names passed by those methods.
    /// </summary>
    private void SaveLookupEntries(string table, IEnumerable<LookupEntry> entries)
    {
        using var connection = OpenActiveConnection();
        using var transaction = connection.BeginTransaction();
        SaveLookups(connection, transaction, table, entries);
        transaction.Commit();
    }

    /// <summary>
    /// Reads a lookup table in id order into a dictionary; table must be "groups" or "locations".
    /// </summary>
    private Dictionary<int, string> LoadLookups(string table)
    {
        using var connection = OpenActiveConnection();
        using var command = connection.CreateCommand();
        command.CommandText = $"SELECT id, name FROM {table} ORDER BY id;";
        using var reader = command.ExecuteReader();
        var values = new Dictionary<int, string>();
        while (reader.Read())
            values.Add(reader.GetInt32(0), $"{reader.GetInt32(0):00} {reader.GetString(1)}");
        return values;
    }

    /// <summary>
    /// Makes the table match the given entries: ids not in the list are deleted when no item uses
    /// them, and every listed entry is inserted or renamed.
    /// </summary>
    private static void SaveLookups(SqliteConnection connection, SqliteTransaction transaction, string table, IEnumerable<LookupEntry> entries)
    {
        var values = entries.OrderBy(entry => entry.Id).ToList();
        var ids = new HashSet<int>(values.Select(entry => entry.Id));
        // An empty list is rejected before any change; the message singularizes the table name by
        // trimming the trailing 's', as in "group" or "location".
        if (values.Count == 0)
            throw new InvalidOperationException($"At least one {table.TrimEnd('s')} is required.");
        // Duplicate ids show up as a set smaller than the list, for example ids 1, 2, 2 give a set
        // of 2 against a list of 3.
        if (ids.Count != values.Count)
            throw new InvalidOperationException($"Each {table.TrimEnd('s')} must have a unique number.");

        List<int> existingIds;
        using (var existingCommand = connection.CreateCommand())
        {
            existingCommand.Transaction = transaction;
            existingCommand.CommandText = $"SELECT id FROM {table};";
            using var reader = existingCommand.ExecuteReader();
            existingIds = new List<int>();
            while (reader.Read())
                existingIds.Add(reader.GetInt32(0));
        }

        // Deletions run before the upserts. Throwing on an id that is still in use leaves the
        // caller's transaction uncommitted, so it rolls back on disposal.
        foreach (var removedId in existingIds.Where(existingId => !ids.Contains(existingId)))
        {
            using (var usageCommand = connection.CreateCommand())
            {
                usageCommand.Transaction = transaction;
                // Any table name other than "groups" is checked against location_id.
                usageCommand.CommandText = table == "groups"
                    ? "SELECT EXISTS(SELECT 1 FROM items WHERE group_id = $id);"
                    : "SELECT EXISTS(SELECT 1 FROM items WHERE location_id = $id);";
                usageCommand.Parameters.AddWithValue("$id", removedId);
                if (Convert.ToInt32(usageCommand.ExecuteScalar(), CultureInfo.InvariantCulture) != 0)
                    throw new InvalidOperationException($"Cannot remove {table.TrimEnd('s')} {removedId} while items still use it.");
            }

            using var deleteCommand = connection.CreateCommand();
            deleteCommand.Transaction = transaction;
            deleteCommand.CommandText = $"DELETE FROM {table} WHERE id = $id;";
            deleteCommand.Parameters.AddWithValue("$id", removedId);
            deleteCommand.ExecuteNonQuery();
        }

        // The upsert keeps an existing row's id and changes only its name, so items that reference
        // the id keep their reference.
        foreach (var entry in values)
        {
            using var command = connection.CreateCommand();
            command.Transaction = transaction;
            command.CommandText = $"INSERT INTO {table}(id, name) VALUES($id, $name) ON CONFLICT(id) DO UPDATE SET name = excluded.name;";
            command.Parameters.AddWithValue("$id", entry.Id);
            command.Parameters.AddWithValue("$name", entry.Name);
            command.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// Deletes all item rows and reinserts the collection, so item_id values are reassigned on
    /// every save and the revision rises once per deleted and once per inserted row. For example,
    /// replacing 2 stored items with 3 raises it by 5.
    /// </summary>
    private static void SaveItems(SqliteConnection connection, SqliteTransaction transaction, ObservableCollection<Item> items)
    {
        using (var delete = connection.CreateCommand())
        {
            delete.Transaction = transaction;
            delete.CommandText = "DELETE FROM items;";
            delete.ExecuteNonQuery();
        }

        foreach (var item in items)
        {
            using var command = connection.CreateCommand();
            command.Transaction = transaction;
            command.CommandText =
                @"INSERT INTO items(
                                                number, name, group_id, product, model, date, number_of_items,
                                                price, price_today, location_id, supplier, description, note,
                                                serial_number, picture_link, picture2_link, document_link,
                                                weblink, weblink2, weblink3)
                                            VALUES(
                                                $number, $name, $group_id, $product, $model, $date, $number_of_items,
                                                $price, $price_today, $location_id, $supplier, $description, $note,
                                                $serial_number, $picture_link, $picture2_link, $document_link,
                                                $weblink, $weblink2, $weblink3);";
            command.Parameters.AddWithValue("$number", item.Number);
            // DbValue turns null strings into empty ones because the text columns are NOT NULL.
            command.Parameters.AddWithValue("$name", DbValue(item.Name));
            command.Parameters.AddWithValue("$group_id", item.Group);
            command.Parameters.AddWithValue("$product", DbValue(item.Product));
            command.Parameters.AddWithValue("$model", DbValue(item.Model));
            // Round-trip format keeps the full date, time and offset information as invariant
            // text.
            command.Parameters.AddWithValue("$date", item.Date.ToString("o", CultureInfo.InvariantCulture));
            command.Parameters.AddWithValue("$number_of_items", item.NumberOfItems);
            command.Parameters.AddWithValue("$price", item.Price);
            command.Parameters.AddWithValue("$price_today", item.PriceToday);
            command.Parameters.AddWithValue("$location_id", item.Location);
            command.Parameters.AddWithValue("$supplier", DbValue(item.Supplier));
            command.Parameters.AddWithValue("$description", DbValue(item.Description));
            command.Parameters.AddWithValue("$note", DbValue(item.Note));
            command.Parameters.AddWithValue("$serial_number", DbValue(item.SerialNumber));
            command.Parameters.AddWithValue("$picture_link", DbValue(item.PictureLink));
            command.Parameters.AddWithValue("$picture2_link", DbValue(item.Picture2Link));
            command.Parameters.AddWithValue("$document_link", DbValue(item.DocumentLink));
            command.Parameters.AddWithValue("$weblink", DbValue(item.Weblink));
            command.Parameters.AddWithValue("$weblink2", DbValue(item.Weblink2));
            command.Parameters.AddWithValue("$weblink3", DbValue(item.Weblink3));
            command.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// Returns the defaults when the file is missing, empty or has only blank lines; otherwise each
    /// line's position, counted before blank lines are dropped, becomes its id.
    /// </summary>
    private static List<LookupEntry> ReadLegacyLookup(string sourcePath, string relativePath, IReadOnlyList<string> defaults)
    {
        // The lookup path is relative to the directory of the source file, not to the working
        // directory.
        var path = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(sourcePath))!, relativePath);
        if (!File.Exists(path))
            return DefaultLookupEntries(defaults);

        // The legacy files are read as ISO-8859-1 (Latin-1).
        var lines = File.ReadAllLines(path, Encoding.GetEncoding("iso-8859-1"));
        if (lines.Length == 0)
            return DefaultLookupEntries(defaults);

        // Because indexing happens before filtering, a blank third line leaves id 2 unused instead
        // of shifting later ids down.
        var entries = lines.Select((line, index) => ParseLegacyLookupEntry(index, line))
            .Where(entry => !string.IsNullOrWhiteSpace(entry.Name))
            .ToList();
        return entries.Count > 0 ? entries : DefaultLookupEntries(defaults);
    }

    /// <summary>
    /// Adds to the given list (and returns the same list) one entry for each distinct id that items
    /// use but the list lacks; a null items collection adds nothing.
    /// </summary>
    private static List<LookupEntry> AddMissingReferences(
        List<LookupEntry> entries,
        ObservableCollection<Item>? items,
        bool groups)
    {
        var existing = entries.ToDictionary(entry => entry.Id);
        foreach (var item in items ?? new ObservableCollection<Item>())
        {
            // The flag picks group ids when true and location ids when false.
            var id = groups ? item.Group : item.Location;
            if (!existing.ContainsKey(id))
            {
                // For example, an item in group 12 with no such entry produces the entry (12,
                // "Unknown group 12"), and the dictionary prevents a second copy for later items.
                var entry = new LookupEntry(id, $"Unknown {(groups ? "group" : "location")} {id}");
                entries.Add(entry);
                existing.Add(id, entry);
            }
        }
        return entries;
    }

    /// <summary>
    /// Each value's index becomes its id, so order in the defaults list matters.
    /// </summary>
    private static List<LookupEntry> DefaultLookupEntries(IReadOnlyList<string> values) =>
        values.Select((value, index) => ParseLegacyLookupEntry(index, value)).ToList();

    /// <summary>
    /// Always uses the given id. If the text starts with an integer followed by a space, that
    /// prefix is removed from the name, so "03 værelse" gives "værelse", while "Garage" stays
    /// "Garage".
    /// </summary>
    private static LookupEntry ParseLegacyLookupEntry(int id, string value)
    {
        var text = value ?? string.Empty;
        var separator = text.IndexOf(' ');
        // separator > 0 requires at least one character before the first space, so a line starting
        // with a space keeps its whole trimmed text.
        if (separator > 0 &&
            int.TryParse(text.Substring(0, separator), NumberStyles.Integer, CultureInfo.InvariantCulture, out var parsedId))
        {
            return new LookupEntry(id, text.Substring(separator + 1).Trim());
        }
        return new LookupEntry(id, text.Trim());
    }

    /// <summary>
    /// Opens a new connection to the active path; the caller owns it and must dispose it.
    /// </summary>
    private SqliteConnection OpenActiveConnection()
    {
        var path = ActivePath;
        if (string.IsNullOrWhiteSpace(path))
            throw new InvalidOperationException("No SQLite database is currently open.");

        var connection = CreateConnection(path);
        connection.Open();
        // The foreign_keys setting belongs to each SQLite connection, so it is turned on again for
        // every connection opened here.
        using var command = connection.CreateCommand();
        command.CommandText = "PRAGMA foreign_keys = ON;";
        command.ExecuteNonQuery();
        return connection;
    }

    /// <summary>
    /// Pooling is off, so disposing a connection closes the file instead of keeping it in a pool.
    /// </summary>
    private static SqliteConnection CreateConnection(string path)
    {
        // ReadWriteCreate lets Create and SaveAs make new files; Open checks File.Exists itself
        // before it gets here.
        var builder = new SqliteConnectionStringBuilder
        {
            DataSource = path,
            Mode = SqliteOpenMode.ReadWriteCreate,
            Pooling = false
        };
        return new SqliteConnection(builder.ToString());
    }

    /// <summary>
    /// Brings an opened file up to CurrentSchemaVersion, then makes sure revision tracking exists
    /// and foreign keys are on for this connection.
    /// </summary>
    private static void EnsureSchema(SqliteConnection connection)
    {
        int version;
        using (var command = connection.CreateCommand())
        {
            // A brand-new SQLite file reports 0, which falls into the default branch below and
            // creates all three tables.
            command.CommandText = "PRAGMA user_version;";
            version = Convert.ToInt32(command.ExecuteScalar(), CultureInfo.InvariantCulture);
        }

        // Refuses to touch a file written by a newer schema instead of downgrading it.
        if (version > CurrentSchemaVersion)
            throw new InvalidOperationException($"Database schema version {version} is newer than supported version {CurrentSchemaVersion}.");

        if (version < CurrentSchemaVersion)
        {
            using var transaction = connection.BeginTransaction();
            using var command = connection.CreateCommand();
            command.Transaction = transaction;
            // Version 1 rebuilds the items table under the current definition by copying its rows
            // through a temporary name. Every other version below 3 runs the CREATE TABLE IF NOT
            // EXISTS script, which leaves tables that already exist unchanged.
            command.CommandText = version switch
            {
                1 =>
                @"
                            ALTER TABLE items RENAME TO items_v1;
                            CREATE TABLE items(
                                item_id INTEGER PRIMARY KEY AUTOINCREMENT,
                                number INTEGER NOT NULL,
                                name TEXT NOT NULL,
                                group_id INTEGER NOT NULL REFERENCES groups(id) ON DELETE RESTRICT,
                                product TEXT NOT NULL DEFAULT '',
                                model TEXT NOT NULL DEFAULT '',
                                date TEXT NOT NULL,
                                number_of_items INTEGER NOT NULL,
                                price REAL NOT NULL,
                                price_today REAL NOT NULL,
                                location_id INTEGER NOT NULL REFERENCES locations(id) ON DELETE RESTRICT,
                                supplier TEXT NOT NULL DEFAULT '',
                                description TEXT NOT NULL DEFAULT '',
                                note TEXT NOT NULL DEFAULT '',
                                serial_number TEXT NOT NULL DEFAULT '',
                                picture_link TEXT NOT NULL DEFAULT '',
                                picture2_link TEXT NOT NULL DEFAULT '',
                                document_link TEXT NOT NULL DEFAULT '',
                                weblink TEXT NOT NULL DEFAULT '',
                                weblink2 TEXT NOT NULL DEFAULT '',
                                weblink3 TEXT NOT NULL DEFAULT ''
                            );
                            INSERT INTO items(
                                number, name, group_id, product, model, date, number_of_items, price, price_today,
                                location_id, supplier, description, note, serial_number, picture_link, picture2_link,
                                document_link, weblink, weblink2, weblink3)
                            SELECT
                                number, name, group_id, product, model, date, number_of_items, price, price_today,
                                location_id, supplier, description, note, serial_number, picture_link, picture2_link,
                                document_link, weblink, weblink2, weblink3
                            FROM items_v1;
                            DROP TABLE items_v1;",
                _ =>
                @"
                            CREATE TABLE IF NOT EXISTS groups(
                                id INTEGER PRIMARY KEY,
                                name TEXT NOT NULL
                            );
                            CREATE TABLE IF NOT EXISTS locations(
                                id INTEGER PRIMARY KEY,
                                name TEXT NOT NULL
                            );
                            CREATE TABLE IF NOT EXISTS items(
                                item_id INTEGER PRIMARY KEY AUTOINCREMENT,
                                number INTEGER NOT NULL,
                                name TEXT NOT NULL,
                                group_id INTEGER NOT NULL REFERENCES groups(id) ON DELETE RESTRICT,
                                product TEXT NOT NULL DEFAULT '',
                                model TEXT NOT NULL DEFAULT '',
                                date TEXT NOT NULL,
                                number_of_items INTEGER NOT NULL,
                                price REAL NOT NULL,
                                price_today REAL NOT NULL,
                                location_id INTEGER NOT NULL REFERENCES locations(id) ON DELETE RESTRICT,
                                supplier TEXT NOT NULL DEFAULT '',
                                description TEXT NOT NULL DEFAULT '',
                                note TEXT NOT NULL DEFAULT '',
                                serial_number TEXT NOT NULL DEFAULT '',
                                picture_link TEXT NOT NULL DEFAULT '',
                                picture2_link TEXT NOT NULL DEFAULT '',
                                document_link TEXT NOT NULL DEFAULT '',
                                weblink TEXT NOT NULL DEFAULT '',
                                weblink2 TEXT NOT NULL DEFAULT '',
                                weblink3 TEXT NOT NULL DEFAULT ''
                            );"
            };
            // Stamping the version in the same transaction means a failed migration leaves the old
            // version, and the migration runs again on the next open.
            command.CommandText += $"\nPRAGMA user_version = {CurrentSchemaVersion};";
            command.ExecuteNonQuery();
            transaction.Commit();
        }

        // Runs on every open, not only after a migration, because its statements are idempotent.
        EnsureRevisionTracking(connection);
        using (var command = connection.CreateCommand())
        {
            command.CommandText = "PRAGMA foreign_keys = ON;";
            command.ExecuteNonQuery();
        }
    }
    /// <summary>
    /// Creates the single-row revision table and nine triggers. CHECK(id = 1) allows only one row,
    /// and INSERT OR IGNORE keeps an existing count when the script runs again.
    /// </summary>
    private static void EnsureRevisionTracking(SqliteConnection connection)
    {
        using var command = connection.CreateCommand();
        // SQLite triggers without FOR EACH are row-level, so a statement that touches n rows adds
        // n to the revision.
        command.CommandText =
        @"
                    CREATE TABLE IF NOT EXISTS database_revision(
                        id INTEGER PRIMARY KEY CHECK(id = 1),
                        revision INTEGER NOT NULL
                    );
                    INSERT OR IGNORE INTO database_revision(id, revision) VALUES(1, 0);

                    CREATE TRIGGER IF NOT EXISTS items_revision_insert
                    AFTER INSERT ON items
                    BEGIN
                        UPDATE database_revision SET revision = revision + 1 WHERE id = 1;
                    END;
                    CREATE TRIGGER IF NOT EXISTS items_revision_update
                    AFTER UPDATE ON items
                    BEGIN
                        UPDATE database_revision SET revision = revision + 1 WHERE id = 1;
                    END;
                    CREATE TRIGGER IF NOT EXISTS items_revision_delete
                    AFTER DELETE ON items
                    BEGIN
                        UPDATE database_revision SET revision = revision + 1 WHERE id = 1;
                    END;

                    CREATE TRIGGER IF NOT EXISTS groups_revision_insert
                    AFTER INSERT ON groups
                    BEGIN
                        UPDATE database_revision SET revision = revision + 1 WHERE id = 1;
                    END;
                    CREATE TRIGGER IF NOT EXISTS groups_revision_update
                    AFTER UPDATE ON groups
                    BEGIN
                        UPDATE database_revision SET revision = revision + 1 WHERE id = 1;
                    END;
                    CREATE TRIGGER IF NOT EXISTS groups_revision_delete
                    AFTER DELETE ON groups
                    BEGIN
                        UPDATE database_revision SET revision = revision + 1 WHERE id = 1;
                    END;

                    CREATE TRIGGER IF NOT EXISTS locations_revision_insert
                    AFTER INSERT ON locations
                    BEGIN
                        UPDATE database_revision SET revision = revision + 1 WHERE id = 1;
                    END;
                    CREATE TRIGGER IF NOT EXISTS locations_revision_update
                    AFTER UPDATE ON locations
                    BEGIN
                        UPDATE database_revision SET revision = revision + 1 WHERE id = 1;
                    END;
                    CREATE TRIGGER IF NOT EXISTS locations_revision_delete
                    AFTER DELETE ON locations
                    BEGIN
                        UPDATE database_revision SET revision = revision + 1 WHERE id = 1;
                    END;";
        command.ExecuteNonQuery();
    }
    /// <summary>
    /// Both tables are checked and seeded in one transaction, so either both seeds are kept or
    /// neither is.
    /// </summary>
    private static void SeedDefaultLookupsIfEmpty(SqliteConnection connection)
    {
        using var transaction = connection.BeginTransaction();
        SeedIfEmpty(connection, transaction, "groups", DefaultGroups);
        SeedIfEmpty(connection, transaction, "locations", DefaultLocations);
        transaction.Commit();
    }

    /// <summary>
    /// Seeds only a completely empty table; a table with any row is left as it is.
    /// </summary>
    private static void SeedIfEmpty(SqliteConnection connection, SqliteTransaction transaction, string table, IReadOnlyList<string> defaults)
    {
        using (var command = connection.CreateCommand())
        {
            command.Transaction = transaction;
            // EXISTS returns 1 or 0, so any nonzero value means at least one row.
            command.CommandText = $"SELECT EXISTS(SELECT 1 FROM {table});";
            if (Convert.ToInt32(command.ExecuteScalar(), CultureInfo.InvariantCulture) != 0)
                return;
        }

        // SaveLookups finds no existing ids to delete here, so only inserts run.
        SaveLookups(connection, transaction, table, DefaultLookupEntries(defaults));
    }

    /// <summary>
    /// Updates the in-memory path under the lock, then records it in the registry so Initialize
    /// reopens it next time.
    /// </summary>
    private void SetActivePath(string path)
    {
        lock (sync)
        {
            activePath = path;
        }
        // The directory is stored separately under "LastSavedDbDir".
        var directory = Path.GetDirectoryName(path);
        Registry.WriteKeyToRegistry("IndboCore", "LastSavedDbDir", directory);
        Registry.WriteKeyToRegistry("IndboCore", "LastSavedDb", path);
    }

    /// <summary>
    /// Returns object so the value can be passed straight to AddWithValue.
    /// </summary>
    private static object DbValue(string value) => value ?? string.Empty;

    /// <summary>
    /// Turns a SQL NULL into an empty string so optional text columns read as empty strings, never
    /// null.
    /// </summary>
    private static string ReadString(SqliteDataReader reader, int ordinal)
    {
        return reader.IsDBNull(ordinal) ? string.Empty : reader.GetString(ordinal);
    }
}

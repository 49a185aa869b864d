/*
 * Runs each user-facing job against a real service through the HTTP clients: starting up, storing
 * and loading items, editing groups and locations, switching databases, importing CSV and legacy
 * XML, and converting a remembered file. Every test starts its own IndboService with using. Each
 * test therefore works on a fresh temporary home, and the host is stopped and the folder deleted
 * at the end. The helpers write the input files the imports read: a legacy XML item list, and a
 * semicolon-separated CSV under a fixed header.
 */
using System.Collections.ObjectModel;
using System.Text;
using System.Xml.Serialization;
using Indbo.Api.HttpServices;
using Indbo.Api.Models;
using Indbo.Models;
using Xunit;
using static Indbo.Tests.IndboService;

namespace Indbo.Tests;

/// <summary>
/// One test a job, through the clients the desktop view models use. The service's port is fixed,
/// so every test class shares one collection and runs one at a time.
/// </summary>
[Collection("Indbo service")]
public class JobTests
{
    /// <summary>
    /// The column order the CSV records below follow. Of the 17 fields, the 13th (Location) and the
    /// last (Model) come back as Location 3 and Model "Yoga".
    /// </summary>
    private const string CsvHeader = "Group;Name;Product;Price;PriceToday;Date;Supplier;SerialNumber;Description;Address;PictureLink;NumberOfItems;Location;Weblink;Picture2Link;DocumentLink;Model";

    private static void AssertSameItems(IEnumerable<Item> expected, IEnumerable<Item> actual)
    {
        // Items are compared field by field in DTO form; strict: true fails on a member missing
        // from either side.
        Assert.Equivalent(expected.Select(ItemDtoMapper.ToDto), actual.Select(ItemDtoMapper.ToDto), strict: true);
    }

    private static string WriteLegacyXml(string folder, params Item[] items)
    {
        // The folder is created first, because the XML test later adds a groups subfolder beside
        // the fixed indbo.xml.
        Directory.CreateDirectory(folder);
        var path = Path.Combine(folder, "indbo.xml");
        using var writer = new StreamWriter(path);
        new XmlSerializer(typeof(ObservableCollection<Item>)).Serialize(writer, new ObservableCollection<Item>(items));
        return path;
    }

    private static string WriteCsv(string folder, params string[] records)
    {
        var path = Path.Combine(folder, "indbo.csv");
        // The file name is fixed, so a second call in the same folder replaces the first file; the
        // header is put in front of the records.
        File.WriteAllLines(path, records.Prepend(CsvHeader));
        return path;
    }

    [Fact]
    public void Start_creates_the_default_database_and_serves_it()
    {
        using var service = Started();
        var defaultPath = Path.Combine(service.Documents, "IndboDB.db");
        var database = new DatabaseHttpService();

        Assert.True(File.Exists(defaultPath));
        Assert.Equal(defaultPath, database.ActiveDatabasePath);
        // A fresh database holds 10 default groups and 6 default locations, and group 5 comes back
        // as a two-digit number plus name.
        Assert.Equal(10, new GroupHttpService().GetGroupCount());
        Assert.Equal("05 Køkken", new GroupHttpService().MapGroupFromNumberToString(5));
        Assert.Equal(6, new LocationHttpService().GetLocationCount());
        // The revision is already above zero straight after creation.
        Assert.True(database.GetDataRevision() > 0);
        // The clients' dictionaries must equal the in-process managers', showing both see the same
        // lookups.
        Assert.Equal(new GroupHttpService().GroupItemStringDictionary, service.RealGroupManager.GroupItemStringDictionary);
        Assert.Equal(new LocationHttpService().LocationItemStringDictionary, service.RealLocationManager.LocationItemStringDictionary);
    }

    [Fact]
    public void Stored_items_come_back_with_every_field()
    {
        using var service = Started();
        var items = new ItemHttpService();
        // The second item's group 7 and location 1 differ from the sample defaults, so those
        // fields are really stored.
        var stored = new ObservableCollection<Item> { Sample(1, "Laptop"), Sample(2, "Vic20", group: 7, location: 1) };

        Assert.True(items.StoreItems(stored));

        var loaded = items.LoadItems();
        AssertSameItems(stored, loaded);
        // The date is also checked exactly, down to the minute.
        Assert.Equal(new DateTime(2019, 9, 6, 18, 4, 0), loaded[0].Date);
    }

    [Fact]
    public void Without_a_licence_only_collections_under_25_items_are_saved()
    {
        using var service = Started();
        var items = new ItemHttpService();

        // No licence is ever valid here, so 24 items are accepted and 25 refused. The count of 24
        // afterwards shows that a refused store leaves the earlier items in place.
        Assert.True(items.StoreItems(Samples(24)));
        Assert.False(items.StoreItems(Samples(25)));

        Assert.Equal(24, items.LoadItems().Count);
    }

    [Fact]
    public void Groups_are_renamed_and_added_and_a_used_group_is_not_removed()
    {
        using var service = Started();
        var groups = new GroupHttpService();
        // An item in group 8 puts that group in use for the removal check below.
        new ItemHttpService().StoreItems([Sample(1, "Laptop", group: 8)]);

        // Renames "02 Diverse" and appends "10 Værksted": the 10 defaults plus one give 11.
        groups.SaveGroups(string.Join(Environment.NewLine,
            groups.GetGroupsAsList().Select(line => line == "02 Diverse" ? "02 Andet" : line).Append("10 Værksted")));

        var saved = new GroupHttpService().GetGroupsAsList();
        Assert.Equal(11, saved.Count);
        Assert.Contains("02 Andet", saved);
        Assert.Contains("10 Værksted", saved);

        // Dropping the 08 line is refused while the item above uses group 8, and the stored list
        // stays unchanged.
        var error = Assert.Throws<InvalidOperationException>(() =>
            groups.SaveGroups(string.Join(Environment.NewLine, saved.Where(line => !line.StartsWith("08")))));
        Assert.Equal("Cannot remove group 8 while items still use it.", error.Message);
        Assert.Equal(saved, new GroupHttpService().GetGroupsAsList());

        // With the host stopped, a request fails with HttpRequestException. GetGroupsAsList still
        // returns the saved list, so it answers from a list the client holds. Dispose then calls
        // Stop a second time.
        service.Stop();
        Assert.Throws<HttpRequestException>(() => groups.ImportGroupsFromCsv("lastSavedDbDir"));
        Assert.Equal(saved, groups.GetGroupsAsList());
    }

    [Fact]
    public void Locations_are_renamed_and_added_and_a_used_location_is_not_removed()
    {
        using var service = Started();
        var locations = new LocationHttpService();
        // An item in location 3 makes the removal of "03" below refused.
        new ItemHttpService().StoreItems([Sample(1, "Laptop", location: 3)]);

        // Renames "04 bad" and appends "06 loft": the 6 defaults plus one give 7.
        locations.SaveLocationsToFile(string.Join(Environment.NewLine,
            locations.GetLocationsAsList().Select(line => line == "04 bad" ? "04 badeværelse" : line).Append("06 loft")));

        var saved = new LocationHttpService().GetLocationsAsList();
        Assert.Equal(7, saved.Count);
        Assert.Contains("04 badeværelse", saved);
        Assert.Contains("06 loft", saved);

        var error = Assert.Throws<InvalidOperationException>(() =>
            locations.SaveLocationsToFile(string.Join(Environment.NewLine, saved.Where(line => !line.StartsWith("03")))));
        Assert.Equal("Cannot remove location 3 while items still use it.", error.Message);
        Assert.Equal(saved, new LocationHttpService().GetLocationsAsList());
    }

    [Fact]
    public void New_open_and_save_as_switch_the_active_database()
    {
        using var service = Started();
        var database = new DatabaseHttpService();
        var items = new ItemHttpService();
        var first = database.ActiveDatabasePath;
        items.StoreItems([Sample(1, "Laptop")]);

        var created = Path.Combine(service.Home, "new.db");
        // The new file becomes active with no items but with the 10 default groups and 6 default
        // locations. Asking for an existing path throws.
        database.CreateNew(created);
        Assert.Equal(created, database.ActiveDatabasePath);
        Assert.Empty(items.LoadItems());
        Assert.Equal(10, new GroupHttpService().GetGroupCount());
        Assert.Equal(6, new LocationHttpService().GetLocationCount());
        Assert.Throws<InvalidOperationException>(() => database.CreateNew(created));

        // After returning to the first file, SaveAs copies it and makes the copy active, so the
        // Laptop stored earlier is found in the copy.
        database.Open(first);
        var copy = Path.Combine(service.Home, "copy.db");
        database.SaveAs(copy);
        Assert.Equal(copy, database.ActiveDatabasePath);
        Assert.Equal("Laptop", items.LoadItems().Single().Name);

        database.Open(first);
        Assert.Equal(first, database.ActiveDatabasePath);
    }

    [Fact]
    public void Csv_import_makes_a_new_active_database_of_the_valid_records()
    {
        using var service = Started();
        var database = new DatabaseHttpService();
        // Three records. The first is valid. The second has "x" as its group, not a whole number,
        // so it is dropped. The third uses group 12, which is not among the defaults.
        var csv = WriteCsv(service.Home,
            "8;Laptop;Lenovo;13000.50;10000;2019-09-06;Proshop;PF0X;Fast;Home;pic.jpg;1;3;https://a.example;pic2.jpg;doc.pdf;Yoga",
            "x;Broken;Nobody;1;1;2020-01-01;;;;;;1;1;;;;",
            "12;Lamp;Ikea;100;50;2020-01-01;Ikea;S1;Desk lamp;Home;;2;1;;;;Basic");
        var destination = Path.Combine(service.Home, "imported.db");

        database.ImportCsv(csv, destination);

        Assert.Equal(destination, database.ActiveDatabasePath);
        var items = new ItemHttpService().LoadItems();
        // Only the two valid records become items, in file order; 13000.50 is read with a dot as
        // the decimal point.
        Assert.Equal(["Laptop", "Lamp"], items.Select(item => item.Name));
        Assert.Equal(13000.50, items[0].Price);
        Assert.Equal("Yoga", items[0].Model);
        // A group number with no name gets the generated line "12 Unknown group 12".
        Assert.Equal("12 Unknown group 12", new GroupHttpService().MapGroupFromNumberToString(12));

        // Both failed imports throw with these messages and leave active the database of the last
        // successful import.
        var missing = Assert.Throws<InvalidOperationException>(() =>
            database.ImportCsv(Path.Combine(service.Home, "missing.csv"), Path.Combine(service.Home, "other.db")));
        Assert.Equal("The selected CSV file was not found.", missing.Message);
        // WriteCsv overwrites indbo.csv here with only the broken record.
        var empty = Assert.Throws<InvalidOperationException>(() =>
            database.ImportCsv(WriteCsv(service.Home, "x;Broken;Nobody;1;1;2020-01-01;;;;;;1;1;;;;"), Path.Combine(service.Home, "other.db")));
        Assert.Equal("The CSV file did not contain any valid inventory items.", empty.Message);
        Assert.Equal(destination, database.ActiveDatabasePath);
    }

    [Fact]
    public void Reading_a_csv_file_returns_its_items_and_leaves_the_database()
    {
        using var service = Started();
        var database = new DatabaseHttpService();
        var active = database.ActiveDatabasePath;
        var revision = database.GetDataRevision();
        var csv = WriteCsv(service.Home, "8;Laptop;Lenovo;13000.50;10000;2019-09-06;Proshop;PF0X;Fast;Home;pic.jpg;1;3;https://a.example;pic2.jpg;doc.pdf;Yoga");

        // Parsing a CSV only returns its items. The active path and revision stay the same, and
        // the active database still holds no items.
        var parsed = new ItemHttpService().LoadItemsFromCsv(csv);

        Assert.Equal("Laptop", parsed.Single().Name);
        Assert.Equal(3, parsed.Single().Location);
        Assert.Equal(active, database.ActiveDatabasePath);
        Assert.Equal(revision, database.GetDataRevision());
        Assert.Empty(new ItemHttpService().LoadItems());
    }

    [Fact]
    public void Xml_import_makes_a_new_active_database_with_the_legacy_groups()
    {
        using var service = Started();
        var legacy = Path.Combine(service.Home, "legacy");
        // The items use groups 1 and 2 and locations 2 and 0.
        var xml = WriteLegacyXml(legacy, Sample(1, "Laptop", group: 1, location: 2), Sample(2, "Gryde", group: 2, location: 0));
        Directory.CreateDirectory(Path.Combine(legacy, "groups"));
        // A groups/groups.dk.txt file in Latin-1 beside the XML. Its lines are numbered by
        // position from 00 and replace the default groups, while the locations stay the 6
        // defaults.
        File.WriteAllLines(Path.Combine(legacy, "groups", "groups.dk.txt"), ["Ingen gruppe", "Køkken", "Værktøj"], Encoding.Latin1);
        var destination = Path.Combine(service.Home, "converted.db");
        var database = new DatabaseHttpService();

        database.ImportXml(xml, destination);

        Assert.Equal(destination, database.ActiveDatabasePath);
        Assert.Equal(["Laptop", "Gryde"], new ItemHttpService().LoadItems().Select(item => item.Name));
        Assert.Equal(["00 Ingen gruppe", "01 Køkken", "02 Værktøj"], new GroupHttpService().GetGroupsAsList());
        Assert.Equal(6, new LocationHttpService().GetLocationCount());
    }

    [Fact]
    public void Items_are_read_from_a_legacy_file_and_saved_into_a_named_database()
    {
        using var service = Started();
        var items = new ItemHttpService();
        var database = new DatabaseHttpService();
        var xml = WriteLegacyXml(Path.Combine(service.Home, "legacy"), Sample(1, "Laptop"));

        // Given a path, LoadItems reads the legacy XML file, and every field survives.
        var read = items.LoadItems(xml);
        AssertSameItems([Sample(1, "Laptop")], read);

        var other = Path.Combine(service.Home, "other.db");
        // Storing to a .db path saves into that file and makes it active. A .csv path is refused
        // and leaves the active file as it was.
        Assert.True(items.StoreItems(other, read));
        Assert.Equal(other, database.ActiveDatabasePath);
        AssertSameItems(read, items.LoadItems());

        Assert.False(items.StoreItems(Path.Combine(service.Home, "items.csv"), read));
        Assert.Equal(other, database.ActiveDatabasePath);
    }

    [Fact]
    public void A_remembered_legacy_file_is_converted_once_at_start()
    {
        // Not started yet: the remembered path must be written first, into the registry file under
        // this test's Home, so that Start finds it.
        using var service = new IndboService();
        var xml = WriteLegacyXml(Path.Combine(service.Home, "legacy"), Sample(1, "Laptop"));
        Util.Registry.WriteKeyToRegistry("IndboCore", "LastSavedDb", xml);
        // The conversion is expected beside the XML, with the extension changed to .db.
        var converted = Path.ChangeExtension(xml, ".db");

        service.Start();
        Assert.Equal(converted, new DatabaseHttpService().ActiveDatabasePath);
        var items = new ItemHttpService();
        Assert.Equal("Laptop", items.LoadItems().Single().Name);
        items.StoreItems([Sample(1, "Laptop"), Sample(2, "Vic20")]);
        service.Stop();

        // After a restart the converted file is still active and holds the two items, not the
        // XML's single item, so the XML was not converted again.
        service.Start();
        Assert.Equal(converted, new DatabaseHttpService().ActiveDatabasePath);
        Assert.Equal(2, new ItemHttpService().LoadItems().Count);
    }
}

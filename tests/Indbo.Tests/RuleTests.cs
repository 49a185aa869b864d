/*
 * Checks rules below the jobs against a service started per test. A hand-built version-1 SQLite
 * file is upgraded on open, and a file claiming a later version is refused. The data revision
 * rises strictly with each kind of save, and lookup text is parsed into numbered lines. Execute
 * reads and writes SQLite files directly, outside the service, to build these inputs and inspect
 * the schema version.
 */
using Indbo.Api.HttpServices;
using Microsoft.Data.Sqlite;
using Xunit;
using static Indbo.Tests.IndboService;

namespace Indbo.Tests;

/// <summary>
/// The rules under the jobs: schema creation and upgrade, revision tracking and lookup parsing.
/// </summary>
[Collection("Indbo service")]
public class RuleTests
{
    private static long Execute(string path, string sql)
    {
        // Pooling=False closes the file when the connection is disposed, so the service can open
        // it afterwards and the temporary folder can be deleted.
        using var connection = new SqliteConnection($"Data Source={path};Pooling=False");
        connection.Open();
        using var command = connection.CreateCommand();
        command.CommandText = sql;
        // Statements that return no row give null, read here as 0.
        return Convert.ToInt64(command.ExecuteScalar() ?? 0L);
    }

    [Fact]
    public void A_version_1_file_is_upgraded_with_its_items_and_a_newer_version_is_refused()
    {
        using var service = Started();
        var database = new DatabaseHttpService();
        var active = database.ActiveDatabasePath;
        var version1 = Path.Combine(service.Home, "version1.db");
        // Builds a schema with one group, one location and one item in a single batch;
        // user_version marks it as version 1.
        Execute(version1, """
            CREATE TABLE groups(id INTEGER PRIMARY KEY, name TEXT NOT NULL);
            CREATE TABLE locations(id INTEGER PRIMARY KEY, name TEXT NOT NULL);
            CREATE TABLE items(number INTEGER NOT NULL, name TEXT NOT NULL, group_id INTEGER NOT NULL, product TEXT NOT NULL,
                model TEXT NOT NULL, date TEXT NOT NULL, number_of_items INTEGER NOT NULL, price REAL NOT NULL,
                price_today REAL NOT NULL, location_id INTEGER NOT NULL, supplier TEXT NOT NULL, description TEXT NOT NULL,
                note TEXT NOT NULL, serial_number TEXT NOT NULL, picture_link TEXT NOT NULL, picture2_link TEXT NOT NULL,
                document_link TEXT NOT NULL, weblink TEXT NOT NULL, weblink2 TEXT NOT NULL, weblink3 TEXT NOT NULL);
            INSERT INTO groups VALUES(4, 'Have');
            INSERT INTO locations VALUES(1, 'stue');
            INSERT INTO items VALUES(7, 'Plæneklipper', 4, 'Bosch', 'R32', '2021-05-01T00:00:00.0000000', 1, 2500, 1500, 1,
                '', '', '', '', '', '', '', '', '', '');
            PRAGMA user_version = 1;
            """);
        var newer = Path.Combine(service.Home, "newer.db");
        // An empty file that only claims version 4.
        Execute(newer, "PRAGMA user_version = 4;");

        database.Open(version1);

        // Opening upgrades the file in place to version 3 and keeps its item and its one group,
        // with no default groups added.
        Assert.Equal(3, Execute(version1, "PRAGMA user_version;"));
        var item = new ItemHttpService().LoadItems().Single();
        Assert.Equal((7, "Plæneklipper", 4, 1), (item.Number, item.Name, item.Group, item.Location));
        Assert.Equal(["04 Have"], new GroupHttpService().GetGroupsAsList());

        // Returning to the original first shows that the refused open leaves that database active.
        database.Open(active);
        Assert.Throws<InvalidOperationException>(() => database.Open(newer));
        Assert.Equal(active, database.ActiveDatabasePath);
    }

    [Fact]
    public void The_revision_grows_with_each_change()
    {
        using var service = Started();
        var database = new DatabaseHttpService();
        var revisions = new List<long> { database.GetDataRevision() };

        new ItemHttpService().StoreItems([Sample(1, "Laptop")]);
        revisions.Add(database.GetDataRevision());
        // Each save keeps group 8 and location 3, which the stored sample uses, so no save is
        // refused for removing an item's group or location.
        new GroupHttpService().SaveGroups("08 Elektronik");
        revisions.Add(database.GetDataRevision());
        new LocationHttpService().SaveLocationsToFile("03 værelse");
        revisions.Add(database.GetDataRevision());

        // Sorted order equals collected order, and all values are distinct, so each revision is
        // higher than the one before.
        Assert.Equal(revisions.Order(), revisions);
        Assert.Equal(revisions.Count, revisions.Distinct().Count());
    }

    [Fact]
    public void Numbered_lookup_lines_keep_their_number_and_others_take_their_position()
    {
        using var service = Started();

        var groups = new GroupHttpService();
        // Numbered lines keep their number, padded to two digits. "Nyt værksted" sits at position
        // 1 counted from 0, hence 01. The blank line is dropped, and the result is ordered by
        // number.
        groups.SaveGroups("3 Køkken\nNyt værksted\n\n07 Tv, hifi");
        var locations = new LocationHttpService();
        // "\r\n" splits like "\n"; "stue" at position 1 becomes 01 and comes before 02.
        locations.SaveLocationsToFile("2 køkken\r\nstue");

        Assert.Equal(["01 Nyt værksted", "03 Køkken", "07 Tv, hifi"], new GroupHttpService().GetGroupsAsList());
        Assert.Equal(["01 stue", "02 køkken"], new LocationHttpService().GetLocationsAsList());
    }
}

/*
 * Gives each test a running back end in a throwaway home folder. The constructor points HOME and
 * XDG_CONFIG_HOME at a new temporary folder. Start then builds the SQLite database, repositories
 * and managers by hand and serves the API controllers from those same objects. Stop and Dispose
 * take the host down and delete the folder. Construct first, then Start (or call Started). Stop
 * may come before Dispose, and Start may follow Stop, because the host field is cleared. The
 * variables are set for the whole process, so a second instance would redirect the first one's
 * folders.
 */
using System.Collections.ObjectModel;
using Indbo.BLL.DatabaseManager;
using Indbo.BLL.GroupManager;
using Indbo.BLL.ItemManager;
using Indbo.BLL.LocationManager;
using Indbo.DAL.ItemRepository;
using Indbo.DAL.Sqlite;
using Indbo.Factories;
using Indbo.Models;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace Indbo.Tests;

/// <summary>
/// Starts the database and the REST service on http://localhost:5050 as App.Application_Startup
/// does, with home, documents and application data in a new temporary folder.
/// </summary>
public sealed class IndboService : IDisposable
{
    /// <summary>
    /// Null until Start and again after Stop.
    /// </summary>
    private IHost? apiHost;

    public IndboService()
    {
        // Each instance gets its own folder, so one test's databases and stored settings never
        // reach another; Dispose deletes it.
        Home = Directory.CreateTempSubdirectory("indbo-").FullName;
        Directory.CreateDirectory(Documents);
        // On Unix .NET resolves the home and application-data folders from these variables, so the
        // default Documents database and the Util.Registry JSON files (under Home/.config) fall
        // inside Home.
        Environment.SetEnvironmentVariable("HOME", Home);
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Home, ".config"));
    }

    public string Home { get; }

    public string Documents => Path.Combine(Home, "Documents");

    /// <summary>The service's own group and location managers, as App keeps them.</summary>
    public IGroupManager RealGroupManager { get; private set; }

    public ILocationManager RealLocationManager { get; private set; }

    public static IndboService Started()
    {
        var service = new IndboService();
        service.Start();
        return service;
    }

    public void Start()
    {
        // DatabaseManager.Initialize runs before any manager or the host is built; the
        // remembered-file test shows that a legacy conversion happens within Start.
        var database = new SqliteDatabase();
        var itemRepository = new ItemRepository(database);
        var databaseManager = new DatabaseManager(database, itemRepository);
        databaseManager.Initialize();

        var sqliteGroupRepository = new SqliteGroupRepository(database);
        var sqliteLocationRepository = new SqliteLocationRepository(database);
        IItemManager itemManager = new ItemManager(itemRepository);
        // Kept as properties so tests can compare what the HTTP clients report with the managers'
        // own in-process state.
        RealGroupManager = new GroupManager(sqliteGroupRepository);
        RealLocationManager = new LocationManager(sqliteLocationRepository);

        apiHost = Host.CreateDefaultBuilder()
            .ConfigureWebHostDefaults(web =>
            {
                web.UseUrls("http://localhost:5050");
                web.ConfigureServices(services =>
                {
                    // The same instances built above are registered, so the controllers and
                    // RealGroupManager/RealLocationManager share state.
                    services.AddSingleton(RealGroupManager);
                    services.AddSingleton(itemManager);
                    services.AddSingleton(RealLocationManager);
                    services.AddSingleton<IDatabaseManager>(databaseManager);
                    // The controllers live in the API assembly, not the test assembly, so they are
                    // discovered only because that assembly is added as an application part.
                    services.AddControllers()
                        .AddApplicationPart(typeof(Api.Controllers.ItemsController).Assembly)
                        .AddJsonOptions(opts =>
                        {
                            opts.JsonSerializerOptions.ReferenceHandler = System.Text.Json.Serialization.ReferenceHandler.IgnoreCycles;
                            opts.JsonSerializerOptions.DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull;
                        });
                });
                web.Configure(app =>
                {
                    app.UseRouting();
                    app.UseEndpoints(endpoints => endpoints.MapControllers());
                });
            })
            .Build();
        apiHost.Start();
    }

    public void Stop()
    {
        // Blocks for at most five seconds because tests and Dispose call it synchronously.
        // Clearing apiHost lets a test stop the host before Dispose stops it again, and lets Start
        // run a second time.
        apiHost?.StopAsync(TimeSpan.FromSeconds(5)).GetAwaiter().GetResult();
        apiHost?.Dispose();
        apiHost = null;
    }

    public void Dispose()
    {
        Stop();
        // Runs after Stop, so the host no longer serves the database files being deleted.
        Directory.Delete(Home, true);
    }

    /// <summary>
    /// An item with every field set; group 8 and location 3 are among the default lists.
    /// </summary>
    public static Item Sample(int number, string name, int group = 8, int location = 3) =>
        ItemFactory.CreateItem(number, name, group, "Lenovo", "Yoga 920", new DateTime(2019, 9, 6, 18, 4, 0), 2, 13000.5, 10000,
            location, "Proshop", "i7, 16 GB", "Gave", "PF0XPCQ", "pic.jpg", "pic2.jpg", "manual.pdf",
            "https://a.example", "https://b.example", "https://c.example");

    /// <summary>
    /// Numbers run from 0 to count-1 with names "Item 0", "Item 1" and so on; Samples(25) gives the
    /// 25 items the licence-limit test needs.
    /// </summary>
    public static ObservableCollection<Item> Samples(int count) =>
        new(Enumerable.Range(0, count).Select(number => Sample(number, $"Item {number}")));
}

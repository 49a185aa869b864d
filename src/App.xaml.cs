/*
 * Starts the desktop app and an in-process HTTP API that share the same business objects. At
 * startup it makes WPF format values with the current culture, then builds the SQLite database and
 * initializes it. It then creates the item, group and location managers, publishes them as static
 * properties and registers those same instances as singletons in an ASP.NET Core host on localhost
 * port 5050. The static managers stay null until startup has run. On exit the host is stopped with
 * a five-second timeout.
 */
using System.Windows;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Indbo.BLL.DatabaseManager;
using Indbo.BLL.ItemManager;
using Indbo.BLL.GroupManager;
using Indbo.BLL.LocationManager;
using Indbo.DAL.Sqlite;
using Indbo.DAL.ItemRepository;

namespace Indbo
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        private IHost? _apiHost;
        
        internal static IGroupManager? RealGroupManager { get; private set; }
        internal static IItemManager? RealItemManager { get; private set; }
        internal static ILocationManager? RealLocationManager { get; private set; }


        public App()
        {
            Console.WriteLine("App started");
            System.Diagnostics.Trace.WriteLine(System.Globalization.CultureInfo.CurrentCulture.Name);
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // WPF formats dates and numbers as en-US unless this language metadata is overridden.
            // OverrideMetadata throws if it is called twice for the same type, so this code must
            // run only once per process.
            FrameworkElement.LanguageProperty.OverrideMetadata(
              typeof(FrameworkElement),
              new FrameworkPropertyMetadata(
                  System.Windows.Markup.XmlLanguage.GetLanguage(
                      System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag)));

            /*---------------------------------------*/
            /* Start the RESTful services            */
            /*---------------------------------------*/
            var database = new SqliteDatabase();
            var itemRepository = new ItemRepository(database);
            var databaseManager = new DatabaseManager(database, itemRepository);
            databaseManager.Initialize();

            var sqliteGroupRepository = new SqliteGroupRepository(database);
            var sqliteLocationRepository = new SqliteLocationRepository(database);

            // The item repository and manager is created directly

            RealItemManager = new Indbo.BLL.ItemManager.ItemManager(itemRepository);
            RealGroupManager = new Indbo.BLL.GroupManager.GroupManager(sqliteGroupRepository);
            RealLocationManager = new Indbo.BLL.LocationManager.LocationManager(sqliteLocationRepository);

            // Start blocks only until the server is listening and then returns, so the WPF UI
            // thread carries on while requests are served in the background.
            _apiHost = Host.CreateDefaultBuilder()
                .ConfigureWebHostDefaults(web =>
                {
                    web.UseUrls("http://localhost:5050");
                    web.ConfigureServices(services =>
                    {
                        // The same objects are assigned to the static properties above, so API
                        // controllers and the WPF views work on shared instances and shared state.
                        // The ! operator is safe to use here because the properties were set just
                        // before.
                        services.AddSingleton<IGroupManager>(RealGroupManager!);
                        services.AddSingleton<IItemManager>(RealItemManager!);
                        services.AddSingleton<ILocationManager>(RealLocationManager!);
                        services.AddSingleton<IDatabaseManager>(databaseManager);

                        services.AddControllers()
                            .AddJsonOptions(opts =>
                            {
                                // IgnoreCycles writes null where a reference would loop back.
                                // WhenWritingNull then leaves those nulls, and any other null
                                // properties, out of the JSON, so back-references simply
                                // disappear.
                                opts.JsonSerializerOptions.ReferenceHandler = System.Text.Json.Serialization.ReferenceHandler.IgnoreCycles;
                                opts.JsonSerializerOptions.DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull;
                            });
                    });
                    web.Configure(app =>
                    {
                        // Routing must be added before UseEndpoints so that requests are matched
                        // to controller actions.
                        app.UseRouting();
                        app.UseEndpoints(endpoints => endpoints.MapControllers());
                    });
                })
                .Build();

            _apiHost.Start();
        }

        private void Application_Exit(object sender, ExitEventArgs e)
        {
            // The handler blocks until the host stops or five seconds pass. The null check covers
            // an exit that happens before startup built the host.
            _apiHost?.StopAsync(TimeSpan.FromSeconds(5)).GetAwaiter().GetResult();
        }
    }
}

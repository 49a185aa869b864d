/*
 * Builds the main window's view model. It creates HTTP-backed item, group, location and database
 * services and one event aggregator, and registers all of them except the database service in a
 * Unity container. It then wires the item list, toolbar and status bar view models to these shared
 * objects. The shell also owns the window title.
 */
using System.Collections.ObjectModel;
using Caliburn.Micro;
using Indbo.Api.HttpServices;
using Indbo.BLL.DatabaseManager;
using Indbo.BLL.GroupManager;
using Indbo.BLL.ItemManager;
using Indbo.BLL.LocationManager;
using Indbo.Models;
using Unity;
using Item = Indbo.Models.Item;

namespace Indbo.ViewModels
{
    public class ShellViewModel : Screen, IShellViewModel
    {
        #region Fields

        private readonly IEventAggregator eventAggregator;
        private readonly IItemManager itemManager;
        private readonly IGroupManager groupManager;
        private readonly ILocationManager locationManager;
        private readonly IDatabaseManager databaseManager;
        public ObservableCollection<Item> items;
        private string title;

        #endregion

        #region Properties

        public ToolbarViewModel ToolbarViewMdl { get; set; }

        public ItemListViewModel ItemListViewMdl { get; set; }

        public StatusbarViewModel StatusbarViewMdl { get; set; }

        #endregion

        #region Constructor

        public ShellViewModel()
        {
            // Each manager is created once here and handed to the child view models, so they all
            // work with the same instances.
            itemManager = new ItemHttpService();
            groupManager = new GroupHttpService();
            locationManager = new LocationHttpService();
            databaseManager = new DatabaseHttpService();

            var container = new UnityContainer();

            eventAggregator = new EventAggregator();

            // Registration must come before the ToolbarViewModel constructor, which resolves the
            // group and location managers from this container; the database manager is not
            // registered and is passed directly instead.
            container.RegisterInstance(itemManager);
            container.RegisterInstance(groupManager);
            container.RegisterInstance(locationManager);
            container.RegisterInstance(eventAggregator);

            Title = "Indbo";

            // Created before the toolbar, which takes it as a constructor argument; it also
            // receives this shell.
            ItemListViewMdl
                = new ItemListViewModel(this, itemManager, groupManager, locationManager, eventAggregator, databaseManager);

            ToolbarViewMdl = new ToolbarViewModel(ItemListViewMdl, container, itemManager, eventAggregator, databaseManager);
            
            // The status bar subscribes to this same aggregator instance.
            StatusbarViewMdl = new StatusbarViewModel(eventAggregator);
        }

        #endregion

        public void ShowFileNameInTitle(string fileName)
        {
            // For "Home.db" the title becomes "Indbo database file: loaded:Home.db", with no space
            // after the last colon.
            Title = "Indbo database file: loaded:" + fileName;
        }

        public string Title
        {
            get => title;
            set
            {
                // Change notification is raised only when the value actually differs.
                if (title != value)
                {
                    title = value;
                    NotifyOfPropertyChange(() => Title);
                }
            }
        }
    }
}

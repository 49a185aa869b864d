/*
 * Carries out the toolbar commands. The file commands open a file dialog and pass the chosen path
 * to the database manager or the item list. The others open a modal window through a new
 * WindowManager. Most file commands end by reloading or loading the item list. Exceptions from
 * those steps are shown in an error message box. The group and location managers come from the
 * Unity container rather than from constructor parameters.
 */
using Caliburn.Micro;
using Core.WpfUtil.ViewModels;
using Indbo.BLL.DatabaseManager;
using Indbo.BLL.GroupManager;
using Indbo.BLL.ItemManager;
using Indbo.BLL.LocationManager;
using Microsoft.Win32;
using System;
using System.IO;
using System.Windows;
using Unity;
using Util;

namespace Indbo.ViewModels
{
    /// <summary>
    /// The ToolbarViewModel is used by the ToolbarView to handle the commands from the Toolbar Button.
    /// It has one public method for each button.
    /// </summary>
    public class ToolbarViewModel : Screen
    {
        #region Fields

        /// <summary>
        /// Shared with the shell; each file command ends with a call on it.
        /// </summary>
        private readonly ItemListViewModel itemListViewModel;
        private readonly IUnityContainer container;
        private readonly IGroupManager groupManager;
        private readonly ILocationManager locationManager;
        private readonly IItemManager itemManager;
        private readonly IDatabaseManager databaseManager;
        public IEventAggregator eventAggregator;

        #endregion

        #region Constructor

        public ToolbarViewModel(ItemListViewModel itemListViewModel,
            IUnityContainer container,
            IItemManager itemManager, 
            IEventAggregator eventAggregator,
            IDatabaseManager databaseManager)
        {
            this.itemListViewModel = itemListViewModel;
            this.container = container;
            this.itemManager = itemManager;
            this.eventAggregator = eventAggregator;
            this.databaseManager = databaseManager;
            // Resolved here, so both managers must already be registered in the container when
            // this constructor runs; Unity cannot build an unregistered interface and fails the
            // resolve.
            groupManager = container.Resolve<IGroupManager>();
            locationManager = container.Resolve<ILocationManager>();
        }

        #endregion

        public void Open()
        {
            var dialog = new OpenFileDialog();

            dialog.Multiselect = false;
            dialog.Filter = "Indbo SQLite database (*.db)|*.db|Legacy XML database (*.xml)|*.xml";

            // Reads the last saved database folder from the registry; when that value is an empty
            // string, the dialog starts in My Documents instead.
            var defaultFileDirectoryName = Util.Registry.ReadKeyValueFromRegistry(
                "IndboCore"
                , "LastSavedDbDir");

            var initialDirectory = defaultFileDirectoryName != ""
                ? defaultFileDirectoryName
                : Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);

            dialog.InitialDirectory = initialDirectory;

            // ShowDialog returns a nullable bool, so both Cancel (false) and closing the dialog
            // (null) return here without touching the current database.
            if (dialog.ShowDialog() != true)
            {
                return;
            }

            try
            {
                var selectedFile = dialog.FileName;
                // The comparison ignores case, so "Stock.XML" counts as legacy XML and is
                // converted into a new SQLite file instead of being opened directly.
                if (string.Equals(Path.GetExtension(selectedFile), ".xml", StringComparison.OrdinalIgnoreCase))
                {
                    // Proposes the XML file's name with a .db extension in the same folder, so
                    // Stock.xml suggests Stock.db. OverwritePrompt is off, so picking an existing
                    // file gives no warning here.
                    var saveDbDialog = new SaveFileDialog
                    {
                        Filter = "Indbo SQLite database (*.db)|*.db",
                        DefaultExt = ".db",
                        AddExtension = true,
                        OverwritePrompt = false,
                        FileName = Path.GetFileNameWithoutExtension(selectedFile) + ".db",
                        InitialDirectory = Path.GetDirectoryName(selectedFile)
                    };

                    if (saveDbDialog.ShowDialog() != true)
                    {
                        return;
                    }

                    // The import runs first. The list is then refreshed through
                    // ReloadActiveDatabase rather than LoadItems with a path.
                    databaseManager.ImportXml(selectedFile, saveDbDialog.FileName);
                    itemListViewModel.ReloadActiveDatabase();
                    return;
                }

                // Any other extension, .db included, goes to the item list as a path to load.
                itemListViewModel.LoadItems(selectedFile);
            }
            catch (Exception exception)
            {
                // Errors from the import, reload or load end up here; the box shows only the
                // exception's message.
                MessageBox.Show(exception.Message, Properties.Resources.ErrorTitle, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        public void NewDatabase()
        {
            // Defaults to IndboDB.db in My Documents; unlike Open, it ignores the registry folder.
            // OverwritePrompt is off.
            var dialog = new SaveFileDialog
            {
                Filter = "Indbo SQLite database (*.db)|*.db",
                DefaultExt = ".db",
                AddExtension = true,
                FileName = "IndboDB.db",
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
                OverwritePrompt = false
            };

            if (dialog.ShowDialog() != true)
            {
                return;
            }

            try
            {
                databaseManager.CreateNew(dialog.FileName);
                // Reached only if CreateNew did not throw.
                itemListViewModel.ReloadActiveDatabase();
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message, Properties.Resources.ErrorTitle, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        public void EditGroups()
        {
            var dialogService = new WindowManager();
            // Both edit dialogs receive the same event aggregator that the shell shares with the
            // item list and status bar.
            var viewModel
                = new EditGroupsViewModel(groupManager, eventAggregator);
            dialogService.ShowDialogAsync(viewModel);
        }

        public void EditLocations()
        {
            var dialogService = new WindowManager();
            var viewModel
                = new EditLocationsViewModel(locationManager, eventAggregator);
            dialogService.ShowDialogAsync(viewModel);
        }

        public void ImportDBFromCsv()
        {
            var dialog = new OpenFileDialog();
            dialog.Multiselect = false;
            // The first filter entry accepts both .csv and .txt files.
            dialog.Filter = "CSV files|*.csv;*.txt|All files|*.*";

            var defaultFileDirectoryName = Util.Registry.ReadKeyValueFromRegistry(
              "IndboCore"
              , "LastSavedDbDir");

            var initialDirectory = defaultFileDirectoryName != ""
                ? defaultFileDirectoryName
                : Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);

            dialog.InitialDirectory = initialDirectory;

            // Only a confirmed choice reaches the item list. This method has no try/catch, so
            // errors from ImportDbFromCsv are not caught here.
            if (dialog.ShowDialog() == true)
            {
                itemListViewModel.ImportDbFromCsv(dialog.FileName);
            }
        }

        public void SaveAs()
        {
            // Name and folder are prefilled from the active database path. OverwritePrompt keeps
            // its default of true, so choosing an existing file asks for confirmation.
            var dialog = new SaveFileDialog
            {
                Filter = "Indbo SQLite database (*.db)|*.db",
                DefaultExt = ".db",
                AddExtension = true,
                FileName = Path.GetFileName(databaseManager.ActiveDatabasePath),
                InitialDirectory = Path.GetDirectoryName(databaseManager.ActiveDatabasePath)
            };

            if (dialog.ShowDialog() != true)
            {
                return;
            }

            try
            {
                databaseManager.SaveAs(dialog.FileName);
                // Runs only after SaveAs returned without throwing.
                itemListViewModel.ReloadActiveDatabase();
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message, Properties.Resources.ErrorTitle, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        public void Reports()
        {
            var dialogService = new WindowManager();

            // Besides the item manager, the report dialog receives the whole container rather than
            // single managers.
            var viewModel = new ReportsViewModel(itemManager, container);

            dialogService.ShowDialogAsync(viewModel);
        }

        public void License()
        {
            var dialogService = new WindowManager();
            // Passes the same "IndboCore" name that the file dialogs use for their registry
            // lookup.
            var viewModel = new LicenseEditViewModel("IndboCore");
            dialogService.ShowDialogAsync(viewModel);
        }

        public void AboutIndbo()
        {
            var dialogService = new WindowManager();
            var viewModel = new AboutViewModel();
            dialogService.ShowDialogAsync(viewModel);
        }
    }
}

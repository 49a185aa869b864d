/*
 * Drives the main item list: it loads items from the active database through the item manager,
 * fills each item's group and location text from the group and location managers, and exposes a
 * filtered default view that the search text narrows. The create, edit, copy and delete commands
 * change the shared Items collection and then persist the whole collection with StoreItems. A
 * ten-second dispatcher timer compares the database's data revision with the last one seen and
 * reloads everything when it differs, but not while an edit dialog is open. Group and location
 * update events refresh the text columns, and status messages go out through the event aggregator.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using Caliburn.Micro;
using Indbo.BLL.DatabaseManager;
using Indbo.BLL.GroupManager;
using Indbo.BLL.ItemManager;
using Indbo.BLL.LocationManager;
using Indbo.Factories;
using Indbo.Models;
using Microsoft.Win32;
using Util;
using Unity;

namespace Indbo.ViewModels;

public class ItemListViewModel : Screen, IHandle<GroupsUpdatedEventInfo>, IHandle<LocationsUpdatedEventInfo>
{
    /// <summary>
    /// Default collection view of Items that carries the search filter; FilterData fetches it again
    /// because Items can be replaced by a reload.
    /// </summary>
    private ICollectionView filteredView;
    public ObservableCollection<Item> Items { get; set; }
    private IItemManager itemManager;
    private IEventAggregator eventAggregator;
    private IShellViewModel shellViewModel;
    private IGroupManager groupManager;
    private ILocationManager locationManager;
    private readonly IDatabaseManager databaseManager;
    /// <summary>
    /// Ticks on the UI thread every ten seconds to look for changes made to the database outside
    /// this view.
    /// </summary>
    private System.Windows.Threading.DispatcherTimer databaseRevisionTimer;
    /// <summary>
    /// Revision recorded when the current Items were loaded; a different value from the database
    /// means the data changed underneath.
    /// </summary>
    private long lastKnownDatabaseRevision;
    /// <summary>
    /// Used as a 0/1 flag through Interlocked so that only one revision check runs at a time, even
    /// though the async tick handler can overlap with the next tick.
    /// </summary>
    private int revisionCheckInProgress;
    /// <summary>
    /// True while an item dialog is open, so the timer does not replace Items while the dialog is
    /// working on that collection.
    /// </summary>
    private bool isEditingItem;
    private Item selectedItem;
    public Item SelectedItem
    {
        get { return selectedItem; }
        // Every Can* guard depends on the selection, so each one is re-announced here to let the
        // bound buttons re-enable or disable.
        set
        {
            selectedItem = value;
            NotifyOfPropertyChange(() => SelectedItem);
            NotifyOfPropertyChange(() => CanDeleteItem);
            NotifyOfPropertyChange(() => CanEditItem);
            NotifyOfPropertyChange(() => CanCopyItem);
            NotifyOfPropertyChange(() => CanShowPicture);
            NotifyOfPropertyChange(() => CanShowPicture2);
            NotifyOfPropertyChange(() => CanShowDocumentLink);
            NotifyOfPropertyChange(() => CanShowLink);
            NotifyOfPropertyChange(() => CanShowLink2);
            NotifyOfPropertyChange(() => CanShowLink3);
        }
    }
    private string searchFilter;
    public string SearchFilter
    {
        get { return searchFilter; }
        set
        {
            searchFilter = value;
            NotifyOfPropertyChange(() => SearchFilter);
            FilterData();
        }
    }

    /// <summary>
    /// Parameterless constructor that fills Items with one sample item and sets up no managers,
    /// timer or subscriptions.
    /// </summary>
    public ItemListViewModel()
    {
        MakeDummyData();
    }

    public ItemListViewModel(
        IShellViewModel shellViewModel,
        IItemManager itemManager,
        IGroupManager groupManager,
        ILocationManager locationManager,
        IEventAggregator eventAggregator,
        IDatabaseManager databaseManager)
    {
        this.eventAggregator = eventAggregator;
        this.shellViewModel = shellViewModel;
        this.itemManager = itemManager;
        this.groupManager = groupManager;
        this.locationManager = locationManager;
        this.databaseManager = databaseManager;
        searchFilter = "";
        // The revision is read before the items are loaded, so the first timer tick compares
        // against the state that was actually loaded.
        lastKnownDatabaseRevision = databaseManager.GetDataRevision();
        Items = itemManager.LoadItemsFromLastSavedDB();
        // Subscribes for group and location update events, which are delivered on the publishing
        // thread.
        eventAggregator.SubscribeOnPublishedThread(this);

        groupManager.ImportGroupsFromCsv("lastSavedDbDir");
        // Group and location text can only be mapped after both the items and the matching CSV
        // data are loaded, hence this order.
        MapGroupToTextForItems();
        locationManager.ImportLocationsFromCsv("lastSavedDbDir");
        MapLocationToTextForItems();
        shellViewModel.ShowFileNameInTitle(databaseManager.ActiveDatabasePath);

        // The filter is not attached in this constructor; it is first attached when SearchFilter
        // changes or the database is reloaded.
        databaseRevisionTimer = new System.Windows.Threading.DispatcherTimer
        {
            Interval = TimeSpan.FromSeconds(10)
        };
        databaseRevisionTimer.Tick += DatabaseRevisionTimer_Tick;
        databaseRevisionTimer.Start();
    }

    /// <summary>
    /// Fills GroupAsText for every item from its numeric group, which is the text the search filter
    /// and the list see.
    /// </summary>
    private void MapGroupToTextForItems()
    {
        foreach (var item in Items)
        {
            item.GroupAsText = groupManager.MapGroupFromNumberToString(item.Group);
        }
    }

    private void MapLocationToTextForItems()
    {
        foreach (var item in Items)
        {
            item.LocationAsText = locationManager.MapLocationFromNumberToString(item.Location);
        }
    }

    private void MakeDummyData()
    {
        var tempItems = new ObservableCollection<Item>();
        var tempItem = ItemFactory.CreateItem(1, "Laptop - Jens", 8, "Lenovo", "YOGA 920-13IKB", DateTime.ParseExact("06.09.2015 18:04", "dd.MM.yyyy HH:mm", System.Globalization.CultureInfo.InvariantCulture), 1
            , 13000, 10000, 3, "Proshop Aps, Michael Drewsens Vej 2", "Processor Intel(R) Core(TM) i7-8550U CPU @ 1.80GHz, 1992 Mhz, 4 Core(s), 8 Logical Processor(s), OSType64BitX64,"
            , "16Gb, 1Tbyte HD, 13.9 inch ", "system model 80Y7, serie nummer: PF0XPCQ", @"C:/billeder/hw/YogaLaptop.jpg", @"C:/db/kvitteringer/hw/YogaLaptop.pdf", @"C:/Users/JensH/Documents/HW/yoga920-13ikb_yoga920-13ikbglass_ug_da_201709.pdf", @"https://www.lenovo.com/dk/", @"https://www.notebookcheck.net/Lenovo-Yoga-920-13IKB-i7-8550U-FHD-Convertible-Review.260198.0.html", @"https://www.lenovo.com/dk/");
        tempItems.Add(tempItem);
        Items = tempItems;
    }

    /// <summary>
    /// Opens the given database file through the database manager, then rebuilds the whole view
    /// from it.
    /// </summary>
    public void LoadItems(String fileName)
    {
        databaseManager.Open(fileName);
        ReloadActiveDatabase();
    }

    /// <summary>
    /// Replaces Items with a fresh collection, so FilterData must run afterwards to attach the
    /// filter to the new collection's default view; the revision is stored first so the timer
    /// treats this state as current.
    /// </summary>
    public void ReloadActiveDatabase()
    {
        lastKnownDatabaseRevision = databaseManager.GetDataRevision();
        Items = itemManager.LoadItems();
        groupManager.ImportGroupsFromCsv("lastSavedDbDir");
        MapGroupToTextForItems();
        locationManager.ImportLocationsFromCsv("lastSavedDbDir");
        MapLocationToTextForItems();
        NotifyOfPropertyChange(() => Items);
        FilterData();
        UpdateStatusBar(Properties.Resources.StatusBarMessageLoadItems);
        shellViewModel.ShowFileNameInTitle(databaseManager.ActiveDatabasePath);
    }

    private async void DatabaseRevisionTimer_Tick(object sender, EventArgs e)
    {
        // Exchange returns the previous value: a 1 means another check is still awaiting, so this
        // tick leaves without touching the flag.
        if (isEditingItem || Interlocked.Exchange(ref revisionCheckInProgress, 1) != 0)
        {
            return;
        }

        try
        {
            // The revision query runs on a worker thread; the continuation comes back on the UI
            // thread, where reloading the bound collection is allowed.
            long dataRevision = await Task.Run(() => databaseManager.GetDataRevision());
            // isEditingItem is checked again because a dialog may have opened while the query was
            // running.
            if (!isEditingItem && dataRevision != lastKnownDatabaseRevision)
            {
                ReloadActiveDatabase();
            }
        }
        catch (Exception ex)
        {
            System.Diagnostics.Trace.TraceError($"Could not check the active database revision: {ex}");
        }
        finally
        {
            // Cleared in finally so that a failed query does not stop all later checks.
            Interlocked.Exchange(ref revisionCheckInProgress, 0);
        }
    }

    public void ImportDbFromCsv(string fileName)
    {
        // A file that does not exist is ignored without a message, as is a cancelled save dialog.
        if (File.Exists(fileName))
        {
            try
            {
                // Suggests a database with the CSV's base name in the same folder, e.g.
                // inventory.csv gives inventory.db; OverwritePrompt is off, so choosing an
                // existing file asks no confirmation.
                SaveFileDialog saveDbDialog = new SaveFileDialog
                {
                    Filter = "Indbo SQLite database (*.db)|*.db",
                    DefaultExt = ".db",
                    AddExtension = true,
                    OverwritePrompt = false,
                    FileName = Path.GetFileNameWithoutExtension(fileName) + ".db",
                    InitialDirectory = Path.GetDirectoryName(fileName)
                };

                if (saveDbDialog.ShowDialog() == true)
                {
                    databaseManager.ImportCsv(fileName, saveDbDialog.FileName);
                    ReloadActiveDatabase();
                    return;
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(
                    $"Could not complete the CSV import for '{fileName}'.{Environment.NewLine}{e.Message}",
                    Properties.Resources.ErrorTitle,
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
        }
    }

    /// <summary>
    /// Saves the active database under a new name; Items are not reloaded, only the title and
    /// status bar change.
    /// </summary>
    public void SaveItemsAs(String fileName)
    {
        databaseManager.SaveAs(fileName);
        NotifyOfPropertyChange(() => Items);
        UpdateStatusBar(Properties.Resources.StatusBarMessageSaveItemsAs + fileName);
        shellViewModel.ShowFileNameInTitle(fileName);
    }

    /// <summary>
    /// Enter edits and Delete deletes, each only when its Can* guard allows it, which needs a
    /// selection.
    /// </summary>
    public async Task AKeyWasPressed(System.Windows.Input.KeyEventArgs keyArgs)
    {
        if (keyArgs.Key == System.Windows.Input.Key.Enter && CanEditItem)
        {
            await EditItem();
        }
        if (keyArgs.Key == System.Windows.Input.Key.Delete && CanDeleteItem)
        {
            DeleteItem();
        }
    }
    /// <summary>
    /// NumberOfItems is the count of the whole collection, not of the filtered view.
    /// </summary>
    private void UpdateStatusBar(String message)
    {
        var itemEventInfo = new ItemEventInfo();
        itemEventInfo.NumberOfItems = Items.Count();
        itemEventInfo.Message = message;
        eventAggregator.PublishOnCurrentThreadAsync(itemEventInfo);
    }

    /// <summary>
    /// GetDefaultView returns the view shared with the bound list, so setting Filter here changes
    /// what the list shows and re-evaluates every entry.
    /// </summary>
    public void FilterData()
    {
        filteredView = CollectionViewSource.GetDefaultView(Items);
        filteredView.Filter = ItemFilter;
    }

    /// <summary>
    /// Case-sensitive substring match over the text and number fields; an empty SearchFilter
    /// matches every item. Numbers and dates are matched in their ToString form, e.g. searching
    /// "13" keeps an item whose Price is 13000.
    /// </summary>
    private bool ItemFilter(object listEntry)
    {
        Item item = listEntry as Item;
        if (item.GroupAsText != null && item.GroupAsText.Contains(SearchFilter)) return true;
        if (item.Date.ToString().Contains(SearchFilter)) return true;
        if (item.Name != null && item.Name.Contains(SearchFilter)) return true;
        if (item.Price.ToString() != "" && item.Price.ToString().Contains(SearchFilter)) return true;
        if (item.PriceToday.ToString() != "" && item.PriceToday.ToString().Contains(SearchFilter)) return true;
        if (item.Note != null && item.Note.Contains(SearchFilter)) return true;
        if (item.Product != null && item.Product.Contains(SearchFilter)) return true;
        if (item.Model != null && item.Model.Contains(SearchFilter)) return true;
        if (item.SerialNumber != null && item.SerialNumber.Contains(SearchFilter)) return true;
        if (item.Supplier != null && item.Supplier.Contains(SearchFilter)) return true;
        if (item.LocationAsText != null && item.LocationAsText.Contains(SearchFilter)) return true;
        if (item.Description != null && item.Description.Contains(SearchFilter)) return true;
        if (item.DocumentLink != null && item.DocumentLink.Contains(SearchFilter)) return true;
        if (item.PictureLink != null && item.PictureLink.Contains(SearchFilter)) return true;
        if (item.Picture2Link != null && item.Picture2Link.Contains(SearchFilter)) return true;
        if (item.Weblink != null && item.Weblink.Contains(SearchFilter)) return true;
        if (item.Weblink2 != null && item.Weblink2.Contains(SearchFilter)) return true;
        if (item.Weblink3 != null && item.Weblink3.Contains(SearchFilter)) return true;
        if (item.Number.ToString().Contains(SearchFilter)) return true;

        return false;
    }
    public async Task DoubleClick()
    {
        if (SelectedItem != null)
            await EditItem();
    }

    /// <summary>
    /// The edit dialog gets the shared Items collection and adds the new item to it; the count
    /// taken before the dialog shows whether that happened.
    /// </summary>
    public async Task CreateItemAsync()
    {
        WindowManager windowManager = new WindowManager();
        var itemEditViewModel = new ItemEditViewModel(Items, groupManager, locationManager);
        itemEditViewModel.SetCreateItemMode(true);
        var itemCount = Items.Count;
        // Set before the dialog and cleared in finally so the timer cannot reload Items under the
        // open dialog, even if the dialog throws.
        isEditingItem = true;
        try
        {
            await windowManager.ShowDialogAsync(itemEditViewModel);
        }
        finally
        {
            isEditingItem = false;
        }

        // A cancelled dialog adds no item, and nothing is stored or selected; on success the last
        // item is selected as the one just created.
        if (Items.Count == itemCount)
        {
            return;
        }

        // StoreItems writes the whole collection, not only the new item, and reports success as a
        // bool.
        if (itemManager.StoreItems(Items))
        {
            SelectedItem = Items.Last();
            UpdateStatusBar(Properties.Resources.StatusBarMessageItemCreated + SelectedItem.Name);
        }
        else
        {
            MessageBox.Show(Properties.Resources.ItemListViewCreateItemErrorText, Properties.Resources.ItemListViewCreateItemError);
        }
    }

    public bool CanEditItem
    {
        get => selectedItem != null;
    }

    /// <summary>
    /// The dialog edits SelectedItem in its place in Items; the link guards are re-announced
    /// afterwards because its link fields may have changed.
    /// </summary>
    public async Task EditItem()
    {
        WindowManager windowManager = new WindowManager();
        var itemEditViewModel = new ItemEditViewModel(Items, groupManager, locationManager);
        itemEditViewModel.SetCreateItemMode(false);
        itemEditViewModel.SetSelectedItem(SelectedItem);
        isEditingItem = true;
        try
        {
            await windowManager.ShowDialogAsync(itemEditViewModel);
        }
        finally
        {
            isEditingItem = false;
        }
        NotifyOfPropertyChange(() => CanShowPicture);
        NotifyOfPropertyChange(() => CanShowPicture2);
        NotifyOfPropertyChange(() => CanShowDocumentLink);
        NotifyOfPropertyChange(() => CanShowLink);
        NotifyOfPropertyChange(() => CanShowLink2);
        NotifyOfPropertyChange(() => CanShowLink3);

        // The whole collection is stored whether or not the dialog was confirmed.
        itemManager.StoreItems(Items);
    }

    public bool CanCopyItem
    {
        get => selectedItem != null;
    }
    
    /// <summary>
    /// Copies every field of the selected item except Number, which gets the lowest free number;
    /// the copy is added to the end of Items and is not selected.
    /// </summary>
    public void CopyItem()
    {
        var copiedItem = ItemFactory.CreateItem(
            GetNextAvailableItemNumber(),
            SelectedItem.Name,
            SelectedItem.Group,
            SelectedItem.Product,
            SelectedItem.Model,
            SelectedItem.Date,
            SelectedItem.NumberOfItems,
            SelectedItem.Price,
            SelectedItem.PriceToday,
            SelectedItem.Location,
            SelectedItem.Supplier,
            SelectedItem.Description,
            SelectedItem.Note,
            SelectedItem.SerialNumber,
            SelectedItem.PictureLink,
            SelectedItem.Picture2Link,
            SelectedItem.DocumentLink,
            SelectedItem.Weblink,
            SelectedItem.Weblink2,
            SelectedItem.Weblink3);

        // The text fields are filled here so that the copy shows and filters like the loaded
        // items.
        copiedItem.GroupAsText = groupManager.MapGroupFromNumberToString(copiedItem.Group);
        copiedItem.LocationAsText = locationManager.MapLocationFromNumberToString(copiedItem.Location);
        Items.Add(copiedItem);

        if (itemManager.StoreItems(Items))
        {
            UpdateStatusBar(Properties.Resources.StatusBarMessageItemCopied);
        }
        else
        {
            MessageBox.Show(Properties.Resources.ItemListViewCreateItemErrorText, Properties.Resources.ItemListViewCreateItemError);
        }
    }

    /// <summary>
    /// Returns the smallest non-negative number not used by any item, e.g. numbers {0, 1, 3} give 2
    /// and numbers {1, 2} give 0.
    /// </summary>
    private int GetNextAvailableItemNumber()
    {
        var usedItemNumbers = new HashSet<int>(Items.Select(item => item.Number));
        var itemNumber = 0;

        while (usedItemNumbers.Contains(itemNumber))
        {
            itemNumber++;
        }

        return itemNumber;
    }

    public bool CanDeleteItem
    {
        get
        {
            return selectedItem != null;
        }
    }

    public void DeleteItem()
    {
        // The question ends with the item's number and name, e.g. "..., 5, Lamp ?"; only a Yes
        // removes the item and stores the collection.
        if (MessageBox.Show(Properties.Resources.ItemViewDeleteConfirmation + selectedItem.Number.ToString() +", "+selectedItem.Name+" ?", Properties.Resources.ItemViewDeleteConfirmationDialogTittle, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
        {
            Items.Remove(selectedItem);
            itemManager.StoreItems(Items);
            UpdateStatusBar(Properties.Resources.StatusBarMessageItemDeleted);
        }
    }

    /// <summary>
    /// True only with a selection whose picture link is neither null nor empty; the other CanShow
    /// guards follow the same rule for their own field.
    /// </summary>
    public bool CanShowPicture => (selectedItem != null && selectedItem.PictureLink != null && selectedItem.PictureLink != "");

    /// <summary>
    /// With UseShellExecute the path or URL opens in the program the system associates with it; any
    /// failure shows the same FieldError warning, as in the other Show methods.
    /// </summary>
    public void ShowPicture()
    {
        try
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo { FileName = selectedItem.PictureLink, UseShellExecute = true });
        }
        catch (Exception)
        {
            MessageBox.Show(Properties.Resources.FieldError, Properties.Resources.ErrorTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
        }
    }

    public bool CanShowPicture2 => (selectedItem != null && selectedItem.Picture2Link != null && selectedItem.Picture2Link != "");

    public void ShowPicture2()
    {
        try
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo { FileName = selectedItem.Picture2Link, UseShellExecute = true });
        }
        catch (Exception)
        {
            MessageBox.Show(Properties.Resources.FieldError, Properties.Resources.ErrorTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
        }
    }

    public bool CanShowDocumentLink => (selectedItem != null && selectedItem.DocumentLink != null && selectedItem.DocumentLink != "");

    public void ShowDocumentLink()
    {
        try
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo { FileName = selectedItem.DocumentLink, UseShellExecute = true });
        }
        catch (Exception)
        {
            MessageBox.Show(Properties.Resources.FieldError, Properties.Resources.ErrorTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
        }
    }

    public bool CanShowLink => (selectedItem != null && selectedItem.Weblink != null && selectedItem.Weblink != "");

    public void ShowLink()
    {
        try
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo { FileName = selectedItem.Weblink, UseShellExecute = true });
        }
        catch (Exception)
        {
            MessageBox.Show(Properties.Resources.FieldError, Properties.Resources.ErrorTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
        }
    }

    public bool CanShowLink2 => (selectedItem != null && selectedItem.Weblink2 != null && selectedItem.Weblink2 != "");

    public void ShowLink2()
    {
        try
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo { FileName = selectedItem.Weblink2, UseShellExecute = true });
        }
        catch (Exception)
        {
            MessageBox.Show(Properties.Resources.FieldError, Properties.Resources.ErrorTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
        }
    }

    public bool CanShowLink3 => (selectedItem != null && selectedItem.Weblink3 != null && selectedItem.Weblink3 != "");

    public void ShowLink3()
    {
        try
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo { FileName = selectedItem.Weblink3, UseShellExecute = true });
        }
        catch (Exception)
        {
            MessageBox.Show(Properties.Resources.FieldError, Properties.Resources.ErrorTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
        }
    }

    /// <summary>
    /// Publishes the new group count as NumberOfItems together with the event's message, then
    /// re-maps every item's group text.
    /// </summary>
    public Task Handle(GroupsUpdatedEventInfo groupsUpdatedEventInfo)
    {
        var itemEventInfo = new ItemEventInfo();
        itemEventInfo.NumberOfItems = groupManager.GetGroupCount();
        itemEventInfo.Message = groupsUpdatedEventInfo.Message;
        eventAggregator.PublishOnCurrentThreadAsync(itemEventInfo);
        MapGroupToTextForItems();
        return Task.FromResult(true);
    }

  /// <summary>
  /// Entry point of the Caliburn.Micro handler interface; it forwards to Handle.
  /// </summary>
  public  async  Task HandleAsync(GroupsUpdatedEventInfo groupsUpdatedEventInfo, CancellationToken cancellationToken)
  {
     await  this.Handle(groupsUpdatedEventInfo);
  }

    /// <summary>
    /// Same pattern as the group handler, using the location count and location text.
    /// </summary>
    public Task Handle(LocationsUpdatedEventInfo locationUpdatedEventInfo)
    {
        var itemEventInfo = new ItemEventInfo();
        itemEventInfo.NumberOfItems = locationManager.GetLocationCount();
        itemEventInfo.Message = locationUpdatedEventInfo.Message;
        eventAggregator.PublishOnCurrentThreadAsync(itemEventInfo);
        MapLocationToTextForItems();
        return Task.FromResult(true);
    }

  public  async Task HandleAsync(LocationsUpdatedEventInfo locationsUpdatedEventInfo, CancellationToken cancellationToken )
  {
    await this.Handle(locationsUpdatedEventInfo);
  }

    /// <summary>
    /// Writes the report to IndboDB.html in the user's Documents folder, replacing that file each
    /// time, and only when the report definition dialog returns true.
    /// </summary>
    public async void ShowInHTMLTable()
    {
        var dialogManager = new WindowManager();
        var defineReport = new DefineHtmlReportViewModel();

        var result = await dialogManager.ShowDialogAsync(defineReport);
        if (result.HasValue && result.Value)
        {
            string file = Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "IndboDB.html");
            var reportItems = new ObservableCollection<Item>();
            // The view filter is removed before the report is built, and FilterData restores it
            // once the file has been opened or the opening failed.
            filteredView = CollectionViewSource.GetDefaultView(Items);
            filteredView.Filter = null;        
            // ItemFilter is applied by hand, so the report holds exactly the items the filtered
            // list was showing.
            foreach (var item in Items)
            {
                if (ItemFilter(item))
                {
                    reportItems.Add(item);
                }
            }

            // The definition dialog's view model is passed on, so its settings shape the table.
            string html = HTMLTableHelper.GetHtmlTable(reportItems.ToList(), defineReport);
            File.WriteAllText(file, html);

            try
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo { FileName = file, UseShellExecute = true });
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message + "fil:" + file, Properties.Resources.ErrorTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            FilterData();
        }
    }
}

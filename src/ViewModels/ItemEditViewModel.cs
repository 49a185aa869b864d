/*
 * Backs a dialog that either creates a new inventory Item or edits an existing one, holding every
 * field as a bindable property that raises change notification. The caller passes in the shared
 * item collection and the group and location managers, then calls SetSelectedItem to edit or
 * SetCreateItemMode(true) to create. Group and location are picked as text and turned into numbers
 * through the managers, and turned back into text when the item is written. SaveItem either copies
 * all fields onto the selected item or builds a new one and appends it to the collection, then
 * closes the dialog. The link helpers choose files through an open-file dialog that remembers its
 * last folder in the registry, and open paths or URLs through the shell.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using Indbo.BLL.GroupManager;
using Indbo.BLL.LocationManager;
using Indbo.Core.Dialog;
using Indbo.Factories;
using Indbo.Models;
using Microsoft.Win32;
using Util;
namespace Indbo.ViewModels
{
    using Indbo.Properties;

    public class ItemEditViewModel : DialogBaseViewModel
    {
        /// <summary>
        /// The item being edited; it stays null until SetSelectedItem is called, so in create mode
        /// it is null. EditItem and the Show methods write edited values onto this object.
        /// </summary>
        private Item selectedItem;
        /// <summary>
        /// Shared collection: GetNextAvailableNumber scans it for free numbers and CreateNewItem
        /// appends to it.
        /// </summary>
        private ObservableCollection<Item> items;
        private IGroupManager groupManager;
        private ILocationManager locationManager;
        /// <summary>
        /// Decides what SaveItem does; it defaults to false, so the dialog edits unless
        /// SetCreateItemMode(true) was called.
        /// </summary>
        private bool createItem;
        private int number;
        private int numberOfItems;
        private string itemName;
        /// <summary>
        /// Group number, filled from SelectedGroupAsText through the group manager whenever that
        /// text is set.
        /// </summary>
        private int group;
        private string selectedGroupAsText;
        private string product;
        private string model;
        private double price;
        private double priceToday;
        private DateTime date;
        /// <summary>
        /// Location number, filled from SelectedLocationAsText through the location manager in the
        /// same way as group.
        /// </summary>
        private int location;
        private string selectedLocationAsText;
        private string supplier;
        private string note;
        private string description;
        private string serialNumber;
        private string pictureLink;
        private string picture2Link;
        private string documentLink;
        private string weblink;
        private string weblink2;
        private string weblink3;
        private int placement;
        /// <summary>
        /// Only stores the references; SetSelectedItem or SetCreateItemMode has to follow before
        /// the dialog holds usable values.
        /// </summary>
        public ItemEditViewModel(ObservableCollection<Item> items, IGroupManager groupManager, ILocationManager locationManager)
        {
            this.items = items;
            this.groupManager = groupManager;
            this.locationManager = locationManager;
        }
        /// <summary>
        /// Loads the item's values into the bound properties so the dialog starts from the stored
        /// state. The item must not be null, because its fields are read straight away.
        /// </summary>
        public void SetSelectedItem(Item selectedItem)
        {
            this.selectedItem = selectedItem;
            // Setting the text also maps it back to a number in the setter, so Group is filled by
            // this round trip rather than copied from the item.
            SelectedGroupAsText = groupManager.MapGroupFromNumberToString(selectedItem.Group);
            Number = selectedItem.Number;
            NumberOfItems = selectedItem.NumberOfItems;
            ItemName = selectedItem.Name;
            Product = selectedItem.Product;
            Model = selectedItem.Model;
            Note = selectedItem.Note;
            SelectedLocationAsText = locationManager.MapLocationFromNumberToString(selectedItem.Location);
            Supplier = selectedItem.Supplier;
            Description = selectedItem.Description;
            SerialNumber = selectedItem.SerialNumber; 
            PictureLink = selectedItem.PictureLink;
            Picture2Link = selectedItem.Picture2Link;
            DocumentLink = selectedItem.DocumentLink;
            Weblink = selectedItem.Weblink;
			Weblink2 = selectedItem.Weblink2;
			Weblink3 = selectedItem.Weblink3;
            Date = selectedItem.Date;    
            Price = selectedItem.Price;
            PriceToday = selectedItem.PriceToday;
        }
        protected override void OnViewLoaded(object view)
        {
            base.OnViewLoaded(view);
        }
        /// <summary>
        /// Returns the lowest non-negative number no item uses, counting up from 0. For example,
        /// with numbers {0, 1, 3} it returns 2; with an empty collection it returns 0. Negative
        /// numbers never block a slot. Each step rescans the whole collection.
        /// </summary>
        public int GetNextAvailableNumber()
        {
            int currentNumber = 0;
            while (items.Any(item => item.Number == currentNumber))
            {
                currentNumber++;
            }
            return currentNumber;
        }
        /// <summary>
        /// Defaults for a new item: the first free number, today's date and time, and a count of 1.
        /// </summary>
        private void InitCreateItem()
        {
            Number = GetNextAvailableNumber();
            Date = DateTime.Now;
            NumberOfItems = 1;
        }
        /// <summary>
        /// Called by the owner to pick the mode; the CreateItem setter does the work.
        /// </summary>
        public void SetCreateItemMode(bool create)
        {
            CreateItem = create;
        }
        /// <summary>
        /// Setting true fills the new-item defaults and the create title; setting false only sets
        /// the edit title. Either way the save button is told to check its state again.
        /// </summary>
        private bool CreateItem
        {
            get { return createItem; }
            set
            {
                createItem = value;
                if (createItem)
                {
                    InitCreateItem();
                    DisplayName = Resources.ItemEditViewModelNameCreate;
                }
                else
                {
                    DisplayName = Resources.ItemEditViewModelNameEdit;
                }
                // CanSaveItem does not depend on the mode itself, but InitCreateItem changes
                // fields around it, so the binding refreshes here.
                NotifyOfPropertyChange(() => CanSaveItem);
            }
        }
        public int Number
        {
            get { return number; }
            set
            {
                number = value;
                NotifyOfPropertyChange(() => Number);
            }
        }
        public int NumberOfItems
        {
            get { return numberOfItems; }
            set
            {
                numberOfItems = value;
                NotifyOfPropertyChange(() => NumberOfItems);
            }
        }
        public string ItemName
        {
            get { return itemName; }
            set
            {
                itemName = value;
                NotifyOfPropertyChange(() => ItemName);
                // CanSaveItem reads ItemName, so the save button's enabled state must be refreshed
                // on each name change.
                NotifyOfPropertyChange(() => CanSaveItem);
            }
        }
        public int Group
        {
            get { return group; }
            set
            {
                group = value;
                NotifyOfPropertyChange(() => Group);
            }
        }
        /// <summary>
        /// Built from the group manager each time it is read; it gives the choices for
        /// SelectedGroupAsText.
        /// </summary>
        public List<string> GroupAsText
        {
            get { return groupManager.GetGroupsAsList(); }
        }
        public string SelectedGroupAsText
        {
            get { return selectedGroupAsText; }
            set
            {
                selectedGroupAsText = value;
                // The number is updated before this property notifies, so bindings see Group and
                // its text agree.
                Group = groupManager.MapGroupFromStringToNumber(selectedGroupAsText);
                NotifyOfPropertyChange(() => SelectedGroupAsText);
            }
        }
        public string Product
        {
            get { return product; }
            set
            {
                product = value;
                NotifyOfPropertyChange(() => Product);
            }
        }
        public string Model
        {
            get { return model; }
            set
            {
                model = value;
                NotifyOfPropertyChange(() => Model);
            }
        }
        public double Price
        {
            get
            {
                return price;
            }
            set
            {
                // Skips the notifications when the value has not changed. Price is the other input
                // to CanSaveItem, hence the second notification.
                if (price != value)
                {
                    price = value;
                    NotifyOfPropertyChange(() => Price);
                    NotifyOfPropertyChange(() => CanSaveItem);
                }
            }
        }
        public double PriceToday
        {
            get
            {
                return priceToday;
            }
            set
            {
                // PriceToday plays no part in CanSaveItem, so only its own change is raised.
                if (priceToday != value)
                {
                    priceToday = value;
                    NotifyOfPropertyChange(() => PriceToday);
                }
            }
        }
        public DateTime Date
        {
            get { return date; }
            set
            {
                date = value;
                NotifyOfPropertyChange(() => Date);
            }
        }
        public int Location
        {
            get { return location; }
            set
            {
                location = value;
                NotifyOfPropertyChange(() => Location);
            }
        }
        /// <summary>
        /// Read from the location manager each time, like GroupAsText.
        /// </summary>
        public List<string> LocationAsText
        {
            get
            {
                return locationManager.GetLocationsAsList();
            }
        }
        public string SelectedLocationAsText
        {
            get { return selectedLocationAsText; }
            set
            {
                selectedLocationAsText = value;
                // Same round trip as the group: the chosen text decides the Location number.
                Location = locationManager.MapLocationFromStringToNumber(selectedLocationAsText);
                NotifyOfPropertyChange(() => SelectedLocationAsText);
            }
        }
        public string Supplier
        {
            get { return supplier; }
            set
            {
                supplier = value;
                NotifyOfPropertyChange(() => Supplier);
            }
        }
        public string Note
        {
            get { return note; }
            set
            {
                note = value;
                NotifyOfPropertyChange(() => Note);
            }
        }
        public string Description
        {
            get { return description; }
            set
            {
                description = value;
                NotifyOfPropertyChange(() => Description);
            }
        }
        public string SerialNumber
        {
            get { return serialNumber; }
            set
            {
                serialNumber = value;
                NotifyOfPropertyChange(() => SerialNumber);
            }
        }
        public string PictureLink
        {
            get { return pictureLink; }
            set
            {
                pictureLink = value;
                NotifyOfPropertyChange(() => PictureLink);
            }
        }
        /// <summary>
        /// Click handler that opens the first picture the same way as ShowPictureLink.
        /// </summary>
        public void PictureClicked()
        {
			ShowPictureLink();
        }
        public string Picture2Link
        {
            get { return picture2Link; }
            set
            {
                picture2Link = value;
                NotifyOfPropertyChange(() => Picture2Link);
            }
        }
        /// <summary>
        /// Click handler for the second picture, which goes through ShowPicture2Link.
        /// </summary>
        public void Picture2Clicked()
        {
            ShowPicture2Link();
        }
        public string DocumentLink
        {
            get { return documentLink; }
            set
            {
                documentLink = value;
                NotifyOfPropertyChange(() => DocumentLink);
            }
        }
        public string Weblink
        {
            get { return weblink; }
            set
            {
                weblink = value;
                NotifyOfPropertyChange(() => Weblink);
            }
        }
        public string Weblink2
        {
            get { return weblink2; }
            set
            {
                weblink2 = value;
                NotifyOfPropertyChange(() => Weblink2);
            }
        }
        public string Weblink3
        {
            get { return weblink3; }
            set
            {
                weblink3 = value;
                NotifyOfPropertyChange(() => Weblink3);
            }
        }
        public int Placement
        {
            get { return placement; }
            set
            {
                placement = value;
                NotifyOfPropertyChange(() => Placement);
            }
        }
        /// <summary>
        /// Saving needs a name that is not blank and a price of at least 0. For example, the name "
        /// " fails, a price of -1 fails, and a price of 0 passes. NaN also fails, since NaN &gt;= 0
        /// is false.
        /// </summary>
        public bool CanSaveItem
        {
            get
            {
                return !string.IsNullOrWhiteSpace(ItemName) && price >= 0;
            }
        }
        /// <summary>
        /// Sends the fields to a new item or to the selected item, depending on the mode set
        /// earlier. Edit mode needs SetSelectedItem to have been called first.
        /// </summary>
        public void SaveItem()
        {
            if (createItem)
            {
                CreateNewItem();
            }
            else
            {
                EditItem();
            }
            // The dialog closes only after the data has been written, so the caller sees the
            // updated collection or item.
            TryCloseAsync();
        }
        /// <summary>
        /// Writes every field back onto the same Item object given to SetSelectedItem, so nothing
        /// is added to the collection. Placement is not written.
        /// </summary>
        private void EditItem()
        {
            selectedItem.Group = Group;
            // The display text is built again from the number, so it matches the Group value that
            // was saved.
            selectedItem.GroupAsText = groupManager.MapGroupFromNumberToString(selectedItem.Group);
            selectedItem.NumberOfItems = NumberOfItems;
            selectedItem.Price = Price;
            selectedItem.PriceToday = PriceToday;
            selectedItem.Date = Date;
            selectedItem.Name = ItemName;
            selectedItem.Note = Note;
            selectedItem.SerialNumber = SerialNumber;
            selectedItem.Number = Number;
            selectedItem.Description = Description;
            selectedItem.Location = Location;
            // The location text is rebuilt the same way, from the saved number.
            selectedItem.LocationAsText = locationManager.MapLocationFromNumberToString(selectedItem.Location);
            selectedItem.Model = Model;
            selectedItem.Product = Product;
            selectedItem.PictureLink = PictureLink;
            selectedItem.Picture2Link = Picture2Link;
            selectedItem.DocumentLink = DocumentLink;
            selectedItem.Supplier = Supplier;
            selectedItem.Weblink = Weblink;
            selectedItem.Weblink2 = Weblink2;
            selectedItem.Weblink3 = Weblink3;
        }
        /// <summary>
        /// Builds a new item from the current fields and adds it to the shared collection. Its
        /// group and location texts are filled in from their numbers.
        /// </summary>
        private void CreateNewItem()
        {
            // Arguments are passed by position and must follow the factory's parameter order.
            Item newItem = ItemFactory.CreateItem(Number, ItemName, Group, Product, Model, Date,  NumberOfItems, Price, PriceToday, Location, Supplier, Description, Note, SerialNumber, PictureLink, Picture2Link, DocumentLink, Weblink, Weblink2, Weblink3);
            newItem.GroupAsText = groupManager.MapGroupFromNumberToString(newItem.Group);
            newItem.LocationAsText = locationManager.MapLocationFromNumberToString(newItem.Location);
            // Adding to the observable collection is what makes the new item show up in any list
            // bound to it.
            items.Add(newItem);
        }   
        /// <summary>
        /// Lets the user pick one file for the first picture and stores its full path in
        /// PictureLink.
        /// </summary>
        public void InsertPictureLink()
	    {
		    try{
                OpenFileDialog openFileDialog = new OpenFileDialog {Multiselect = false};
				openFileDialog.Filter = "Image Files (*.bmp;*.jpg;*.jpeg,*.png, *.*)|*.BMP;*.JPG;*.JPEG;*.PNG;*.*";
			    // The folder used last time is read from the registry; when the read value is
			    // empty, the dialog starts in the user's Documents folder.
			    string lastSavedPictureDirectory = Util.Registry.ReadKeyValueFromRegistry("IndboCore", "LastSavedPictureDirectory");
				if (lastSavedPictureDirectory != "")
				{
					openFileDialog.InitialDirectory = lastSavedPictureDirectory;
				}
				else
				{
					openFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
				}
		        // ShowDialog returns a nullable bool, so cancelling leaves PictureLink unchanged.
		        if (openFileDialog.ShowDialog() == true)
                {
                    PictureLink =  openFileDialog.FileName;
                    string selectedDir = Path.GetDirectoryName(PictureLink);
                    // Saves the chosen file's folder so the next picture dialog opens there.
                    Util.Registry.WriteKeyToRegistry("IndboCore", "LastSavedPictureDirectory", selectedDir);
                }
            }
		    catch(Exception e)
		    {
		        // Any failure in the dialog or registry access is shown as a warning, and the
		        // picture link keeps its old value.
		        MessageBox.Show(Resources.PictureFileError, Resources.ErrorTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
		    }
        }
        /// <summary>
        /// Same as InsertPictureLink but for the second picture. It uses its own registry value, so
        /// each picture remembers its own folder.
        /// </summary>
        public void InsertPicture2Link()
        {
            try{
                OpenFileDialog openFileDialog = new OpenFileDialog { Multiselect = false };
                openFileDialog.Filter = "Image Files (*.bmp;*.jpg;*.jpeg,*.png, *.*)|*.BMP;*.JPG;*.JPEG;*.PNG;*.*";
                string lastSavedPictureDirectory = Util.Registry.ReadKeyValueFromRegistry("IndboCore", "LastSavedPicture2Directory");
                if (lastSavedPictureDirectory != "")
                {
                    openFileDialog.InitialDirectory = lastSavedPictureDirectory;
                }
                else
                {
                    openFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                }
                if (openFileDialog.ShowDialog() == true)
                {
                    Picture2Link = openFileDialog.FileName;
                    string selectedDir = Path.GetDirectoryName(Picture2Link);
                    Util.Registry.WriteKeyToRegistry("IndboCore", "LastSavedPicture2Directory", selectedDir);
                }
            }
            catch(Exception e)
            {
                MessageBox.Show(Resources.PictureFileError, Resources.ErrorTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
        /// <summary>
        /// Checks the path stored on the item, not the edited field, so it is false in create mode
        /// and false until a non-empty link has been saved.
        /// </summary>
        public bool CanShowPictureLink => selectedItem != null && selectedItem.PictureLink != null && selectedItem.PictureLink != "";
        /// <summary>
        /// Copies the edited path onto the selected item, if there is one (not in create mode),
        /// then opens it with the shell so the default program for that file type is used.
        /// </summary>
        public void ShowPictureLink()
        {
            try
            {
                if (selectedItem != null)
                {
                    selectedItem.PictureLink = PictureLink;
                }
                // UseShellExecute lets the system open the file with the program linked to its
                // type, or open a URL, instead of trying to run the path as a program.
                ProcessStartInfo startInfo = new()
                {
                    FileName = PictureLink,
                    UseShellExecute = true
                };
                Process.Start(startInfo);
            }
            catch (Exception e)
		    {
		        MessageBox.Show(Resources.FieldError, Resources.ErrorTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
		    }
        }
        /// <summary>
        /// Same rule as CanShowPictureLink, for the second picture's stored path.
        /// </summary>
        public bool CanShowPicture2Link => selectedItem != null && selectedItem.Picture2Link != null && selectedItem.Picture2Link != "";
        public void ShowPicture2Link()
        {
            try
            {
                // As with the first picture, the edited value is copied onto the item, if there
                // is one, before it is opened.
                if (selectedItem != null)
                {
                    selectedItem.Picture2Link = Picture2Link;
                }
                ProcessStartInfo startInfo = new()
                {
                    FileName = Picture2Link,
                    UseShellExecute = true
                };
                Process.Start(startInfo);
            }
            catch (Exception e)
            {
                MessageBox.Show(Resources.FieldError, Resources.ErrorTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
        /// <summary>
        /// Picks a document file and stores its path in DocumentLink, remembering its folder under
        /// a separate registry value.
        /// </summary>
        public void InsertDocumentationLink()
        {
            try{
                OpenFileDialog openFileDialog = new OpenFileDialog { Multiselect = false };
                // Two filter entries: the listed document types first, and all files as the second
                // choice.
                openFileDialog.Filter = "Document Files|*.doc;*.docx;*.html;*.xls;*.xlsx;*.pdf;*.ppt|All Files|*.*";
                string lastSavedDocumentDirectory = Util.Registry.ReadKeyValueFromRegistry("IndboCore", "LastSavedDocumentDirectory");
                if (lastSavedDocumentDirectory != "")
                {
                    openFileDialog.InitialDirectory = lastSavedDocumentDirectory;
                }
                else
                {
                    openFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                }
                if (openFileDialog.ShowDialog() == true)
                {
                    DocumentLink = openFileDialog.FileName;
                    string selectedDir = Path.GetDirectoryName(DocumentLink);
                    // Saves the chosen document's folder so the next document dialog opens there.
                    Util.Registry.WriteKeyToRegistry("IndboCore", "LastSavedDocumentDirectory", selectedDir);
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(Resources.PictureFileError, Resources.ErrorTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
        /// <summary>
        /// True only when an item is selected and its stored document path is not empty.
        /// </summary>
        public bool CanShowDocumentLink => selectedItem != null && selectedItem.DocumentLink != null && selectedItem.DocumentLink != "";
        /// <summary>
        /// Copies the edited document path onto the selected item, then opens the item's value
        /// through the shell, so the stored path and the opened path are the same.
        /// </summary>
        public void ShowDocumentLink()
        {
            try
            {
                selectedItem.DocumentLink = DocumentLink;
                ProcessStartInfo startInfo = new()
                {
                    FileName = selectedItem.DocumentLink,
                    UseShellExecute = true
                };
                Process.Start(startInfo);
            }
            catch (Exception e)
            {
                MessageBox.Show(Resources.FieldError, Resources.ErrorTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
        /// <summary>
        /// True only when an item is selected and its stored first web link is not empty.
        /// </summary>
        public bool CanShowLink => selectedItem != null && selectedItem.Weblink != null && selectedItem.Weblink != "";
        /// <summary>
        /// Copies the edited first web link onto the selected item and opens it with the shell,
        /// which passes URLs to the default browser.
        /// </summary>
        public void ShowLink()
        {
            try
            {
                selectedItem.Weblink = Weblink;
                ProcessStartInfo startInfo = new()
                {
                    FileName = selectedItem.Weblink,
                    UseShellExecute = true
                };
                Process.Start(startInfo);
            }
            catch (Exception e)
            {
                MessageBox.Show(Resources.FieldError, Resources.ErrorTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
        /// <summary>
        /// Same check as CanShowLink, for the second web link.
        /// </summary>
        public bool CanShowLink2 => selectedItem != null && selectedItem.Weblink2 != null && selectedItem.Weblink2 != "";
        /// <summary>
        /// Same as ShowLink, for the second web link.
        /// </summary>
        public void ShowLink2()
        {
            try
            {
                selectedItem.Weblink2 = Weblink2;
                ProcessStartInfo startInfo = new()
                {
                    FileName = selectedItem.Weblink2,
                    UseShellExecute = true
                };
                Process.Start(startInfo);
            }
            catch (Exception e)
            {
                MessageBox.Show(Resources.FieldError, Resources.ErrorTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
        /// <summary>
        /// Same check as CanShowLink, for the third web link.
        /// </summary>
        public bool CanShowLink3 => selectedItem != null && selectedItem.Weblink3 != null && selectedItem.Weblink3 != "";
        /// <summary>
        /// Same as ShowLink, for the third web link; failures show the same field warning.
        /// </summary>
        public void ShowLink3()
        {
            try
            {
                selectedItem.Weblink3 = Weblink3;
                ProcessStartInfo startInfo = new()
                {
                    FileName = selectedItem.Weblink3,
                    UseShellExecute = true
                };
                Process.Start(startInfo);
            }
            catch (Exception e)
            {
                MessageBox.Show(Resources.FieldError, Resources.ErrorTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
    }
}

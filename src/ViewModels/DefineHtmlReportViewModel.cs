/*
 * Holds the on/off choices for which item fields an HTML report shows, and stores each choice as a
 * "True"/"False" string through Registry, passing "IndboCore" and a key of "HtmlReport." plus the
 * property name. On construction, SetShowAll(false) sets the defaults, and LoadReportSettings then
 * replaces each flag with its stored value. It falls back to that default when the entry is
 * missing or is not a boolean. ShowAll is a bulk switch whose setter drives SetShowAll. Save
 * writes every flag back and closes the dialog only if no exception escaped.
 */
using Indbo.Core.Dialog;
using System;
using System.Windows;
using Util;

namespace Indbo.ViewModels
{
    using Indbo.Properties;

    public class DefineHtmlReportViewModel : DialogBaseViewModel
    {
        /// <summary>
        /// Order matters here. ReadReportOption falls back to each property's current value, so
        /// SetShowAll(false) must run first for its defaults to be what an unstored or unreadable
        /// entry yields. It calls SetShowAll directly rather than the ShowAll setter, which leaves
        /// the showAll field to be computed by the load.
        /// </summary>
        public DefineHtmlReportViewModel()
        {
            SetShowAll(false);
            LoadReportSettings();
            DisplayName = Resources.DefineHtmlReportTitle;
        }

        /// <summary>
        /// Each option is read with its own current value as the fallback. The key comes from
        /// nameof, so ShowDate reads "HtmlReport.ShowDate", and renaming a property changes its key
        /// and loses the value stored under the old one.
        /// </summary>
        private void LoadReportSettings()
        {
            ShowNumber = ReadReportOption(
              nameof(ShowNumber),
              ShowNumber);
            ShowDate = ReadReportOption(
              nameof(ShowDate),
              ShowDate);
            ShowSerialNumber = ReadReportOption(
              nameof(ShowSerialNumber),
              ShowSerialNumber);
            ShowGroup = ReadReportOption(
              nameof(ShowGroup),
              ShowGroup);
            ShowLocation = ReadReportOption(
              nameof(ShowLocation),
              ShowLocation);
            ShowSupplier = ReadReportOption(
              nameof(ShowSupplier),
              ShowSupplier);
            ShowName = ReadReportOption(
              nameof(ShowName),
              ShowName);
            ShowDescription = ReadReportOption(
              nameof(ShowDescription),
              ShowDescription);
            ShowNote = ReadReportOption(
              nameof(ShowNote),
              ShowNote);
            ShowProduct = ReadReportOption(
              nameof(ShowProduct),
              ShowProduct);
            ShowPrice = ReadReportOption(
              nameof(ShowPrice),
              ShowPrice);
            ShowPriceToDay = ReadReportOption(
              nameof(ShowPriceToDay),
              ShowPriceToDay);
            ShowModel = ReadReportOption(
              nameof(ShowModel),
              ShowModel);
            ShowPicture = ReadReportOption(
              nameof(ShowPicture),
              ShowPicture);
            ShowPicture2 = ReadReportOption(
              nameof(ShowPicture2),
              ShowPicture2);
            ShowPictureLink = ReadReportOption(
              nameof(ShowPictureLink),
              ShowPictureLink);
            ShowPicture2Link = ReadReportOption(
              nameof(ShowPicture2Link),
              ShowPicture2Link);
            ShowLink = ReadReportOption(
              nameof(ShowLink),
              ShowLink);
            ShowLink2 = ReadReportOption(
              nameof(ShowLink2),
              ShowLink2);
            ShowLink3 = ReadReportOption(
              nameof(ShowLink3),
              ShowLink3);
            ShowNumberOfItems = ReadReportOption(
              nameof(ShowNumberOfItems),
              ShowNumberOfItems);

            // Assigned to the field, not through ShowAll, because the setter would call SetShowAll
            // and overwrite the values just loaded. It is true only when all 21 options are on.
            // With defaults alone it is false, since 12 of them default to off.
            showAll = ShowNumber &&
              ShowDate &&
              ShowSerialNumber &&
              ShowGroup &&
              ShowLocation &&
              ShowSupplier &&
              ShowName &&
              ShowDescription &&
              ShowNote &&
              ShowProduct &&
              ShowPrice &&
              ShowPriceToDay &&
              ShowModel &&
              ShowPicture &&
              ShowPicture2 &&
              ShowPictureLink &&
              ShowPicture2Link &&
              ShowLink &&
              ShowLink2 &&
              ShowLink3 &&
              ShowNumberOfItems;

            // Raised by hand because the field assignment above bypassed the setter, so bound
            // views refresh the bulk checkbox.
            NotifyOfPropertyChange(() => ShowAll);
        }

        /// <summary>
        /// Writes all 21 options in turn with the same keys LoadReportSettings reads. If a write
        /// throws partway, the earlier writes are not undone here, and the exception reaches Save.
        /// </summary>
        private void SaveReportSettings()
        {
            WriteReportOption(
              nameof(ShowNumber),
              ShowNumber);
            WriteReportOption(
              nameof(ShowDate),
              ShowDate);
            WriteReportOption(
              nameof(ShowSerialNumber),
              ShowSerialNumber);
            WriteReportOption(
              nameof(ShowGroup),
              ShowGroup);
            WriteReportOption(
              nameof(ShowLocation),
              ShowLocation);
            WriteReportOption(
              nameof(ShowSupplier),
              ShowSupplier);
            WriteReportOption(
              nameof(ShowName),
              ShowName);
            WriteReportOption(
              nameof(ShowDescription),
              ShowDescription);
            WriteReportOption(
              nameof(ShowNote),
              ShowNote);
            WriteReportOption(
              nameof(ShowProduct),
              ShowProduct);
            WriteReportOption(
              nameof(ShowPrice),
              ShowPrice);
            WriteReportOption(
              nameof(ShowPriceToDay),
              ShowPriceToDay);
            WriteReportOption(
              nameof(ShowModel),
              ShowModel);
            WriteReportOption(
              nameof(ShowPicture),
              ShowPicture);
            WriteReportOption(
              nameof(ShowPicture2),
              ShowPicture2);
            WriteReportOption(
              nameof(ShowPictureLink),
              ShowPictureLink);
            WriteReportOption(
              nameof(ShowPicture2Link),
              ShowPicture2Link);
            WriteReportOption(
              nameof(ShowLink),
              ShowLink);
            WriteReportOption(
              nameof(ShowLink2),
              ShowLink2);
            WriteReportOption(
              nameof(ShowLink3),
              ShowLink3);
            WriteReportOption(
              nameof(ShowNumberOfItems),
              ShowNumberOfItems);
        }

        /// <summary>
        /// bool.TryParse accepts "True" or "False" in any letter case, with surrounding whitespace,
        /// and fails on null. A missing entry or any other text, such as "1", therefore returns
        /// defaultValue.
        /// </summary>
        private static bool ReadReportOption(
          string optionName,
          bool defaultValue)
        {
            string? optionValue = Registry.ReadKeyValueFromRegistry(
              "IndboCore",
              "HtmlReport." + optionName);
            return !bool.TryParse(optionValue, out bool parsedValue)
              ? defaultValue
              : parsedValue;
        }

        private static void WriteReportOption(
          string optionName,
          bool value)
        {
            // bool.ToString gives "True" or "False", which ReadReportOption parses back. The
            // call's return value is discarded, so Save sees only exceptions.
            _ = Registry.WriteKeyToRegistry(
              "IndboCore",
              "HtmlReport." + optionName,
              value.ToString());
        }

        /// <summary>
        /// Backing field for the bulk switch. It is set only by LoadReportSettings and the ShowAll
        /// setter and is not recomputed when a single option changes.
        /// </summary>
        bool showAll;
        public bool ShowAll
        {
            get { return showAll; }
            // Unchecking does not clear every option: SetShowAll(false) restores the default
            // subset of 9 enabled fields. The ShowAll notification is raised after the options
            // have changed.
            set
            {
                showAll = value;
                SetShowAll(value);
                NotifyOfPropertyChange(() => ShowAll);
            }
        }

        /// <summary>
        /// Each assignment goes through its property setter, so every option raises its own change
        /// notification.
        /// </summary>
        private void SetShowAll(bool enableAll)
        {
            if (enableAll)
            {
                ShowNumber = true;
                ShowDate = true;
                ShowName = true;
                ShowDescription = true;
                ShowSerialNumber = true;
                ShowNote = true;
                ShowModel = true;
                ShowProduct = true;
                ShowPrice = true;
                ShowPriceToDay = true;
                ShowGroup = true;
                ShowLocation = true;
                ShowSupplier = true;
                ShowNumberOfItems = true;
                ShowLink = true;
                ShowLink2 = true;
                ShowLink3 = true;
                ShowPicture = true;
                ShowPictureLink = true;
                ShowPicture2 = true;
                ShowPicture2Link = true;
            }
            else
            {
                // Defaults: Date, Name, Description, Note, Product, Price, Supplier, Picture and
                // Picture2 on, the other 12 off. These are also the fallbacks for options not yet
                // stored.
                ShowNumber = false;
                ShowDate = true;
                ShowSerialNumber = false;
                ShowName = true;
                ShowDescription = true;
                ShowNote = true;
                ShowModel = false;
                ShowProduct = true;
                ShowPrice = true;
                ShowPriceToDay = false;
                ShowGroup = false;
                ShowLocation = false;
                ShowSupplier = true;
                ShowNumberOfItems = false;
                ShowLink = false;
                ShowLink2 = false;
                ShowLink3 = false;
                ShowPicture = true;
                ShowPictureLink = false;
                ShowPicture2 = true;
                ShowPicture2Link = false;
            }
        }

        /// <summary>
        /// Always true, so any combination of options, even all off, can be saved.
        /// </summary>
        public bool CanSave
        {
            get { return true; }
        }

        /// <summary>
        /// On any exception the message is shown and the method returns before closing, so the
        /// dialog stays open with the user's choices intact. On success it requests closing with a
        /// true result and does not await the returned task.
        /// </summary>
        public void Save()
        {
            try
            {
                SaveReportSettings();
            }
            catch (Exception e)
            {
                _ = MessageBox.Show(
                  "Could not save report settings to the Windows registry: " + e.Message,
                  Resources.ErrorTitle,
                  MessageBoxButton.OK,
                  MessageBoxImage.Error);
                return;
            }
            _ = TryCloseAsync(true);
        }

        bool showNumber;
        /// <summary>
        /// Every option property follows this pattern: the setter stores the value and raises a
        /// change notification on each set, even when the value is unchanged.
        /// </summary>
        public bool ShowNumber
        {
            get { return showNumber; }
            set
            {
                showNumber = value;
                NotifyOfPropertyChange(() => ShowNumber);
            }
        }

        bool showDate;
        public bool ShowDate
        {
            get { return showDate; }
            set
            {
                showDate = value;
                NotifyOfPropertyChange(() => ShowDate);
            }
        }

        bool showSerialNumber;
        public bool ShowSerialNumber
        {
            get { return showSerialNumber; }
            set
            {
                showSerialNumber = value;
                NotifyOfPropertyChange(() => ShowSerialNumber);
            }
        }

        bool showGroup;
        public bool ShowGroup
        {
            get { return showGroup; }
            set
            {
                showGroup = value;
                NotifyOfPropertyChange(() => ShowGroup);
            }
        }

        bool showLocation;
        public bool ShowLocation
        {
            get { return showLocation; }
            set
            {
                showLocation = value;
                NotifyOfPropertyChange(() => ShowLocation);
            }
        }

        bool showSupplier;
        public bool ShowSupplier
        {
            get { return showSupplier; }
            set
            {
                showSupplier = value;
                NotifyOfPropertyChange(() => ShowSupplier);
            }
        }

        bool showName;
        public bool ShowName
        {
            get { return showName; }
            set
            {
                showName = value;
                NotifyOfPropertyChange(() => ShowName);
            }
        }

        bool showDescription;
        public bool ShowDescription
        {
            get { return showDescription; }
            set
            {
                showDescription = value;
                NotifyOfPropertyChange(() => ShowDescription);
            }
        }

        bool showNote;
        public bool ShowNote
        {
            get { return showNote; }
            set
            {
                showNote = value;
                NotifyOfPropertyChange(() => ShowNote);
            }
        }

        bool showProduct;
        public bool ShowProduct
        {
            get { return showProduct; }
            set
            {
                showProduct = value;
                NotifyOfPropertyChange(() => ShowProduct);
            }
        }

        bool showPrice;
        public bool ShowPrice
        {
            get { return showPrice; }
            set
            {
                showPrice = value;
                NotifyOfPropertyChange(() => ShowPrice);
            }
        }

        /// <summary>
        /// The field is spelled showPriceToday, while the property, and so the registry key, is
        /// ShowPriceToDay.
        /// </summary>
        bool showPriceToday;
        public bool ShowPriceToDay
        {
            get { return showPriceToday; }
            set
            {
                showPriceToday = value;
                NotifyOfPropertyChange(() => ShowPriceToDay);
            }
        }

        bool showModel;
        public bool ShowModel
        {
            get { return showModel; }
            set
            {
                showModel = value;
                NotifyOfPropertyChange(() => ShowModel);
            }
        }

        bool showPicture;
        public bool ShowPicture
        {
            get { return showPicture; }
            set
            {
                showPicture = value;
                NotifyOfPropertyChange(() => ShowPicture);
            }
        }

        bool showPicture2;
        public bool ShowPicture2
        {
            get { return showPicture2; }
            set
            {
                showPicture2 = value;
                NotifyOfPropertyChange(() => ShowPicture2);
            }
        }

        bool showPictureLink;
        public bool ShowPictureLink
        {
            get { return showPictureLink; }
            set
            {
                showPictureLink = value;
                NotifyOfPropertyChange(() => ShowPictureLink);
            }
        }

        bool showPicture2Link;
        public bool ShowPicture2Link
        {
            get { return showPicture2Link; }
            set
            {
                showPicture2Link = value;
                NotifyOfPropertyChange(() => ShowPicture2Link);
            }
        }

        bool showLink;
        public bool ShowLink
        {
            get { return showLink; }
            set
            {
                showLink = value;
                NotifyOfPropertyChange(() => ShowLink);
            }
        }

        bool showLink2;
        public bool ShowLink2
        {
            get { return showLink2; }
            set
            {
                showLink2 = value;
                NotifyOfPropertyChange(() => ShowLink2);
            }
        }

        bool showLink3;
        public bool ShowLink3
        {
            get { return showLink3; }
            set
            {
                showLink3 = value;
                NotifyOfPropertyChange(() => ShowLink3);
            }
        }

        bool showNumberOfItems;
        public bool ShowNumberOfItems
        {
            get { return showNumberOfItems; }
            set
            {
                showNumberOfItems = value;
                NotifyOfPropertyChange(() => ShowNumberOfItems);
                // Only this option also notifies CanSave, whose getter returns true regardless.
                NotifyOfPropertyChange(() => CanSave);
            }
        }

    }
}

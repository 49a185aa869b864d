/*
 * Lets the user edit the locations as one block of text, one location per line, and passes it back
 * to the location manager. The text is loaded once, in the constructor, so it is not refreshed if
 * the same instance is shown again. Save hands the text to the manager synchronously, publishes a
 * LocationsUpdatedEventInfo through the event aggregator and closes. Any exception shows its
 * message and keeps the dialog open.
 */
using Caliburn.Micro;
using Indbo.BLL.LocationManager;
using Indbo.Core.Dialog;
using Indbo.Models;
using System;
using System.Threading.Tasks;
using System.Windows;

namespace Indbo.ViewModels
{
    using Indbo.Properties;

    public class EditLocationsViewModel
      : DialogBaseViewModel
    {
        ILocationManager locationManager;

        public IEventAggregator eventAggregator;

        public EditLocationsViewModel(
          ILocationManager locationManager,
          IEventAggregator eventAggregator)
        {
            ShowCloseButton = false;
            DisplayName = Resources.EditLocationsGroupName;
            this.locationManager = locationManager;
            this.eventAggregator = eventAggregator;

            // textToEdit starts null, and appending to a null string yields just the appended
            // text, so the first location needs no seed. With a null or empty list, TextToEdit
            // stays null and CanSaveItem is false. A load failure is shown in a plain message box,
            // and construction still completes.
            try
            {
                var locations = locationManager.GetLocationsAsList();
                if (locations != null &&
                    locations.Count > 0)
                    locations.ForEach(
                      text =>
                      {
                          TextToEdit += text;
                          TextToEdit += Environment.NewLine;
                      });
            }
            catch (Exception ex)
            {
                _ = MessageBox.Show(ex.Message);
            }
        }

        string? textToEdit;
        public string? TextToEdit
        {
            get { return textToEdit; }
            set
            {
                textToEdit = value;
                NotifyOfPropertyChange(() => TextToEdit);
                NotifyOfPropertyChange(() => CanSaveItem);
            }
        }

        public bool CanSaveItem
        {
            get
            {
                return !String.IsNullOrWhiteSpace(TextToEdit);
            }
        }

        public async Task Save()
        {
            try
            {
                // Runs before publishing, so the update message goes out only after the manager
                // accepted the text without throwing.
                SaveLocationsToFile();

                LocationsUpdated();

                await TryCloseAsync();
            }
            catch (Exception ex)
            {
                _ = MessageBox.Show(
                  ex.Message,
                  Resources.ErrorTitle,
                  MessageBoxButton.OK,
                  MessageBoxImage.Error);
            }
        }

        private void LocationsUpdated()
        {
            LocationsUpdatedEventInfo message = new()
            {
                Message = Resources.StatusBarMessageLocationsUpdated
            };

            // Not awaited, so Save closes once the call returns.
            _ = eventAggregator.PublishOnCurrentThreadAsync(message);
        }

        private void SaveLocationsToFile()
        {
            locationManager.SaveLocationsToFile(TextToEdit);
        }

    }
}

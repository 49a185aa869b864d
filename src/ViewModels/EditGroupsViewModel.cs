/*
 * Lets the user edit the list of groups as one block of text, one group per line, and hands it
 * back to the group manager. Each activation reloads the text from the manager. Save stores it
 * asynchronously, publishes a GroupsUpdatedEventInfo through the event aggregator and closes the
 * dialog. A failure at any of these steps shows its message and leaves the dialog open.
 */
using Caliburn.Micro;
using Indbo.BLL.GroupManager;
using Indbo.Core.Dialog;
using Indbo.Models;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace Indbo.ViewModels
{
    using Indbo.Properties;

    public class EditGroupsViewModel : DialogBaseViewModel
    {
        IGroupManager groupManager;

        public IEventAggregator eventAggregator;

        public EditGroupsViewModel(
          IGroupManager groupManager,
          IEventAggregator eventAggregator)
        {
            ShowCloseButton = false;
            DisplayName = Resources.EditGrouspName;
            this.groupManager = groupManager;
            this.eventAggregator = eventAggregator;
        }
        /// <summary>
        /// Runs after base activation on every activation, so reopening the dialog discards unsaved
        /// edits.
        /// </summary>
        protected override async Task OnActivatedAsync(CancellationToken cancellationToken)
        {
            await base.OnActivatedAsync(cancellationToken);

            LoadGroups();
        }

        /// <summary>
        /// Starts from an empty string and appends each group followed by Environment.NewLine, so
        /// ["Tools", "Books"] gives "Tools\r\nBooks\r\n" on Windows. Each append goes through the
        /// setter. A null list leaves the text empty, which makes CanSaveItem false.
        /// </summary>
        private void LoadGroups()
        {
            List<string>? groups = groupManager.GetGroupsAsList();

            TextToEdit = string.Empty;

            if (groups != null)
                groups.ForEach(text => TextToEdit += text + Environment.NewLine);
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
                return !String.IsNullOrWhiteSpace(
                  TextToEdit);
            }
        }

        public async Task Save()
        {
            try
            {
                // Publishing and closing happen only after the save completes without throwing.
                await groupManager.SaveGroupsAsync(
                  TextToEdit);

                GroupsUpdated();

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

        private void GroupsUpdated()
        {
            GroupsUpdatedEventInfo message = new()
            {
                Message = Resources.StatusBarMessageGroupsUpdated
            };

            // The publish task is not awaited, so Save goes on to close once the call returns.
            _ = eventAggregator.PublishOnCurrentThreadAsync(message);
        }
    }
}

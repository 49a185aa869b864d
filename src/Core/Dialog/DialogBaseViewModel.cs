using Caliburn.Micro;
using Indbo.Core.Dialog;
using System.Windows;

namespace Indbo.Core.Dialog
{
    /// <summary>
    /// Base for Caliburn.Micro dialogs: button visibility flags and default Apply, Cancel and Close
    /// behaviour.
    /// </summary>
    public class DialogBaseViewModel : Screen, IDialogBaseViewModel
    {
        #region Members
        private bool showCloseButton = true;
        private bool showOkCancelButtons;
        #endregion

        #region Properties
        /// <summary>
        ///     Gets or sets a value indicating if the close button should be visible.
        /// </summary>
        public bool ShowCloseButton
        {
            get { return showCloseButton; }
            set
            {
                // Unchanged values raise no change notification.
                if (value == showCloseButton)
                {
                    return;
                }

                showCloseButton = value;
                NotifyOfPropertyChange(() => ShowCloseButton);
            }
        }

        /// <summary>
        ///     Gets or sets a value indicating if the Ok and Cancel buttons should be visible.
        /// </summary>
        public bool ShowOkCancelButtons
        {
            get { return showOkCancelButtons; }
            set
            {
                // Skips notification when the value is unchanged.
                if (value == showOkCancelButtons)
                {
                    return;
                }

                showOkCancelButtons = value;
                NotifyOfPropertyChange(() => ShowOkCancelButtons);
            }
        }
        #endregion

        #region Command methods
        /// <summary>
        ///     Applies the dialog's changes; the base implementation does nothing.
        /// </summary>
        public virtual void Apply()
        {
        }

        /// <summary>
        ///     Determines whether the dialog can be closed by using the Apply method.
        /// </summary>
        public virtual bool CanApply
        {
            get { return true; }
        }

        /// <summary>
        ///     Closes the dialog and cancels the changes to the data.
        /// </summary>
        public virtual void Cancel()
        {
            // Cancel only closes; nothing is rolled back here.
            this.Close();
        }

        /// <summary>
        ///     Determines whether the dialog can be closed by using the Cancel method.
        /// </summary>
        public virtual bool CanCancel
        {
            get { return true; }
        }
        #endregion
        #region Methods

        /// <summary>
        ///     Closes the dialog.
        /// </summary>
        public void Close()
        {
            // Nothing happens when the view is not a Window, such as before it is attached.
            var window = GetView() as Window;
            if (window != null)
            {
                window.Close();
            }
        }

        #endregion

    }
}

using System.Windows;
using Indbo.Core.Dialog;
namespace Indbo.Core.Dialog.InputTextDialog.ViewModels
{
    /// <summary>
    /// Dialog asking for one line of text; the entered text is read back from TextInField.
    /// </summary>
    public class InputTextDialogViewModel : DialogBaseViewModel, IInputTextDialogViewModel
    {
        #region Constructor
        /// <summary>
        ///     Instantiates a new instance of <see cref="InputTextDialogViewModel" />.
        /// </summary>
        public InputTextDialogViewModel()
        {
            TextLabel = "DummyText";
            Title    = "Get Text";
            ShowCloseButton = false;
        }
        #endregion

        #region Properties

        public string TextLabel { get; set; }

        /// <summary>
        ///     Gets or sets the text to be displayed.
        /// </summary>
        public string TextInField { get; set; }
        #endregion
        /// <summary>
        ///     Gets or sets the title of the message dialog.
        /// </summary>
        public string Title
        {
            // Title is another name for DisplayName, so setting either changes both.
            get { return DisplayName; }
            set { DisplayName = value; }
        }
    }
}

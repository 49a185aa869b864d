/*
 * Code-behind for the input dialog view: it loads the XAML markup in its constructor and holds the
 * dialog view model as a settable property.
 */
using Indbo.Core.Dialog;

namespace Indbo.Views.Dialogs
{
    public partial class InputDialogView
    {
        public InputDialogView()
        {
            this.InitializeComponent();

        }

        public IDialogBaseViewModel Dialog { get; set; }
    }
}

/*
 * Minimal dialog contract: whether a close button is shown, and a way to close the dialog.
 */
namespace Indbo.Core.Dialog
{
    public interface IDialogBaseViewModel
    {
        bool ShowCloseButton { get; set; }
        void Close();
    }
}

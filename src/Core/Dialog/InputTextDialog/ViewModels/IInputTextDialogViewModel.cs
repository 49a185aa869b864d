/*
 * Text an input dialog shows and edits: its title, its field label and the entered text.
 */
namespace Indbo.Core.Dialog.InputTextDialog.ViewModels
{
    public interface IInputTextDialogViewModel
    {
        string TextLabel { get; set; }
        string TextInField { get; set; }
        string Title { get; set; }
    }
}

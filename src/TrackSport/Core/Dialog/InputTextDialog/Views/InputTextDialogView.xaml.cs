using System.Windows.Controls;

namespace TrackSport.Core.Dialog.InputTextDialog.Views;

/// <summary>
/// Interaction logic for InputTextDialogView.xaml
/// </summary>
public partial class InputTextDialogView : UserControl
{
    /// <summary>
    /// Loads the layout that holds the label, the input box and the Ok and Annuller buttons.
    /// </summary>
    public InputTextDialogView()
    {
        InitializeComponent();
    }
}

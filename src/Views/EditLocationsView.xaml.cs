using System.Windows.Controls;

namespace Indbo.Views;

/// <summary>
/// Interaction logic for EditLocationsView.xaml
/// </summary>
public partial class EditLocationsView : UserControl
{
    /// <summary>
    /// The text box and the Gem and Annuller buttons bind by name to the view model.
    /// </summary>
    public EditLocationsView()
    {
        InitializeComponent();
    }
}

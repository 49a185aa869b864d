using System.Windows.Controls;

namespace Indbo.Views;

/// <summary>
/// Interaction logic for EditGroupsView.xaml
/// </summary>
public partial class EditGroupsView : UserControl
{
    /// <summary>
    /// The text box and the Gem and Annuller buttons bind by name to the view model.
    /// </summary>
    public EditGroupsView()
    {
        InitializeComponent();
    }
}

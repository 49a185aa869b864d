// Stand-in for the maker's licence dialog view (Core.WpfUtil, not served).
using System.Windows.Controls;

namespace Core.WpfUtil.Views;

public partial class LicenseEditView : UserControl
{
    public LicenseEditView()
    {
        InitializeComponent();
    }
}

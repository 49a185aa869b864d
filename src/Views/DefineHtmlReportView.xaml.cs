using System.Windows.Controls;

namespace Indbo.Views;

/// <summary>
/// Interaction logic for DefineHtmlReportView.xaml
/// </summary>
public partial class DefineHtmlReportView : UserControl
{
    /// <summary>
    /// The Alle box and one box per report column bind by name to the view model.
    /// </summary>
    public DefineHtmlReportView()
    {
        InitializeComponent();
    }
}

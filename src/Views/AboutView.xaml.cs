/*
 * Code-behind for the About view, which opens clicked hyperlinks outside the app.
 */
using System.Diagnostics;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace Indbo.Views;

/// <summary>
/// AboutView.xaml code behind
/// </summary>
public partial class AboutView : UserControl
{
    public AboutView()
    {
        InitializeComponent();
    }

    private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
    {
        // With UseShellExecute, the operating system opens the URI in its default handler instead
        // of trying to run it as an executable.
        Process.Start(new ProcessStartInfo { FileName = e.Uri.AbsoluteUri, UseShellExecute = true });
    }
}

using System.Windows;

namespace Indbo.Views
{
    /// <summary>
    /// Interaction logic for ShellView.xaml
    /// </summary>
    public partial class ShellView : Window   
    {

        public ShellView()
        {
            
            // Caliburn.Micro fills the ContentControls by their names.
            InitializeComponent();

            
        }
    }    
    
}

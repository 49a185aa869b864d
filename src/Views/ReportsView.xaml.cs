using System;
using System.Windows;
using System.Windows.Controls;
using System.Printing;
using System.Windows.Media;
using System.Media;


namespace Indbo.Views
{
	/// <summary>
	/// Interaction with ReportsView.xaml
	/// Encapsulate the dialog based views/screens
	/// </summary>
	public partial class ReportsView : System.Windows.Controls.UserControl
	{
		public ReportsView()
		{
			InitializeComponent();
		}
		/// <summary>
		/// This prints the whole report view, scaled uniformly to fit one page.
		/// </summary>
		private void Print(object sender, RoutedEventArgs e)
        {
            PrintDialog printDlg = new PrintDialog();      
            // The view is only touched if the user confirms the dialog.
            if (printDlg.ShowDialog() == true)
            {
				// Save orignalTransform
				System.Windows.Media.Transform originalTransform = this.LayoutTransform;
   				// Save orignalBackground and set new Background.
				System.Windows.Media.Brush originalBackground;
				originalBackground = this.Background;
   				// A white background is set so the page does not print the screen background.
   				this.Background = Brushes.White;
                // Get Printer capabilities.
                System.Printing.PrintCapabilities capabilities = printDlg.PrintQueue.GetPrintCapabilities(printDlg.PrintTicket);
				//get scale of the print wrt to screen of WPF visual
				double scale = Math.Min(capabilities.PageImageableArea.ExtentWidth/this.ActualWidth,capabilities.PageImageableArea.ExtentHeight / this.ActualHeight);            
           
				//Scale the the Grid visual to fir the page size.
				this.LayoutTransform = new ScaleTransform(scale,scale);

				//Get the Size of the printer Page
                Size pageSize = new Size(capabilities.PageImageableArea.ExtentWidth, capabilities.PageImageableArea.ExtentHeight);
            
				//Update the layout of the visual to the printer page size.
				this.Measure(pageSize);

				//Position the Visual on to printer page size.
				this.Arrange(new Rect(new Point(capabilities.PageImageableArea.OriginWidth, capabilities.PageImageableArea.OriginHeight), pageSize));

				// Print the Visual
				printDlg.PrintVisual(this, "Indbo Print...");
				// Restore Orientation.
                this.LayoutTransform = originalTransform;
				// The background is restored only after PrintVisual, because printing uses the
				// current visual state.
				this.Background = originalBackground;

				// Refresh constraints to allow resizing
				this.UpdateLayout();               

            }     
        }
	}
}

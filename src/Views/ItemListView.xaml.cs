using System;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows;
using System.Globalization;
using System.Printing;



namespace Indbo.Views
{
    /// <summary>
    /// Interaction with ItemListView.xaml
    /// </summary>
    public partial class ItemListView : UserControl 
    {
    
	    public ItemListView ()
		{
		                              		     
            // This lets bindings in the grid format numbers and dates in the user's current
            // culture instead of the en-US default.
            Language = System.Windows.Markup.XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag);
		    this.InitializeComponent();
		}



private void PrintItems(object sender, RoutedEventArgs e)
        {
            PrintDialog printDlg = new PrintDialog();
			// This lets the user pick a page range in the dialog.
			printDlg.UserPageRangeEnabled = true;
			
			// Nothing is changed if the dialog is cancelled.
			if (printDlg.ShowDialog() == true)
            {
				// Save the current settings of the control to restore them at the end of printing.
				System.Windows.Media.Transform originalTransform;
				System.Windows.Media.Brush originalBackground, originalForeground, originalRowBackground,originalAlternatingRowBackground;
				// The scale fits the whole view onto one page, keeping its aspect ratio. For
				// example, a 700x1000 imageable area and a 1400x800 view give min(0.5, 1.25) =
				// 0.5.
				SaveOldSettings(Items, out originalBackground, out originalForeground, out originalRowBackground, out originalAlternatingRowBackground, out originalTransform);
				
                // Get Printer capabilities.
                PrintCapabilities printCapabilities = printDlg.PrintQueue.GetPrintCapabilities(printDlg.PrintTicket);
				//Calculate scale of the print wrt to screen of WPF visual
				double scale = Math.Min(printCapabilities.PageImageableArea.ExtentWidth/this.ActualWidth,printCapabilities.PageImageableArea.ExtentHeight / this.ActualHeight);            
           
				//Scale the the control to fit the page size.
				Items.LayoutTransform = new ScaleTransform(scale,scale);

				//Get the Size of the printer Page
                Size pageSize = new Size(printCapabilities.PageImageableArea.ExtentWidth, printCapabilities.PageImageableArea.ExtentHeight);
            
				//Update the layout of the visual to the printer page size.
				Items.Measure(pageSize);

				//Position the Visual on to printer page size.
				Items.Arrange(new Rect(new System.Windows.Point(printCapabilities.PageImageableArea.OriginWidth, printCapabilities.PageImageableArea.OriginHeight), pageSize));

				// Print the list.
				printDlg.PrintVisual(Items, "Print list...");

				// Restore Orientation and background.
				RestoreSettings(Items, originalBackground, originalForeground, originalRowBackground, originalAlternatingRowBackground, originalTransform);
            }     
        }
		
		/// <summary>
		/// Saves the current visual settings of the given control
		/// </summary>
		/// <param name="originalBackground"></param>
		/// <param name="originalForeground"></param>
		/// <param name="originalRowBackground"></param>
		/// <param name="originalAlternatingRowBackground"></param>
		/// <param name="originalScale"></param>
		private void SaveOldSettings(DataGrid control, out Brush originalBackground, out Brush originalForeground
		                             , out Brush originalRowBackground, out Brush originalAlternatingRowBackground
		                             , out System.Windows.Media.Transform originalScale)
		{
			// Save orignalTransform
			originalScale = control.LayoutTransform;
			
			// Save origninal Background
			originalBackground = control.Background;
			// The row brushes are captured together with the grid colours so they can be passed
			// back after printing.
			originalRowBackground = control.RowBackground;
			
			// Save origninal Foreground
			originalForeground = control.Foreground;
			originalAlternatingRowBackground = control.AlternatingRowBackground;

			// Assign printing colors and Background.
			control.Background = Brushes.White;
			// Black on white keeps the text readable on paper whatever the screen theme is.
			control.Foreground = Brushes.Black;

			// Refresh constraints to allow correct layout
			control.UpdateLayout();
		}
		
		/// <summary>
		/// Restores the known visual settings of the given control
		/// </summary>
		/// <param name="originalBackground"></param>
		/// <param name="originalForeground"></param>
		/// <param name="originalRowBackground"></param>
		/// <param name="originalAlternatingRowBackground"></param>
		/// <param name="originalScale"></param>
		private void RestoreSettings(DataGrid control, Brush originalBackground, Brush originalForeground
		                             , Brush originalRowBackground, Brush originalAlternatingRowBackground
		                             , System.Windows.Media.Transform originalScale)
			{
				// The transform is reset first, so the UpdateLayout below lays the grid out again
				// at screen scale.
				control.LayoutTransform = originalScale;
				control.Background = originalBackground;
				control.Foreground = originalForeground;

				// Refresh constraints to allow resizing
				control.UpdateLayout();
			}
    } 
    
}

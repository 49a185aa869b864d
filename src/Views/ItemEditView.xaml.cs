using System;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Globalization;

namespace Indbo.Views
{
	/// <summary>
	/// Interaction with ItemEditView.xaml
	/// Encapsulate the dialog based views/screens
	/// </summary>
	public partial class ItemEditView : System.Windows.Controls.UserControl
	{
		private const string DialogWidthKey = "ItemEditDialog.Width";
		private const string DialogHeightKey = "ItemEditDialog.Height";
		private Window? dialogWindow;

		public ItemEditView()
		{
			InitializeComponent();
			Loaded += ItemEditView_Loaded;
		}

		private void ItemEditView_Loaded(object sender, RoutedEventArgs e)
		{
			var window = Window.GetWindow(this);

			// Loaded can fire again when the view is re-added to the same window, so the size is
			// only set up once per window.
			if (window == null || dialogWindow == window)
				return;

			dialogWindow = window;

			// These are the sizes WPF computed from SizeToContent; they are read before switching
			// to Manual so the window keeps that size.
			var contentWidth = window.ActualWidth;
			var contentHeight = window.ActualHeight;

			// Width and Height only take effect once SizeToContent is Manual. Otherwise the window
			// would keep sizing itself to its content and ignore saved values.
			window.SizeToContent = SizeToContent.Manual;
			window.Width = contentWidth;
			window.Height = contentHeight;

			// A saved size replaces the content size only if it parses as a finite positive
			// number; otherwise the content size stays.
			if (TryReadDialogSize(DialogWidthKey, out var savedWidth))
				window.Width = savedWidth;

			if (TryReadDialogSize(DialogHeightKey, out var savedHeight))
				window.Height = savedHeight;

			// The size is saved once, when the dialog closes.
			window.Closed += SaveDialogSize;
		}

		/// <summary>
		/// Values are stored as invariant-culture text, so "812.5" parses the same under any
		/// regional settings. Zero, negative, NaN or infinite values count as missing.
		/// </summary>
		private static bool TryReadDialogSize(string key, out double size)
		{
			return double.TryParse(Util.Registry.ReadKeyValueFromRegistry("IndboCore", key), NumberStyles.Float, CultureInfo.InvariantCulture, out size)
				&& double.IsFinite(size)
				&& size > 0;
		}

		private void SaveDialogSize(object? sender, System.EventArgs e)
		{
			if (sender is not Window window)
				return;

			// When maximized or minimized, RestoreBounds gives the normal-state size, so the next
			// session does not open at full-screen or minimized size.
			var size = window.WindowState == WindowState.Normal
				? new Size(window.ActualWidth, window.ActualHeight)
				: window.RestoreBounds.Size;

			// The registry is left unchanged when the size is not usable.
			if (!double.IsFinite(size.Width)
				|| !double.IsFinite(size.Height)
				|| size.Width <= 0
				|| size.Height <= 0)
			{
				return;
			}

			// The "R" format round-trips the double exactly, and the invariant culture matches the
			// parse in TryReadDialogSize.
			Util.Registry.WriteKeyToRegistry("IndboCore", DialogWidthKey, size.Width.ToString("R", CultureInfo.InvariantCulture));
			Util.Registry.WriteKeyToRegistry("IndboCore", DialogHeightKey, size.Height.ToString("R", CultureInfo.InvariantCulture));
		}

	    private void Print(object sender, RoutedEventArgs e)
        {
            PrintDialog printDlg = new PrintDialog();      
            
            if (printDlg.ShowDialog() == true)
            {
				// Save orignalTransform
				System.Windows.Media.Transform originalTransform = LayoutTransform;
   				// Save orignalBackground and set new Background.
				System.Windows.Media.Brush originalBackground;
				// The old background is restored after printing so the on-screen look is
				// unchanged.
				originalBackground = Background;
   				Background = Brushes.White;
                // Get Printer capabilities.
                PrintCapabilities capabilities = printDlg.PrintQueue.GetPrintCapabilities(printDlg.PrintTicket);
				//get scale of the print wrt to screen of WPF visual
				double scale = Math.Min(capabilities.PageImageableArea.ExtentWidth/this.ActualWidth,capabilities.PageImageableArea.ExtentHeight / this.ActualHeight);            
           
				//Scale the the Grid visual to fir the page size.
				this.LayoutTransform = new ScaleTransform(scale,scale);

				//Get the Size of the printer Page
                Size pageSize = new Size(capabilities.PageImageableArea.ExtentWidth, capabilities.PageImageableArea.ExtentHeight);
            
				//Update the layout of the visual to the printer page size.
				this.Measure(pageSize);

				//Position the Visual on to printer page size.
				this.Arrange(new Rect(new System.Windows.Point(capabilities.PageImageableArea.OriginWidth, capabilities.PageImageableArea.OriginHeight), pageSize));

				// Print the Visual
				printDlg.PrintVisual(this, "Indbo Print...");
				// Restore Orientation.
                LayoutTransform = originalTransform;
				// This must come after PrintVisual, because the print is taken from the visual as
				// it is laid out at that moment.
				Background = originalBackground;
				// Refresh constraints to allow resizing
				this.UpdateLayout();               
            }     
        }
    }
}

using System.Windows;
using System.Windows.Controls;

namespace Indbo.Views
{
	/// <summary>
	/// Interaction with ToolbarView.xaml
	/// </summary>
	public partial class ToolbarView : UserControl
	{
		public ToolbarView()
		{
			// Each button binds by name to a view model action.
			InitializeComponent();
		}
    }
}

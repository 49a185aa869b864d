using System.Windows.Controls;

namespace Indbo.Views
{
	/// <summary>
	/// Interaction with StatusbarView.xaml
	/// </summary>
	public partial class StatusbarView : UserControl
	{
		public StatusbarView()
		{
			// The TextBlocks are bound by their names.
			InitializeComponent();
		}
	}
}

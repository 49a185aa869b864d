using Indbo.Core.Dialog;

namespace Indbo.ViewModels
{
	/// <summary>
	/// View model of the about dialog.
	/// </summary>
    public class AboutViewModel : DialogBaseViewModel
    {
        public AboutViewModel()
		{	
			// The about dialog has no close button.
			ShowCloseButton = false;
			// The title comes from resources so it follows the UI language.
			DisplayName = Indbo.Properties.Resources.AboutTitle;
		}
        
        
    }
	
}

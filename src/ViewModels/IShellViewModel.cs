/*
 * Shell view model contract with a single operation that shows a file name in the title.
 */
using System.Windows;

namespace Indbo.ViewModels
{
    public interface IShellViewModel
    {
        void ShowFileNameInTitle(string fileName);
    }
}

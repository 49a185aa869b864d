// Stand-in for WPF's System.Windows.MessageBox, compiled into the test build only (WPF does not run
// here): it writes the message to standard output and answers OK.
namespace System.Windows;

public enum MessageBoxButton { OK }

public enum MessageBoxImage { None, Warning, Information }

public enum MessageBoxResult { OK }

public static class MessageBox
{
    public static MessageBoxResult Show(string messageBoxText) => Show(messageBoxText, "", MessageBoxButton.OK, MessageBoxImage.None);

    public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
    {
        Console.WriteLine($"{caption}: {messageBoxText}");
        return MessageBoxResult.OK;
    }
}

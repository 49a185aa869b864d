// Stand-in for Caliburn.Micro's Message.Attach (WPF package, not served here), for the two forms the
// views use: "[Event E] = [Action M]" or "[Event E] = [Action M($eventArgs)]". Event E of the
// element calls method M of its DataContext, with the event's arguments where $eventArgs is given.
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://caliburnmicro.com", "Caliburn.Micro")]

namespace Caliburn.Micro;

public static class Message
{
    public static readonly DependencyProperty AttachProperty =
        DependencyProperty.RegisterAttached("Attach", typeof(string), typeof(Message), new PropertyMetadata(null, OnAttachChanged));

    public static string GetAttach(DependencyObject element) => (string)element.GetValue(AttachProperty);

    public static void SetAttach(DependencyObject element, string value) => element.SetValue(AttachProperty, value);

    private static void OnAttachChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
    {
        var match = Regex.Match((string)e.NewValue, @"^\[Event (\w+)\] = \[Action (\w+)(\(\$eventArgs\))?\]$");
        if (!match.Success)
            throw new FormatException($"Message.Attach takes \"[Event E] = [Action M($eventArgs)]\", not \"{e.NewValue}\".");

        var routedEvent = (RoutedEvent)element.GetType()
            .GetField(match.Groups[1].Value + "Event", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy)!
            .GetValue(null)!;
        var methodName = match.Groups[2].Value;
        var passEventArgs = match.Groups[3].Success;
        ((UIElement)element).AddHandler(routedEvent, new RoutedEventHandler((sender, args) =>
        {
            var target = ((FrameworkElement)element).DataContext;
            target?.GetType().GetMethod(methodName)?.Invoke(target, passEventArgs ? [args] : null);
        }));
    }
}

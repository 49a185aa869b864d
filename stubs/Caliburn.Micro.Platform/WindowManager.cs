// Stand-in for Caliburn.Micro's IWindowManager and WindowManager (WPF package, not served here):
// the view is found by name, given the view model as DataContext and shown in a window.
using System.Reflection;
using System.Windows;

namespace Caliburn.Micro;

public interface IWindowManager
{
    Task<bool?> ShowDialogAsync(object rootModel, object context = null, IDictionary<string, object> settings = null);
}

public class WindowManager : IWindowManager
{
    internal static List<Assembly> Assemblies { get; set; } = [];

    public Task<bool?> ShowDialogAsync(object rootModel, object context = null, IDictionary<string, object> settings = null)
    {
        return Task.FromResult(CreateWindow(rootModel).ShowDialog());
    }

    /// <summary>
    /// X.ViewModels.FooViewModel is shown by X.Views.FooView; a view that is not a Window is put
    /// into one.
    /// </summary>
    internal static Window CreateWindow(object rootModel)
    {
        var viewName = rootModel.GetType().FullName!.Replace(".ViewModels.", ".Views.");
        viewName = viewName[..^"Model".Length];
        var viewType = Assemblies.Append(rootModel.GetType().Assembly)
            .Select(assembly => assembly.GetType(viewName))
            .FirstOrDefault(type => type != null)
            ?? throw new InvalidOperationException($"No view {viewName} for {rootModel.GetType().FullName}.");

        var view = (FrameworkElement)Activator.CreateInstance(viewType)!;
        view.DataContext = rootModel;
        return view as Window ?? new Window { Content = view, SizeToContent = SizeToContent.WidthAndHeight };
    }
}

// Stand-in for Caliburn.Micro's BootstrapperBase (WPF package, not served here): it hooks the
// application's Startup and Exit and shows the root view model's view. No convention binding.
using System.Reflection;
using System.Windows;

namespace Caliburn.Micro;

public abstract class BootstrapperBase
{
    private readonly bool useApplication;

    protected BootstrapperBase(bool useApplication = true)
    {
        this.useApplication = useApplication;
    }

    public void Initialize()
    {
        WindowManager.Assemblies = SelectAssemblies().ToList();
        if (useApplication && Application.Current != null)
        {
            Application.Current.Startup += OnStartup;
            Application.Current.Exit += OnExit;
        }
        Configure();
    }

    protected virtual void Configure()
    {
    }

    protected virtual IEnumerable<Assembly> SelectAssemblies() => [GetType().Assembly];

    protected virtual void OnStartup(object sender, StartupEventArgs e)
    {
    }

    protected virtual void OnExit(object sender, EventArgs e)
    {
    }

    protected Task DisplayRootViewForAsync<TViewModel>()
    {
        WindowManager.CreateWindow(Activator.CreateInstance(typeof(TViewModel))).Show();
        return Task.CompletedTask;
    }
}

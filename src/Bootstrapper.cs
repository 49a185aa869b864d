/*
 * Sets up the Caliburn.Micro container with singleton window-manager and event-aggregator
 * services. It registers every class in this assembly whose name ends in "ViewModel" and includes
 * the Core.WpfUtil assembly when views are located. On startup it shows ShellViewModel as the root
 * window.
 */
using Caliburn.Micro;
using System.Windows;
using System.Linq;
using System.Reflection;
using Indbo.ViewModels;
using Core.WpfUtil.ViewModels;

namespace Indbo
{
    public class Bootstrapper : BootstrapperBase
    {
        private SimpleContainer _container = new SimpleContainer();

        public Bootstrapper()
            : base(true) // useApplication
        {

            Initialize();
        }

        protected override void Configure()
        {
            _container.Singleton<IWindowManager, WindowManager>().Singleton<IEventAggregator, EventAggregator>();

            // Each view model is registered per request, so every resolve creates a new instance.
            // Its key is the type's full name.
            GetType().Assembly.GetTypes()
                .Where(type => type.IsClass)
                .Where(type => type.Name.EndsWith("ViewModel"))
                .ToList()
                .ForEach(viewModelType => _container.RegisterPerRequest(
                    viewModelType, viewModelType.ToString(), viewModelType));
        }

        //This is the way to expose assembly containing the View.
        protected override IEnumerable<System.Reflection.Assembly> SelectAssemblies()
        {
            var assemblies = base.SelectAssemblies().ToList();
            // Caliburn.Micro searches only the selected assemblies when it matches view models to
            // views.
            assemblies.Add(typeof(global::Core.WpfUtil.ViewModels.LicenseEditViewModel).GetTypeInfo().Assembly);
            return assemblies;
        }

        /// <summary>
        /// The method is async void because it overrides an event handler. Any exception thrown
        /// after the await is raised on the dispatcher.
        /// </summary>
        protected override async void OnStartup(object sender, StartupEventArgs e)
        {
            await DisplayRootViewForAsync<ShellViewModel>();
        }
        protected override void OnExit(object sender, EventArgs e)
        {
            base.OnExit(sender, e);
        }
    }
}

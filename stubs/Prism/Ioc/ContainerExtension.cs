// Stand-in for Prism's container extension (Prism.DryIoc / Prism.Unity): the container the program start creates,
// registers into and hands to ContainerLocator. The work is handed on to Microsoft.Extensions.DependencyInjection.
using Microsoft.Extensions.DependencyInjection;
using Prism.Regions;

namespace Prism.Ioc;

public class ContainerExtension : IContainerRegistry, IContainerProvider
{
    private readonly IServiceCollection _services = new ServiceCollection();
    private readonly Dictionary<string, (Type View, Type ViewModel)> _navigation = new();
    private readonly object _lock = new();
    private IServiceProvider _provider;

    public ContainerExtension()
    {
        Add(typeof(IRegionManager), null, _ => new RegionNavigator(this), ServiceLifetime.Singleton);
    }

    // Rebuilt after each registration, so Resolve works between registrations. Singletons keep
    // their instance in the registration itself, so a rebuild does not create them again.
    private IServiceProvider Provider
    {
        get { lock (_lock) return _provider ??= _services.BuildServiceProvider(); }
    }

    private IContainerRegistry Add(Type service, string name, Func<IServiceProvider, object> create, ServiceLifetime lifetime)
    {
        if (lifetime == ServiceLifetime.Singleton)
        {
            var build = create;
            object instance = null;
            create = sp => { lock (build) return instance ??= build(sp); };
        }
        lock (_lock)
        {
            _services.Add(name == null
                ? new ServiceDescriptor(service, create, lifetime)
                : new ServiceDescriptor(service, name, (sp, _) => create(sp), lifetime));
            _provider = null;
        }
        return this;
    }

    private static Func<IServiceProvider, object> Build<T>() => sp => ActivatorUtilities.CreateInstance(sp, typeof(T));

    public IContainerRegistry RegisterInstance<T>(T instance) => Add(typeof(T), null, _ => instance, ServiceLifetime.Singleton);
    public IContainerRegistry RegisterSingleton<T>() where T : class => Add(typeof(T), null, Build<T>(), ServiceLifetime.Singleton);
    public IContainerRegistry RegisterSingleton<TFrom, TTo>() where TTo : class, TFrom => Add(typeof(TFrom), null, Build<TTo>(), ServiceLifetime.Singleton);
    public IContainerRegistry RegisterSingleton<TFrom, TTo>(string name) where TTo : class, TFrom => Add(typeof(TFrom), name, Build<TTo>(), ServiceLifetime.Singleton);
    public IContainerRegistry Register<T>() where T : class => Add(typeof(T), null, Build<T>(), ServiceLifetime.Transient);

    public void RegisterForNavigation<TView, TViewModel>(string name)
    {
        lock (_lock) _navigation[name] = (typeof(TView), typeof(TViewModel));
    }

    public T Resolve<T>() => (T)Resolve(typeof(T));

    public T Resolve<T>(string name) => (T)Provider.GetRequiredKeyedService(typeof(T), name);

    // Like Prism's containers, a concrete class that was never registered is still built.
    internal object Resolve(Type type)
    {
        var provider = Provider;
        return provider.GetService(type)
               ?? (type.IsAbstract ? provider.GetRequiredService(type) : ActivatorUtilities.CreateInstance(provider, type));
    }

    internal bool TryGetNavigation(string name, out (Type View, Type ViewModel) target)
    {
        lock (_lock) return _navigation.TryGetValue(name, out target);
    }
}

// Stand-in for Prism's Prism.Ioc.IContainerRegistry (Prism.Core, Prism.Wpf): registrations, including views for navigation.
namespace Prism.Ioc;

public interface IContainerRegistry
{
    IContainerRegistry RegisterInstance<T>(T instance);
    IContainerRegistry RegisterSingleton<T>() where T : class;
    IContainerRegistry RegisterSingleton<TFrom, TTo>() where TTo : class, TFrom;
    IContainerRegistry RegisterSingleton<TFrom, TTo>(string name) where TTo : class, TFrom;
    IContainerRegistry Register<T>() where T : class;

    /// <summary>Lets RequestNavigate(region, name) show a new TView whose DataContext is TViewModel from the container.</summary>
    void RegisterForNavigation<TView, TViewModel>(string name);
}

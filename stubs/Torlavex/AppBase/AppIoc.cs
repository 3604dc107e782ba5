// Stand-in for the maker's SDK container (AppManager.Ioc) and its AppIocEx registrations: which class
// serves as the account, data and payment manager. Each is created once, on first use.
using Torlavex.AppBase.Account;
using Torlavex.AppBase.Data;
using Torlavex.AppBase.Pay;

namespace Torlavex.AppBase;

public class AppIoc
{
    private readonly Dictionary<Type, Func<object>> _factories = new();
    private readonly Dictionary<Type, object> _instances = new();

    /// <summary>A registration made after the service was first used has no effect.</summary>
    internal AppIoc Register<TService>(Func<TService> factory) where TService : class
    {
        lock (_instances)
            _factories[typeof(TService)] = factory;
        return this;
    }

    internal TService Resolve<TService>() where TService : class, new()
    {
        lock (_instances)
        {
            if (!_instances.TryGetValue(typeof(TService), out var instance))
            {
                instance = _factories.TryGetValue(typeof(TService), out var factory) ? factory() : new TService();
                _instances[typeof(TService)] = instance;
            }

            return (TService)instance;
        }
    }
}

public static class AppIocEx
{
    public static AppIoc RegisterAccountManager<T>(this AppIoc ioc) where T : AccountManager, new() =>
        ioc.Register<AccountManager>(() => new T());

    public static AppIoc RegisterDataManager<T>(this AppIoc ioc) where T : DataManager, new() =>
        ioc.Register<DataManager>(() => new T());

    public static AppIoc RegisterPaymentManager<T>(this AppIoc ioc) where T : PaymentManager, new() =>
        ioc.Register<PaymentManager>(() => new T());
}

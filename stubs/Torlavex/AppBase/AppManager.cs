// Stand-in for the maker's SDK (Torlavex.AppBase.AppManager): the one entry point to sign-in, payment,
// local data, A/B roles, analytics and the app config. No server is called; see the other stand-in files.
using Torlavex.Analysis;
using Torlavex.AppBase.Account;
using Torlavex.AppBase.Data;
using Torlavex.AppBase.Pay;
using Torlavex.Models.App;

namespace Torlavex.AppBase;

public class AppManager
{
    /// <summary>Key under which the local store keeps the first start's time (Unix ms).</summary>
    public const string FirstInstallKey = "FirstInstall";

    private readonly object _startLock = new();
    private AppInfo _appInfo = new();
    private string _startedIn;
    private bool _isFirstRun;
    private long _firstInstall;

    public static AppManager Current { get; } = new();

    public AppIoc Ioc { get; } = new();

    public AccountManager Account => Ioc.Resolve<AccountManager>();

    public PaymentManager Payment => Ioc.Resolve<PaymentManager>();

    public DataManager DataManager => Ioc.Resolve<DataManager>();

    public ABTestManager ABTest { get; } = new();

    public AnalysisManager Analysis => AnalysisManager.Instance;

    /// <summary>The config server calls would use; set by <see cref="SetAppConfig"/>.</summary>
    public AppConfig ServerAppConfig { get; private set; }

    public string ServiceQrcode { get; set; }

    /// <summary>Never set by a start or a setting; only a test sets it.</summary>
    public bool IsTestEnvironment { get; set; }

    /// <summary>True only on the first start ever on this machine (no first-start mark in the local store).</summary>
    public bool IsFirstRun
    {
        get
        {
            Start();
            return _isFirstRun;
        }
    }

    /// <summary>The app info of the config, with FirstInstall = the first start's time.</summary>
    public AppInfo AppInfo
    {
        get
        {
            Start();
            return _appInfo;
        }
    }

    public void SetAppConfig(AppConfig config)
    {
        ServerAppConfig = config;
        _appInfo = config.AppInfo;
        Start();
    }

    public Task InitAnalysisAsync()
    {
        var info = AppInfo;
        AnalysisManagerLocalEx.InitByLocalPC(Analysis, new AnalysisApiConfig(), new AnalysisAppOptions
        {
            AppVersion = info.Version,
            Package = info.Package,
            Platform = info.Platform,
            FirstInstall = info.FirstInstall
        });
        return Task.CompletedTask;
    }

    /// <summary>The maker's developer window switches servers; with no server there is nothing to show.</summary>
    public void OpenDevWindow()
    {
    }

    /// <summary>
    /// The first read in a process (again when the store folder changes) marks the first start:
    /// the mark is written only when the store has none, and its time is kept as FirstInstall.
    /// </summary>
    private void Start()
    {
        lock (_startLock)
        {
            if (_startedIn != DataManager.StoreFolder)
            {
                var created = false;
                _firstInstall = DataManager.LocalStore.GetOrCreate(FirstInstallKey, () =>
                {
                    created = true;
                    return DateTimeOffset.Now.ToUnixTimeMilliseconds();
                });
                _isFirstRun = created;
                _startedIn = DataManager.StoreFolder;
            }

            _appInfo.FirstInstall = _firstInstall;
        }
    }
}

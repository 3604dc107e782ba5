// Stand-in for the maker's SDK sign-in methods (device, WeChat official account, WeChat/Alipay, trial
// code) and the sign-info refresh: the options callbacks run as registered, but no service answers, so
// every sign-in attempt fails and the user stays signed out.
namespace Torlavex.AppBase.Account;

public class TorlavexDeviceAccountOptions
{
    public Func<string> GenerateDeviceIdFunction { get; set; }
}

public static class TorlavexDeviceAccountEx
{
    public static void RegisterTorlavexDeviceAccount(AccountManager account, Action<TorlavexDeviceAccountOptions> configure) =>
        configure?.Invoke(new TorlavexDeviceAccountOptions());

    public static void EnableUsingTorlavexDeviceVipInfo(AccountManager account, bool enabled)
    {
    }

    public static Task<bool> TryAutoLoginWithCacheOrTorlavexDeviceAsync(this AccountManager account) => Task.FromResult(false);
}

public class WxOfficialQrcodeLoginConfig
{
    public string AppId { get; set; }
}

public class WxOfficialAccountOptions
{
    public WxOfficialQrcodeLoginConfig Config { get; set; }

    public bool EnabledTrialCodeLogin { get; set; }
}

public static class WxOfficialAccountEx
{
    public static void RegisterWxOfficialAccount(AccountManager account, Action<WxOfficialAccountOptions> configure) =>
        configure?.Invoke(new WxOfficialAccountOptions());
}

public static class TrialCodeAccountEx
{
    public static void EnabledVipTrial(AccountManager account)
    {
    }
}

public static class WxAliAccountEx
{
    public static void RegisterWxAliAccount(AccountManager account)
    {
    }

    public static void UseWxAliAccount(AccountManager account)
    {
    }
}

public static class UserSignInfoEx
{
    /// <summary>Nobody is signed in, so there is no sign info to fetch; SignInfo stays as it is.</summary>
    public static Task UpdateUserSignInfoAsync(AccountManager account) => Task.CompletedTask;
}

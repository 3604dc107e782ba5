// Stand-in for the maker's SDK publishing channels (Torlavex.Models.App.PublishPlatform). The member
// names matter at run time: they name the local store folder, the "sem" sign-in test and embedded
// settings.
namespace Torlavex.Models.App;

public enum PublishPlatform
{
    ZipWindowsNoPayDu,
    XjAggregatePay,
    YgwAggregatePay,
    TorlaVexAggregatePayDu,
    YsgAggregatePay,
    YsgAggregateAndCompanyPayDu,
    ZxAggregatePay,
    ScrollAggregatePay,
    ScrollAggregateCompanyPayDu,
    UosAggregatePay,
    TorlaVexAggregatePay,
    ThomasAggregatePay,
    YsgSem,
    ZXSem,
    YsgNewSem,
    ZXNewSem,
    LoTech,
    YSGPlus,
    PowerJU,
    FStyle,
    Ipx,
    NewYear,
    BaMiTz,
    LockCleaner,
    OKZB,
    TYLockScreen,
    ScreenLocker,
    QYShure,
    XDianDz,
    Weatherforecast,
    YJTZZS,
    KDJH,
    OKZBTZTZ,
    YBLLQ,
    BingXiangLock,
    WooLock,
    ChalianGyXm,
    DiZhui,
    Love,
    Evritra2,
    Evritra3,
    Evritra4,
    Evritra7,
    Evritra8,
    Evritra11,
    Evritra16,
    Evritra18,
    NsisUnInstaller_情感推广
}

public static class PublishPlatformEx
{
    /// <summary>The channel's suffix in payment and registration names: its member name.</summary>
    public static string GetPaymentSuffix(this PublishPlatform platform) => platform.ToString();
}

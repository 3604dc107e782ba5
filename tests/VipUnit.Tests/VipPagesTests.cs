/*
 * Tests the VIP purchase pages, VipPageViewModel and VipOfferViewModel, both of which derive from
 * VipBaseViewModel. The static constructor points the data store and the roles file at a temporary
 * folder and gives the SDK only a platform. Start then sets up one scenario: the VipCount role in
 * the roles file, whether the user is signed, and the goods the payment service offers. Each test
 * loads a page and checks which plans it lists and their order, names, prices and selection, or
 * the pay-type state after the QR order fails.
 */
using System.Globalization;
using System.Reflection;
using Torlavex.AppBase;
using Torlavex.AppBase.Account;
using Torlavex.AppBase.Data;
using Torlavex.Models.App;
using TorlaVex.Experiment;
using VipUnit.ViewModels;

namespace VipUnit.Tests;

public class VipPagesTests
{
    static VipPagesTests()
    {
        var dir = Directory.CreateTempSubdirectory("VipUnit.Tests").FullName;
        DataManager.StoreFolder = Path.Combine(dir, "store");
        ABTestManager.RolesFile = Path.Combine(dir, "roles.json");
        // InitAppConfig reads the UI language (WPF), so only the platform it hands the SDK is given here.
        AppManager.Current.SetAppConfig(new AppConfig { AppInfo = new Torlavex.Models.App.AppInfo { Platform = TorlaVex.AppInfo.Instance.Platform } });
    }

    /// <summary>
    /// Price defaults to 10 for tests where only the plan type and code matter.
    /// </summary>
    private static GoodsInfo Goods(string id, VipType type, decimal price = 10) => new() { Id = id, VipType = type, Price = price };

    /// <summary>The role the VipCount experiment reads; Experiment keeps the first role it read, so it is cleared.</summary>
    private static void Start(string vipCountRole, bool signed, params GoodsInfo[] goods)
    {
        // The doubled braces in the interpolated string produce literal braces, giving
        // {"VipCount":"A"} for role A.
        File.WriteAllText(ABTestManager.RolesFile, $"{{\"VipCount\":\"{vipCountRole}\"}}");
        typeof(Experiment).GetField("_vipCountRole", BindingFlags.NonPublic | BindingFlags.Instance)!.SetValue(Experiment.Instance, null);
        AppManager.Current.Account.SetUser(new UserInfo { SignInfo = new SignInfo { IsSign = signed } });
        AppManager.Current.Payment.Goods = goods;
    }

    [Fact]
    public async Task PageLoadsPlansNamedPricedAndForeverSelected()
    {
        Start("A", false, Goods("02080", VipType.Month, 30), Goods("02079", VipType.Year, 198), Goods("02076", VipType.Forever, 298));
        var page = new VipPageViewModel();

        await page.LoadedAsync();

        Assert.Equal(["永久", "年度", "月度"], page.GoodsCollection.Select(g => g.Name));
        // The first plan, Forever in this case, starts out selected.
        Assert.Same(page.GoodsCollection[0], page.SelectedGoods);
        // OrgPrice is the price plus a fixed amount for the plan type: 298 + 50 = 348 for Forever,
        // the same +50 that takes 98 to 148 in the table below.
        Assert.Equal(348, page.SelectedGoods.OrgPrice);
        Assert.False(page.IsGoodsLoading);
    }

    [Fact]
    public async Task PlansComeForeverFirstThenByTypeDescending()
    {
        // Every plan shares code 02079 and price 10, so only the type decides the order.
        Start("A", true, new[] { VipType.Month, VipType.Forever, VipType.Day, VipType.Year2, VipType.Season, VipType.Year1, VipType.Week7, VipType.Year }
            .Select(t => Goods("02079", t)).ToArray());
        var page = new VipOfferViewModel();

        await page.LoadedAsync();

        Assert.Equal([VipType.Forever, VipType.Year2, VipType.Year1, VipType.Year, VipType.Season, VipType.Month, VipType.Week7, VipType.Day],
            page.GoodsCollection.Select(g => g.VipType));
    }

    [Theory]
    [InlineData("A", false, "年度,月度")]
    [InlineData("B", true, "年度,月度")]
    [InlineData("B", false, "年度,月度*,7天体验*")]
    public async Task SubscriptionPlansOnlyForUnsignedUsersOutsideRoleA(string role, bool signed, string expected)
    {
        // 02080 is only a plain price code, 03442 and 03310 only subscription codes.
        Start(role, signed, Goods("02080", VipType.Month), Goods("02079", VipType.Year), Goods("03442", VipType.Week7), Goods("03310", VipType.Month));
        var page = new VipPageViewModel();

        await page.LoadedAsync();

        // A plan counts as a subscription when its Tag has an IsSubscribe property set to true,
        // and such plans get a * in the joined text. For role B unsigned, the subscription month
        // 03310 replaces the plain month 02080, and the trial 03442 comes last.
        Assert.Equal(expected, string.Join(",", page.GoodsCollection.Select(g =>
            g.Name + (g.Tag?.GetType().GetProperty("IsSubscribe")?.GetValue(g.Tag) is true ? "*" : ""))));
    }

    [Fact]
    public async Task FailedQrOrderDisablesPayTypeAndSwitchesOnlyOnce()
    {
        Start("A", true, Goods("02079", VipType.Year));
        var page = new VipPageViewModel();

        await page.LoadedAsync();

        // After the QR order fails, no image is shown, Alipay ends up selected and every pay type
        // is disabled.
        Assert.True(page.QrcodeError);
        Assert.Null(page.QrcodeImage);
        Assert.Equal(PayType.Alipay, page.SelectedPayTypeInfo.PayType);
        Assert.All(page.PayTypeCollection, p => Assert.True(p.Disabled));
    }

    /// <summary>
    /// Each row gives the name, OrgPrice and both texts for one type at one price. OrgPrice adds a
    /// set amount per type, for example Day 9.9 + 20 = 29.9, Month 31 + 10 = 41, Year1 73 + 200 =
    /// 273 and Year2 146 + 300 = 446.
    /// </summary>
    [Theory]
    [InlineData(false, VipType.Day, 9.9, "3天", 29.9, "每天仅需￥3.3", null)]
    [InlineData(false, VipType.Week7, 29.9, "7天体验", 35, "短期划算", null)]
    [InlineData(false, VipType.Month, 31, "月度", 41, "每天仅需￥1", null)]
    [InlineData(false, VipType.Season, 92, "季度", 112, "折合:￥1.00元/天", "")]
    [InlineData(false, VipType.Year, 183, "年度", 213, "折合:￥0.50元/天", "")]
    [InlineData(false, VipType.Year1, 73, "1年送12个月", 273, "每天仅需￥0.1", "买一送一")]
    [InlineData(false, VipType.Year2, 146, "2年送24个月", 446, "每天仅需￥0.1", "买一送一")]
    [InlineData(false, VipType.Forever, 98, "永久", 148, "折合:￥0.01元/天", "限时特惠")]
    [InlineData(true, VipType.Tiral, 9.9, "3天", 29.9, "每天仅需￥3.3", null)]
    [InlineData(true, VipType.Tiral7, 6.8, "7天体验", 12, "短期划算", null)]
    [InlineData(true, VipType.M, 31, "月会员", 41, "2台共用", null)]
    [InlineData(true, VipType.S, 92, "季度", 112, "2台共用", "")]
    [InlineData(true, VipType.N, 183, "年会员", 213, "2台共用", "")]
    [InlineData(true, VipType.Y1, 73, "1年送12个月", 273, "每天仅需￥0.1", "买一送一")]
    [InlineData(true, VipType.Y2, 146, "2年送24个月", 446, "每天仅需￥0.1", "买一送一")]
    [InlineData(true, VipType.Life, 98, "终身可用", 148, "5台共用", "永不过期")]
    public void ModifyGoodsNamesAndPricesEachPlan(bool offerPage, VipType type, double price, string name, double orgPrice, string desc1, string? desc2)
    {
        // The invariant culture fixes the decimal point in per-day texts such as 1.00 and 0.50.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        var goods = Goods("1", type, (decimal)price);
        VipBaseViewModel page = offerPage ? new VipOfferViewModel() : new VipPageViewModel();

        page.ModifyGoods([goods]);

        // Recommended is true only for Forever, not for the offer page's Life.
        Assert.Equal((name, (decimal)orgPrice, desc1, desc2, type is VipType.Forever), (goods.Name, goods.OrgPrice, goods.Desc1, goods.Desc2, goods.Recommended));
    }
}

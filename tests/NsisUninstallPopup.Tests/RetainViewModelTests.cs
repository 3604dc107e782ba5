using NsisUninstallPopup.ViewModels;
using Torlavex.Analysis;
using Torlavex.AppBase;
using Torlavex.AppBase.Account;
using Torlavex.AppBase.Data;
using Torlavex.Models.App;

public class RetainViewModelTests
{
    // GetUninstallSubscribeCode gives this code to signed and unsigned users alike.
    private const string UninstallCode = "04536";

    public RetainViewModelTests()
    {
        var dir = Directory.CreateTempSubdirectory("retain").FullName;
        DataManager.StoreFolder = Path.Combine(dir, "Store");
        AnalysisManager.LogFile = Path.Combine(dir, "analysis.log");
        AppManager.Current.Payment.Goods =
        [
            new GoodsInfo { Id = UninstallCode, VipType = VipType.Day, Price = 1 },
            new GoodsInfo { Id = UninstallCode, VipType = VipType.VipMonth, Price = 10 },
            new GoodsInfo { Id = UninstallCode, VipType = VipType.VipYear, Price = 50 },
        ];
    }

    [Theory]
    [InlineData(false, true)]
    [InlineData(true, false)]
    public async Task Loaded_TagsSubscriptionGoodsOnlyForUnsignedUsers(bool signed, bool subscribe)
    {
        AppManager.Current.Account.SetUser(new UserInfo { SignInfo = new SignInfo { IsSign = signed } });
        var vm = new RetainViewModel { Source = "卸载挽留" };

        await vm.LoadedAsync();

        var goods = AppManager.Current.Payment.Goods;
        Assert.Same(goods[0], vm.SelectedGoods);
        Assert.False(vm.IsGoodsLoading);
        Assert.Null(goods[0].Tag);
        // goods[1..] are the month and year goods. Their Tag is read dynamically for IsSubscribe,
        // and a null Tag counts as false. So signed=false expects every one to be tagged with
        // IsSubscribe true.
        Assert.All(goods[1..], g => Assert.Equal(subscribe, g.Tag != null && ((dynamic)g.Tag).IsSubscribe));
    }

    [Fact]
    public async Task FailedOrder_DisablesThePayTypeAndSwitchesOnlyOnce()
    {
        AppManager.Current.Account.SetUser(new UserInfo { SignInfo = new SignInfo { IsSign = true } });
        var vm = new RetainViewModel();
        var first = vm.SelectedPayTypeInfo;

        // The order fails (no payment service): the next pay type is tried, and when that fails
        // too, nothing switches back.
        await vm.LoadedAsync();

        Assert.True(vm.QrcodeError);
        Assert.Null(vm.QrcodeImage);
        Assert.NotSame(first, vm.SelectedPayTypeInfo);
        // Both pay types end up disabled, so no type is left to fall back to.
        Assert.All(vm.PayTypeCollection, p => Assert.True(p.Disabled));
    }
}

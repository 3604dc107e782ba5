/*
 * Drives the uninstall retention window, which offers a membership product instead of
 * uninstalling. LoadGoodsAsync picks products by the user's sign state and stores the first one in
 * SelectedGoods. LoadQrcodeAsync then turns that selection and the chosen pay type into a QR
 * payment order. A failed order disables that pay type and, only once per instance, moves to
 * another pay type with the same pay mode. Choosing to uninstall replaces this window with the
 * feedback window.
 */
using CommunityToolkit.Mvvm.Input;
using TorlaVex;
using TorlaVex.Extensions;
using TorlaVex.Utils;
using Torlavex.AppBase;
using Torlavex.AppBase.Pay;
using Torlavex.Models.App;
using NsisUninstallPopup.Views;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace NsisUninstallPopup.ViewModels;

internal partial class RetainViewModel : GoodsWindowVm
{
    #region Properties

    private GoodsInfo _subscribeGoods;

    public override string WindowName => "卸载挽留弹窗";

    /// <summary>
    /// 记公益年费会员
    /// </summary>
    public GoodsInfo SubscribeGoods
    {
        get => _subscribeGoods;
        set
        {
            if (Equals(value, _subscribeGoods)) return;
            _subscribeGoods = value;
            OnPropertyChanged(nameof(SubscribeGoods));
        }
    }
    #endregion

    #region Init

    public override async Task LoadedAsync()
    {
        await base.LoadedAsync();
        Analyse.SendButtonEvent("nsis_uninstall_retain", "show");
    }

    protected override async Task LoadGoodsAsync()
    {
        try
        {
            GoodsInfo[]? goods;
            // `!= true` sends a null SignInfo down the same branch as an unsigned user, so a
            // missing value gets the subscription codes.
            if (AppManager.Current.Account.User.SignInfo?.IsSign != true)
            {
                var codes = TorlaVex.AppInfo.Instance.Platform.GetUninstallSubscribeCode(true);
                goods = await AppManager.Current.Payment.GetGoodsByIdsAsync(new[] { codes });
                // Only month or year VIP items get the anonymous IsSubscribe tag, which
                // LoadQrcodeAsync reads back; a null array iterates an empty collection.
                foreach (var info in goods?.Where(p => p.VipType is VipType.VipMonth or VipType.VipYear) ?? [])
                {
                    info.Tag = new { IsSubscribe = true };
                }
            }
            else
            {
                var codes = TorlaVex.AppInfo.Instance.Platform.GetUninstallSubscribeCode(false);
                goods = await AppManager.Current.Payment.GetGoodsByIdsAsync(new[] { codes });
            }

            // A null or empty result leaves SelectedGoods as it was.
            var target = goods?.FirstOrDefault();
            if (target != null)
            {
                SelectedGoods = target;
            }
        }
        catch (Exception)
        {
            //IGNORE
        }
        finally
        {
            // Runs after success and after the swallowed error alike, so the loading flag always
            // clears.
            IsGoodsLoading = false;
        }
    }

    protected override async Task LoadQrcodeAsync()
    {
        // No order is made unless the user is logged in, QR pay mode is active and the selected
        // item has a non-blank id.
        if (!AppManager.Current.Account.IsLogin || !IsQrcodePayMode || string.IsNullOrWhiteSpace(SelectedGoods?.Id)) return;
        var curPayTypeInfo = GetPayTypeInfo();
        if (curPayTypeInfo == null)
        {
            return;
        }
        IsQrcodeLoading = true;
        QrcodeError = false;
        try
        {
            // In the test environment every order is priced at 0.01 rather than the item's price.
            var orderInfo = new OrderInfo
            {
                GoodsId = SelectedGoods?.Id,
                PayType = GetPayTypeInfo().PayType,
                Source = Source,
                Price = AppManager.Current.IsTestEnvironment ? 0.01m : SelectedGoods?.Price,
            };
            // Items without a Tag give null here, which is not true, so only items tagged in
            // LoadGoodsAsync load SubscribeGoods.
            if (((dynamic?)SelectedGoods?.Tag)?.IsSubscribe == true)
            {
                var codes = TorlaVex.AppInfo.Instance.Platform.GetPriceCodes(false, false);
                var goods = await AppManager.Current.Payment.GetGoodsByIdsAsync(codes);
                // Becomes null when no year VIP item comes back.
                SubscribeGoods = goods?.FirstOrDefault(p => p.VipType == VipType.VipYear);
            }
            QrcodeImage = (await AppManager.Current.Payment.CreateQrcodeOrderAsync(orderInfo, Window)).QrcodeImage;
        }
        catch (Exception)
        {
            QrcodeError = true;
            QrcodeImage = null;
            // The failing pay type is marked disabled so it is not picked again by the fallback
            // search.
            curPayTypeInfo.Disabled = true;
            if (!_isAutoChangedPayType)
            {
                _isAutoChangedPayType = true;
                // The fallback must differ from the failed type but share its pay mode, so a QR
                // method is replaced only by another of the same mode.
                var payTypeInfo = PayTypeCollection.FirstOrDefault(p => p != curPayTypeInfo && p.PayType.GetPayMode() == curPayTypeInfo.PayType.GetPayMode());
                if (payTypeInfo != null)
                {
                    SelectedPayTypeInfo = payTypeInfo;
                }
            }
        }
        finally
        {
            IsQrcodeLoading = false;
        }
    }
    #endregion

    #region Command

    [RelayCommand]
    private void UninstallNow()
    {
        Analyse.SendButtonEvent("nsis_uninstall_retain", "uninstall_now");
        NavigateTo(new FeedbackView());
    }

    [RelayCommand]
    private async Task Close()
    {
        await ProcessUtil.ShutdownAfterAnalysisAsync(() =>
        {
            Analyse.SendButtonEvent("nsis_uninstall_retain", "close");
        }, 2000);
    }
    #endregion

    /// <summary>
    /// Set on the first automatic switch and never reset, which limits failure fallback to a single
    /// switch.
    /// </summary>
    private bool _isAutoChangedPayType = false;
    #region Navigation

    /// <summary>
    /// The new window becomes Application.MainWindow before the old one closes, so under WPF's
    /// OnMainWindowClose shutdown mode closing the old window does not end the app.
    /// </summary>
    private void NavigateTo(Window window)
    {
        var oldWindow = Application.Current.MainWindow;
        Application.Current.MainWindow = window;
        window.Show();
        oldWindow?.Close();
    }
    #endregion
}

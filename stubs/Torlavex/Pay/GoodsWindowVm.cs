// Stand-in for the maker's SDK goods window view model (GoodsWindowVm), the base of the membership and
// retain windows: goods, the selected goods, pay types and the QR code of the order. It uses no WPF
// type, so its logic also runs where WPF does not.
using System.Collections.ObjectModel;
using System.ComponentModel;
using CommunityToolkit.Mvvm.ComponentModel;
using Torlavex.Models.App;

namespace Torlavex.AppBase.Pay;

public abstract class GoodsWindowVm : ObservableObject
{
    private GoodsInfo _selectedGoods;
    private PayTypeInfo _selectedPayTypeInfo;
    private bool _isGoodsLoading;
    private bool _isQrcodeLoading;
    private bool _qrcodeError;
    private string _qrcodeImage;

    protected GoodsWindowVm()
    {
        PayTypeCollection = [new PayTypeInfo(PayType.WeChat), new PayTypeInfo(PayType.Alipay)];
        _selectedPayTypeInfo = PayTypeCollection.First();
    }

    public virtual string WindowName => GetType().Name;

    public string Source { get; set; }

    /// <summary>The goods window showing this view model.</summary>
    public object Window { get; set; }

    public bool IsInDesignMode => LicenseManager.UsageMode == LicenseUsageMode.Designtime;

    public ObservableCollection<GoodsInfo> GoodsCollection { get; } = new();

    public IEnumerable<PayTypeInfo> PayTypeCollection { get; }

    /// <summary>Choosing other goods (e.g. in the window's list) asks for their QR code, once the goods are loaded.</summary>
    public GoodsInfo SelectedGoods
    {
        get => _selectedGoods;
        set
        {
            if (SetProperty(ref _selectedGoods, value) && !IsGoodsLoading)
                _ = LoadQrcodeAsync();
        }
    }

    /// <summary>Choosing another pay type asks for a new QR code, once the goods are loaded.</summary>
    public PayTypeInfo SelectedPayTypeInfo
    {
        get => _selectedPayTypeInfo;
        set
        {
            if (SetProperty(ref _selectedPayTypeInfo, value) && !IsGoodsLoading)
                _ = LoadQrcodeAsync();
        }
    }

    public bool IsQrcodePayMode => SelectedPayTypeInfo?.PayType.GetPayMode() == PayMode.Qrcode;

    public bool IsGoodsLoading
    {
        get => _isGoodsLoading;
        set => SetProperty(ref _isGoodsLoading, value);
    }

    public bool IsQrcodeLoading
    {
        get => _isQrcodeLoading;
        set => SetProperty(ref _isQrcodeLoading, value);
    }

    public bool QrcodeError
    {
        get => _qrcodeError;
        set => SetProperty(ref _qrcodeError, value);
    }

    /// <summary>The QR code picture as base64.</summary>
    public string QrcodeImage
    {
        get => _qrcodeImage;
        set => SetProperty(ref _qrcodeImage, value);
    }

    /// <summary>Selects the goods; see SelectedGoods.</summary>
    public void SelectGoods(GoodsInfo goods) => SelectedGoods = goods;

    /// <summary>Run when the goods window is loaded: the goods, then the QR code of the selected goods.</summary>
    public virtual async Task LoadedAsync()
    {
        IsGoodsLoading = true;
        await LoadGoodsAsync();
        await LoadQrcodeAsync();
    }

    /// <summary>Which goods to offer is the derived window's choice; the base offers none.</summary>
    protected virtual Task LoadGoodsAsync()
    {
        IsGoodsLoading = false;
        return Task.CompletedTask;
    }

    protected virtual async Task LoadQrcodeAsync()
    {
        var payTypeInfo = GetPayTypeInfo();
        if (!IsQrcodePayMode || SelectedGoods == null || payTypeInfo == null)
            return;
        IsQrcodeLoading = true;
        QrcodeError = false;
        try
        {
            var order = new OrderInfo { GoodsId = SelectedGoods.Id, PayType = payTypeInfo.PayType, Source = Source, Price = SelectedGoods.Price };
            QrcodeImage = (await AppManager.Current.Payment.CreateQrcodeOrderAsync(order, Window)).QrcodeImage;
        }
        catch (InvalidOperationException)
        {
            QrcodeError = true;
            QrcodeImage = null;
        }
        finally
        {
            IsQrcodeLoading = false;
        }
    }

    /// <summary>The selected pay type, or null when it is disabled.</summary>
    protected virtual PayTypeInfo GetPayTypeInfo() => SelectedPayTypeInfo is { Disabled: false } info ? info : null;
}

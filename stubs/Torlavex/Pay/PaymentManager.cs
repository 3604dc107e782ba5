// Stand-in for the maker's SDK payment manager (AppManager.Payment): there is no payment service, so
// nobody can pay. Goods come only from a test's own call; every order fails; the goods window shows and
// reports "not bought".
using System.Windows;
using Torlavex.Models.App;

namespace Torlavex.AppBase.Pay;

public class PaymentManager
{
    private (Type View, Type ViewModel)? _goodsWindow;

    /// <summary>For tests only: the goods GetGoodsByIdsAsync can answer with. Empty unless a test sets it.</summary>
    public GoodsInfo[] Goods { get; set; } = [];

    /// <summary>The maker's SDK polls the state of open QR orders; no order is ever opened here.</summary>
    public void AutoQueryQrcodePayState()
    {
    }

    /// <summary>The goods with those ids, in the order asked for; never null.</summary>
    public Task<GoodsInfo[]> GetGoodsByIdsAsync(string[] ids) =>
        Task.FromResult(ids.SelectMany(id => Goods.Where(g => g.Id == id)).ToArray());

    /// <summary>Fails: there is no payment service to open an order with.</summary>
    public Task<QrcodeOrderResult> CreateQrcodeOrderAsync(OrderInfo order, object owner = null) =>
        Task.FromException<QrcodeOrderResult>(new InvalidOperationException("No payment service: the order was not created."));

    // No `TView : Window` constraints: a generic constraint naming a WPF type makes this class fail to load where WPF
    // is absent (the Linux tests), even when no window method is called.
    public void RegisterGoodsWindow<TView, TViewModel>() where TViewModel : GoodsWindowVm, new() =>
        _goodsWindow = (typeof(TView), typeof(TViewModel));

    /// <summary>
    /// Shows the goods window TView modally with the view model from the builder, which loads its goods
    /// and QR code once the window is loaded. Returns whether something was bought: never, here.
    /// </summary>
    public bool OpenCustomGoodsWindow<TView>(Func<GoodsWindowVm> viewModelBuilder, Window owner, GoodsWindowSettings configure)
    {
        var viewModel = viewModelBuilder();
        var view = (Window)(object)Activator.CreateInstance<TView>();
        viewModel.Window = view;
        viewModel.Source ??= configure?.PageSource;
        view.DataContext = viewModel;
        view.Loaded += async (_, _) => await viewModel.LoadedAsync();
        if (owner is { IsLoaded: true })
            view.Owner = owner;
        configure?.WindowCreatedCallback?.Invoke(view);
        view.ShowDialog();
        return false;
    }
}

public class GoodsWindowSettings
{
    public string PageSource { get; set; }

    public Action<Window> WindowCreatedCallback { get; set; }
}

public class QrcodeOrderResult
{
    /// <summary>The QR code picture as base64.</summary>
    public string QrcodeImage { get; set; }
}

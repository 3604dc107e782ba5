using System.Threading.Tasks;
using Torlavex.Models.App;

namespace VipUnit.ViewModels;

/// <summary>
/// Retention offer shown when a non-member closes the membership page. It offers only the plan
/// the page hands over in PermanentGoods; ordering and the countdown come from the base.
/// </summary>
public class RetainViewModel : VipBaseViewModel
{
    private GoodsInfo _permanentGoods;

    /// <inheritdoc />
    public override string WindowName => "VIP挽留弹窗";

    public GoodsInfo PermanentGoods
    {
        get => _permanentGoods;
        set
        {
            if (Equals(value, _permanentGoods)) return;
            _permanentGoods = value;
            OnPropertyChanged();
        }
    }

    protected override Task LoadGoodsAsync()
    {
        // The plan was already named and priced by the page that opened this offer. With no plan
        // the list stays empty and nothing is selected.
        GoodsCollection.Clear();
        if (PermanentGoods != null)
        {
            GoodsCollection.Add(PermanentGoods);
            SelectedGoods = PermanentGoods;
        }
        IsGoodsLoading = false;
        return Task.CompletedTask;
    }
}

/*
 * Pairs a GoodsInfo with an IsSelected flag that notifies bindings on change; replacing GoodsInfo
 * raises no notification.
 */
using Torlavex.Models.App;
using Prism.Mvvm;

namespace VipUnit.Models;

public class GoodItem : BindableBase
{
    public GoodsInfo GoodsInfo { get; set; }

    private bool _isSelected;

    public bool IsSelected
    {
        get => _isSelected;
        set => SetProperty(ref _isSelected, value);
    }
}

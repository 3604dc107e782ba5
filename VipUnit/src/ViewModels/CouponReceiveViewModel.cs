using System;
using CommunityToolkit.Mvvm.Input;
using HandyControl.Tools.Extension;
using TorlaVex.Stores;

namespace VipUnit.ViewModels;

/// <summary>
/// Coupon dialog of the membership pages. Taking the coupon marks "ShownCoupon", so the pages stop
/// showing the dialog; closing it without taking leaves the mark unset.
/// </summary>
public partial class CouponReceiveViewModel : IDialogResultable<bool>
{
    public bool Result { get; set; }

    public Action CloseAction { get; set; }

    [RelayCommand]
    private void Receive()
    {
        LocalStore.Instance.Set("ShownCoupon", true);
        Result = true;
        CloseAction?.Invoke();
    }

    [RelayCommand]
    private void Close()
    {
        CloseAction?.Invoke();
    }
}

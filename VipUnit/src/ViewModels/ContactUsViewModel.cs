using System;
using CommunityToolkit.Mvvm.Input;
using HandyControl.Tools.Extension;
using Torlavex.AppBase;

namespace VipUnit.ViewModels;

/// <summary>
/// Contact dialog: shows the service QR code the SDK was given at start-up.
/// </summary>
public partial class ContactUsViewModel : IDialogResultable<bool>
{
    public string ServiceQrcode => AppManager.Current.ServiceQrcode;

    public bool Result { get; set; }

    public Action CloseAction { get; set; }

    [RelayCommand]
    private void Close()
    {
        CloseAction?.Invoke();
    }
}

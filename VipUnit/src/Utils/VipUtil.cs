/*
 * Opens a purchase window through the app's payment service and picks the window and view-model
 * pair from an experiment role. The generic OpenVip makes the main window opaque and brings it to
 * the foreground. It then gives the payment service a factory that builds the view model and
 * stamps the source on it, with the owner defaulting to the main window. The non-generic overload
 * only chooses the pair and adapts the initializer.
 */
using Torlavex.AppBase;
using Torlavex.AppBase.Pay;
using TorlaVex.Experiment;
using System;
using System.Windows;
using VipUnit.ViewModels;
using VipUnit.Views;
using Application = System.Windows.Application;

namespace VipUnit.Utils;

public class VipUtil
{
    public static bool OpenVip<TView, TModel>(string? source = null, Window? owner = null,
     Func<TModel>? initialize = null, Action<Window>? hostCallback = null)
        where TView : Window
        where TModel : GoodsWindowVm
    {
        Application.Current.MainWindow.Opacity = 1;
        Windows.Win32.Win32Api.SetForegroundWindow((Windows.Win32.Foundation.HWND)new System.Windows.Interop.WindowInteropHelper(Application.Current.MainWindow).Handle);

        return AppManager.Current.Payment.OpenCustomGoodsWindow<TView>(() =>
        {
            // Without an initializer, TModel needs a public parameterless constructor; a null from
            // the initializer is passed on unchanged.
            var model = initialize == null ? Activator.CreateInstance<TModel>() : initialize.Invoke();
            // 没有这句会显示不出来
            if (model != null)
                model.Source = source;
            return model;
        }, owner ?? Application.Current.MainWindow, new GoodsWindowSettings()
        {
            PageSource = source,
            WindowCreatedCallback = hostCallback
        });
    }



    public static void OpenVip(string source, Window? owner = null,
        Func<GoodsWindowVm>? initialize = null, Action<Window>? callback = null)
    {
        // Only the exact, case-sensitive role "B" gets the offer view; the bool result of the
        // generic call is dropped here.
        if (Experiment.Instance.VipPageTestRole.Equals("B"))
        {
            // B 组实验
            Func<VipOfferViewModel>? func = null;
            if (initialize != null)
                func = () => (VipOfferViewModel)initialize.Invoke();
            OpenVip<VipOfferView, VipOfferViewModel>(source, owner, initialize: func, callback);
        }
        else
        {
            // 默认的
            Func<VipPageViewModel>? func = null;
            if (initialize != null)
                func = () => (VipPageViewModel)initialize.Invoke();
            OpenVip<VipPageView, VipPageViewModel>(source, owner, initialize: func, callback);
        }
    }
}

/*
 * Adds two extensions to a CardPopup whose content's DataContext is a view model. One configures
 * that view model. The other waits for the popup to close and returns the view model's Result.
 * Both move to the application dispatcher when called from another thread. GetResultAsync gives
 * the view model a CloseAction that closes the popup, so the view model ends the wait by invoking
 * it.
 */
using HandyControl.Controls;
using HandyControl.Tools.Extension;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;

namespace VipUnit.Extensions
{
    public static class CardPopupExtension
    {
        public static CardPopup Initialize<T>(this CardPopup cardPopup, Action<T> action = null) where T : class
        {
            if (!Application.Current.Dispatcher.CheckAccess())
                return Application.Current.Dispatcher.Invoke(() => cardPopup.Initialize(action));
            // Throws if the content has no DataContext of type T, before the action runs.
            if (cardPopup.Content is not FrameworkElement layout || layout.DataContext is not T vm)
                throw new InvalidOperationException($"未在用户控件中设置DataContext为{typeof(T).Name}");
            action?.Invoke(vm);
            return cardPopup;
        }

        public static async ValueTask<T> GetResultAsync<T>(this CardPopup cardPopup)
        {
            // Content and the popup's events belong to the UI thread, so calls from other threads
            // are re-run there.
            if (!Application.Current.Dispatcher.CheckAccess())
                return await Application.Current.Dispatcher.Invoke(() => cardPopup.GetResultAsync<T>());
            if (cardPopup.Content is not FrameworkElement layout || layout.DataContext is not IDialogResultable<T> vm)
                return default;
            var tcs = new TaskCompletionSource<T>();
            await Application.Current.Dispatcher.InvokeAsync(() =>
            {
                vm.CloseAction = () => cardPopup.Dispatcher.Invoke(cardPopup.Close);
                cardPopup.Closing += OnClosing;
            });
            cardPopup.Closed += OnClosed;
            return await tcs.Task.ConfigureAwait(false);

            // The result is read when closing starts, before the popup is gone.
            void OnClosing(object sender, CancelEventArgs e) => tcs.TrySetResult(vm.Result);

            void OnClosed(object sender, EventArgs e)
            {
                cardPopup.Closing -= OnClosing;
                cardPopup.Closed -= OnClosed;
                vm.CloseAction = null;
            }
        }
    }
}

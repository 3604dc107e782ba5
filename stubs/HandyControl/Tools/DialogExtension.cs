// Stand-in for HandyControl's HandyControl.Tools.Extension.DialogExtension: sets up a shown Dialog's view model
// and waits for its result.
using System.Windows;
using HandyControl.Controls;

namespace HandyControl.Tools.Extension;

public static class DialogExtension
{
    /// <summary>Runs <paramref name="configure"/> on the view's DataContext, which the view sets itself and must be a TViewModel.</summary>
    public static Dialog Initialize<TViewModel>(this Dialog dialog, Action<TViewModel> configure)
    {
        if (dialog.Content is not FrameworkElement { DataContext: TViewModel viewModel })
            throw new InvalidOperationException($"The dialog view's DataContext is not a {typeof(TViewModel).Name}.");
        configure?.Invoke(viewModel);
        return dialog;
    }

    /// <summary>Completes with the view model's Result when it calls CloseAction, which also closes the dialog.</summary>
    public static Task<T> GetResultAsync<T>(this Dialog dialog)
    {
        if (dialog.Content is not FrameworkElement { DataContext: IDialogResultable<T> viewModel })
        {
            // Nothing could ever close it, so the dialog is taken away again.
            dialog.Close();
            return Task.FromException<T>(new InvalidOperationException($"The dialog view's DataContext is not an IDialogResultable<{typeof(T).Name}>."));
        }
        var result = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
        viewModel.CloseAction = () => dialog.Dispatcher.Invoke(() =>
        {
            dialog.Close();
            result.TrySetResult(viewModel.Result);
        });
        return result.Task;
    }
}

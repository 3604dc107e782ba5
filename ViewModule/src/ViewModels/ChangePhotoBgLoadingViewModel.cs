/*
 * Dialog view model that, once loaded, awaits the Task given to it and then closes itself through
 * CloseAction. The close runs on the UI dispatcher in a finally block, so the dialog closes even
 * when the task throws or is null.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using CommunityToolkit.Mvvm.Input;
using HandyControl.Tools.Extension;
using Prism.Mvvm;

namespace ViewModule.ViewModels;

public partial class ChangePhotoBgLoadingViewModel : BindableBase, IDialogResultable<bool>
{
    [RelayCommand]
    private Task LoadedAsync()
    {
        return Task.Run(async () =>
        {
            try
            {
                if (Task != null) 
                    await Task;
            }
            finally
            {
                Application.Current.Dispatcher.Invoke(() => { CloseAction?.Invoke(); });
            }
        });
    }

    [RelayCommand]
    private void Close()
    {
        CloseAction?.Invoke();
    }

    public bool Result { get; set; }
    public Action CloseAction { get; set; }
    public Task Task { get; set; }
}

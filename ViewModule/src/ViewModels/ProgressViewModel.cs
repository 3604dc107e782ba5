/*
 * Backs a progress dialog that runs a task it is given, shows percent and item name as the task
 * reports them, and closes itself when the task ends. Closing early cancels through the shared
 * token source.
 */
using CommunityToolkit.Mvvm.Input;
using HandyControl.Controls;
using HandyControl.Tools.Extension;
using Prism.Mvvm;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using ViewModule.FileOperation.Options;
using ViewModule.Views;

namespace ViewModule.ViewModels
{
    public partial class ProgressViewModel : BindableBase, IDialogResultable<bool>
    {
        private int? _percent = 0;
        private string _itemName;

        //简单进度条
        public bool IsSimple { get; set; } = false;
        public bool Result { get; set; }
        public Action CloseAction { get; set; }
        public CancellationTokenSource TokenSource { get; set; }
        public BaseOptions Options { get; set; }
        public Task Task { get; set; }
        public int? Percent
        {
            get => _percent;
            set => SetProperty(ref _percent, value);
        }

        public string ItemName
        {
            get => _itemName;
            set => SetProperty(ref _itemName, value);
        }

        [RelayCommand]
        private async Task LoadedAsync()
        {
            // ContinueWith runs whether the task succeeded, faulted or was cancelled, and even
            // when Task is null, since awaiting null throws inside Task.Run. The dialog therefore
            // always closes, and it does so on the UI thread through the Dispatcher.
            await Task.Run(async () =>
            {
                await Task;
            }).ContinueWith(_ => Application.Current.Dispatcher.Invoke(() =>
            {
                CloseAction?.Invoke();
            }));
        }

        public void Progress(int percent, string name)
        {
            Percent = percent;

            // A null or empty name keeps the previous item name shown.
            if (!string.IsNullOrEmpty(name))
                ItemName = name;
        }

        public void SetTitle(string desc)
        {
            ItemName = desc;
        }
        
        [RelayCommand]
        private void Close()
        {
            // Close signals cancellation but does not wait for the running task to stop.
            TokenSource?.Cancel();
            CloseAction?.Invoke();
        }
    }
}

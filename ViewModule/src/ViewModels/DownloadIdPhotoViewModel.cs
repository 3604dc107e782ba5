/*
 * A progress dialog's view model that waits for a supplied task and closes itself when the task
 * finishes. When the view loads, LoadedAsync subscribes to the option's Progress event so Percent
 * follows the work, awaits Task on a thread-pool thread, then closes through the UI dispatcher.
 * Cancel signals the option's token source and closes at once.
 */
using CommunityToolkit.Mvvm.Input;
using HandyControl.Tools.Extension;
using Torlavex.AppBase;
using PluginCommon;
using PluginCommon.Options;
using Prism.Mvvm;
using System;
using System.Threading.Tasks;
using System.Windows;

namespace ViewModule.ViewModels
{
    public partial class DownloadIdPhotoViewModel : BindableBase, IDialogResultable<bool>
    {
        private int _percent;

        public bool Result { get; set; }

        public Action CloseAction { get; set; }

        public IdPhotoPluginOption Option { get; set; }

        /// <summary>
        /// The property name hides the System.Threading.Tasks.Task type inside this class, so the
        /// type has to be written fully qualified below.
        /// </summary>
        public ValueTask<bool> Task { get; set; }

        public int Percent { get => _percent; set => SetProperty(ref _percent, value); }

        [RelayCommand]
        private void Close()
        {
            CloseAction?.Invoke();
        }

        [RelayCommand]
        private Task LoadedAsync()
        {
            return System.Threading.Tasks.Task.Run(async () =>
            {
                if (Option != null)
                {
                    Option.Progress += Progress;
                }
                await Task;
                // The continuation after the await runs off the UI thread, so the close has to be
                // marshalled back to it.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    CloseAction?.Invoke();
                });

            });
        }


        /// <summary>
        /// Only the percentage is kept; the name argument is ignored.
        /// </summary>
        private void Progress(int percent, string name)
        {
            Percent = percent;
        }

        [RelayCommand]
        private void Cancel()
        {
            Option?.TokenSource?.Cancel();
            CloseAction?.Invoke();
        }
    }
}

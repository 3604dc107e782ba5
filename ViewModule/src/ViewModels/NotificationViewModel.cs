/*
 * Holds the image, text and close-button state for a pop-up notification card, which callers fill
 * through Initialize. The dialog host supplies CloseAction; if it is never set, Close does
 * nothing.
 */
using CommunityToolkit.Mvvm.Input;
using HandyControl.Tools.Extension;
using Prism.Mvvm;
using System;
using System.Windows.Media.Imaging;

namespace ViewModule.ViewModels
{
    public partial class NotificationViewModel : BindableBase, IDialogResultable<bool>
    {
        private BitmapImage _bitmapImage;
        private string _description;
        private BitmapImage _closeImage;
        private bool _showCloseButton;

        public bool Result { get; set; }

        public Action CloseAction { get; set; }

        [RelayCommand]
        private void Close()
        {
            CloseAction?.Invoke();
        }

        public BitmapImage BitmapImage
        {
            get => _bitmapImage;
            set => SetProperty(ref _bitmapImage, value);
        }

        public BitmapImage CloseImage
        {
            get => _closeImage;
            set => SetProperty(ref _closeImage, value);
        }

        public string Description
        {
            get => _description;
            set => SetProperty(ref _description, value);
        }
        public bool ShowCloseButton
        {
            get => _showCloseButton;
            set => SetProperty(ref _showCloseButton, value);
        }
    }
}

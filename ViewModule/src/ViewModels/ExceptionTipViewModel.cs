/*
 * A dialog's view model for an error tip that can close itself or open a contact dialog on top of
 * it.
 */
using CommunityToolkit.Mvvm.Input;
using HandyControl.Controls;
using HandyControl.Tools.Extension;
using Prism.Mvvm;
using System;
using System.Threading.Tasks;
using VipUnit.Views;
using VipUnit.ViewModels;
namespace ViewModule.ViewModels
{
    public partial class ExceptionTipViewModel : BindableBase, IDialogResultable<bool>
    {
        public bool Result { get; set; }

        public Action CloseAction { get; set; }

        [RelayCommand]
        private void Close()
        {
            CloseAction?.Invoke();
        }
        [RelayCommand]
        private async Task ContactUsAsync()
        {
           // The dialog is shown on the "HomePage" dialog token, the initializer sets nothing, and
           // the returned bool is awaited but not used.
           await Dialog.Show<ContactUsView>("HomePage").Initialize<ContactUsViewModel>(s =>
           {

           }).GetResultAsync<bool>();
        }
    }
}

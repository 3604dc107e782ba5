/*
 * Password entry dialog whose Sure command is enabled only for a usable password. In verification
 * mode it also needs a matching confirmation. Result is set only by Sure, so closing through Close
 * leaves it unset by this class.
 */
using CommunityToolkit.Mvvm.Input;
using HandyControl.Controls;
using HandyControl.Data;
using HandyControl.Tools.Extension;
using Prism.Mvvm;
using System;

namespace ViewModule.ViewModels
{
    public partial class PasswordViewModel : BindableBase, IDialogResultable<string>
    {
        private bool _isVerification;
        private string _secret;
        private string _verificationSecret;

        public string Result { get; set; }

        public Action CloseAction { get; set; }

        public bool IsVerification
        {
            get => _isVerification;
            set => SetProperty(ref _isVerification, value);
        }

        public string Secret
        {
            get => _secret;
            set
            {
                // Unlike VerificationSecret, Secret refreshes the command's enabled state even
                // when the value did not change.
                if (SetProperty(ref _secret, value))
                {
                }
                SureCommand.NotifyCanExecuteChanged();
            }
        }

        public string VerificationSecret
        {
            get => _verificationSecret;
            set
            {
                if (SetProperty(ref _verificationSecret, value))
                    SureCommand.NotifyCanExecuteChanged();
            }
        }

        [RelayCommand]
        private void Close()
        {
            CloseAction?.Invoke();
        }

        [RelayCommand(CanExecute = nameof(CanExecute))]
        private void Sure()
        {
            Result = Secret;
            CloseAction?.Invoke();
        }

        /// <summary>
        /// The warning goes to the Growl container registered under the token, so the view must
        /// host one with that token for the message to appear.
        /// </summary>
        public void Tip(string msg, string token = "DecompressView")
        {
            Growl.Warning(new GrowlInfo()
            {
                Message = msg,
                WaitTime = 2,
                ShowCloseButton = true,
                Token = token
            });
        }

        private bool CanExecute()
        {
            // Equals here is an ordinal, case-sensitive match, so "abc" and "Abc" keep Sure
            // disabled. Whitespace-only input also counts as empty.
            return IsVerification
                ? (!string.IsNullOrWhiteSpace(Secret) && !string.IsNullOrWhiteSpace(VerificationSecret) && Secret.Equals(VerificationSecret))
                : !string.IsNullOrWhiteSpace(Secret);
        }
    }
}

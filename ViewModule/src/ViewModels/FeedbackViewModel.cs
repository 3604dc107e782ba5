/*
 * Collects feedback (a suggestion, a contact channel with its details and a satisfaction level)
 * and sends it as one custom analytics event on submit. Each value is a bindable property, and the
 * satisfaction is set by a command taking the chosen level. Submit then shows a success
 * notification and clears the suggestion.
 */
using CommunityToolkit.Mvvm.Input;
using HandyControl.Controls;
using HandyControl.Data;
using Torlavex.AppBase;
using Torlavex.Analysis.Models;
using Prism.Mvvm;
using System.Collections.Generic;
using ViewModule.Enums;

namespace ViewModule.ViewModels
{
    public partial class FeedbackViewModel : BindableBase
    {
        private string _suggestion;
        private string _currentContactMode;
        private string _contactInformation;
        private Satisfaction _satisfaction;

        public string Image => "/Resource/Images/guangpan.png";

        public string Desc => "对于我们的服务您是否有更多的建议或意见，欢迎向我们发送，我们会努力做的更好，谢谢！";

        public string Suggestion { get => _suggestion; set => SetProperty(ref _suggestion, value); }
        public List<string> ContactMode { get; } = ["QQ", "微信", "邮箱", "电话"];
        public string CurrentContactMode { get => _currentContactMode; set => SetProperty(ref _currentContactMode, value); }


        /// <summary>
        /// Set either directly by binding or through ExperienceChanged, which assigns the parameter
        /// it receives.
        /// </summary>
        public Satisfaction Satisfaction { get => _satisfaction; set => SetProperty(ref _satisfaction, value); }

        [RelayCommand]
        private void ExperienceChanged(Satisfaction satisfaction) => Satisfaction = satisfaction;

        public string ContactInformation { get => _contactInformation; set => SetProperty(ref _contactInformation, value); }


        [RelayCommand]
        private void Submit() 
        {
            // Sent without any checks, so empty or null fields go out as they are, and the enum
            // goes out as its integer value.
            AppManager.Current.Analysis.SendEvent(new CustomEventData()
            {
                EventName = "Feedback",
                Params = new CustomEventParams()
                {
                    ["Function_Name"] = "Feedback",
                    ["Satisfaction"] = (int)Satisfaction,
                    ["Suggest"] = Suggestion,
                    ["ContactStyle"] = CurrentContactMode,
                    ["Contact"] = ContactInformation,
                }
            });


            // The notification goes to the growl container registered under the "Setting" token
            // and shows for two seconds.
            Growl.Success(new GrowlInfo()
            {
                Message = "提交成功！",
                ShowCloseButton=true,
                WaitTime=2,
                Token = "Setting"
            });
            // Only the suggestion is cleared, so the contact mode, contact details and
            // satisfaction stay filled in for the next submit.
            Suggestion = "";
        }
    }
}

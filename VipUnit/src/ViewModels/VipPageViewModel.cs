/*
 * Backs the default purchase page. It holds the coupon switch that GetPriceCodes passes to the
 * base price lookup, fixed question-and-answer entries, and commands for the user agreement and
 * the contact dialog. A coupon dialog is offered after loading, and a retain window opens when a
 * user who is not VIP closes the page.
 */
using CommunityToolkit.Mvvm.Input;
using HandyControl.Tools.Extension;
using Torlavex.AppBase;
using Torlavex.AppBase.Pay;
using Torlavex.Models.App;
using TorlaVex;
using TorlaVex.Stores;
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using VipUnit.Utils;
using VipUnit.Views;
using Application = System.Windows.Application;

namespace VipUnit.ViewModels
{
    public partial class VipPageViewModel : VipBaseViewModel
    {
        /// <inheritdoc />
        public override string WindowName => "VIP界面";




        /// <summary>
        /// Only this value reaches the base GetPriceCodes; the coupon argument that callers pass is
        /// ignored.
        /// </summary>
        private bool _isUseCoupon;
        /// <summary>
        /// 取消使用卷 支付时用不用卷
        /// </summary>
        public bool IsUseCoupon
        {
            get => _isUseCoupon;
            set
            {
                if (value == _isUseCoupon) return;
                _isUseCoupon = value;
                OnPropertyChanged();
            }
        }

       

        [RelayCommand]
        private void OpenUserAgreement(string source)
        {
            // Launches whatever AppInfo.UserAgreement holds through the shell, so it must be a URL or
            // path the system can open.
            Process.Start(new ProcessStartInfo(TorlaVex.AppInfo.Instance.UserAgreement) { UseShellExecute = true });
        }

        [RelayCommand]
        private void ContactUs(string source)
        {
            // Shown in the "VipPageView" dialog container without awaiting its result, so the
            // command returns immediately.
            HandyControl.Controls.Dialog.Show<ContactUsView>("VipPageView").GetResultAsync<bool>();
        }

        /// <inheritdoc />
        public override async void Close(Window window)
        {
            // The page closes first. The retain window opens afterwards only for a user who is not
            // VIP with ShowVipRetain enabled, and gets the first GoodsCollection entry, or null,
            // as PermanentGoods.
            base.Close(window);
            if (!AppManager.Current.Account.User.IsVip && TorlaVex.AppInfo.Instance.ShowVipRetain)
            {
                VipUtil.OpenVip<RetainView, RetainViewModel>(Source, owner: Application.Current.MainWindow, initialize: () => new RetainViewModel()
                {
                    PermanentGoods = GoodsCollection?.FirstOrDefault()
                });
            }
        }

       

        /// <inheritdoc />
        public override async Task Load()
        {
            // After the base load, the "ShownCoupon" flag from LocalStore, false when absent,
            // decides whether the unawaited coupon dialog opens; this method never stores the
            // flag.
            await base.Load();
            // 卷 判断 卷是不是已经弹过了
            bool hasShown = LocalStore.Instance.GetOrCreate(key: "ShownCoupon", (() => false));
            // 没有领取过
            if (!hasShown)
            {
                // 显示领取 卷
                HandyControl.Controls.Dialog.Show<CouponReceiveView>("VipPageView").GetResultAsync<bool>();
            }
        }

        /// <inheritdoc />
        protected override string[] GetPriceCodes(bool coupon = false, bool subscribe = false)
        {
            return base.GetPriceCodes(IsUseCoupon, subscribe);
        }



        /// <summary>
        /// The entries are anonymous objects, so bindings depend on the exact property names
        /// Avator, Ask, Answerator and Answer; the images come from pack URIs in this assembly.
        /// </summary>
        public object[] AskLists { get; set; } = new object[]
        {
            new
            {
                Avator = "pack://application:,,,/VipUnit;component/Resource/Image/Avator/头像1@2x.png",
                Ask = "这个永久是付完钱之后，一直可以用吗？",
                Answerator = "pack://application:,,,/VipUnit;component/Resource/Image/Avator/头像10@3x.png",
                Answer = "是的，我都用了好几年了，没有再付过钱，一直新增功能，也没有额外收费。"
            },
            new
            {
                Avator = "pack://application:,,,/VipUnit;component/Resource/Image/Avator/头像11@3x.png",
                Ask = "解压速度快吗？",
                Answerator = "pack://application:,,,/VipUnit;component/Resource/Image/Avator/头像2@2x.png",
                Answer = "还挺快的，我觉得比很多都快，网上很多都有广告，还会往电脑里面装很多垃圾软件和病毒，这个很干净很放心。"
            },
            new
            {
                Avator = "pack://application:,,,/VipUnit;component/Resource/Image/Avator/头像3@2x.png",
                Ask = "买了会员后，会不会有问题没人搭理？",
                Answerator = "pack://application:,,,/VipUnit;component/Resource/Image/Avator/头像4@3x.png",
                Answer = "之前用久了忘记会员账号，直接扫软件内的二维码在公众号找客服，立马就有人回复很快就给我找回了，有耐心人也热情，挺好的。"
            },
            new
            {
                Avator = "pack://application:,,,/VipUnit;component/Resource/Image/Avator/头像5@3x.png",
                Ask = "会员买了之后可以几台设备用呢？",
                Answerator = "pack://application:,,,/VipUnit;component/Resource/Image/Avator/头像6@3x.png",
                Answer = "没看到有限制，我工作有几台电脑，目前共用一个会员都没有限制，都能同时用。"
            },
        };
    }
}

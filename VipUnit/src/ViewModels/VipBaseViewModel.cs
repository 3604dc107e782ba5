/*
 * Shared base for VIP purchase windows. It loads goods for the current platform and experiment
 * group, rewrites their display names, descriptions and list prices, and creates QR-code orders
 * for the selected goods. Load starts a ten-minute countdown that feeds Span, and Unloaded cancels
 * it, so the two bracket a window's life. LoadGoodsAsync fills GoodsCollection and selects the
 * first entry. LoadQrcodeAsync then builds an order from SelectedGoods and the current pay type,
 * and switches once to another pay type of the same mode when order creation fails.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Common.Utils;
using CommunityToolkit.Mvvm.Input;
using Torlavex.AppBase;
using Torlavex.AppBase.Pay;
using Torlavex.Models.App;
using TorlaVex.Experiment;
using TorlaVex.Extensions;

namespace VipUnit.ViewModels
{
    public abstract partial class VipBaseViewModel : GoodsWindowVm
    {
        private TimeSpan _span;
        /// <summary>
        /// Created by Load and cancelled and disposed by Unloaded; in this class it only stops the
        /// coupon countdown.
        /// </summary>
        private CancellationTokenSource _cts;

        public GoodsInfo SubscribeGoods
        {
            get => _subscribeGoods;
            set
            {
                if (Equals(value, _subscribeGoods)) return;
                _subscribeGoods = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Virtual so that subclasses can replace it; ModifyGoods adds it to the Forever goods
        /// price to form that goods' list price, and it starts at 50.
        /// </summary>
        public virtual decimal CouponAmount
        {
            get => _couponAmount;
            set
            {
                if (value == _couponAmount) return;
                _couponAmount = value;
                OnPropertyChanged();
            }
        }

        public const string Desc = "折合:￥{0:F2}元/天";

        public TimeSpan Span
        {
            get => _span;
            set
            {
                if (value.Equals(_span)) return;
                _span = value;
                OnPropertyChanged();
            }
        }

        [RelayCommand]
        public virtual void ShowPolicy()
        {
            Process.Start(new ProcessStartInfo(TorlaVex.AppInfo.Instance.PrivacyPolicy) { UseShellExecute = true});
        }

        [RelayCommand]
        private void ShowVipAgreement()
        {
            Process.Start(new ProcessStartInfo(TorlaVex.AppInfo.Instance.VipUserAgreement) { UseShellExecute = true });
        }

        [RelayCommand]
        public virtual Task Load()
        {
            _cts = new CancellationTokenSource();
            // The countdown is not awaited, so Load returns at once; the Progress callback writes
            // each remaining time into Span on the context captured when it was created here.
            CouponUtil.CountdownAsync(TimeSpan.FromMinutes(10), new Progress<TimeSpan>(p => Span = p),
                _cts.Token);
            return Task.CompletedTask;
        }

        [RelayCommand]
        public virtual async Task LoginAsync()
        {
            await AccountManagerEx.TryLoginAsync(AppManager.Current.Account);
        }

        [RelayCommand]
        public virtual async Task LogoutAsync()
        {
            await AccountManagerEx.TryLogoutAsync(AppManager.Current.Account);
        }


        protected virtual string[] GetPriceCodes(bool coupon = false, bool subscribe = false) =>
            AppManager.Current.AppInfo.Platform.GetPriceCodes(coupon, subscribe);
        protected override async Task LoadGoodsAsync()
        {
            if (IsInDesignMode) return;
            try
            {
                GoodsCollection.Clear();
                GoodsInfo[] goods;
                // Experiment group A always loads the plain price codes. Other groups load
                // subscription codes for users whose SignInfo is missing or not signed, and load
                // plain codes otherwise.
                if (Experiment.Instance.VipCountRole != "A")
                {
                    if (AppManager.Current.Account.User.SignInfo?.IsSign != true)
                    {
                        var codes = GetPriceCodes(false, true);
                        goods = await AppManager.Current.Payment.GetGoodsByIdsAsync(codes);
                        // Only Week7 and Month goods are tagged as subscriptions; LoadQrcodeAsync
                        // reads this anonymous Tag through dynamic, so the IsSubscribe property
                        // name must stay as it is.
                        foreach (var info in goods?.Where(p => p.VipType is VipType.Week7 or VipType.Month) ?? Array.Empty<GoodsInfo>())
                        {
                            info.Tag = new { IsSubscribe = true };
                        }
                    }
                    else
                    {
                        goods = await AppManager.Current.Payment.GetGoodsByIdsAsync(GetPriceCodes());
                    }
                }
                else
                {
                    var codes = GetPriceCodes();
                    goods = await AppManager.Current.Payment.GetGoodsByIdsAsync(codes);

                }


                // A null result is passed on as an empty array, so ModifyGoods never receives
                // null.
                ModifyGoods(goods ??[]);

                // Forever goods come first and the rest follow in descending VipType order; when
                // goods is null, sorts is null, AsEnumerable passes that null through, and the
                // loop falls back to an empty array.
                var sorts = goods?.OrderBy(p => p.VipType == VipType.Forever ? 0 : 1).ThenByDescending(p => p.VipType);
                foreach (var info in sorts.AsEnumerable() ?? Array.Empty<GoodsInfo>())
                {
                    GoodsCollection?.Add(info);
                }

                await Task.Delay(50);

                // After a 50 ms pause, this selects the first sorted entry, which is the Forever
                // goods when one was loaded, or null when the list is empty.
                SelectedGoods = GoodsCollection?.FirstOrDefault() ;
            }
            catch (Exception e)
            {
                // Any failure, including one from the payment service, is reported to analytics
                // and is not rethrown.
                AppManager.Current.Analysis.SendExceptionEvent(e);
            }
            finally
            {
                // A failed load is reported above; the list may stay empty or only partly filled.
                IsGoodsLoading = false;
            }
        }

        protected override PayTypeInfo GetPayTypeInfo()
        {
            return base.GetPayTypeInfo();
        }
        
        /// <summary>
        /// Set on the first failed order and never reset, so the automatic pay-type switch happens
        /// at most once per view model instance.
        /// </summary>
        bool _isAutoChangedPayType = false;
        private decimal _couponAmount =(decimal) 50;
        private GoodsInfo _subscribeGoods;

        protected override async Task LoadQrcodeAsync()
        {
            // No order is created unless the user is logged in, QR-code pay mode is active, and
            // the selected goods has a non-blank Id.
            if (!AppManager.Current.Account.IsLogin || 
                !IsQrcodePayMode || string.IsNullOrWhiteSpace(SelectedGoods?.Id))
                return;
            var curPayTypeInfo = GetPayTypeInfo();
            if (curPayTypeInfo == null)
            {
                return;
            }

            IsQrcodeLoading = true;
            QrcodeError = false;
            try
            {
                // In the test environment every order is priced at 0.01, whatever the price of the
                // goods.
                var orderInfo = new OrderInfo
                {
                    GoodsId = SelectedGoods?.Id,
                    PayType = GetPayTypeInfo().PayType,
                    Source = Source,
                    Price =  AppManager.Current.IsTestEnvironment?0.01m : SelectedGoods?.Price
                };

                // For subscription goods tagged in LoadGoodsAsync, SubscribeGoods is set to the
                // loaded Month goods, or to null if there is none in the list.
                if (((dynamic)SelectedGoods?.Tag)?.IsSubscribe == true)
                {
                    SubscribeGoods = GoodsCollection?.FirstOrDefault(p => p.VipType == VipType.Month);
                }

                var info = await AppManager.Current.Payment.CreateQrcodeOrderAsync(orderInfo);
                QrcodeImage = info.QrcodeImage;
            }
            catch (Exception e)
            {
                QrcodeError = true;
                QrcodeImage = null;
                // The failing pay type is disabled. On the first failure only, the selection moves
                // to another pay type with the same pay mode, if one exists.
                curPayTypeInfo.Disabled = true;
                if (!_isAutoChangedPayType)
                {
                    _isAutoChangedPayType = true;
                    var payTypeInfo = PayTypeCollection.FirstOrDefault(p =>
                        p != curPayTypeInfo && p.PayType.GetPayMode() == curPayTypeInfo.PayType.GetPayMode());
                    if (payTypeInfo != null)
                    {
                        SelectedPayTypeInfo = payTypeInfo;
                    }
                }
            }
            finally
            {
                IsQrcodeLoading = false;
            }
        }
        [RelayCommand]
        public virtual void Close(Window window)
        {
            window?.Close();
        }

        [RelayCommand]
        public virtual void Unloaded()
        {
            // Stops the countdown started by Load; the null-conditional calls cover an Unloaded
            // that arrives before any Load has run.
            _cts?.Cancel();
            _cts?.Dispose();
        }

        public virtual void ModifyGoods(IEnumerable<GoodsInfo> infos)
        {
            foreach (var p in infos)
            {
                // Sets the default per-day text for every goods; the Week7, Season, Year and
                // Forever cases overwrite it, and types with no case below keep it.
                p.Desc1 = $"每天仅需￥{UnitPrice(p.VipType, p.Price)}";
                switch (p.VipType)
                {
                    case VipType.Day:
                        p.Name = "3天";
                        p.OrgPrice = p.Price + 20;
                        break;
                    case VipType.Week7:
                        p.Name ="7天体验";
                        p.Desc1 = "短期划算";
                        // Example: a price of 9.9 gives 14.9, which is rounded up to an OrgPrice
                        // of 15.
                        p.OrgPrice =Math.Ceiling(p.Price + 5);
                        break;
                    case VipType.Month:
                        p.Name = "月度";
                        p.OrgPrice = p.Price +10;
                        break;
                    case VipType.Season:
                        p.Name = "季度";
                        p.Desc1 =string.Format(Desc,UnitPrice(VipType.Season, p.Price));
                        p.Desc2 = "";
                        p.OrgPrice = p.Price + 20;
                        break;
                    case VipType.Year:
                        p.Name = "年度";
                        p.Desc1 = string.Format(Desc, UnitPrice(VipType.Year, p.Price));
                        p.Desc2 = "";
                        p.OrgPrice = p.Price + 30;
                        break;
                    case VipType.Year2:
                        p.Name = "2年送24个月";
                        p.Desc2 = "买一送一";
                        p.OrgPrice = p.Price + 300m;
                        break;
                    case VipType.Year1:
                        p.Name = "1年送12个月";
                        p.OrgPrice = p.Price + 200m;
                        p.Desc2 = "买一送一";
                        break;
                    case VipType.Forever:
                        p.Name = "永久";
                        p.Desc1 = string.Format(Desc, 0.01);
                        // The Forever list price is its price plus CouponAmount, for example 99 +
                        // 50 = 149 with the default amount; it is also the only goods marked
                        // Recommended.
                        p.OrgPrice= p.Price + CouponAmount;
                        p.Desc2 = "限时特惠";
                        p.Recommended = true;
                        break;
                }
            }
        }

        protected virtual double UnitPrice(VipType type, decimal price)
        {
            // Divides the price by the number of days each type covers and rounds to two decimal
            // places. For example, a Year price of 366 gives 1.00 and a Month price of 99 gives
            // 3.19. Types with no case here, including Week7 and Forever, give 0.
            return type switch
            {
                VipType.Month => Math.Round((double)price / 31, 2),
                VipType.Season => Math.Round((double)price / 92, 2),
                VipType.Day => Math.Round((double)price / 3, 2),
                VipType.Week => Math.Round((double)price / 7, 2),
                VipType.Year => Math.Round((double)price / 366, 2),
                VipType.Year2 => Math.Round((double)price / 1460, 2),
                VipType.Year1 => Math.Round((double)price / 730, 2),
                _ => 0
            };
        }


    }
}

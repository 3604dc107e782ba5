/*
 * Provides one process-wide object that reads A/B-test group labels ("roles") for the app's
 * experiments and keeps each label in a private field after the first non-null read. The
 * free-trial count lives in the local store instead of memory, so it outlasts restarts.
 * InitializeExperiments applies the free-trial experiment. On first run, some roles set a fixed
 * starting count. Role C adds one trial per local calendar day during the first days after
 * install. Everything is read through AppManager.Current, so it must be ready before any member
 * here is touched.
 */
using Torlavex.AppBase;
using System;

namespace TorlaVex.Experiment
{
    public class Experiment
    {
        /// <summary>
        /// Lazy&lt;T&gt; built this way is thread-safe by default, so concurrent first accesses
        /// still create exactly one Experiment.
        /// </summary>
        private static readonly Lazy<Experiment> Lazy = new Lazy<Experiment>(() => new Experiment());
        public static Experiment Instance => Lazy.Value;

        public string FreeTrailRole
        {
            // The ?? pattern queries GetRole once and stores the result, and every role property
            // below works the same way. If GetRole yields null, nothing is stored and the next
            // access asks again.
            get => _freeTrailRole ?? (_freeTrailRole =
                AppManager.Current.ABTest.GetRole("FreeTrial"));
        }

        public string VipCountRole
        {
            get => _vipCountRole ?? (_vipCountRole =
                AppManager.Current.ABTest.GetRole("VipCount"));
        }

        public string HomePageRole
        {
            get => _homePageRole ?? (_homePageRole =
                AppManager.Current.ABTest.GetRole("HomePage"));
        }

        public string PreviewRole
        {
            get => _previewRole ?? (_previewRole =
                AppManager.Current.ABTest.GetRole("SystemPreview"));
        }

        public string FirstRunVipRole
        {
            get => _firstRunVipRole ?? (_firstRunVipRole =
                AppManager.Current.ABTest.GetRole("FirstRunVip"));
        }

        public int TrailCount
        {
            // Not cached in memory: each read goes to the local store under "FreeTrial", creating
            // the entry as 0 if it is absent, and each write replaces it.
            get => AppManager.Current.DataManager.LocalStore.GetOrCreate("FreeTrial", () => 0);
            set => AppManager.Current.DataManager.LocalStore.Set("FreeTrial", value);
        }

        /// <summary>
        /// VIp券间隔与橙色横幅实验
        /// </summary>
        public string VipCouponShowRole
        {
            get => _vipCouponShowRole ?? (_vipCouponShowRole =
                AppManager.Current.ABTest.GetRole("VipCouponShowTiming"));
        }


        /// <summary>
        /// 电池子页面改版（20260617）
        /// </summary>
        public string HomeViewPageRole
        {
            get => _homeViewPageRole ?? (_homeViewPageRole =
                AppManager.Current.ABTest.GetRole("HomeViewPage20260617"));
        }

        /// <summary>
        /// 电池子页面Icon策略（20260702）
        /// A: 原icon
        /// B: 纯色icon
        /// </summary>
        public string HomeViewIconPageRole
        {
            get => _homeViewIconPageRole ?? (_homeViewIconPageRole =
                AppManager.Current.ABTest.GetRole("HomeViewIcon20260702"));
        }

        /// <summary>
        /// 价格实验（20260710）
        /// A: 原价格
        /// B: 99优惠续费后一年99元
        /// </summary>
        public string PriceTestRole
        {
            get => _priceTestRole ?? (_priceTestRole =
                AppManager.Current.ABTest.GetRole("PriceTest20260710"));
        }

        /// <summary>
        /// 会员页AB实验（20260714）
        /// A: 原会员页审核方式
        /// B: BaMiTz类型审核方式，用户申请成功成为会员，不成功不是
        /// </summary>
        public string VipPageTestRole
        {
            get => _vipPageTestRole ?? (_vipPageTestRole =
                AppManager.Current.ABTest.GetRole("VipPageTest20260714"));
        }

        /// <summary>
        /// 新用户气泡实验（20260805）
        /// A: 开
        /// B: 关
        /// </summary>
        public string NewUserBubbleTestRole
        {
            get => _newUserBubbleTestRole ?? (_newUserBubbleTestRole =
                AppManager.Current.ABTest.GetRole("NewUserBubbleTest20260805"));
        }

        /// <summary>
        /// 倒计时显示实验（20260824）
        /// A: 开（创建VIP倒计时）
        /// B: 关（删除VIP倒计时）
        /// </summary>
        public string CountdownVisibleTestRole
        {
            get => _countdownVisibleTestRole ?? (_countdownVisibleTestRole =
                AppManager.Current.ABTest.GetRole("CountdownVisibleTest20260824"));
        }

        private string _freeTrailRole;
        private string _vipCountRole;
        private string _homePageRole;
        private string _previewRole;
        private string _firstRunVipRole;
        private string _vipCouponShowRole;
        private string _homeViewPageRole;
        private string _homeViewIconPageRole;
        private string _priceTestRole;
        private string _vipPageTestRole;
        private string _newUserBubbleTestRole;
        private string _countdownVisibleTestRole;

        /// <summary>
        /// Can be called more than once. While IsFirstRun is true the fixed counts are reapplied
        /// each call, and role C's grant is limited to once per day by its stored timestamp.
        /// </summary>
        public void InitializeExperiments()
        {
            FreeTrailExperiment();
        }

        private void FreeTrailExperiment()
        {
            //因为A - E的 Role改为只有第一次时判断一下
            if (AppManager.Current.IsFirstRun)
            {
                // Example: role "A" on first run stores 3 and "D" stores 0. Role "C" or any
                // unlisted role leaves the stored count as it was, which is 0 on a fresh store.
                switch (FreeTrailRole)
                {
                    case "A":
                    case "B":
                    case "E":
                        TrailCount = 3;//成为会员免费3次
                        break;
                    case "D":
                        TrailCount = 0;//无免费
                        break;
                    case "F":
                        TrailCount = 1;//成为会员免费1次
                        break;
                }
            }
            // Runs on every call, not only on first run, so a role C user can collect a trial on
            // several days.
            if (FreeTrailRole.Equals("C"))
            {
                // FirstInstall is read as Unix milliseconds and shifted to local time. Example:
                // installed on day D at 15:00, the cutoff is midnight at the start of D+3, so
                // calls on D, D+1 and D+2 can grant and later calls return early.
                var installTime = DateTimeOffset.FromUnixTimeMilliseconds(AppManager.Current.AppInfo.FirstInstall).LocalDateTime;
                //如果是3天内安装的礼券用户则可获取
                if (installTime.AddDays(3).Date < DateTime.Now)
                    return;
                // DateTime.MinValue is the "never granted" marker created when the key is missing.
                var couponGetTime = AppManager.Current.DataManager.LocalStore.GetOrCreate("CouponFreeTrial", () => DateTime.MinValue);
                //如果今天未发放则赠送1次
                if (couponGetTime == DateTime.MinValue || couponGetTime.Date < DateTime.Now.Date)
                {
                    // Example: last grant yesterday at 22:00 and now 09:00 today gives yesterday <
                    // today, so the count rises by one. A second call today compares today < today
                    // and grants nothing.
                    TrailCount++;
                    // Recorded right after the increment so any later call on the same local day
                    // skips the grant.
                    AppManager.Current.DataManager.LocalStore.Set("CouponFreeTrial", DateTime.Now);
                }
            }
        }
    }
}

using System;
using Torlavex.AppBase;

namespace TorlaVex.Experiment
{
    public class Experiment
    {
        private string _freeTrailRole, _vipCountRole, _homePageRole, _previewRole, _firstRunVipRole;
        
        static readonly Lazy<Experiment> Lazy = new Lazy<Experiment>(() => new Experiment());
        
        public static Experiment Instance => Lazy.Value;
        
        /// <summary>
        /// Each role is fetched once and cached; a null result is fetched again on the next read.
        /// </summary>
        public string FreeTrailRole => _freeTrailRole ?? (_freeTrailRole = AppManager.Current.ABTest.GetRole("FreeTrial"));

        public string VipCountRole => _vipCountRole ?? (_vipCountRole = AppManager.Current.ABTest.GetRole("VipCount"));

        public string HomePageRole => _homePageRole ?? (_homePageRole = AppManager.Current.ABTest.GetRole("HomePage"));

        public string PreviewRole => _previewRole ?? (_previewRole = AppManager.Current.ABTest.GetRole("SystemPreview"));

        public string FirstRunVipRole => _firstRunVipRole ?? (_firstRunVipRole = AppManager.Current.ABTest.GetRole("FirstRunVip"));

        public int TrailCount
        {
            get { return AppManager.Current.DataManager.LocalStore.GetOrCreate("FreeTrial", () => 0); }
            set { AppManager.Current.DataManager.LocalStore.Set("FreeTrial", value); }
        }

        public void InitializeExperiments()
        {
            FreeTrailExperiment();
        }

        /// <summary>
        /// 免费试用实验
        /// </summary>
        private void FreeTrailExperiment()
        {
            // Only a first run sets the trial count, so later starts keep what was used. Groups
            // not listed leave the stored count alone, which reads as 0 if never set.
            if (AppManager.Current.IsFirstRun)
            {
                switch (FreeTrailRole)
                {
                    case "A":
                    case "B":
                    case "E":
                        TrailCount = 3;
                        break;
                    case "D":
                        TrailCount = 0;
                        break;
                    case "F":
                        TrailCount = 1;
                        break;
                }
            }

            // Group C earns one extra trial per calendar day, on top of any count already stored,
            // and this block runs on every start, not only the first.
            if (FreeTrailRole.Equals("C"))
            {
                //安装日不超过3天
                var installDate = DateTimeOffset.FromUnixTimeMilliseconds(AppManager.Current.AppInfo.FirstInstall).LocalDateTime;
                // Stops once now is past midnight of install day plus three, e.g. installed on day
                // 1 local time, trials are granted through day 3 and end as day 4 begins.
                if (installDate.AddDays(3).Date < DateTime.Now)
                    return;

                var lastDate = AppManager.Current.DataManager.LocalStore.GetOrCreate("CouponFreeTrial", () => DateTime.MinValue);
                // MinValue marks a user never granted a daily trial, so the first start in the
                // window always adds one.
                if (lastDate == DateTime.MinValue || lastDate.Date < DateTime.Now.Date)
                {
                    TrailCount++;
                    AppManager.Current.DataManager.LocalStore.Set("CouponFreeTrial", DateTime.Now);
                }
            }
        }
    }
}

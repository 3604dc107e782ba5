/*
 * Drives a video-style VIP purchase page. It starts with a bundled preview image and a relative
 * video path, tracks whether the media has opened, and offers just two goods drawn from the
 * platform price codes. Load reruns the base countdown and clears IsMediaOpened, which only the
 * MediaOpen command sets back to true. Goods are wrapped in GoodItem entries, and selecting one,
 * at load time or through SelectionChanged, passes its GoodsInfo to SelectGoods.
 */
using Torlavex.AppBase;
using Torlavex.AppBase.Pay;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using CommunityToolkit.Mvvm.Input;
using Torlavex.Models.App;
using TorlaVex.Extensions;
using VipUnit.Models;

namespace VipUnit.ViewModels
{
    public partial class VideoVipPageViewModel : VipBaseViewModel
    {
        private ImageSource _imageSource;
        public override string WindowName => "视频Vip";

        public ImageSource ImageSource
        {
            get => _imageSource;
            set
            {
                if (Equals(value, _imageSource)) return;
                _imageSource = value;
                OnPropertyChanged();
            }
        }

        private bool _isMediaOpened;

        public bool IsMediaOpened
        {
            get => _isMediaOpened;
            set
            {
                if (value == _isMediaOpened) return;
                _isMediaOpened = value;
                OnPropertyChanged();
            }
        }

        public string VideoUri { get; set; }

        public ObservableCollection<GoodItem> GoodsItems { get; } = new ObservableCollection<GoodItem>();

        public VideoVipPageViewModel()
        {
            ImageSource = new BitmapImage(new Uri("pack://application:,,,/VipUnit;component/Resource/Image/VideoVip/qhsem_4301.png"));
            VideoUri = "Resource/Image/VideoVip/qhsem_4301.mp4";
        }

        [RelayCommand]
        private void MediaOpen()
        {
            IsMediaOpened = true;
        }

        public override async Task Load()
        {
            await base.Load();
            // Cleared on every load, so the flag stays false until MediaOpen runs again for this
            // load.
            IsMediaOpened = false;
        }

        
        [RelayCommand]
        private void SelectionChanged(GoodItem item)
        {
            SelectGoods(item.GoodsInfo);
        }

        protected override async Task LoadGoodsAsync()
        {
            if (IsInDesignMode) return;
            // Unlike the base version there is no catch here, so a failed fetch propagates to the
            // caller, while finally still clears IsGoodsLoading.
            try
            {
                GoodsItems.Clear();
                var codes = TorlaVex.AppInfo.Instance.Platform.GetPriceCodes(false, false);
                var infos = await AppManager.Current.Payment.GetGoodsByIdsAsync(codes);
                ModifyGoods(infos);
                infos = infos.OrderByDescending(p => p.BuyCount).ToArray();
                // After sorting by BuyCount in descending order, this keeps the most-bought and
                // the least-bought goods; when only one goods is returned, both entries hold that
                // same item.
                var tmp = new[] { infos.FirstOrDefault(), infos.LastOrDefault() };
                foreach (var goodsInfo in tmp)
                {
                    GoodsItems.Add(new GoodItem{GoodsInfo = goodsInfo});
                }

                var item = GoodsItems.FirstOrDefault();
                if (item != null)
                {
                    // The first entry is the most-bought goods; it is marked selected for the view
                    // and is also passed to SelectGoods, so both stay in step.
                    item.IsSelected = true;
                    SelectGoods(item.GoodsInfo);
                }
            }
            finally
            {
                IsGoodsLoading = false;
            }
        }
    }
}

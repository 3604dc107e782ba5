/*
 * Drives a purchase page that shows plans, fixed question-and-answer and review entries, a
 * dismissible notice and a coupon switch. Load runs the base load and then may offer the coupon
 * dialog, based on a stored flag. ModifyGoods rewrites each plan's name, descriptions and OrgPrice
 * by its VipType. GetPriceCodes passes the coupon switch into the base price lookup. Close sends
 * users who are not VIP on to a retain window.
 */
using CommunityToolkit.Mvvm.Input;
using HandyControl.Tools.Extension;
using Torlavex.AppBase;
using Torlavex.AppBase.Pay;
using Torlavex.Models.App;
using TorlaVex;
using TorlaVex.Stores;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using VipUnit.Utils;
using VipUnit.Views;
using Application = System.Windows.Application;

namespace VipUnit.ViewModels;

public partial class VipOfferViewModel : VipBaseViewModel
{
    private int _tabIndex = 0;

    /// <summary>
    /// The setter skips unchanged values, so bindings hear only real tab switches.
    /// </summary>
    public int TabIndex
    {
        get => _tabIndex;
        set
        {
            if (value == _tabIndex)
                return;
            _tabIndex = value;
            OnPropertyChanged();
        }
    }

    private bool _isShowNotify = true;

    /// <summary>
    /// Unlike TabIndex, this setter raises PropertyChanged even when the value is unchanged.
    /// </summary>
    public bool IsShowNotify
    {
        get => _isShowNotify;
        set
        {
            _isShowNotify = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// The entries are anonymous objects, so XAML bindings must use Avator, Ask, Answerator and
    /// Answer exactly as spelled; avatars are pack URIs into this assembly's resources.
    /// </summary>
    public object[] AskLists { get; set; } =
    [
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
    ];

    /// <summary>
    /// Seven review entries fill the reserved capacity of 7; bindings read Avator, CreateUser,
    /// VipType, Append, Content and Id, and Append is empty for most of them.
    /// </summary>
    public List<object> ReviewLists { get; set; } =
        new(7)
        {
            new
            {
                Avator = "pack://application:,,,/VipUnit;component/Resource/Image/Avator/头像1@2x.png",
                CreateUser = "晨雾里的猫",
                VipType="永久会员",
                Append="",
                Content = "之前用别的软件解压几个G的大文件，等了四五十分钟。换了这款，一下就解压好了，解压速度跟开了会员加速下载似的，真心快！效率提升不是一点半点，强烈推荐给急性子的朋友！",
                Id="8921"
            },
            new
            {
                Avator = "pack://application:,,,/VipUnit;component/Resource/Image/Avator/头像10@3x.png",
                CreateUser = "橘子汽水",
                VipType="永久会员",
                 Append="",
                Content = "软件是付费的，但就付一次！没有后续套路，不像有些软件变着法收年费。算下来就是一杯奶茶的钱，买断终身使用，感觉像捡了个大便宜，特别踏实。",
                Id="7654"
            },
            new
            {
                Avator = "pack://application:,,,/VipUnit;component/Resource/Image/Avator/头像11@3x.png",
                CreateUser = "蓝色风铃",
                VipType="年度会员",
                Append="已续费过三次",
                Content = "专门用来备份工作资料，同样的文件，用它压缩后比同类软件能再小10%-15%，长期积累下来，给我省出了好几个G的硬盘空间。压缩率高这点，属实是硬实力！",
                Id="6432"
            },
            new
            {
                Avator = "pack://application:,,,/VipUnit;component/Resource/Image/Avator/头像2@2x.png",
                CreateUser = "山间小路",
                VipType="永久会员",
                Append="",
                Content = "买了好几年了，当初看中的是基础功能。没想到开发者一直在默默更新，后面陆续加了超多功能。感觉这软件一直在成长，钱花得越来越值！",
                Id="5890"
            },
            new
            {
                Avator = "pack://application:,,,/VipUnit;component/Resource/Image/Avator/头像3@2x.png",
                CreateUser = "夜航船长",
                VipType="永久会员",
                Append="",
                Content = "最怕软件后续更新升级又要掏钱。这家完全不同，买断后所有功能更新和版本升级都是免费的，客服态度还特别好。这种一次消费终身服务的模式，必须给个大大的赞，良心！",
                Id="10243"
            },
            new
            {
                Avator = "pack://application:,,,/VipUnit;component/Resource/Image/Avator/头像4@3x.png",
                CreateUser = "安静的松鼠",
                VipType="年度会员",
                Append="已续费过两次",
                Content = "界面简洁但功能一点不含糊。不管是常见的ZIP、RAR，还是7Z等格式，全能解压。一款软件满足所有压缩需求，操作简单，小白也能立刻上手。",
                Id="4325"
            },
            new
            {
                Avator = "pack://application:,,,/VipUnit;component/Resource/Image/Avator/头像5@3x.png",
                CreateUser = "咖啡不加糖",
                VipType="永久会员",
                Append="",
                Content = "综合考虑解压速度、压缩率、收费模式和后续服务，这款软件绝对顶尖的，没有短板。如果你想要一个速度快、能省空间、付费透明且功能不断强大的压缩工具，闭眼入这款就对了，绝对物超所值！",
                Id="9876"
            }
        };

    /// <inheritdoc />
    public override string WindowName => "VIP界面";

    /// <summary>
    /// GetPriceCodes reads this flag in place of its coupon argument, so flipping it changes which
    /// price codes the base class uses.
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
        // A non-default PackageType picks the first agreement page and the default picks the
        // second; UseShellExecute lets the shell open it with the system handler.
        Process.Start(new ProcessStartInfo(TorlaVex.AppInfo.Instance.PackageType != default(TorlaVex.Enums.PackageType)
            ? "https://www.softvendor.example/protocol/windows/protocol_cn.html" 
            : "https://www.softvendor.example/protocol/zip/protocol_cn.html") { UseShellExecute = true });
    }

    [RelayCommand]
    private void ContactUs(string source)
    {
        // Shown in the dialog container under the token "VipPageView"; the result task is not
        // awaited, so the command returns at once.
        HandyControl.Controls.Dialog.Show<ContactUsView>("VipPageView").GetResultAsync<bool>();
    }

    [RelayCommand]
    private void CloseNotify()
    {
        IsShowNotify = false;
    }

    /// <inheritdoc />
    public override async void Close(Window window)
    {
        // The base close runs first. Only after that, and only for a user who is not VIP with
        // ShowVipRetain on, does a retain window open over the main window.
        base.Close(window);
        if (!AppManager.Current.Account.User.IsVip && TorlaVex.AppInfo.Instance.ShowVipRetain)
        {
            // PermanentGoods is whatever comes first in GoodsCollection, or null when the
            // collection is null or empty.
            VipUtil.OpenVip<RetainView, RetainViewModel>(Source, owner: Application.Current.MainWindow , initialize: () => new RetainViewModel()
            {
                PermanentGoods = GoodsCollection?.FirstOrDefault()
            });
        }
    }


    /// <inheritdoc />
    public override async Task Load()
    {
        // The coupon check follows the base load. The "ShownCoupon" flag defaults to false through
        // the factory and this method never writes it, so the dialog opens on each load until the
        // stored flag is true.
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
        // The coupon argument is ignored and IsUseCoupon is passed instead; subscribe is forwarded
        // unchanged.
        return base.GetPriceCodes(IsUseCoupon, subscribe: subscribe);
    }

    /// <inheritdoc />
    public override void ModifyGoods(IEnumerable<GoodsInfo> infos)
    {
        // Edits the passed GoodsInfo objects in place in one pass over infos; a plan whose VipType
        // is not listed keeps its other fields as received.
        foreach (GoodsInfo goodsInfo in infos)
        {
            // 设置价格描述
            goodsInfo.Desc1 = $"每天仅需￥{UnitPrice(goodsInfo.VipType, goodsInfo.Price)}";
            // Every plan first gets a per-day text from UnitPrice. Tiral, Y1 and Y2 keep it, while
            // Tiral7, M, S, N and Life overwrite Desc1.
            switch (goodsInfo.VipType)
            {
                // 3天
                case VipType.Tiral:
                    goodsInfo.Name = "3天";
                    // OrgPrice is Price plus a fixed amount per plan; a Tiral priced 9.9 shows
                    // 29.9.
                    goodsInfo.OrgPrice = goodsInfo.Price + 20;
                    break;
                case VipType.Tiral7:
                    goodsInfo.Name = "7天体验";
                    goodsInfo.Desc1 = "短期划算";
                    // Rounded up: a price of 9.9 gives Math.Ceiling(14.9) = 15.
                    goodsInfo.OrgPrice = Math.Ceiling(goodsInfo.Price + 5);
                    break;
                case VipType.M:
                    goodsInfo.Name = "月会员";
                    goodsInfo.Desc1 = "2台共用";
                    goodsInfo.OrgPrice = goodsInfo.Price + 10;
                    break;
                case VipType.S:
                    goodsInfo.Name = "季度";
                    goodsInfo.Desc1 = "2台共用";
                    // S and N clear Desc2, which drops any second description delivered with the
                    // plan.
                    goodsInfo.Desc2 = "";
                    goodsInfo.OrgPrice = goodsInfo.Price + 20;
                    break;
                case VipType.N:
                    goodsInfo.Name = "年会员";
                    goodsInfo.Desc1 = "2台共用";
                    goodsInfo.Desc2 = "";
                    goodsInfo.OrgPrice = goodsInfo.Price + 30;
                    break;
                case VipType.Life:
                    goodsInfo.Name = "终身可用";
                    goodsInfo.Desc1 = "5台共用";
                    goodsInfo.OrgPrice = goodsInfo.Price + CouponAmount;
                    goodsInfo.Desc2 = "永不过期";
                    // Life adds CouponAmount to OrgPrice instead of a fixed number. Recommended =
                    // true makes VipTemplateSelector choose LifetimeTemplate, and
                    // VideoVipTemplateSelector choose RecommendedTemplate for a GoodItem wrapping
                    // it.
                    goodsInfo.Recommended = true;
                    break;
                case VipType.Y1:
                    goodsInfo.Name = "1年送12个月";
                    // Y1 and Y2 keep the per-day Desc1 and add 200 or 300 to OrgPrice.
                    goodsInfo.OrgPrice = goodsInfo.Price + 200;
                    goodsInfo.Desc2 = "买一送一";
                    break;
                case VipType.Y2:
                    goodsInfo.Name = "2年送24个月";
                    goodsInfo.Desc2 = "买一送一";
                    goodsInfo.OrgPrice = goodsInfo.Price + 300;
                    break;
            }
        }
    }
}

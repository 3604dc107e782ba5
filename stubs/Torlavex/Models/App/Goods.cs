// Stand-in for the maker's SDK goods and order models (Torlavex.Models.App): membership plans, pay types
// and the order a QR code is asked for.
using CommunityToolkit.Mvvm.ComponentModel;

namespace Torlavex.Models.App;

/// <summary>
/// Membership length, in ascending order from Day to Forever. The parts name the plans in two sets
/// (and VipMonth/VipYear), so each plan has an alias of equal value in every set.
/// </summary>
public enum VipType
{
    Day = 1,
    Week = 2,
    Week7 = 3,
    Month = 4,
    Season = 5,
    Year = 6,
    Year1 = 7,
    Year2 = 8,
    Forever = 9,

    Tiral = Day,
    Tiral7 = Week7,
    M = Month,
    S = Season,
    N = Year,
    Life = Forever,
    Y1 = Year1,
    Y2 = Year2,
    VipMonth = Month,
    VipYear = Year
}

public enum PayType
{
    WeChat,
    Alipay
}

public enum PayMode
{
    /// <summary>The user pays by scanning a QR code.</summary>
    Qrcode
}

public static class PayTypeEx
{
    public static PayMode GetPayMode(this PayType payType) => PayMode.Qrcode;
}

public class PayTypeInfo : ObservableObject
{
    private bool _disabled;

    public PayTypeInfo(PayType payType) => PayType = payType;

    public PayType PayType { get; }

    public bool Disabled
    {
        get => _disabled;
        set => SetProperty(ref _disabled, value);
    }
}

public class GoodsInfo
{
    public string Id { get; set; }

    public string Name { get; set; }

    public VipType VipType { get; set; }

    public decimal Price { get; set; }

    public decimal OrgPrice { get; set; }

    public string Desc1 { get; set; }

    public string Desc2 { get; set; }

    public bool Recommended { get; set; }

    public int BuyCount { get; set; }

    public object Tag { get; set; }
}

public class OrderInfo
{
    public string GoodsId { get; set; }

    public PayType PayType { get; set; }

    public string Source { get; set; }

    public decimal? Price { get; set; }
}

/*
 * Nine banner kinds; None is zero, so default(BannerType) is None.
 */
namespace ViewModule.Enums;

public enum BannerType
{
    None,
    Spring,
    Coupon618,
    MidYear,
    School,
    Anniversary,
    Double11,
    Double12,
    EndYear
}

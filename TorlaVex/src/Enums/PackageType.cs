namespace TorlaVex.Enums
{
    /// <summary>
    /// Explicit values pin each member's number, so reordering members does not change stored or
    /// compared integers.
    /// </summary>
    public enum PackageType
    {
        /// <summary>
        /// 智能电管家默认支付
        /// </summary>
        TorlaVexWithDefaultPay = 0,
        /// <summary>
        /// 云省钱默认支付
        /// </summary>
        YsgWithDefaultPay = 1,
        /// <summary>
        /// 云省钱自定义支付
        /// </summary>
        YsgWithYsgPay = 2,
        /// <summary>
        /// 智享电支付
        /// </summary>
        ZxPay = 3,
        /// <summary>
        /// 锁屏极速版支付
        /// </summary>
        XsjPay = 4,
        /// <summary>
        /// 新省钱支付
        /// </summary>
        XjPay = 5,
        RalvovanWithDefaultPay = 6,
        RalvovanWithRalvovanPay = 7
         
    }
}

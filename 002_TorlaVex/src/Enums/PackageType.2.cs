namespace TorlaVex.Enums
{
    /// <summary>
    /// Package variants pairing a product build with its payment flow.
    /// </summary>
    public enum PackageType
    {
        TorlaVexWithDefaultPay,
        RalvovanWithDefaultPay,
        RalvovanWithRalvovanPay,
    }
}

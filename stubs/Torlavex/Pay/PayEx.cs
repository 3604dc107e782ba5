// Stand-in for the maker's SDK payment set-up (WeChat and Alipay QR pay, client pay analytics): there is
// no payment service to register with, so these record nothing; orders fail in PaymentManager.
namespace Torlavex.AppBase.Pay;

public class WxQrcodePayConfig
{
    public string AppId { get; set; }
}

public class AliQrcodePayConfig
{
    public string AppId { get; set; }
}

public static class WxPayEx
{
    public static void RegisterWxQrcodePay(PaymentManager payment, WxQrcodePayConfig config)
    {
    }
}

public static class AliQrcodePayEx
{
    public static void RegisterAliQrcodePay(PaymentManager payment, AliQrcodePayConfig config)
    {
    }
}

public static class PayAnalysisEx
{
    public static void DisabledClientPayAnalysis(AppManager manager)
    {
    }
}

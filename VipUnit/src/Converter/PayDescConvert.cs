/*
 * Turns a payment type into its Chinese label: Alipay gets its own name and every other pay type
 * gets WeChat's. Other values and reverse conversion give null.
 */
using Torlavex.AppBase;
using Torlavex.Models.App;
using System;
using System.Globalization;
using System.Windows.Data;

namespace VipUnit.Converter
{
    public class PayDescConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is PayTypeInfo pi)
                return pi.PayType == PayType.Alipay ? "支付宝" : "微信";
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}

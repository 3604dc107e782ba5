using System;
using System.Globalization;
using System.IO;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace NsisUninstallPopup.Converters;

/// <summary>
/// The order's QR code (GoodsWindowVm.QrcodeImage, base64) as an image; null stays empty.
/// </summary>
public class Base64ToImageConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
        value is string { Length: > 0 } base64
            ? BitmapFrame.Create(new MemoryStream(System.Convert.FromBase64String(base64)), BitmapCreateOptions.None, BitmapCacheOption.OnLoad)
            : null;

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}

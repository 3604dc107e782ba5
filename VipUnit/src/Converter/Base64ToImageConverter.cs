/*
 * Turns a Base64 image string, with or without a PNG or JPEG data-URI prefix, into a frozen bitmap
 * for binding. Non-strings, empty strings and undecodable data all yield null, and conversion back
 * always yields null.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace VipUnit.Converter;

/// <summary>
/// Base64转图片
/// </summary>
public class Base64ToImageConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is string base64 && !string.IsNullOrEmpty(base64))
        {
            try
            {
                // Only these two prefixes are stripped; any other data-URI header stays in and
                // makes decoding fail.
                string plainBase64 = base64.Replace("data:image/png;base64,", "").Replace("data:image/jpeg;base64,", "");
                byte[] imageBytes = System.Convert.FromBase64String(plainBase64);

                using (MemoryStream ms = new MemoryStream(imageBytes))
                {
                    var bitmapImage = new BitmapImage();
                    bitmapImage.BeginInit();
                    // OnLoad reads the whole stream during EndInit, so the image stays usable
                    // after the stream is disposed.
                    bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                    bitmapImage.StreamSource = ms;
                    bitmapImage.EndInit();
                    bitmapImage.Freeze();

                    return bitmapImage;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error converting Base64 to Image: " + ex.Message);
                return null;
            }
        }
        return null;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return null;
    }
}

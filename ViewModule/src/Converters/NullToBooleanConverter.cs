/*
 * True for any non-null value; ConvertBack always gives false, whatever it receives.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;


namespace ViewModule.Converters;

public class NullToBooleanConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value != null;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return false;
    }
}

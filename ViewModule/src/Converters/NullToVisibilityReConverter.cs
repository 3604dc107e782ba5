/*
 * Inverse of the null check: Visible for null and Collapsed otherwise; ConvertBack throws
 * NotSupportedException.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace ViewModule.Converters;

public class NullToVisibilityReConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value == null ? Visibility.Visible : Visibility.Collapsed;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}

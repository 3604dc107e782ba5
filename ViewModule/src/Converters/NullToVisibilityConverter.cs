/*
 * Shows the target when the value is non-null and collapses it for null; ConvertBack throws
 * NotSupportedException.
 */
using System;
using System.Windows;
using System.Globalization;
using System.Windows.Data;

namespace ViewModule.Converters;

public class NullToVisibilityConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value != null ? Visibility.Visible : Visibility.Collapsed;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}

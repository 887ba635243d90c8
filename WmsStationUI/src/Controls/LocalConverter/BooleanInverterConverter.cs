using System.Globalization;
using Avalonia.Data.Converters;

namespace WmsStationUI.Controls.LocalConverter;

/// <summary>
/// Inverts a boolean; null counts as false, so it gives true.
/// </summary>
public class BooleanInverterConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value is not true;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value is not true;
    }
}

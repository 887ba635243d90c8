using System.Globalization;
using Avalonia.Data.Converters;

namespace WmsStationUI.Controls.LocalConverter;

/// <summary>
/// True when the value is a number greater than zero; null and anything else give false.
/// </summary>
public class CompareGreaterThanZeroConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value is int number && number > 0;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}

using System.Globalization;

namespace System.Windows.Data
{
    /// <summary>Test-only: WPF's IValueConverter, so that a page's converter loads under Mono.</summary>
    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }
}

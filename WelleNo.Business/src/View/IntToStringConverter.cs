/*
 * One-way converter from a boxed short flag to a yes/no label, where only 1 gives yes.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace WelleNo.Business.View
{
    public class IntToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unboxing requires a boxed short; an int or null throws here.
            if ((short)value == 0) return "否";
            if ((short)value == 1) return "是";
            return "否";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}

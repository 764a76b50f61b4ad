using System;
using System.Globalization;
using System.Windows.Data;

namespace WelleNo.Business.View
{
    /// <summary>
    /// Status 0 is the only value shown as false, and null or any other code shows true.
    /// ConvertBack returns "1" or "0", the text RoleModel.RoleStatus takes.
    /// </summary>
    internal class RoleStatusToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null) return true;
            switch (short.Parse(value.ToString()))
            {
                case 0:
                    return false;
            }

            return true;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (bool)value ? "1" : "0";
        }
    }
}

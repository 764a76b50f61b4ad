/*
 * Turns a short flag into a Yes/No label for WPF bindings. It picks Chinese or English text from
 * the current thread culture, not from the culture argument. Converting back is refused.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace WelleNo.GaltaTec.Lib.Views
{
    public class IntToStringConverter : IValueConverter
    {
        /// <summary>
        /// 将short类型的值转换成“是/否”字符串
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
           
            // The value is unboxed as short, so a boxed int or a null throws here. 0 gives No, 1
            // gives Yes, and any other number, such as 2 or -1, also gives No.
            if ((short)value == 0)
            {
                // Any culture name containing "zh", such as zh-CN or zh-TW, selects the Chinese
                // text.
                return (System.Globalization.CultureInfo.CurrentCulture.Name.Contains("zh")) ? "否" : "No";
            }
            else if ((short)value == 1)
            {
                return (System.Globalization.CultureInfo.CurrentCulture.Name.Contains("zh")) ? "是" : "Yes";
            }
            else
            {
                return (System.Globalization.CultureInfo.CurrentCulture.Name.Contains("zh")) ? "否" : "No";
            }

        }


        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only one-way binding works; two-way use raises NotSupportedException.
            throw new NotSupportedException();
        }
    }
}

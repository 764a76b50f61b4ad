using WelleNo.GaltaTec.Lib.Models;
using System;
using System.Globalization;

namespace WelleNo.GaltaTec.Lib.Converters
{
    /// <summary>
    /// Font colour of a geology cell in the export: red when fitting the coordinates changed the
    /// geology of the sample, black when it stayed the same.
    /// </summary>
    class ExcelFontColorConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is GeoInfoModel model && model.Pre_Site_Geology != model.Post_Site_Geology)
            {
                return "FF0000";
            }
            return "000000";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

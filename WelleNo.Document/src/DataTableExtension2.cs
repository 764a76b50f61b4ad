/*
 * Builds a DataTable of string columns from a sequence, one row per element, reading every public
 * instance property declared on the first element's runtime type, including those marked
 * IgnoreAttribute. Headers come from ExcelHeaderAttribute or an ExcelDynamicHeaderAttribute
 * converter, and column order comes from ExcelColumnIndexAttribute. Each value passes through the
 * ConvertBack of the converter a FormatterAttribute names, or through ToString when no such
 * converter is loaded. The overload without a culture uses the current thread culture.
 */
using WelleNo.Document.Attributes.Common;
using WelleNo.Document.Attributes.Excel;
using WelleNo.Plugin;
using WelleNo.Plugin.Extension;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Data;

namespace WelleNo.Document
{
    public static class DataTableExtension2
    {
        public static DataTable ToDataTableAllProperty<T>(this IEnumerable<T> enumerable) where T : class
        {
            return enumerable.ToDataTableAllProperty(Thread.CurrentThread.CurrentCulture);
        }

        public static DataTable ToDataTableAllProperty<T>(this IEnumerable<T> enumerable, CultureInfo culture) where T : class
        {
            DataTable dt = new DataTable();
            PropertyInfo[] pros = enumerable.FirstOrDefault()?.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly).ToArray();
            // An empty sequence or a null first element returns a table with no columns. Otherwise
            // the sequence is enumerated again for the rows.
            if (pros == null) return dt;

            List<IValueConverter> converters = AppHost.Current.PluginProvider.Gets<IValueConverter>().ToList();
            // Two properties that resolve to the same header make ToDictionary throw.
            var dic = pros.ToDictionary(k =>
            {
                string name = k.Name;
                //Key是Excelheader
                if (k.GetCustomAttribute(typeof(ExcelHeaderAttribute)) is ExcelHeaderAttribute header)
                {
                    name = header.Header;
                }
                if (k.GetCustomAttribute(typeof(ExcelDynamicHeaderAttribute)) is ExcelDynamicHeaderAttribute dynamicHeader)
                {
                    name = converters.FirstOrDefault(p => p.GetType() == dynamicHeader.HeaderConverter)?.Convert(dynamicHeader.Key, typeof(string), null, culture)?.ToString() ?? k.Name;
                }
                return name;
            }, v => v);

            // If B and C both declare index 2, B takes slot 2 and C takes the first empty slot. A
            // property is left out only when no empty slot remains.
            PropertyInfo[] pro = new PropertyInfo[pros.Length];
            for (int i = 0; i < pros.Length; i++)
            {
                var columnIndex = pros[i].GetCustomAttribute(typeof(ExcelColumnIndexAttribute)) as ExcelColumnIndexAttribute;
                int index = columnIndex == null || columnIndex.Index == -1 ? i : columnIndex.Index;
                if (pro.Length < index + 1)
                {
                    PropertyInfo[] array = new PropertyInfo[index + 1];
                    System.Array.Copy(pro, array, pro.Length);
                    pro = array;
                }

                //如果指定的缩影已经存在数据就用自动的
                if (pro[index] == default)
                {
                    pro[index] = pros[i];
                }
                else
                {
                    index = pro.IndexOf(p => p == default);
                    if (index != -1) pro[index] = pros[i];
                }
            }
            pro = pro.Where(p => p != default).ToArray();

            pro.ForEach(p =>
            {
                // Columns are named by a reverse lookup of each property in the header map.
                dt.Columns.Add(dic.FirstOrDefault(v => v.Value == p).Key, typeof(string));
            });

            foreach (var item in enumerable)
            {
                DataRow row = dt.NewRow();
                for (int i = 0; i < pro.Length; i++)
                {
                    var formatter = pro[i].GetCustomAttribute(typeof(FormatterAttribute)) as FormatterAttribute;

                    IValueConverter converter = converters.FirstOrDefault(p => p.GetType() == formatter?.ConverterType);
                    if (converter != null)
                    {
                        // A null ConvertBack result is written as an empty string.
                        row[i] = converter.ConvertBack(pro[i].GetValue(item), typeof(string), null, culture)?.ToString() ?? "";
                    }
                    else
                    {
                        row[i] = pro[i].GetValue(item)?.ToString() ?? "";
                    }
                }
                dt.Rows.Add(row);
            }

            return dt;
        }
    }
}

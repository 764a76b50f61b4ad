/*
 * Converts between DataTable rows and objects by reflecting over the public instance properties
 * declared directly on a type. Both directions name each property by its ExcelHeaderAttribute text
 * or, when present, by the header an ExcelDynamicHeaderAttribute converter returns.
 * ExcelColumnIndexAttribute decides column positions. Values go through the IValueConverter plugin
 * that a FormatterAttribute names, using Convert when reading rows and ConvertBack when writing
 * columns. Overloads without a culture use the current thread culture, and the Type-based
 * overloads reach the generic ones through reflection.
 */
using WelleNo.Document.Attributes.Common;
using WelleNo.Document.Attributes.Excel;
using WelleNo.Plugin;
using WelleNo.Plugin.DataBinding;
using WelleNo.Plugin.Extension;
using WelleNo.Plugin.Models;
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
    public static class DataTableExtension
    {
        public static List<object> ToList(this DataTable dt, Type type)
        {
            // Selects the generic ToList<T>(DataTable) overload by its single DataTable parameter,
            // closes it over type and invokes it. Casting the resulting List<T> to
            // IEnumerable<object> relies on covariance, so type must be a reference type.
            return ((IEnumerable<object>)typeof(DataTableExtension)
                .GetMethod(nameof(ToList), new Type[] { typeof(DataTable) })
                .MakeGenericMethod(type)
                .Invoke(null, new object[] { dt }))
                .Select(p => p).ToList();
        }

        public static List<object> ToList(this DataTable dt, Type type, CultureInfo culture)
        {
            // Uses the same reflective dispatch, here choosing the overload that also takes a
            // CultureInfo.
            return ((IEnumerable<object>)typeof(DataTableExtension)
                .GetMethod(nameof(ToList), new Type[] { typeof(DataTable), typeof(CultureInfo) })
                .MakeGenericMethod(type)
                .Invoke(null, new object[] { dt, culture }))
                .Select(p => p).ToList();
        }


        public static List<T> ToList<T>(this DataTable dt)
        {
            return dt.ToList<T>(Thread.CurrentThread.CurrentCulture);
        }

        public static List<T> ToList<T>(this DataTable dt, CultureInfo culture)
        {
            List<T> list = new List<T>(dt.Rows.Count);
            PropertyInfo[] pros = typeof(T).GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);
            if (pros == null) return list;

            List<IValueConverter> converters = AppHost.Current.PluginProvider.Gets<IValueConverter>().ToList();
            // Maps header text to its property. A dynamic header replaces a static one, and it
            // falls back to the property name when no loaded converter has the named type. Two
            // properties that end up with the same name make ToDictionary throw.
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

            // Builds a sparse position-to-property lookup, growing the array whenever an index
            // exceeds its length. For example, three properties where one declares index 5 give a
            // six-slot array with only slot 5 filled. Properties without the attribute, or with
            // index -1, stay out, and a later property with the same index overwrites an earlier
            // one.
            PropertyInfo[] pro = new PropertyInfo[pros.Length];
            //未根据column匹配好的根据自带缩影匹配
            for (int i = 0; i < pros.Length; i++)
            {
                if (pros[i].GetCustomAttribute(typeof(ExcelColumnIndexAttribute)) is ExcelColumnIndexAttribute columnIndex)
                {
                    if (columnIndex.Index == -1) continue;

                    if (pro.Length < columnIndex.Index + 1)
                    {
                        PropertyInfo[] array = new PropertyInfo[columnIndex.Index + 1];
                        System.Array.Copy(pro, array, pro.Length);
                        pro = array;
                    }
                    pro[columnIndex.Index] = pros[i];
                }
            }

             
            // The setter is chosen by its full type name among the loaded IPropertyHandler
            // plugins, and every value below reaches it as a string inside a ControlProperty.
            IPropertyHandler propHandler =AppHost.Current.PluginProvider.Gets<IPropertyHandler>().FirstOrDefault(p=>p.GetType().FullName== "WelleNo.Plugin.DataBinding.ControlPropertyBinding");
            foreach (DataRow row in dt.Rows)
            {
                // T needs a public parameterless constructor for Activator.CreateInstance.
                T v = Activator.CreateInstance<T>();
                for (int i = 0; i < row.ItemArray.Length; i++)
                {
                    string colname = dt.Columns[i].ColumnName;
                    // A column whose name matches a header wins. Only unmatched columns fall back
                    // to position, so an unmatched column at position 3 fills the property that
                    // declared index 3.
                    if (dic.TryGetValue(colname, out PropertyInfo p))
                    {
                        var formatter = p.GetCustomAttribute(typeof(FormatterAttribute)) as FormatterAttribute;
                        // DBNull cells become an empty string through ToString.
                        string val =row.ItemArray[i]?.ToString() ?? "";
                        if (formatter != null)
                        {
                            IValueConverter converter = converters.FirstOrDefault(c => c.GetType() == formatter.ConverterType);
                            if (converter != null)
                            {
                                // If the formatter's converter type is not loaded, the raw cell
                                // text is kept.
                                val = converter.Convert(row.ItemArray[i], p.PropertyType, null, culture)?.ToString() ?? "";
                            }
                        }
                        propHandler.SetProperty(v, new ControlProperty() { Property=p.Name,Value=val});
                    }
                    else
                    {
                        //优先走表头，然后走缩影
                        p = pro.ElementAtOrDefault(i);
                        // ElementAtOrDefault yields null past the end of the positional array, so
                        // columns beyond the highest declared index are skipped.
                        if (p != default)
                        {
                            var formatter = p.GetCustomAttribute(typeof(FormatterAttribute)) as FormatterAttribute;
                            string val =row.ItemArray[i]?.ToString() ?? "";
                            if (formatter != null)
                            {
                                IValueConverter converter = converters.FirstOrDefault(c => c.GetType() == formatter.ConverterType);
                                if (converter != null)
                                {
                                    val = converter.Convert(row.ItemArray[i], p.PropertyType, null, culture)?.ToString() ?? "";
                                }
                            }
                            propHandler.SetProperty(v, new ControlProperty() { Property = p.Name, Value = val });
                        }
                    }
                }
                list.Add(v);
            }
            return list;
        }

        public static DataTable ToDataTable<T>(this IEnumerable<T> enumerable) where T : class
        {
            return enumerable.ToDataTable(Thread.CurrentThread.CurrentCulture);
        }

        public static DataTable ToDataTable<T>(this IEnumerable<T> enumerable, CultureInfo culture) where T : class
        {
            DataTable dt = new DataTable();
            // Properties come from the runtime type of the first element rather than from T,
            // leaving out any marked IgnoreAttribute. An empty sequence or a null first element
            // returns a table with no columns. The sequence is enumerated again further down.
            PropertyInfo[] pros = enumerable.FirstOrDefault()?.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly).Where(p=>p.GetCustomAttribute(typeof(IgnoreAttribute))==null).ToArray();
            if (pros == null) return dt;

            List<IValueConverter> converters = AppHost.Current.PluginProvider.Gets<IValueConverter>().ToList();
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

            // Every property gets a slot: its declared index, or its own position when it has no
            // index or has -1. On a clash the later property moves into the first empty slot. For
            // example, A (no index), B (index 0) and C (no index) end up as A at 0, B at 1 and C
            // at 2.
            PropertyInfo[] pro = new PropertyInfo[pros.Length];
            for (int i = 0; i < pros.Length; i++)
            {
                var columnIndex = pros[i].GetCustomAttribute(typeof(ExcelColumnIndexAttribute)) as ExcelColumnIndexAttribute;
                int index = columnIndex == null || columnIndex.Index == -1 ? i : columnIndex.Index;
                if (pro.Length < index+1)
                {
                    PropertyInfo[] array = new PropertyInfo[index + 1];
                    System.Array.Copy(pro, array, pro.Length);
                    pro = array;
                }

                //如果指定的缩影已经存在数据就用自动的
                if (pro[index]==default)
                {
                    pro[index] = pros[i];
                }
                else
                {
                    index=pro.IndexOf(p=>p==default);
                    if(index!=-1) pro[index] = pros[i];
                }
            }
            // Gaps left by large indexes are removed, so columns keep slot order but their
            // positions are compacted.
            pro=pro.Where(p=>p!=default).ToArray();
            
            pro.ForEach(p =>
            {
                // Each column name is found again by searching the header map for its property,
                // and every column is typed string.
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
                        // Writing uses ConvertBack, the reverse of the Convert used when reading
                        // rows, so one converter can serve both directions. A null result becomes
                        // an empty string.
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

/*
 * Property attribute that pairs a header converter type with a string key.
 */
using System;
using System.Linq;
using System.Windows.Data;

namespace WelleNo.Document.Attributes.Excel
{
    /// <summary>
    /// 动态表头特性
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class ExcelDynamicHeaderAttribute : Attribute
    {
        /// <summary>
        /// 动态表头转换器
        /// </summary>
        public Type HeaderConverter { get; }
        /// <summary>
        /// 动态表头标识
        /// </summary>
        public string Key { get; }

        public ExcelDynamicHeaderAttribute(Type headerConverter, string key)
        {
            // Same test as FormatterAttribute: the type's implemented interfaces must include
            // IValueConverter, or an ArgumentException is thrown. The key is stored without any
            // check, and null is accepted.
            if (headerConverter.GetInterfaces().FirstOrDefault(i => typeof(IValueConverter).IsAssignableFrom(i)) == null)
            {
                throw new ArgumentException(string.Format("类型{0}没有实现IValueConverter接口", headerConverter));
            }
            HeaderConverter = headerConverter;
            Key = key;
        }
    }
}

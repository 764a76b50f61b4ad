/*
 * Property attribute that stores a converter type after checking that the type implements
 * IValueConverter.
 */
using System;
using System.Linq;

namespace WelleNo.Document.Attributes.Common
{
    /// <summary>
    /// 属性格式化特性
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class FormatterAttribute : Attribute
    {
        public Type ConverterType { get; }

        public FormatterAttribute(Type converterType)
        {
            // Only the interfaces the type implements are scanned, so passing
            // typeof(IValueConverter) itself is rejected with an ArgumentException.
            if (converterType.GetInterfaces().FirstOrDefault(i => typeof(System.Windows.Data.IValueConverter).IsAssignableFrom(i)) == null)
            {
                throw new ArgumentException(string.Format("类型{0}没有实现IValueConverter接口", converterType));
            }
            ConverterType = converterType;
        }
    }
}

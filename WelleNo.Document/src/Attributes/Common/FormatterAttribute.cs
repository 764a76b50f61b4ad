/*
 * Names an IValueConverter type for a property; the Word processor uses a supplied converter of
 * exactly that type, and its ConvertBack result becomes the inserted text.
 */
using System;
using System.Windows.Data;

namespace WelleNo.Document.Attributes.Common
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = true,
        AllowMultiple = false)]
    public class FormatterAttribute : Attribute
    {
        public FormatterAttribute(Type converterType)
        {
            // Any type not implementing IValueConverter is rejected at construction.
            if (!typeof(IValueConverter).IsAssignableFrom(converterType))
            {
                throw new ArgumentException("converterType 無法轉換成 IValueConverter 類別");
            }
            ConverterType = converterType;
        }

        public Type ConverterType { get; }
    }
}

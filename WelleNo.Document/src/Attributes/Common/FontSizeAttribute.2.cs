/*
 * Holds one font size as a float for a class or property. The value is not checked, so zero or
 * negative sizes are accepted.
 */
using System;

namespace WelleNo.Document.Attributes.Common
{
    /// <summary>
    /// 报表字体大小特性
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class FontSizeAttribute : Attribute
    {
        public float FontSize { get; }

        public FontSizeAttribute(float fontSize)
        {
            FontSize = fontSize;
        }
    }
}

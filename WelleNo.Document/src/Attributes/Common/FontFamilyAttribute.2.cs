/*
 * Holds a font name for a class or property. The string is stored as given, with no check for null
 * or for an installed font.
 */
using System;

namespace WelleNo.Document.Attributes.Common
{
    /// <summary>
    /// 字体类型
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class FontFamilyAttribute : Attribute
    {
        public string FontName { get; }

        public FontFamilyAttribute(string fontName)
        {
            FontName = fontName;
        }
    }
}

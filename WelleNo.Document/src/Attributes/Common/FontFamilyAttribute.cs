/*
 * Names the font the Word processor applies to a property's inserted text; a null or empty name
 * applies nothing.
 */
using System;

namespace WelleNo.Document.Attributes.Common
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = true,
        AllowMultiple = false)]
    public class FontFamilyAttribute : Attribute
    {
        public FontFamilyAttribute(string fontName)
        {
            FontName = fontName;
        }
        public FontFamilyAttribute()
        {
        }
        public string FontName { get; }
    }
}

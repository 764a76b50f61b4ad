/*
 * Carries a font size for a property's inserted text; the Word processor applies it only when
 * greater than 1.
 */
using System;

namespace WelleNo.Document.Attributes.Common
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = true,
        AllowMultiple = false)]
    public class FontSizeAttribute : Attribute
    {
        public FontSizeAttribute(float fontSize)
        {
            FontSize = fontSize;
        }
        public float FontSize { get; }
    }
}

/*
 * Marker attribute without data for a class or property. Its presence is the only information it
 * carries.
 */
using System;

namespace WelleNo.Document.Attributes.Common
{
    /// <summary>
    /// 报表文字斜体
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class FontItalicAttribute : Attribute
    {
        public FontItalicAttribute()
        {
        }
    }
}

/*
 * Marker attribute with no data. Its presence on a class or property is all it carries, once per
 * target.
 */
using System;

namespace WelleNo.Document.Attributes.Common
{
    /// <summary>
    /// 报表字体加粗
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class FontBoldAttribute : Attribute
    {
        public FontBoldAttribute()
        {
        }
    }
}

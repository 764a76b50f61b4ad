/*
 * Marks a property whose inserted text the Word processor sets italic; it carries no settings.
 */
using System;

namespace WelleNo.Document.Attributes.Common
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = true,
        AllowMultiple = false)]
    public class FontItalicAttribute : Attribute
    {
        public FontItalicAttribute()
        {
        }
    }
}

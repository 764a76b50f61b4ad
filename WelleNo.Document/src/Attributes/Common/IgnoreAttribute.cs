/*
 * Marker attribute for properties, with no data and one allowed per property.
 */
using System;

namespace WelleNo.Document.Attributes.Common
{
    [AttributeUsage(AttributeTargets.Property)]
    public class IgnoreAttribute : Attribute
    {
        public IgnoreAttribute()
        {
        }
    }
}

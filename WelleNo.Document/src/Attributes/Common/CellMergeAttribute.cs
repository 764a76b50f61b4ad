/*
 * Marks a property whose matching table cells the Word processor merges vertically across
 * consecutive equal rows.
 */
using System;

namespace WelleNo.Document.Attributes.Common
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = true,
        AllowMultiple = false)]
    public class CellMergeAttribute : Attribute
    {
        public CellMergeAttribute()
        {
        }
    }
}

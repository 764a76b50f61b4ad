/*
 * Vertical alignment choices, plus an attribute that stores one of them for a class or property.
 */
using System;

namespace WelleNo.Document.Attributes.Excel
{
    public enum ExcelVerticalAlignment
    {
        /// <summary>
        /// Top is listed first, so default(ExcelVerticalAlignment) is Top.
        /// </summary>
        Top,
        Center,
        Bottom,
        Justify,
        Distributed
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class ExcelVerticalAlignmentAttribute : Attribute
    {
        public ExcelVerticalAlignment Alignment { get; }

        public ExcelVerticalAlignmentAttribute(ExcelVerticalAlignment alignment)
        {
            Alignment = alignment;
        }
    }
}

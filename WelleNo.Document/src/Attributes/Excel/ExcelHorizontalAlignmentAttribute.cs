/*
 * Horizontal alignment choices defined here, plus an attribute for a class or property that stores
 * one of them.
 */
using System;

namespace WelleNo.Document.Attributes.Excel
{
    public enum ExcelHorizontalAlignment
    {
        /// <summary>
        /// General is listed first, so it is the enum's value 0 and the default of an unset field.
        /// </summary>
        General,
        Left,
        Center,
        Right,
        Fill,
        Justify,
        CenterContinuous,
        Distributed
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class ExcelHorizontalAlignmentAttribute : Attribute
    {
        public ExcelHorizontalAlignment Alignment { get; }

        public ExcelHorizontalAlignmentAttribute(ExcelHorizontalAlignment alignment)
        {
            Alignment = alignment;
        }
    }
}

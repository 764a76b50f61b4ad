/*
 * Class-level attribute holding one integer padding value, stored without any range check.
 */
using System;

namespace WelleNo.Document.Attributes.Excel
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class ExcelCellPaddingAttribute : Attribute
    {
        public int Padding { get; }

        public ExcelCellPaddingAttribute(int padding)
        {
            Padding = padding;
        }
    }
}

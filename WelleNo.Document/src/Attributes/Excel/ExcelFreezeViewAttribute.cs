/*
 * Class-level attribute holding a row count and a column count, neither of them range-checked.
 */
using System;

namespace WelleNo.Document.Attributes.Excel
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class ExcelFreezeViewAttribute : Attribute
    {
        public int Rows { get; }
        public int Columns { get; }

        /// <summary>
        /// 冻结首行
        /// </summary>
        public ExcelFreezeViewAttribute() : this(0)
        { }

        /// <summary>
        /// Columns defaults to -1 both here and in the parameterless form, which passes 0 rows.
        /// </summary>
        public ExcelFreezeViewAttribute(int rows) : this(rows, -1)
        { }

        public ExcelFreezeViewAttribute(int rows, int columns)
        {
            Rows = rows;
            Columns = columns;
        }
    }
}

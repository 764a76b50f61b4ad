/*
 * Property attribute holding a cell address string. Several of these can sit on one property.
 */
using System;

namespace WelleNo.Document.Attributes.Excel
{
    /// <summary>
    /// 数据输出时的单元格位置索引
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true, Inherited = true)]
    public class ExcelCellIndexAttribute : Attribute
    {
        public string Index { get; }

        public ExcelCellIndexAttribute(string index)
        {
            if (string.IsNullOrWhiteSpace(index))
            {
                throw new ArgumentOutOfRangeException(nameof(index));
            }

            // Only the first character is checked, and it must be a cased letter. So "B2" passes
            // and "2B" throws, and the rest of the string is stored unchecked.
            if (!char.IsUpper(index[0]) && !char.IsLower(index[0]))
            {
                throw new ArgumentException(index + " 不是有效的Excel单元格索引字符串，应为A1、B2、C13等字符串");
            }

            Index = index;
        }
    }
}

/*
 * Property attribute holding a zero-based column index, given either as a number or as column
 * letters.
 */
using System;

namespace WelleNo.Document.Attributes.Excel
{
    /// <summary>
    /// 输出时的列索引
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class ExcelColumnIndexAttribute : Attribute
    {
        public int Index { get; }

        public ExcelColumnIndexAttribute(int index)
        {
            // Negative numbers throw, and zero means the first column.
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(index));
            }
            Index = index;
        }

        public ExcelColumnIndexAttribute(string colAdress)
        {
            if (string.IsNullOrEmpty(colAdress))
            {
                throw new ArgumentOutOfRangeException(nameof(colAdress));
            }
            // The letters are first made upper case, then read as base-26 digits with A = 1 (char
            // code minus 64), and one is subtracted at the end. For "AB": 1 * 26 + 2 = 28, so
            // Index = 27. For "A" the result is 0.
            colAdress = colAdress.ToUpperInvariant();
            int[] digits = new int[colAdress.Length];
            for (int i = 0; i < colAdress.Length; i++)
            {
                digits[i] = System.Convert.ToInt32(colAdress[i]) - 64;
            }
            int mul = 1; int res = 0;
            for (int pos = digits.Length - 1; pos >= 0; pos--)
            {
                res += digits[pos] * mul;
                mul *= 26;
            }
            Index = res - 1;
        }
    }
}

/*
 * Class-level attribute holding one sheet name, stored without checks for length, characters or
 * null.
 */
using System;

namespace WelleNo.Document.Attributes.Excel
{
    /// <summary>
    /// Excel报表的工作簿名称特性
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class ExcelSheetNameAttribute : Attribute
    {
        public string Name { get; }

        public ExcelSheetNameAttribute(string name)
        {
            Name = name;
        }
    }
}

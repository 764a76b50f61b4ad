/*
 * Property attribute holding the header text for one column. The string is stored as given,
 * including null.
 */
using System;

namespace WelleNo.Document.Attributes.Excel
{
    /// <summary>
    /// 输出Excel时指定的表头名称
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class ExcelHeaderAttribute : Attribute
    {
        public string Header { get; }

        public ExcelHeaderAttribute(string headerName)
        {
            Header = headerName;
        }
    }
}

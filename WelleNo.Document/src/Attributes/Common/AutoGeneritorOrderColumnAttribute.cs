/*
 * Class-level attribute holding one column name. The parameterless constructor chains to the
 * string constructor with a fixed default title.
 */
using System;

namespace WelleNo.Document.Attributes.Common
{
    /// <summary>
    /// 自动生成序号列
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class AutoGeneritorOrderColumnAttribute : Attribute
    {
        public string ColumnName { get; }

        public AutoGeneritorOrderColumnAttribute() : this("序号")
        {
        }

        public AutoGeneritorOrderColumnAttribute(string columnName)
        {
            ColumnName = columnName;
        }
    }
}

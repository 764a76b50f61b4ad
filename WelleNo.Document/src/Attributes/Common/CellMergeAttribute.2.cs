using System;

namespace WelleNo.Document.Attributes.Common
{
    /// <summary>
    /// 报表单元格合并单元格特性
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class CellMergeAttribute : Attribute
    {
    }
}

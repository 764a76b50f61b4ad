using System;

namespace WelleNo.Document.Attributes.Common
{
    /// <summary>
    /// 报表单元格合并特性
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class CellMergeByAttribute : Attribute
    {
    }
}

using System;

using System.Windows.Input;

namespace WelleNo.Arcgis.Core.Tool
{
    /// <summary>
    /// Gis工具接口
    /// </summary>
    public interface IGisTool:ICommand
    {
        /// <summary>
        /// 工具名称
        /// </summary>
        string Name { get; }
        /// <summary>
        /// 工具图标
        /// </summary>
        string Icon { set; get; }
        /// <summary>
        /// 接受数据类型
        /// </summary>
        Type AcceptType { get; }
    }
}

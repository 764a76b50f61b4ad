using WelleNo.Plugin.Models;

namespace WelleNo.Plugin
{
    /// <summary>
    /// 属性处理程序
    /// </summary>
    public interface IPropertyHandler
    {
        /// <summary>
        /// 设置属性
        /// </summary>
        /// <param name="control"></param>
        /// <param name="property"></param>
        /// <returns></returns>
        bool SetProperty(object control, ControlProperty property);
    }
}

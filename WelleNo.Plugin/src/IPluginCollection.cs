using System.Collections.Generic;

namespace WelleNo.Plugin
{
    /// <summary>
    /// 插件描述符集合
    /// </summary>
    public interface IPluginCollection : IList<PluginDescriptor>
    {
    }
}

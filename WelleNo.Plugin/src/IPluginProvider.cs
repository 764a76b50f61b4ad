using System;

namespace WelleNo.Plugin
{
    /// <summary>
    /// 插件提供者
    /// </summary>
    public interface IPluginProvider
    {
        /// <summary>
        /// 插件描述符
        /// </summary>
        IPluginCollection PluginDescriptors { get; }

        /// <summary>
        /// 获取实例
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        object Get(Type type);
    }
}

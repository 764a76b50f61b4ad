using System.Collections.Generic;

namespace WelleNo.Plugin
{
    /// <summary>
    /// 配置发现器
    /// </summary>
    public interface IConfigDiscoverer
    {
        /// <summary>
        /// 配置文件路径
        /// </summary>
        string ConfigPath { get; set; }

        /// <summary>
        /// 插件提供程序
        /// </summary>
        IPluginProvider PluginProvider { get; }

        /// <summary>
        /// 查找
        /// </summary>
        /// <returns></returns>
        IEnumerable<IConfiguration> Find();
    }
}

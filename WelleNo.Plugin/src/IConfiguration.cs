using WelleNo.Plugin.Models;

namespace WelleNo.Plugin
{
    /// <summary>
    /// 配置文件
    /// </summary>
    public interface IConfiguration
    {
        string ConfigPath { get; set; }
        /// <summary>
        /// 读取配置
        /// </summary>
        /// <returns></returns>
        PluginConfig Read();

        /// <summary>
        /// 保存配置
        /// </summary>
        /// <param name="pluginConfig">插件配置</param>
        void Save(PluginConfig pluginConfig);
    }
}

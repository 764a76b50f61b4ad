using System;

namespace WelleNo.Plugin
{
    /// <summary>
    /// App主机建造者
    /// </summary>
    public interface IAppHostBuilder/*建造者本身也只提供配置*/
    {
        /// <summary>
        /// Path of the configuration file the host is built from.
        /// </summary>
        string ConfigPath { get; set; }

        /// <summary>
        /// 构建
        /// </summary>
        /// <returns></returns>
        IHost Build();

        /// <summary>
        /// 配置插件
        /// </summary>
        /// <param name="action">执行方法</param>
        /// <returns></returns>
        IAppHostBuilder ConfigPlugin(Action<IPluginCollection> action);

        /// <summary>
        /// 配置App
        /// </summary>
        /// <param name="controlBuilder"></param>
        /// <returns></returns>
        IAppHostBuilder ConfigApp(Func<IControlBuilder> controlBuilder);

        /// <summary>
        /// 使用中间件
        /// </summary>
        /// <param name="func"></param>
        /// <returns></returns>
        IAppHostBuilder Use(Func<Middleware.RequestHandler, Middleware.RequestHandler> func);

        /// <summary>
        /// 配置主机
        /// </summary>
        /// <param name="hostRunStatus"></param>
        /// <param name="action">事件</param>
        /// <returns></returns>
        IAppHostBuilder ConfigHost(HostRunStatus hostRunStatus,Action<object,EventArgs> action);
    }
}

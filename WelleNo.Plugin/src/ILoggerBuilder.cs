namespace WelleNo.Plugin
{
    /// <summary>
    /// 日志建造者
    /// </summary>
    public interface ILoggerBuilder
    {
        /// <summary>
        /// 插件集合
        /// </summary>
        IPluginCollection Plugins { get; }
    }
}

namespace WelleNo.Plugin
{
    /// <summary>
    /// 程序启动状态
    /// </summary>
    public enum HostRunStatus
    {
        /// <summary>
        /// 启动
        /// </summary>
        Start,
        /// <summary>
        /// 完成
        /// </summary>
        Completed,
        /// <summary>
        /// 初始化：布局配置已设置、界面构建之前（处理程序可替换AppHost.PluginConfig）
        /// </summary>
        Initialized,
        /// <summary>
        /// 初始化完成：Initialized之后、界面构建之前
        /// </summary>
        Inited,
        /// <summary>
        /// 运行：界面已构建、Completed之前
        /// </summary>
        Running,
        /// <summary>
        /// 程序已启动：Completed之后
        /// </summary>
        AppStarted,
        /// <summary>
        /// 停止：主窗口关闭时
        /// </summary>
        Stopping
    }
}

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
        Completed
    }
}

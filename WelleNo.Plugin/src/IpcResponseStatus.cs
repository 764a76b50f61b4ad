namespace WelleNo.Plugin
{
    /// <summary>
    /// 服务端回传给客户端的消息类型（IpcRespond.Status）
    /// </summary>
    public enum IpcResponseStatus
    {
        /// <summary>
        /// 日志，Tag为日志类型
        /// </summary>
        Logger = 0,
        /// <summary>
        /// 消息
        /// </summary>
        Message = 3,
        /// <summary>
        /// 进度
        /// </summary>
        Progress = 4,
        /// <summary>
        /// 异常
        /// </summary>
        Excetpion = IpcStatus.Exception,
        /// <summary>
        /// 中断
        /// </summary>
        Interrupt = IpcStatus.Break
    }
}

namespace WelleNo.Plugin
{
    /// <summary>
    /// 远程调用结果状态码（IpcRespond.Status）；成功、异常与中断属于IpcRespond.IsSuccessStatusCode，表示调用已结束
    /// </summary>
    public static class IpcStatus
    {
        /// <summary>
        /// 中断（服务端崩溃或连接中断）
        /// </summary>
        public const int Break = -1;
        /// <summary>
        /// 成功
        /// </summary>
        public const int Success = 1;
        /// <summary>
        /// 异常
        /// </summary>
        public const int Exception = 2;
        /// <summary>
        /// 未找到方法
        /// </summary>
        public const int NotFoundMethod = 404;
    }
}

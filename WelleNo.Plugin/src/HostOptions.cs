/*
 * Routes host startup log lines: Log raises ReceivedLog only while IsReceivedHostLog is set, and
 * passes AppHost.Current as the sender.
 */
namespace WelleNo.Plugin
{
    using System;

    /// <summary>
    /// 程序主机构建配置项     
    /// </summary>
    public class HostOptions
    {
        private HostOptions()
        {
            // The built-in handler is subscribed first, so it runs before any handler added later.
            this.ReceivedLog += HostOptions_ReceivedLog;
        }

        private void HostOptions_ReceivedLog(object sender, string e)
        {
            // With the default trace logger on, messages go only to Trace; otherwise they go to
            // the host logger, falling back to Trace while no host exists yet.
            if (IsUseHostDefaultTraceLogger)
            {
                System.Diagnostics.Trace.WriteLine(e);
                return;
            }
            var host = AppHost.Current;
            if (host != null) host.Logger.Info(e);
            else System.Diagnostics.Trace.WriteLine(e);
        }

        internal static HostOptions Current { get; } = new HostOptions();

        internal void Log(string log)
        {
            if (IsReceivedHostLog) ReceivedLog?.Invoke(AppHost.Current, log);
        }

        /// <summary>
        /// 是否接收启动日志 
        /// </summary>

        public bool IsReceivedHostLog { get; set; } = true;

        /// <summary>
        /// 是否启用内置追踪事件日志 默认启用
        /// </summary>
        public bool IsUseHostDefaultTraceLogger { get; set; } = true;

        /// <summary>
        /// 配置时接收日志事件
        /// </summary>
        public event EventHandler<string> ReceivedLog;
    }
}

using System;

namespace WelleNo.Plugin
{
    /// <summary>
    /// 日志
    /// </summary>
    public interface ILogger
    {
        /// <summary>
        /// 错误
        /// </summary>
        /// <param name="msg"></param>
        void Error(object msg);
        /// <summary>
        /// 信息
        /// </summary>
        /// <param name="msg"></param>
        void Info(object msg);
        /// <summary>
        /// Debug-level message.
        /// </summary>
        void Debug(object msg);
        /// <summary>
        /// Warning-level message.
        /// </summary>
        void Warn(object msg);
    }

    /// <summary>
    /// 日志
    /// </summary>
    /// <typeparam name="TSource"></typeparam>
    public interface ILogger<out TSource> : ILogger
    {
        /// <summary>
        /// The type that the log messages are attributed to.
        /// </summary>
        Type Source { get; }
    }
}

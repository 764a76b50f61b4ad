/*
 * Adds the TSource type's full name as an extra bracketed field after the log type, as in
 * "[timestamp][Warn][My.Namespace.Service] text", before handing the line to the reflected log
 * method. Everything else matches the non-generic wrapper.
 */
using System;
using System.Reflection;
using WelleNo.Plugin;

namespace WelleNo.Plugin
{
    class Log4NetLoggerWapper<TSource> : Log4NetLoggerWapper, ILogger<TSource>
    {
        public Type Source => typeof(TSource);
        protected override void LogInternal(MethodInfo method, object msg, string logType)
        {
            if (msg is Exception exp)
            {
                var msgInternal = $"[{DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff")}][{logType}][{Source}] {exp.Message}{Environment.NewLine}{exp.StackTrace}";
                method.Invoke(null, new object[] { msgInternal, null });
            }
            else
            {
                var msgInternal = $"[{DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff")}][{logType}][{Source}] {msg?.ToString()}";
                method.Invoke(null, new object[] { msgInternal, null });
            }
        }
    }
}

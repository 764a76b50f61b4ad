/*
 * Forwards log calls to static Debug, Error, Info and Warn methods of a type loaded by reflection
 * from an external assembly. Init must run first: it loads the assembly, calls its registration
 * method and caches the four MethodInfo handles. These handles sit in static fields shared by
 * every wrapper instance. Each log call formats a timestamped line and invokes the matching handle
 * with that line and a null exception.
 */
using System;
using System.Reflection;

namespace WelleNo.Plugin
{
    static class Log4NetLoggerWapperCore
    {
        internal static MethodInfo debugMethod;
        internal static MethodInfo errorMethod;
        internal static MethodInfo infogMethod;
        internal static MethodInfo warnMethod;

        /// <summary>
        /// Returns false on any exception, such as a missing file, type or method. Handles not yet
        /// assigned when the failure happened keep their previous values.
        /// </summary>
        public static bool Init(string dllPath)
        {
            try
            {
                var assembly = Assembly.LoadFrom(dllPath);
                var type = assembly.GetType("WelleNo.Utility.Common.LogHelper");
                var registerMethod = type.GetMethod("RegisterLog", BindingFlags.Public | BindingFlags.Static);
                // An object[1] passes a single argument whose value is null.
                registerMethod.Invoke(null, new object[1]);
                debugMethod = type.GetMethod("Debug", new Type[] { typeof(object), typeof(Exception) });
                errorMethod = type.GetMethod("Error", new Type[] { typeof(object), typeof(Exception) });
                infogMethod = type.GetMethod("Info", new Type[] { typeof(object), typeof(Exception) });
                warnMethod = type.GetMethod("Warn", new Type[] { typeof(object), typeof(Exception) });
                return true;
            }
            catch (Exception)
            { }
            return false;
        }
    }

    class Log4NetLoggerWapper : Logger
    {
        protected override void Log(string logType, object msg)
        {
            // Type strings other than these four are dropped without output.
            switch (logType)
            {
                case "Debug":
                    LogInternal(Log4NetLoggerWapperCore.debugMethod, msg, logType);
                    break;
                case "Error":
                    LogInternal(Log4NetLoggerWapperCore.errorMethod, msg, logType);
                    break;
                case "Info":
                    LogInternal(Log4NetLoggerWapperCore.infogMethod, msg, logType);
                    break;
                case "Warn":
                    LogInternal(Log4NetLoggerWapperCore.warnMethod, msg, logType);
                    break;
            }
        }

        protected virtual void LogInternal(MethodInfo method, object msg, string logType)
        {
            // For exceptions only the message and stack trace are written, and the target's
            // exception parameter gets null.
            if (msg is Exception exp)
            {
                var msgInternal = $"[{DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff")}][{logType}] {exp.Message}{Environment.NewLine}{exp.StackTrace}";
                method.Invoke(null, new object[] { msgInternal, null });
            }
            else
            {
                var msgInternal = $"[{DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff")}][{logType}] {msg?.ToString()}";
                method.Invoke(null, new object[] { msgInternal, null });
            }
        }
    }
}

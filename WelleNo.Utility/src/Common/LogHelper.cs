/*
 * Thin static front for log4net. RegisterLog loads an XML configuration file. Each Debug, Info,
 * Warn and Error overload then asks log4net for a logger named after the method that called it,
 * and writes the message, with an optional exception, at that level. The logger name comes from
 * GetCurrentMethodFullName, which walks the call stack past the helper's own frames and past
 * frames of exception types. RegisterLog has to run before logging for the file's appenders and
 * levels to apply.
 */
using System;
using System.Diagnostics;
using System.IO;
using log4net;
using log4net.Config;

namespace WelleNo.Utility.Common
{
    ///<summary>
    ///LogHelper
    ///</summary>
    ///
    public static class LogHelper
    {
        //注册日志
        public static void RegisterLog(string configpath = null)
        {
            if (string.IsNullOrWhiteSpace(configpath))
            {
                // A null, empty or blank path selects the default file. The root path is joined to
                // the file name by plain concatenation, so it has to end with a directory
                // separator.
                var f = new FileInfo(PathHelper.GetCurrentRootPath()+"log4net.config");
                XmlConfigurator.Configure(f);
            }
            else
            {
                var f = new FileInfo(configpath);
                XmlConfigurator.Configure(f);
            }
        }
        //输出调试日志
        public static void Debug(object message)
        {
            // Each call resolves the logger again. log4net hands back the same named logger
            // whenever the caller name is the same.
            ILog log = LogManager.GetLogger(GetCurrentMethodFullName());
            log.Debug(message);
        }
        //输出调试日志
        public static void Debug(object message, Exception ex)
        {
            ILog log = LogManager.GetLogger(GetCurrentMethodFullName());
            log.Debug(message, ex);
        }
        //输出错误日志
        public static void Error(object message)
        {
            ILog log = LogManager.GetLogger(GetCurrentMethodFullName());
            log.Error(message);
        }
        //输出错误日志
        public static void Error(object message, Exception exception)
        {
            ILog log = LogManager.GetLogger(GetCurrentMethodFullName());
            log.Error(message, exception);
        }
        //输出一般日志
        public static void Info(object message)
        {
            ILog log = LogManager.GetLogger(GetCurrentMethodFullName());
            log.Info(message);
        }
        //输出一般日志
        public static void Info(object message, Exception ex)
        {
            ILog log = LogManager.GetLogger(GetCurrentMethodFullName());
            log.Info(message, ex);
        }
        //输出警告日志
        public static void Warn(object message)
        {
            ILog log = LogManager.GetLogger(GetCurrentMethodFullName());
            log.Warn(message);
        }
        //输出警告日志
        public static void Warn(object message, Exception ex)
        {
            ILog log = LogManager.GetLogger(GetCurrentMethodFullName());
            log.Warn(message, ex);
        }


        /// <summary>
        /// 获取当前执行的方法名称（Name之前加点）及所在类型名称（FullName之前加点，含命名空间）
        /// </summary>
        private static string GetCurrentMethodFullName()
        {
           
            try
            {
                StackTrace st;
                StackFrame sf;
                string typeName;

                // Frame 0 is GetCurrentMethodFullName and frame 1 is the public LogHelper method,
                // so frame 2 is the code that asked to log.
                int index = 2;
                bool isException;
                st = new StackTrace();
                int frameCount = st.GetFrames().Length;
                do
                {
                    sf = st.GetFrame(index++);
                    typeName = sf.GetMethod().DeclaringType.ToString();
                    // Frames whose declaring type name ends in Exception are skipped, but only
                    // while a later frame exists. With 5 frames, after reading frame 2 the index
                    // is 3, so frame 3 is read next only because 3 < 5.
                    isException = typeName.EndsWith("Exception") && index < frameCount;

                } while (isException);

                // The name is type name plus method name, for example a Save method on a type
                // Ns.Order gives the logger name Ns.Order.Save.
                string methodName = sf.GetMethod().Name;

                return typeName + "." + methodName;
            }
            catch
            {
                // Any failure while reading the stack, such as a frame whose method has no
                // declaring type, gives null as the logger name.
                return null;
            }
        }
    }
}

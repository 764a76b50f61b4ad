/*
 * Defines the base logger, which routes its four level methods into one virtual Log(type, message)
 * call. By default that call writes a timestamped line to HostOptions.Current.Log. Subclasses
 * override Log, or FormatLog in the file logger, to redirect or reformat output, and the generic
 * variants add the source type after the level. The + and - operators combine loggers into a
 * MulticastLogger that passes each call on to its members. SimpleFileLogger appends lines to a
 * date-named text file under a configurable folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using WelleNo.Plugin.Models;

namespace WelleNo.Plugin
{
    public class Logger : ILogger
    {
        /// <summary>
        /// One static lock covers every multicast list and is held only while members are added or
        /// removed.
        /// </summary>
        private static readonly object locker = new object();
        public void Debug(object msg)
        {
            Log("Debug", msg);
        }
        public void Error(object msg)
        {
            Log("Error", msg);
        }

        public void Info(object msg)
        {
            Log("Info", msg);
        }

        public void Warn(object msg)
        {
            Log("Warn", msg);
        }
        protected virtual void Log(string logType, object msg)
        {
            // Exceptions contribute only their message and stack trace, and other values use
            // ToString. A null message leaves nothing after the prefix, as in "[timestamp][Info]
            // ".
            if (msg is Exception exp)
            {
                HostOptions.Current.Log($"[{DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff")}][{logType}] {exp.Message}{Environment.NewLine}{exp.StackTrace}");
            }
            else
            {
                HostOptions.Current.Log($"[{DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff")}][{logType}] {msg?.ToString()}");
            }
        }
        /// <summary>
        /// A null operand passes the other one through. A MulticastLogger on the left is changed in
        /// place and returned, so a += b keeps the same instance; any other left operand yields a
        /// new two-member multicast. A multicast right operand is added as one nested member, not
        /// flattened.
        /// </summary>
        public static Logger operator +(Logger logger1, Logger logger2)
        {
            if (logger1 == null && logger2 == null)
            {
                return null;
            }
            else if (logger1 == null)
            {
                return logger2;
            }
            else if (logger2 == null)
            {
                return logger1;
            }

            if (logger1 is MulticastLogger multicastLogger)
            {
                lock (locker)
                {
                    multicastLogger.Loggers.Add(logger2);
                }
                return multicastLogger;
            }
            else
            {
                return new MulticastLogger(logger1, logger2);
            }
        }
        /// <summary>
        /// Removal only happens when the left operand is a MulticastLogger. It removes the first
        /// member equal to the right operand and leaves the list unchanged if none matches. A
        /// non-multicast left operand is returned as is.
        /// </summary>
        public static Logger operator -(Logger logger1, Logger logger2)
        {
            if (logger1 == null && logger2 == null)
            {
                return null;
            }
            else if (logger1 == null)
            {
                return logger2;
            }
            else if (logger2 == null)
            {
                return logger1;
            }

            if (logger1 is MulticastLogger multicastLogger)
            {

                lock (locker)
                {
                    multicastLogger.Loggers.Remove(logger2);
                }
            }

            return logger1;
        }
    }
    class MulticastLogger : Logger
    {
        public IList<Logger> Loggers { get; }
        public MulticastLogger(params Logger[] loggers)
        {
            Loggers = new List<Logger>(loggers) ?? throw new ArgumentNullException(nameof(loggers));
        }
        protected override void Log(string logType, object msg)
        {
            // Members are called from last added to first. In a + b + c the list is [a, b, c], so
            // c writes before b, and b before a.
            for (int i = Loggers.Count - 1; i > -1; i--)
            {
                Logger logger = Loggers[i];
                // Unknown type strings reach no member.
                switch (logType)
                {
                    case "Debug":
                        logger.Debug(msg);
                        break;
                    case "Error":
                        logger.Error(msg);
                        break;
                    case "Info":
                        logger.Info(msg);
                        break;
                    case "Warn":
                        logger.Warn(msg);
                        break;

                }
            }

        }
    }

    class Logger<TSource> : Logger, ILogger<TSource>
    {
        public Type Source => typeof(TSource);
        protected override void Log(string logType, object msg)
        {
            if (msg is Exception exp)
            {
                HostOptions.Current.Log($"[{DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff")}][{logType}][{Source}] {exp.Message}{Environment.NewLine}{exp.StackTrace}");
            }
            else
            {
                HostOptions.Current.Log($"[{DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff")}][{logType}][{Source}] {msg?.ToString()}");
            }
        }
    }
    class SimpleFileLogger : Logger
    {
        /// <summary>
        /// Read at construction, so changing it affects only loggers created afterwards.
        /// </summary>
        internal static string LogFolder { get; set; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logs");
        readonly string logFile;
        private static readonly object fileLocker = new object();
        public SimpleFileLogger()
        {
            if (!Directory.Exists(LogFolder))
            {
                Directory.CreateDirectory(LogFolder);
            }
            // The date is fixed when the instance is built, so a long-lived instance keeps writing
            // to the yyyy-MM-dd.txt file of the day it was created.
            this.logFile = Path.Combine(LogFolder, $"{DateTime.Now.ToString("yyyy-MM-dd")}.txt");
            if (!File.Exists(this.logFile))
            {
                // Creates an empty file and closes it at once, so the open handle does not block
                // the appends in Log.
                File.Create(this.logFile).Dispose();
            }
        }
        protected virtual string FormatLog(string logType, object msg)
        {
            if (msg is Exception exp)
            {
                return $"[{DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff")}][{logType}] {exp.Message}{Environment.NewLine}{exp.StackTrace}";
            }
            else
            {
                return $"[{DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff")}][{logType}] {msg?.ToString()}";
            }
        }
        protected override void Log(string logType, object msg)
        {
            // Opens, writes and closes the file on every message, so nothing is left buffered if
            // the process stops; concurrent callers are serialized by a shared static lock.
            lock (fileLocker)
            {
                StreamWriter streamWriter = File.AppendText(this.logFile);
                streamWriter.WriteLine(FormatLog(logType, msg));
                streamWriter.Flush();
                streamWriter.Dispose();
            }
        }
    }
    class SimpleFileLogger<T> : SimpleFileLogger, ILogger<T>
    {
        public Type Source => typeof(T);
        /// <summary>
        /// Only the formatting changes, and the base Log still performs the locked append.
        /// </summary>
        protected override string FormatLog(string logType, object msg)
        {
            if (msg is Exception exp)
            {
                return $"[{DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff")}][{logType}][{Source}] {exp.Message}{Environment.NewLine}{exp.StackTrace}";
            }
            else
            {
                return $"[{DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff")}][{logType}][{Source}] {msg?.ToString()}";
            }
        }
    }
}

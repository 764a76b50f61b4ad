/*
 * Writes each log line both to the reflected log methods cached by Log4NetLoggerWapperCore and,
 * over a TCP connection opened in the constructor, to a remote collector. The collector address
 * defaults to ElkLoggerOption. When Init has not cached a handle, the line goes to
 * HostOptions.Current.Log instead and is still sent over the socket. All errors during logging are
 * swallowed, including send failures, so a broken connection silently loses remote output. The
 * socket is released through the standard dispose pattern, and the generic subclass adds the
 * source type to every line.
 */
using System;
using System.Collections.Concurrent;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using WelleNo.Plugin.Models;

namespace WelleNo.Plugin
{
    /// <summary>
    /// Must be set before the parameterless constructor runs, because Ip and Port are read only at
    /// construction.
    /// </summary>
    static class ElkLoggerOption
    {
        internal static string Ip { get; set; }
        internal static int Port { get; set; }
    }
    class Log4NetToElkLoggerWapper : Logger, IDisposable
    {
        protected readonly Socket socket;
        public Log4NetToElkLoggerWapper() : this(ElkLoggerOption.Ip, ElkLoggerOption.Port) { }
        /// <summary>
        /// Connect blocks until connected and throws if the endpoint cannot be reached, so
        /// construction itself fails rather than the first log call.
        /// </summary>
        public Log4NetToElkLoggerWapper(string ip, int port)
        {
            this.socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            this.socket.Connect(ip, port);
        }
        protected override void Log(string logType, object msg)
        {
            // Unknown type strings produce no output, either locally or remotely.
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
            try
            {
                if (msg is Exception exp)
                {
                    var msgInternal = $"[{DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff")}][{logType}] {exp.Message}{Environment.NewLine}{exp.StackTrace}";
                    // A null handle means Init did not run or GetMethod found no such method, so
                    // the host log serves as the local output.
                    if (method != null)
                    {
                        // If this local call throws, the catch below also skips the socket send
                        // for this message.
                        method.Invoke(null, new object[] { msgInternal, null });
                        // Each message is sent as UTF-8 ending in a line feed, so the collector
                        // splits them by line.
                        this.socket.Send(Encoding.UTF8.GetBytes(msgInternal + "\n"));
                    }
                    else
                    {
                        HostOptions.Current.Log(msgInternal);
                        this.socket.Send(Encoding.UTF8.GetBytes(msgInternal + "\n"));
                    }
                }
                else
                {
                    var msgInternal = $"[{DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff")}][{logType}] {msg?.ToString()}";
                    if (method != null)
                    {
                        method.Invoke(null, new object[] { msgInternal, null });
                        this.socket.Send(Encoding.UTF8.GetBytes(msgInternal + "\n"));
                    }
                    else
                    {
                        HostOptions.Current.Log(msgInternal);
                        this.socket.Send(Encoding.UTF8.GetBytes(msgInternal + "\n"));
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }
        /// <summary>
        /// Guards against closing the socket again when Dispose is called more than once.
        /// </summary>
        private bool disposedValue;

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                this.socket.Close();
                this.socket.Dispose();
                disposedValue = true;
            }
        }

        ~Log4NetToElkLoggerWapper()
        {
            // 不要更改此代码。请将清理代码放入“Dispose(bool disposing)”方法中
            Dispose(disposing: false);
        }

        public void Dispose()
        {
            // 不要更改此代码。请将清理代码放入“Dispose(bool disposing)”方法中
            Dispose(disposing: true);
            // Stops the finalizer from running once the socket has already been released.
            GC.SuppressFinalize(this);
        }
    }
    class Log4NetToElkLoggerWapper<TSource> : Log4NetToElkLoggerWapper, ILogger<TSource>
    {
        public Type Source => typeof(TSource);
        /// <summary>
        /// Same flow as the base LogInternal, with the source type's name added as a bracketed
        /// field after the log type.
        /// </summary>
        protected override void LogInternal(MethodInfo method, object msg, string logType)
        {
            try
            {
                if (msg is Exception exp)
                {
                    var msgInternal = $"[{DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff")}][{logType}][{Source}] {exp.Message}{Environment.NewLine}{exp.StackTrace}";
                    if (method != null)
                    {
                        method.Invoke(null, new object[] { msgInternal, null });
                        this.socket.Send(Encoding.UTF8.GetBytes(msgInternal + "\n"));
                    }
                    else
                    {
                        HostOptions.Current.Log(msgInternal);
                        this.socket.Send(Encoding.UTF8.GetBytes(msgInternal + "\n"));
                    }
                }
                else
                {
                    var msgInternal = $"[{DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff")}][{logType}][{Source}] {msg?.ToString()}";
                    if (method != null)
                    {
                        method.Invoke(null, new object[] { msgInternal, null });
                        this.socket.Send(Encoding.UTF8.GetBytes(msgInternal + "\n"));
                    }
                    else
                    {
                        HostOptions.Current.Log(msgInternal);
                        this.socket.Send(Encoding.UTF8.GetBytes(msgInternal + "\n"));
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }
    }
}

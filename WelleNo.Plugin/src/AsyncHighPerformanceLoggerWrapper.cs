/*
 * Decouples callers from slow log targets by queueing each message and writing it on a single
 * background thread that the static constructor starts. Log only enqueues the message, together
 * with the ILogger this instance resolved at construction, and signals a ManualResetEvent. The
 * worker waits on that event, drains the queue and dispatches each entry by its type string to the
 * stored target. Targets come from a plugin provider built once, from the first instance's
 * collection, with this wrapper's own implementations filtered out. The generic subclass resolves
 * ILogger<TSource> instead of plain ILogger.
 */
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using WelleNo.Plugin.Models;

namespace WelleNo.Plugin
{
    class AsyncHighPerformanceLoggerWrapper : Logger
    {
        static AsyncHighPerformanceLoggerWrapper()
        {
            // The worker runs for the life of the process. As a background thread it does not keep
            // the process alive, so messages still queued at exit may never be written.
            thread = new Thread(() =>
            {
                while (true)
                {
                    resetEvent.WaitOne();
                    while (true)
                    {
                        // Drains until the queue is empty, so messages enqueued during the drain
                        // are handled in the same pass.
                        if (!queue.TryDequeue(out LogMsgWapper msgType))
                        {
                            break;
                        }
                        switch (msgType.Type)
                        {
                            case "Info":
                                msgType.Logger.Info(msgType.Msg);
                                break;
                            case "Warn":
                                msgType.Logger.Warn(msgType.Msg);
                                break;
                            case "Error":
                                msgType.Logger.Error(msgType.Msg);
                                break;
                            case "Debug":
                            // Any type string other than the three above, including null, is
                            // written as Debug.
                            default:
                                msgType.Logger.Debug(msgType.Msg);
                                break;
                        }
                    }
                    // A message enqueued after the final TryDequeue but before this Reset is
                    // picked up by the queue check below.
                    resetEvent.Reset();
                    if (!queue.IsEmpty) resetEvent.Set();
                    Thread.Sleep(1);
                }
            })
            {
                IsBackground = true
            };
            thread.Start();
        }

        /// <summary>
        /// Static, holding the target resolved by the most recently built instance; each queued
        /// message carries the target of the instance that queued it.
        /// </summary>
        protected static ILogger logger;
        private readonly ILogger target;
        private static readonly Thread thread;
        protected static ManualResetEvent resetEvent = new ManualResetEvent(false);
        protected static ConcurrentQueue<LogMsgWapper> queue = new ConcurrentQueue<LogMsgWapper>();
        private static PluginProvider plugins;
        public AsyncHighPerformanceLoggerWrapper(IPluginCollection plugins) : this(plugins, null) { }
        public AsyncHighPerformanceLoggerWrapper(IPluginCollection plugins, System.Type type)
        {
            // The provider is built only once, so later instances reuse it and their own plugin
            // collection is ignored. Implementations whose full name contains the wrapper's name
            // are excluded, so resolving ILogger cannot return this wrapper type.
            if (AsyncHighPerformanceLoggerWrapper.plugins == null)
            {
                AsyncHighPerformanceLoggerWrapper.plugins = new PluginProvider(new PluginCollection(plugins.Where(p => !p.ImplementationType.FullName.Contains("AsyncHighPerformanceLoggerWrapper")).ToList()));
            }
            if (type == null)
            {
                logger = AsyncHighPerformanceLoggerWrapper.plugins.Get<ILogger>();
            }
            else
            {
                // With a type, this asks for the closed generic ILogger<type>, and the as cast
                // yields null if the result is not an ILogger.
                logger = AsyncHighPerformanceLoggerWrapper.plugins.Get(typeof(ILogger<>).MakeGenericType(type)) as ILogger;
            }
            target = logger;
        }
        protected override void Log(string logType, object msg)
        {
            // Runs on the caller's thread and returns at once. The actual write happens later on
            // the worker, in queue order.
            queue.Enqueue(new LogMsgWapper() { Msg = msg, Type = logType, Logger = target });
            resetEvent.Set();
        }
        protected struct LogMsgWapper
        {
            public string Type { get; set; }
            public object Msg { get; set; }
            public ILogger Logger { get; set; }
        }
    }

    class AsyncHighPerformanceLoggerWrapper<TSource> : AsyncHighPerformanceLoggerWrapper, ILogger<TSource>
    {
        public AsyncHighPerformanceLoggerWrapper(IPluginCollection plugins) : base(plugins, typeof(TSource)) { }
        public System.Type Source => typeof(TSource);
    }
}

using WelleNo.Plugin.Models;
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace WelleNo.Plugin
{
    /// <summary>
    /// Plugin中集成日志系统的扩展方法封装类
    /// 目前都是通过动态加载依赖dll库的方式创建日志组件的，如 WelleNo.Utility.dll、log4net.dll等
    /// </summary>
    public static class LoggerExtensions
    {
        /// <summary>
        /// AppHost的默认集成的日志系统
        /// </summary>
        /// <param name="plugins"></param>
        public static void AddLogging(this IPluginCollection plugins)
        {
            // Running with no arguments registers the debug logger.
            plugins.AddLogging(p =>
            {
                p.AddDebug();
            });
        }
        /// <summary>
        /// 添加自定义日志系统
        /// </summary>
        /// <param name="plugins"></param>
        /// <param name="action"></param>
        /// <returns></returns>
        public static IPluginCollection AddLogging(this IPluginCollection plugins, Action<ILoggerBuilder> action)
        {
            LoggerBuilder builder = new LoggerBuilder(plugins);
            // The builder only wraps the collection; all registrations happen inside the callback.
            // A null action throws a NullReferenceException.
            action.Invoke(builder);
            return plugins;
        }
        /// <summary>
        /// 默认日志系统，仅写入Debug日志对象中
        /// </summary>
        /// <param name="builder"></param>
        /// <returns></returns>
        public static ILoggerBuilder AddDebug(this ILoggerBuilder builder)
        {
            // Both the interfaces and the concrete Logger types are registered, so consumers can
            // ask for either one. Each singleton is a separate instance.
            builder.Plugins.AddTransient(typeof(ILogger<>), typeof(Logger<>));
            builder.Plugins.AddSingleton(typeof(ILogger), new Logger());
            builder.Plugins.AddTransient(typeof(Logger<>), typeof(Logger<>));
            builder.Plugins.AddSingleton(typeof(Logger), new Logger());
            return builder;
        }
        /// <summary>
        /// 添加日志，文件类型
        /// </summary>
        /// <param name="plugins"></param>
        /// <returns></returns>
        public static IPluginCollection AddSimpleFileLogger(this IPluginCollection plugins)
        {
            return plugins.AddLogging(l =>
                {
                    l.AddSimpleFileLogger();
                });
        }
        /// <summary>
        /// 添加日志，文件类型
        /// </summary>
        /// <param name="plugins"></param>
        /// <param name="logFolder">日志保存文件夹</param>
        /// <returns></returns>
        public static IPluginCollection AddSimpleFileLogger(this IPluginCollection plugins, string logFolder)
        {
            return plugins.AddLogging(l =>
                {
                    l.AddSimpleFileLogger(logFolder);
                });
        }
        /// <summary>
        /// 添加日志，文件类型
        /// </summary>
        /// <param name="builder"></param>
        /// <returns></returns>
        public static ILoggerBuilder AddSimpleFileLogger(this ILoggerBuilder builder)
        {
            builder.Plugins.AddTransient(typeof(ILogger<>), typeof(SimpleFileLogger<>));
            // The non-generic ILogger is a single instance created now, while ILogger<> is created
            // fresh on each resolve.
            builder.Plugins.AddSingleton(typeof(ILogger), new SimpleFileLogger());
            return builder;
        }
        /// <summary>
        /// 添加日志，文件类型
        /// </summary>
        /// <param name="builder"></param>
        /// <param name="logFolder">日志保存文件夹</param>
        /// <returns></returns>
        public static ILoggerBuilder AddSimpleFileLogger(this ILoggerBuilder builder, string logFolder)
        {
            // LogFolder is a static setting, so it applies to every SimpleFileLogger in the
            // process; it is set first so that the instance registered here writes there too. The
            // last call wins.
            SimpleFileLogger.LogFolder = logFolder;
            AddSimpleFileLogger(builder);
            return builder;
        }
        /// <summary>
        /// 创建主机时使用指定的日志文件夹
        /// </summary>
        /// <param name="builder"></param>
        /// <param name="logFolder"></param>
        /// <returns></returns>
        public static IAppHostBuilder UseSimpleFileLogger(this IAppHostBuilder builder, string logFolder)
        {
            // This only sets the shared static folder; AddSimpleFileLogger must still be called to
            // register the logger.
            SimpleFileLogger.LogFolder = logFolder;
            return builder;
        }
        /// <summary>
        /// 添加Log4net组件到Logger Provider中
        /// </summary>
        /// <param name="plugins"></param>
        /// <returns></returns>
        public static IPluginCollection AddLog4Net(this IPluginCollection plugins)
        {
            plugins.AddLogging(p =>
            {
                p.AddLog4Net();
            });
            return plugins;
        }
        /// <summary>
        /// 添加Log4net组件到Logger Provider中
        /// </summary>
        /// <param name="plugins"></param>
        /// <param name="log4netDllPath">Log4net Dll路径</param>
        /// <returns></returns>
        public static IPluginCollection AddLog4Net(this IPluginCollection plugins, string log4netDllPath)
        {
            plugins.AddLogging(p =>
            {
                p.AddLog4Net(log4netDllPath);
            });
            return plugins;
        }
        /// <summary>
        /// 添加Log4net组件到Logger Provider中（使用公共的程序集BaseDir/WelleNo.Utility.dll）
        /// </summary>
        /// <param name="builder"></param>
        /// <returns></returns>
        public static ILoggerBuilder AddLog4Net(this ILoggerBuilder builder)
        {
            // By default the wrapper is initialised from WelleNo.Utility.dll in the application
            // base directory, not from log4net.dll.
            return builder.AddLog4Net(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WelleNo.Utility.dll"));
        }
        /// <summary>
        /// 添加Log4net组件到Logger Provider中
        /// </summary>
        /// <param name="builder"></param>
        /// <param name="log4netDllPath">Log4net Dll路径</param>
        /// <returns></returns>
        public static ILoggerBuilder AddLog4Net(this ILoggerBuilder builder, string log4netDllPath)
        {
            FileInfo fi = new FileInfo(log4netDllPath);
            // A missing assembly is logged and skipped, and no ILogger registration is added here,
            // so any logger registered earlier stays in effect.
            if (!fi.Exists)
            {
                HostOptions.Current.Log($"[Error][{nameof(LoggerExtensions)}][{nameof(AddLog4Net)}] 未找到Log4Net程序集，请先使用NuGet安装该程序集");
                return builder;
            }
            // The wrapper types are registered only when Init reports success; otherwise the
            // failure is logged and nothing is registered.
            if (Log4NetLoggerWapperCore.Init(fi.FullName))
            {
                builder.Plugins.AddTransient(typeof(ILogger<>), typeof(Log4NetLoggerWapper<>));
                builder.Plugins.AddSingleton(typeof(ILogger), new Log4NetLoggerWapper());
            }
            else
            {
                HostOptions.Current.Log($"[Error][{nameof(LoggerExtensions)}][{nameof(AddLog4Net)}] 无法添加Log4Net日志组件");
            }
            return builder;
        }
        /// <summary>
        /// 使用默认LOG4NET
        /// <code>
        /// appender.Name = "CoreFileAppender";
        /// appender.File = DateTime.Now.ToString("yyyy-MM-dd") + "log.log";
        /// appender.AppendToFile = true;
        /// appender.StaticLogFileName = true;
        /// appender.RollingStyle = RollingFileAppender.RollingMode.Date;//文件新产生规则，按照日期保存
        /// appender.Layout = new PatternLayout();
        /// appender.Layout.ConversionPattern = "%date [线程ID:%thread] 关于对象的描述(Description):%message%newline";
        /// </code>
        /// </summary>
        /// <param name="builder"></param>
        /// <returns></returns>
        public static IAppHostBuilder UseLog4NetDefault(this IAppHostBuilder builder)
        {
            // The Use* overloads load log4net.dll from the base directory, while the Add*
            // overloads use WelleNo.Utility.dll.
            return builder.UseLog4NetDefault(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log4net.dll"));
        }
        /// <summary>
        /// 使用默认LOG4NET
        /// </summary>
        /// <param name="builder"></param>
        /// <param name="log4netDllPath">log4net.dll程序集路径</param>
        /// <returns></returns>
        public static IAppHostBuilder UseLog4NetDefault(this IAppHostBuilder builder, string log4netDllPath)
        {
            // The default pattern writes only the message and a newline, without date, thread or
            // level.
            return builder.UseLog4NetPattern(log4netDllPath, "%message%newline");
        }
        /// <summary>
        /// 使用模式LOG4NET
        /// </summary>
        /// <param name="builder"></param>
        /// <param name="patternTemplate">
        /// <code>
        /// #region layout PatternLayout 涉及参数Demo
        /// patternTemplate = "<![CDATA[%date]]>",
        ///   <![CDATA[%date [%thread] %-5level %logger - %message%newline]]>,
        ///    %date [线程ID : %thread] %-5level 日志级别 : %level - 日志名称 : %logger - 测试一条日志 %message :%message%newline
        /// </code>
        /// </param>
        /// <returns></returns>
        public static IAppHostBuilder UseLog4NetPattern(this IAppHostBuilder builder, string patternTemplate)
        {
            return builder.UseLog4NetPattern(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log4net.dll"), patternTemplate);
        }
        /// <summary>
        /// 使用模式LOG4NET
        /// </summary>
        /// <param name="builder"></param>
        /// <param name="log4netDllPath">log4net.dll程序集路径</param>
        /// <param name="patternTemplate">
        /// <code>
        /// #region layout PatternLayout 涉及参数Demo
        /// patternTemplate = "<![CDATA[%date]]>",
        ///   <![CDATA[%date [%thread] %-5level %logger - %message%newline]]>,
        ///    %date [线程ID : %thread] %-5level 日志级别 : %level - 日志名称 : %logger - 测试一条日志 %message :%message%newline
        /// </code>
        /// </param>
        /// <returns></returns>
        public static IAppHostBuilder UseLog4NetPattern(this IAppHostBuilder builder, string log4netDllPath, string patternTemplate)
        {
            return builder.UseLog4Net(log4netDllPath, appends =>
            {
                // Only the first appender from the repository is reconfigured; when the repository
                // has no appenders, nothing changes and no error is raised.
                dynamic appender = appends.FirstOrDefault();
                if (appender != null)
                {
                    var layout = appender.Layout;
                    layout.ConversionPattern = patternTemplate;
                    // log4net applies a new ConversionPattern only after ActivateOptions is
                    // called, so this call must follow the assignment.
                    layout.ActivateOptions();
                }
            });
        }
        /// <summary>
        /// 使用LOG4NET
        /// </summary>
        /// <param name="builder"></param>
        /// <param name="log4netAppenders"></param>
        /// <returns></returns>
        public static IAppHostBuilder UseLog4Net(this IAppHostBuilder builder, Action<object[]> log4netAppenders)
        {
            return builder.UseLog4Net(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log4net.dll"), log4netAppenders);
        }
        /// <summary>
        /// 使用LOG4NET
        /// </summary>
        /// <param name="builder"></param>
        /// <param name="log4netDllPath">log4net.dll程序集路径</param>
        /// <param name="log4netAppenders"></param>
        /// <returns></returns>
        public static IAppHostBuilder UseLog4Net(this IAppHostBuilder builder, string log4netDllPath, Action<object[]> log4netAppenders)
        {
            FileInfo fi = new FileInfo(log4netDllPath);
            // A missing DLL is only logged through HostOptions and the builder is returned
            // unchanged, so host setup continues without log4net.
            if (!fi.Exists)
            {
                HostOptions.Current.Log($"[Error][{nameof(LoggerExtensions)}][{nameof(UseLog4Net)}] 未找到WelleNo.Utility.dll程序集，请先使用NuGet安装该程序集");
                return builder;
            }
            // Assembly.LoadFrom loads log4net into the current AppDomain at runtime, so this
            // library needs no compile-time reference to it.
            var dllAssembly = Assembly.LoadFrom(fi.FullName);
            var type = dllAssembly.GetType("log4net.LogManager");
            // This looks up the parameterless public static GetRepository overload. If the type or
            // the method is not found, the next call throws a NullReferenceException.
            var methodInfo = type.GetMethod("GetRepository", BindingFlags.Static | BindingFlags.Public,
                                      null, new Type[] { }, null);
            dynamic repository = methodInfo.Invoke(null, new object[] { });
            // The appenders come back as object[] because log4net is loaded only at runtime; the
            // callback has to treat them as dynamic.
            object[] appends = repository.GetAppenders() as object[];
            log4netAppenders.Invoke(appends);
            return builder;
        }
        /// <summary>
        /// 添加异步高性能日志系统，使用该日志系统，日志写入不会阻塞进程
        /// </summary>
        /// <param name="plugins"></param>
        /// <returns></returns>
        public static IPluginCollection AddAsyncHighPerformanceLoggerWrapper(this IPluginCollection plugins)
        {
            plugins.AddLogging(p =>
            {
                p.AddAsyncHighPerformanceLoggerWrapper();
            });
            return plugins;
        }
        /// <summary>
        /// 添加异步高性能日志系统，使用该日志系统，日志写入不会阻塞进程
        /// </summary>
        /// <param name="builder"></param>
        /// <returns></returns>
        public static ILoggerBuilder AddAsyncHighPerformanceLoggerWrapper(this ILoggerBuilder builder)
        {
            builder.Plugins.AddTransient(typeof(ILogger<>), typeof(AsyncHighPerformanceLoggerWrapper<>));
            // The singleton is registered by type rather than by instance, so the wrapper is
            // created on first resolve, not during setup.
            builder.Plugins.AddSingleton(typeof(ILogger), typeof(AsyncHighPerformanceLoggerWrapper));

            return builder;
        }
        /// <summary>
        /// 添加Elk解决方案的日志记录程序
        /// </summary>
        /// <param name="plugins"></param>
        /// <returns></returns>
        public static IPluginCollection AddElkLogger(this IPluginCollection plugins)
        {
            plugins.AddLogging(p =>
            {
                p.AddElkLogger();
            });
            return plugins;
        }
        /// <summary>
        /// 添加Elk解决方案的日志记录程序
        /// </summary>
        /// <param name="builder"></param>
        /// <returns></returns>
        public static ILoggerBuilder AddElkLogger(this ILoggerBuilder builder)
        {
            FileInfo fi = new FileInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WelleNo.Utility.dll"));
            if (fi.Exists)
            {
                // Init is called only when the utility DLL exists, and its result is ignored, so
                // the ELK logger is registered even when log4net could not be initialised.
                Log4NetLoggerWapperCore.Init(fi.FullName);
            }
            // A temporary PluginProvider is built over the current collection to read ISetting, so
            // ISetting must already be registered before this call.
            var configRoot = new PluginProvider(builder.Plugins).Get<ISetting>();
            ElkLoggerOption.Ip = configRoot.Get("ELK:LogstashTcpIp");
            // The address is checked before the port is read. A missing address throws, while the
            // port value comes straight from configuration.
            if (string.IsNullOrEmpty(ElkLoggerOption.Ip))
            {
                throw new InvalidOperationException("未在json配置文件中找到Elk:LogstashTcpIp节点，请确保ISetting.AddJsonFile中添加的配置文件有如下节点{ \"ELK\":{ \"LogstashTcpIp\": \"ip\", \"LogstashTcpPort\": port  } }");
            }
            ElkLoggerOption.Port = configRoot.Get<int>("ELK:LogstashTcpPort");
            // Registration failures are swallowed here, so a failed registration leaves the host
            // without this logger and raises no error.
            try
            {
                // Unlike the other back ends, the generic ILogger<> is registered as a singleton
                // here, so each closed type shares one wrapper instance.
                builder.Plugins.AddSingleton(typeof(ILogger<>), typeof(Log4NetToElkLoggerWapper<>));
                builder.Plugins.AddSingleton(typeof(ILogger), new Log4NetToElkLoggerWapper());
            }
            catch (Exception) { }
            return builder;
        }

        /// <summary>
        /// 添加Elk解决方案的日志记录程序
        /// </summary>
        /// <param name="plugins"></param>
        /// <param name="logstashIp">logstash服务IP地址</param>
        /// <param name="logstashPort">logstash服务端口地址</param>
        /// <returns></returns>
        public static IPluginCollection AddElkLogger(this IPluginCollection plugins, string logstashIp, int logstashPort)
        {
            plugins.AddLogging(p =>
            {
                p.AddElkLogger(logstashIp, logstashPort);
            });
            return plugins;
        }
        /// <summary>
        /// 添加Elk解决方案的日志记录程序
        /// </summary>
        /// <param name="builder"></param>
        /// <param name="logstashIp">logstash服务IP地址</param>
        /// <param name="logstashPort">logstash服务端口地址</param>
        /// <returns></returns>
        public static ILoggerBuilder AddElkLogger(this ILoggerBuilder builder, string logstashIp, int logstashPort)
        {
            FileInfo fi = new FileInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WelleNo.Utility.dll"));
            if (fi.Exists)
            {
                Log4NetLoggerWapperCore.Init(fi.FullName);
            }

            ElkLoggerOption.Ip = logstashIp;
            // Ip is assigned before it is checked, so after the exception the static option still
            // holds the empty or null value.
            if (string.IsNullOrEmpty(ElkLoggerOption.Ip))
            {
                throw new InvalidOperationException("ip不能为空");
            }
            ElkLoggerOption.Port = logstashPort;
            try
            {
                builder.Plugins.AddSingleton(typeof(ILogger<>), typeof(Log4NetToElkLoggerWapper<>));
                builder.Plugins.AddSingleton(typeof(ILogger), new Log4NetToElkLoggerWapper());
            }
            catch (Exception) { }
            return builder;
        }
        /// <summary>
        /// 记录调试信息
        /// </summary>
        /// <param name="logger"></param>
        /// <param name="msg"></param>
        /// <param name="exception"></param>
        public static void Debug(this ILogger logger, object msg, Exception exception)
        {
            // Only the stack trace is appended, not exception.Message. With a null exception the
            // entry ends with a bare newline.
            logger.Debug($"{msg}{Environment.NewLine}{exception?.StackTrace}");
        }
        /// <summary>
        /// 记录运行时信息
        /// </summary>
        /// <param name="logger"></param>
        /// <param name="msg"></param>
        /// <param name="exception"></param>
        public static void Info(this ILogger logger, object msg, Exception exception)
        {
            logger.Info($"{msg}{Environment.NewLine}{exception?.StackTrace}");
        }
        /// <summary>
        /// 记录错误信息
        /// </summary>
        /// <param name="logger"></param>
        /// <param name="msg"></param>
        /// <param name="exception"></param>
        public static void Error(this ILogger logger, object msg, Exception exception)
        {
            logger.Error($"{msg}{Environment.NewLine}{exception?.StackTrace}");
        }
        /// <summary>
        /// 记录程序警告
        /// </summary>
        /// <param name="logger"></param>
        /// <param name="msg"></param>
        /// <param name="exception"></param>
        public static void Warn(this ILogger logger, object msg, Exception exception)
        {
            logger.Warn($"{msg}{Environment.NewLine}{exception?.StackTrace}");
        }
    }
}

/*
 * Registration and fluent configuration for inter-process calls over TCP, named pipes and web
 * services. AddIpc hands an IpcOptions wrapping the plugin collection to a callback. The
 * Add*Client methods register open generic client and builder types on that collection, while the
 * Add*Hosting methods start a server immediately. On the client side, UseTcp, UseNamedPipe and
 * UseWebService check that the resolved builder matches their transport before setting its
 * connection string, and UseTimeout and UseBuffSize tune a built client. The InvokeOrDefaultAsync
 * and InvokeOrEmptyAsync overloads wrap IIpcClient.InvokeAsync so that any exception becomes a
 * fallback result instead of propagating.
 */
using System;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using WelleNo.Plugin.Ipc;
using WelleNo.Plugin.Ipc.Pipe;
using WelleNo.Plugin.Ipc.Tcp;
using WelleNo.Plugin.Ipc.WebService;
using WelleNo.Plugin.Models;

namespace WelleNo.Plugin
{
    public static class IpcExtensions
    {
        /// <summary>
        /// 添加通讯
        /// </summary>
        /// <param name="plugins"></param>
        /// <param name="options"></param>
        /// <returns></returns>
        public static IPluginCollection AddIpc(this IPluginCollection plugins, Action<IpcOptions> options)
        {
            // The options object lives only for this call, so everything it configures must happen
            // inside the callback, which runs synchronously before plugins is returned.
            var ipcOption = new IpcOptions(plugins);
            options.Invoke(ipcOption);
            return plugins;
        }

        /// <summary>
        /// 添加Tcp客户端
        /// </summary>
        /// <param name="options"></param>
        /// <returns></returns>
        public static IpcOptions AddTcpClient(this IpcOptions options)
        {
            // Open generic registrations: a request for IIpcClientBuilder<IFoo> resolves to
            // TcpIpcClientBuilder<IFoo>, and a request for IIpcClient<IFoo> resolves to
            // TcpIpcClient<IFoo>, each created anew per request. UseTcp later requires the builder
            // to be this TCP type.
            options.Plugins.AddTransient(typeof(IIpcClientBuilder<>), typeof(TcpIpcClientBuilder<>));
            options.Plugins.AddTransient(typeof(IIpcClient<>), typeof(TcpIpcClient<>));
            return options;
        }

        /// <summary>
        /// 添加命名管道客户端
        /// </summary>
        /// <param name="options"></param>
        /// <returns></returns>
        public static IpcOptions AddNamedPipeClient(this IpcOptions options)
        {
            // Same pattern for named pipes; UseNamedPipe requires the builder registered here.
            options.Plugins.AddTransient(typeof(IIpcClientBuilder<>), typeof(PipeIpcClientBuilder<>));
            options.Plugins.AddTransient(typeof(IIpcClient<>), typeof(PipeIpcClient<>));
            return options;
        }

        /// <summary>
        /// 添加WebService客户端
        /// </summary>
        /// <param name="options"></param>
        /// <returns></returns>
        public static IpcOptions AddWebServiceClient(this IpcOptions options)
        {
            // Same pattern for web services; UseWebService requires the builder registered here.
            options.Plugins.AddTransient(typeof(IIpcClientBuilder<>), typeof(WebServiceIpcClientBuilder<>));
            options.Plugins.AddTransient(typeof(IIpcClient<>), typeof(WebServiceIpcClient<>));
            return options;
        }

        /// <summary>
        /// 添加Tcp服务端
        /// </summary>
        /// <param name="options"></param>
        /// <returns></returns>
        public static IpcOptions AddTcpHosting(this IpcOptions options)
        {
            // Each shorter AddTcpHosting overload fills one default and forwards to the next,
            // ending at the overload that takes a token. The default port 8888 matches the port
            // UseTcp() connects to.
            return options.AddTcpHosting(port: 8888);
        }

        /// <summary>
        /// 添加Tcp服务端
        /// </summary>
        /// <param name="options"></param>
        /// <param name="port">端口号</param>
        /// <returns></returns>
        public static IpcOptions AddTcpHosting(this IpcOptions options, int port)
        {
            // The "*" ip value is passed unchanged to TcpIpcHosting.
            return options.AddTcpHosting(ip: "*", port: port);
        }

        /// <summary>
        /// 添加Tcp服务端
        /// </summary>
        /// <param name="options"></param>
        /// <param name="ip">ip地址</param>
        /// <param name="port">端口号</param>
        /// <returns></returns>
        public static IpcOptions AddTcpHosting(this IpcOptions options, string ip, int port)
        {
            return options.AddTcpHosting(ip: ip, port: port, buffSize: IpcOptions.DefaultBuffSize);
        }

        /// <summary>
        /// 添加Tcp服务端
        /// </summary>
        /// <param name="options"></param>
        /// <param name="ip">ip地址</param>
        /// <param name="port">端口号</param>
        /// <param name="buffSize">缓冲区大小</param>
        /// <returns></returns>
        public static IpcOptions AddTcpHosting(this IpcOptions options, string ip, int port, int buffSize)
        {
            return options.AddTcpHosting(ip: ip, port: port, buffSize: buffSize, token: CancellationToken.None);
        }

        /// <summary>
        /// 添加Tcp服务端
        /// </summary>
        /// <param name="options"></param>
        /// <param name="ip">ip地址</param>
        /// <param name="port">端口号</param>
        /// <param name="buffSize">缓冲区大小</param>
        /// <param name="token">Token</param>
        /// <returns></returns>
        public static IpcOptions AddTcpHosting(this IpcOptions options, string ip, int port, int buffSize, CancellationToken token)
        {
            // Every AddTcpHosting overload ends here, so this is the single buffer-size check: 0
            // or a negative size throws before any hosting object exists. The ip and port are not
            // validated here.
            if (buffSize <= 0)
            {
                throw new ArgumentOutOfRangeException("缓冲区大小必现大于0");
            }
            // The server starts at configuration time: AcceptClient runs immediately with the
            // token. The TcpIpcHosting object is neither returned nor added to options.Plugins, so
            // the token passed in is the caller's means of cancelling it.
            var hosting = new TcpIpcHosting(ip, port, buffSize);
            hosting.AcceptClient(token);
            return options;
        }

        /// <summary>
        /// 添加命名管道服务端
        /// </summary>
        /// <param name="options"></param>
        /// <returns></returns>
        public static IpcOptions AddNamedPipeHosting(this IpcOptions options)
        {
            // Uses the same fixed default pipe name as UseNamedPipe(), so a default client and a
            // default server meet on one pipe.
            options.AddNamedPipeHosting(pipeName: "SmartPlusNamedPipe", buffSize: IpcOptions.DefaultBuffSize);
            return options;
        }

        /// <summary>
        /// 添加命名管道服务端
        /// </summary>
        /// <param name="options"></param>
        /// <param name="buffSize">缓冲区大小</param>
        /// <returns></returns>
        public static IpcOptions AddNamedPipeHosting(this IpcOptions options, int buffSize)
        {
            // Only the buffer size comes from the caller; the pipe name falls back to the shared
            // default.
            options.AddNamedPipeHosting(pipeName: "SmartPlusNamedPipe", buffSize: buffSize, token: CancellationToken.None);
            return options;
        }

        /// <summary>
        /// 添加命名管道服务端
        /// </summary>
        /// <param name="options"></param>
        /// <param name="pipeName">管道名</param>
        /// <returns></returns>
        public static IpcOptions AddNamedPipeHosting(this IpcOptions options, string pipeName)
        {
            // Forwards with CancellationToken.None, so a server started through this overload
            // cannot be cancelled by a token.
            options.AddNamedPipeHosting(pipeName: pipeName, buffSize: IpcOptions.DefaultBuffSize, token: CancellationToken.None);
            return options;
        }

        /// <summary>
        /// 添加命名管道服务端
        /// </summary>
        /// <param name="options"></param>
        /// <param name="pipeName">管道名</param>
        /// <param name="buffSize">缓冲区大小</param>
        /// <returns></returns>
        public static IpcOptions AddNamedPipeHosting(this IpcOptions options, string pipeName, int buffSize)
        {
            options.AddNamedPipeHosting(pipeName: pipeName, buffSize: buffSize, token: CancellationToken.None);
            return options;
        }

        /// <summary>
        /// 添加命名管道服务端
        /// </summary>
        /// <param name="options"></param>
        /// <param name="pipeName">管道名</param>
        /// <param name="buffSize">缓冲区大小</param>
        /// <param name="token">Token</param>
        /// <returns></returns>
        public static IpcOptions AddNamedPipeHosting(this IpcOptions options, string pipeName, int buffSize, CancellationToken token)
        {
            // All named-pipe hosting overloads end here, and the buffer size must be at least 1.
            if (buffSize <= 0)
            {
                throw new ArgumentOutOfRangeException("缓冲区大小必现大于0");
            }
            // As with TCP hosting, the server starts accepting clients immediately and the hosting
            // object is not kept in options.
            var hosting = new PipeIpcHosting(pipeName, buffSize);
            hosting.AcceptClient(token);
            return options;
        }

        /// <summary>
        /// 使用Timeout
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static IIpcClient<T> UseTimeout<T>(this IIpcClient<T> ipcClient, int timeout) where T : class
        {
            // Assigned as given with no range check, unlike UseBuffSize.
            ipcClient.Timeout = timeout;
            return ipcClient;
        }

        /// <summary>
        /// 使用BuffSize
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static IIpcClient<T> UseBuffSize<T>(this IIpcClient<T> ipcClient, int buffSize) where T : class
        {
            // Rejects 0 and negative sizes before touching the client, so an invalid call leaves
            // BuffSize unchanged.
            if (buffSize <= 0)
            {
                throw new ArgumentOutOfRangeException("缓冲区大小必现大于0");
            }
            ipcClient.BuffSize = buffSize;
            return ipcClient;
        }

        /// <summary>
        /// 使用Tcp服务供客户端调用
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="clientBuilder"></param>
        /// <returns></returns>
        public static IIpcClientBuilder<T> UseTcp<T>(this IIpcClientBuilder<T> clientBuilder) where T : class
        {
            return clientBuilder.UseTcp(remoteIp: "127.0.0.1", 8888);
        }
        /// <summary>
        /// 使用Tcp服务供客户端调用
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="clientBuilder"></param>
        /// <param name="remoteIp">ip地址</param>
        /// <param name="remotePort">端口</param>
        /// <returns></returns>
        public static IIpcClientBuilder<T> UseTcp<T>(this IIpcClientBuilder<T> clientBuilder, string remoteIp, int remotePort) where T : class
        {
            // The builder must be the TCP builder registered by AddTcpClient; a builder for
            // another transport throws InvalidOperationException instead of receiving an ip:port
            // connection string.
            if (!(clientBuilder is TcpIpcClientBuilder<T>))
            {
                throw new InvalidOperationException($"{clientBuilder}不是Tcp构造器");
            }
            return clientBuilder.UseConnectionString(remoteIp + ":" + remotePort);
        }

        /// <summary>
        /// 使用命名管道服务供客户端调用
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="clientBuilder"></param>
        /// <returns></returns>
        public static IIpcClientBuilder<T> UseNamedPipe<T>(this IIpcClientBuilder<T> clientBuilder) where T : class
        {
            // Uses the default pipe name shared with AddNamedPipeHosting().
            return clientBuilder.UseNamedPipe("SmartPlusNamedPipe");
        }

        /// <summary>
        /// 使用命名管道服务供客户端调用
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="clientBuilder"></param>
        /// <param name="pipeName">管道名</param>
        /// <returns></returns>
        public static IIpcClientBuilder<T> UseNamedPipe<T>(this IIpcClientBuilder<T> clientBuilder, string pipeName) where T : class
        {
            // Only a PipeIpcClientBuilder passes this check; for pipes the connection string is
            // just the pipe name.
            if (!(clientBuilder is PipeIpcClientBuilder<T>))
            {
                throw new InvalidOperationException($"{clientBuilder}不是命名管道构造器");
            }
            return clientBuilder.UseConnectionString(pipeName);
        }

        /// <summary>
        /// 使用WebService服务供客户端调用
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="clientBuilder"></param>
        /// <param name="api">服务的地址</param>
        /// <returns></returns>
        public static IIpcClientBuilder<T> UseWebService<T>(this IIpcClientBuilder<T> clientBuilder, string api) where T : class
        {
            // A trailing "?wsdl" in any letter case is cut off by its length of 5, so
            // "Svc.asmx?WSDL" becomes "Svc.asmx". The stripped address is then used both as Api
            // and as the connection string.
            if (api.EndsWith("?wsdl", StringComparison.OrdinalIgnoreCase))
            {
                api = api.Substring(0, api.Length - 5);
            }
            // No namespace is supplied, so the builder's Namespace ends up null.
            return clientBuilder.UseWebService(api: api, null);
        }

        /// <summary>
        /// 使用WebService服务供客户端调用
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="clientBuilder"></param>
        /// <param name="api">服务的地址</param>
        /// <param name="nameSpace">服务的名称空间</param>
        /// <returns></returns>
        public static IIpcClientBuilder<T> UseWebService<T>(this IIpcClientBuilder<T> clientBuilder, string api, string nameSpace) where T : class
        {
            // Version defaults to "1.2" and is stored on the builder as its Version.
            return clientBuilder.UseWebService(api: api, nameSpace: nameSpace, "1.2");
        }

        /// <summary>
        /// 使用WebService服务供客户端调用
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="clientBuilder"></param>
        /// <param name="api">服务的地址</param>
        /// <param name="nameSpace">服务的名称空间</param>
        /// <param name="version">Protocol兼容版本</param>
        /// <returns></returns>
        public static IIpcClientBuilder<T> UseWebService<T>(this IIpcClientBuilder<T> clientBuilder, string api, string nameSpace, string version) where T : class
        {
            // The type check comes before any property is set, so a wrong builder is left
            // untouched. This overload does not strip "?wsdl"; only the single-api overload does.
            if (!(clientBuilder is WebServiceIpcClientBuilder<T>))
            {
                throw new InvalidOperationException($"{clientBuilder}不是Webservice构造器");
            }
            var webServiceBuilder = clientBuilder as WebServiceIpcClientBuilder<T>;
            webServiceBuilder.Api = api;
            webServiceBuilder.Namespace = nameSpace;
            webServiceBuilder.Version = version;
            // After Api, Namespace and Version are set, the same api string is also passed on as
            // the connection string.
            return clientBuilder.UseConnectionString(api);
        }

        /// <summary>
        /// 调用接口或类型的方法失败则返回默认值
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <typeparam name="TResult"></typeparam>
        /// <param name="methodInvokeExpression"></param>
        /// <returns></returns>
        public static Task<TResult> InvokeOrDefaultAsync<T, TResult>(this IIpcClient<T> client, Expression<Func<T, Task<TResult>>> methodInvokeExpression) where T : class
        {
            // Passes default(TResult) explicitly so the call binds to the overload that takes a
            // fallback value: 0 for int, null for reference types.
            return client.InvokeOrDefaultAsync<T, TResult>(methodInvokeExpression, default(TResult));
        }

        /// <summary>
        /// 调用接口或类型的方法失败则返回默认值
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <typeparam name="TResult"></typeparam>
        /// <param name="methodInvokeExpression"></param>
        /// <param name="defaultValue">失败后返回的默认值</param>
        /// <returns></returns>
        public static async Task<TResult> InvokeOrDefaultAsync<T, TResult>(this IIpcClient<T> client, Expression<Func<T, Task<TResult>>> methodInvokeExpression, TResult defaultValue = default) where T : class
        {
            TResult result;
            try
            {
                // Any exception from InvokeAsync, whether thrown directly or by the awaited task,
                // is caught and replaced by defaultValue. The exception itself is discarded, so
                // callers cannot tell a failure from a real result equal to defaultValue.
                result = await client.InvokeAsync(methodInvokeExpression);
            }
            catch (Exception)
            {
                result = defaultValue;
            }
            return result;
        }

        /// <summary>
        /// 调用接口或类型的方法失败则返回空实例，TResult（值类型/接口/结构类则返回Null）
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <typeparam name="TResult"></typeparam>
        /// <param name="methodInvokeExpression"></param>
        /// <returns></returns>
        public static async Task<TResult> InvokeOrEmptyAsync<T, TResult>(this IIpcClient<T> client, Expression<Func<T, Task<TResult>>> methodInvokeExpression) where T : class
        {
            TResult result;
            try
            {
                result = await client.InvokeAsync(methodInvokeExpression);
            }
            catch (Exception)
            {
                // Fallback order: value types and interfaces get default(TResult), e.g. 0 for int.
                // Other types get a new instance from their public parameterless constructor, e.g.
                // an empty List<string>. Types without one, such as string or an abstract class,
                // end up null.
                if (typeof(TResult).IsValueType || typeof(TResult).IsInterface)
                {
                    result = default(TResult);
                }
                else
                {
                    try
                    {
                        // Activator.CreateInstance<TResult>() throws for types it cannot
                        // construct; that failure is caught below and turned into
                        // default(TResult).
                        result = Activator.CreateInstance<TResult>();
                    }
                    catch (Exception)
                    {
                        result = default(TResult);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 调用接口或类型的方法失败则返回默认值
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <typeparam name="TResult"></typeparam>
        /// <param name="methodInvokeExpression"></param>
        /// <returns></returns>
        public static Task<TResult> InvokeOrDefaultAsync<T, TResult>(this IIpcClient<T> client, Expression<Func<T, TResult>> methodInvokeExpression) where T : class
        {
            // Synchronous-expression counterpart: the expression returns TResult directly, but the
            // call still goes through InvokeAsync and is awaited.
            return client.InvokeOrDefaultAsync<T, TResult>(methodInvokeExpression, default(TResult));
        }

        /// <summary>
        /// 调用接口或类型的方法失败则返回默认值
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <typeparam name="TResult"></typeparam>
        /// <param name="methodInvokeExpression"></param>
        /// <param name="defaultValue">失败后返回的默认值</param>
        /// <returns></returns>
        public static async Task<TResult> InvokeOrDefaultAsync<T, TResult>(this IIpcClient<T> client, Expression<Func<T, TResult>> methodInvokeExpression, TResult defaultValue = default) where T : class
        {
            TResult result;
            try
            {
                // Exceptions are handled as in the Task-returning overload above.
                result = await client.InvokeAsync(methodInvokeExpression);
            }
            catch (Exception)
            {
                result = defaultValue;
            }
            return result;
        }

        /// <summary>
        /// 调用接口或类型的方法失败则返回空实例，TResult（值类型/接口/结构类则返回Null）
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <typeparam name="TResult"></typeparam>
        /// <param name="methodInvokeExpression"></param>
        /// <returns></returns>
        public static async Task<TResult> InvokeOrEmptyAsync<T, TResult>(this IIpcClient<T> client, Expression<Func<T, TResult>> methodInvokeExpression) where T : class
        {
            TResult result;
            try
            {
                result = await client.InvokeAsync(methodInvokeExpression);
            }
            catch (Exception)
            {
                // Same fallback order as the Task-returning InvokeOrEmptyAsync.
                if (typeof(TResult).IsValueType || typeof(TResult).IsInterface)
                {
                    result = default(TResult);
                }
                else
                {
                    try
                    {
                        result = Activator.CreateInstance<TResult>();
                    }
                    catch (Exception)
                    {
                        result = default(TResult);
                    }
                }
            }
            return result;
        }
    }
}

/*
 * Shared IPC helpers. ProcessRespondStreamAsync gathers bytes from a read callback until they end
 * with the IpcOptions.Tag terminator. ProcessIpcRequestInvokeAsync resolves the target object from
 * the plugin provider, calls the named method by reflection and wraps the outcome in an
 * IpcRespond. When IpcOptions.IsMethodCallInMainThread is set, the call is marshalled to the WPF
 * dispatcher.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using WelleNo.Plugin.Models;

namespace WelleNo.Plugin.Ipc
{
    internal class IpcHosting
    {
        protected int BuffSize { get; set; }

        /// <summary>
        /// 转换成MemoryStream类型
        /// </summary>
        /// <param name="data"></param>
        /// <param name="readFunc"></param>
        /// <returns></returns>
        protected async Task<MemoryStream> ProcessRespondStreamAsync(byte[] data, Func<byte[], Task<int>> readFunc)
        {
            // Reads repeat until the gathered bytes end with the tag or readFunc returns 0. The
            // tag is checked only at the very end of the data, so it must be the last bytes of a
            // read. Example: with a 4-byte tag and 10 bytes gathered, bytes 6 to 9 are compared.
            var ms = new MemoryStream();
            int len;
            do
            {
                len = await readFunc(data);
                if (len != 0)
                {
                    ms.Write(data, 0, len);
                    var complete = ms.Length >= IpcOptions.Tag.Length;
                    // GetBuffer exposes the backing array, which can be longer than the stream, so
                    // indexes are computed from ms.Length.
                    var buffer = ms.GetBuffer();
                    for (var i = 0; complete && i < IpcOptions.Tag.Length; i++)
                    {
                        if (buffer[(int)ms.Length - IpcOptions.Tag.Length + i] != IpcOptions.Tag[i])
                        {
                            complete = false;
                            break;
                        }
                    }
                    if (complete)
                    {
                        // Trimming the tag and rewinding leaves the position at the payload start.
                        // If readFunc returns 0 first, the stream comes back untrimmed and
                        // positioned at its end.
                        ms.SetLength(ms.Length - IpcOptions.Tag.Length);
                        ms.Seek(0, SeekOrigin.Begin);
                        break;
                    }
                }
            } while (len != 0);
            // The caller's scratch buffer is zeroed so this message's bytes do not stay in it.
            Array.Clear(data, 0, data.Length);
            return ms;
        }

        /// <summary>
        /// 处理远程调用请求
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        protected async Task<IpcRespond> ProcessIpcRequestInvokeAsync(IpcRequest request)
        {
            if (IpcOptions.IsMethodCallInMainThread)
            {
                // Dispatcher.Invoke runs the lambda on the UI thread and returns its Task, which
                // is awaited so the response reflects the finished call.
                return await Application.Current.Dispatcher.Invoke(async () => await InternalProcessIpcRequestInvokeAsync(request));
            }

            return await InternalProcessIpcRequestInvokeAsync(request);
        }

        /// <summary>
        /// 内部处理
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        protected async Task<IpcRespond> InternalProcessIpcRequestInvokeAsync(IpcRequest request)
        {
            //执行调用
            var obj = AppHost.Current.PluginProvider.Get(request.ClassType);
            if (obj != null)
            {
                // Takes the first public method with a matching name and parameter count. Argument
                // types are not compared, so among overloads of equal arity the first one
                // GetMethods returns wins. A missing object or method returns null rather than a
                // respond.
                var methodInfo = obj.GetType().GetMethods().FirstOrDefault(p => p.Name == request.MethodName && p.GetParameters().Length == request.MethodArgs.Length);
                if (methodInfo != null)
                {
                    var ipcRespond = new IpcRespond();
                    try
                    {

                        var result = methodInfo.Invoke(obj, request.MethodArgs);
                        if (result is Task task)
                        {
                            if (!task.IsCompleted)
                            {
                                // Awaiting rethrows the task's own exception into the catch below.
                                // A synchronous throw from Invoke arrives wrapped in
                                // TargetInvocationException.
                                await task;
                            }
                            var type = task.GetType();
                            // Task<T> values are read through Result. Non-generic tasks, and tasks
                            // whose argument is VoidTaskResult, yield null.
                            if (type.IsGenericType && type.GenericTypeArguments[0].FullName !=
                                "System.Threading.Tasks.VoidTaskResult")
                            {
                                result = task.GetType().GetProperty("Result").GetValue(task);
                            }
                            else
                            {
                                result = null;
                            }
                        }

                        // A value whose runtime type lacks SerializableAttribute becomes null and
                        // is only logged, so the caller still sees Success.
                        if (result != null && result.GetType().GetCustomAttribute(typeof(SerializableAttribute)) == null)
                        {
                            result = null;
                            AppHost.Current.Logger.Debug($"方法{methodInfo.Name}的返回值类型未被{nameof(SerializableAttribute)}特性标记，无法进行二进制序列化，远程调用将忽略该返回值");
                        }
                        ipcRespond.Data = result;
                        ipcRespond.Status = IpcStatus.Success;
                    }
                    catch (Exception e)
                    {
                        ipcRespond.Data = e.Message + Environment.NewLine + e.StackTrace;
                        ipcRespond.Status = IpcStatus.Exception;
                    }
                    return ipcRespond;
                }
            }

            return null;
        }
    }
}

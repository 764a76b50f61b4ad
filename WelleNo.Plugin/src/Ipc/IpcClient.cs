/*
 * Turns a lambda over the service type T into an IpcRequest by reading the called method's name,
 * its type and its argument values out of the expression tree. It hands that request to a
 * subclass's SendRequestAsync and converts the returned IpcRespond into the caller's result or an
 * exception. Argument values are computed locally: constants, captured or static members, and new
 * and initializer expressions are evaluated through reflection, so only those shapes can appear as
 * arguments. Subclasses share one receive buffer, Buff, through ProcessRespondStreamAsync, which
 * gathers bytes until the Tag marker arrives. ProcessIpcRespondStatus routes logger, message and
 * progress frames to the logger and the events.
 */
using WelleNo.Plugin.Extension;
using WelleNo.Plugin.Models;
using System;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;

namespace WelleNo.Plugin.Ipc
{
    /// <summary>
    /// T is the remote service contract; the lambda's parameter of type T is only inspected for the
    /// method it calls and is never given a value here.
    /// </summary>
    public abstract class IpcClient<T> : IIpcClient<T>, IDisposable where T : class
    {
        private int buffSize;
        private bool disposedValue;
        /// <summary>
        /// Byte marker that ends each framed response in ProcessRespondStreamAsync; these are the
        /// UTF-8 bytes of a seven-character ASCII string, so the marker is seven bytes long.
        /// </summary>
        protected byte[] Tag { get; } = Encoding.UTF8.GetBytes("IPC0612");

        /// <summary>
        /// Milliseconds; 0 keeps the transport's own defaults, since TcpIpcClient applies the value
        /// only when it is above 0.
        /// </summary>
        public int Timeout { get; set; } = 0;

        public event EventHandler<int> ProgressChanged;
        public event EventHandler<string> MessageReceived;

        public IpcClient() : this(IpcOptions.DefaultBuffSize) { }
        /// <summary>
        /// Buff is allocated here and reused by every call to ProcessRespondStreamAsync on this
        /// instance.
        /// </summary>
        public IpcClient(int buffSize)
        {
            this.buffSize = buffSize;
            this.Buff = new byte[buffSize];
        }

        public int BuffSize
        {
            get { return buffSize; }
            // Setting the size replaces Buff with a new zeroed array of that size; bytes held in
            // the old buffer are dropped.
            set { buffSize = value; Buff = new byte[BuffSize]; }
        }

        protected byte[] Buff { get; private set; }
        /// <summary>
        /// Raw reply of the latest InvokeAsync call, including the Action overload, which returns
        /// nothing else.
        /// </summary>
        public IpcRespond LastRespond { get; private set; }

        protected void OnProgressChanged(int value)
        {
            ProgressChanged?.Invoke(this, value);
        }
        protected void OnMessageReceived(string value)
        {
            MessageReceived?.Invoke(this, value);
        }

        /// <summary>
        /// Overload for asynchronous remote methods: the Task&lt;TResult&gt; in the expression is
        /// only inspected, and the result comes from the reply's Data cast to TResult.
        /// </summary>
        public async Task<TResult> InvokeAsync<TResult>(Expression<Func<T, Task<TResult>>> methodInvokeExpression)
        {
            var request = ParseExpression(methodInvokeExpression);
            LastRespond = await SendRequestAsync<TResult>(request);
            return ProcessRespond<TResult>(LastRespond);
        }
        public async Task<TResult> InvokeAsync<TResult>(Expression<Func<T, TResult>> methodInvokeExpression)
        {
            var request = ParseExpression(methodInvokeExpression);
            LastRespond = await SendRequestAsync<TResult>(request);
            return ProcessRespond<TResult>(LastRespond);
        }
        /// <summary>
        /// No conversion runs here, so exception and interrupt statuses in the reply are not
        /// thrown; they can only be seen through LastRespond.
        /// </summary>
        public async Task InvokeAsync(Expression<Action<T>> methodInvokeExpression)
        {
            var request = ParseExpression(methodInvokeExpression);
            LastRespond = await SendRequestAsync<T>(request);
        }
        /// <summary>
        /// Implemented per transport: sends the request and returns the server's reply, with
        /// TResult available to the implementation.
        /// </summary>
        protected abstract Task<IpcRespond> SendRequestAsync<TResult>(IpcRequest request);

        /// <summary>
        /// Calls readFunc with Buff until it returns 0 or the bytes gathered so far end with Tag.
        /// The check runs on the whole stream, not only on the latest read, so a marker split
        /// across two reads is still found. Example: reads of 60 and 40 bytes whose last 7 bytes
        /// equal Tag give a stream trimmed to 93 bytes and rewound to position 0.
        /// </summary>
        protected async Task<MemoryStream> ProcessRespondStreamAsync(Func<byte[], Task<int>> readFunc)
        {
            var data = Buff;
            MemoryStream ms = new MemoryStream();
            int readCount;
            do
            {
                readCount = await readFunc(data);
                if (readCount == 0)
                {
                    break;
                }

                ms.Write(data, 0, readCount);
                bool isEnd = ms.Length >= Tag.Length;
                // GetBuffer returns the underlying array, which can be longer than the data, so
                // the marker is located from Length and not from the array size.
                var buffer = ms.GetBuffer();
                for (int i = 0; isEnd && i < Tag.Length; i++)
                {
                    if (buffer[(int)ms.Length - Tag.Length + i] != Tag[i])
                    {
                        isEnd = false;
                        break;
                    }
                }
                if (isEnd)
                {
                    ms.SetLength(ms.Length - Tag.Length);
                    ms.Seek(0, SeekOrigin.Begin);
                    break;
                }
            }
            while (readCount != 0);
            // Wipes the shared buffer so that bytes of this response do not stay in it for the
            // next call.
            Array.Clear(data, 0, data.Length);
            return ms;
        }

        /// <summary>
        /// Handles side-channel frames the server can send besides the reply. Logger frames go to
        /// the application logger at the level named in Tag, and any other Tag value is ignored.
        /// Statuses not listed here have no effect.
        /// </summary>
        protected void ProcessIpcRespondStatus(IpcRespond resp)
        {
            switch (resp.Status)
            {
                case (int)IpcResponseStatus.Logger:
                    switch (resp.Tag as string)
                    {
                        case "Debug":
                            AppHost.Current.Logger.Debug(resp.Data);
                            break;
                        case "Info":
                            AppHost.Current.Logger.Info(resp.Data);
                            break;
                        case "Warn":
                            AppHost.Current.Logger.Warn(resp.Data);
                            break;
                        case "Error":
                            AppHost.Current.Logger.Error(resp.Data);
                            break;
                    }
                    break;

                case (int)IpcResponseStatus.Message:
                    // The server's message senders put the value in both Data and Tag; Data is
                    // used, and Tag is the fallback when Data is null.
                    string msg = resp.Data?.ToString() ?? resp.Tag?.ToString();
                    OnMessageReceived(msg);
                    break;

                case (int)IpcResponseStatus.Progress:
                    string val = resp.Data?.ToString() ?? resp.Tag?.ToString();
                    // Progress text that does not parse as an int, such as "50%", raises no event.
                    if (int.TryParse(val, out int r))
                    {
                        OnProgressChanged(r);
                    }
                    break;
            }
        }

        /// <summary>
        /// Order matters: an exception status throws first, and an interrupt status throws only
        /// when IpcOptions.ThrowExceptionIfServerInterrupt is set. After that, a null Data becomes
        /// default for reference types but throws for value types, including nullable ones, because
        /// a null cannot be returned as, say, an int. A non-null Data is cast directly, so it must
        /// already be a TResult.
        /// </summary>
        private TResult ProcessRespond<TResult>(IpcRespond respond)
        {
            if (respond.Status == (int)IpcResponseStatus.Excetpion)
            {
                throw new InvalidOperationException($"远程方法调用发生异常：{respond.Data}");
            }
            if (IpcOptions.ThrowExceptionIfServerInterrupt && respond.Status == (int)IpcResponseStatus.Interrupt)
            {
                throw new InvalidOperationException("远程方法调用发生异常：服务端崩溃或连接中断");
            }
            if (respond.Data == null)
            {
                if (typeof(TResult).IsValueType)
                {
                    throw new InvalidOperationException($"远程方法调用内发生异常，状态：{respond.Status}，信息：{respond.Data}");
                }
                return default(TResult);
            }
            return (TResult)respond.Data;
        }
        /// <summary>
        /// A lambda is unwrapped to its body. A method call yields the method name, the full name
        /// of its ReflectedType as ClassType, the parameter names and the evaluated argument
        /// values. Any other body becomes a request whose MethodArgs holds that single evaluated
        /// value, with no method name.
        /// </summary>
        private IpcRequest ParseExpression(Expression expression)
        {
            if (expression is LambdaExpression l)
            {
                expression = l.Body;
            }
            if (expression is MethodCallExpression methodCallExpression)
            {
                object[] args = new object[methodCallExpression.Arguments.Count];
                var argNames = methodCallExpression.Method.GetParameters().Select(p => p.Name).ToArray();
                methodCallExpression.Arguments.ForEach((item, i) =>
                {
                    // An argument that is itself a call is run locally now, and its result is sent
                    // instead of the call. An instance call evaluates its target and arguments; a
                    // static call reuses ParseExpression to evaluate its arguments and then
                    // invokes with a null target.
                    if (item is MethodCallExpression p)
                    {
                        if (p.NodeType == ExpressionType.Call && p.Object != null)
                        {
                            args[i] = p.Method.Invoke(GetObjectFromExpression(p.Object), p.Arguments.Select(arg => GetObjectFromExpression(arg)).ToArray());
                        }
                        else
                        {
                            args[i] = p.Method.Invoke(null, ParseExpression(p).MethodArgs);
                        }
                    }
                    else
                    {
                        args[i] = GetObjectFromExpression(item);
                    }
                });
                return new IpcRequest
                {
                    MethodName = methodCallExpression.Method.Name,
                    ClassType = methodCallExpression.Method.ReflectedType.FullName,
                    MethodArgs = args,
                    MethodArgNames = argNames
                };
            }
            return new IpcRequest
            {
                MethodArgs = new object[] { GetObjectFromExpression(expression) }
            };
        }

        /// <summary>
        /// Dispatches on the node type to local evaluators; any other node, such as an arithmetic
        /// or conditional expression, throws InvalidCastException.
        /// </summary>
        private object GetObjectFromExpression(Expression expression)
        {
            if (expression is ConstantExpression constantExp)
            {
                return GetObjectFromConstantExpression(constantExp);
            }
            else if (expression is MemberExpression memberExp)
            {
                return GetObjectFromMemberExpression(memberExp);
            }
            else if (expression is MemberInitExpression memberInitExp)
            {
                return GetObjectFromMemberInitExpression(memberInitExp);
            }
            else if (expression is NewExpression newExp)
            {
                return GetObjectFromNewExpression(newExp);
            }
            else if (expression is ListInitExpression listInitExp)
            {
                return GetObjectFromListInitExpression(listInitExp);
            }
            throw new InvalidCastException($"不支持的方法调用表达式{expression}，请简化方法调用");
        }

        private object GetObjectFromConstantExpression(ConstantExpression constantExp)
        {
            return constantExp.Value;
        }
        /// <summary>
        /// Constructor arguments are evaluated recursively and passed to Activator.CreateInstance,
        /// so the type needs a public constructor matching them.
        /// </summary>
        private object GetObjectFromNewExpression(NewExpression newExpression)
        {
            object[] ctorArgs = new object[newExpression.Arguments.Count];
            newExpression.Arguments.ForEach((p, i) =>
            {
                ctorArgs[i] = GetObjectFromExpression(p);
            });

            return Activator.CreateInstance(newExpression.Type, ctorArgs);
        }
        /// <summary>
        /// Creates the collection and then calls each initializer's Add method once per argument
        /// value, skipping arguments that evaluate to null.
        /// </summary>
        private object GetObjectFromListInitExpression(ListInitExpression listInitExpression)
        {
            object newObj = GetObjectFromNewExpression(listInitExpression.NewExpression);

            foreach (var initEle in listInitExpression.Initializers)
            {
                foreach (var e in initEle.Arguments)
                {
                    object obj = GetObjectFromExpression(e);
                    if (obj != null)
                    {
                        initEle.AddMethod.Invoke(newObj, new object[] { obj });
                    }
                }
            }
            return newObj;
        }

        /// <summary>
        /// Constructs the object and then applies only assignment bindings: properties go through
        /// DataBinding.ExpressionAccessor, and fields through a public instance field lookup.
        /// Nested member initializers throw, and list bindings are skipped, so those members keep
        /// the values the constructor gave them.
        /// </summary>
        private object GetObjectFromMemberInitExpression(MemberInitExpression memberInitExpression)
        {
            object[] ctorArgs = new object[memberInitExpression.NewExpression.Arguments.Count];
            memberInitExpression.NewExpression.Arguments.ForEach((p, ii) =>
            {
                ctorArgs[ii] = GetObjectFromExpression(p);
            });

            var newObj = Activator.CreateInstance(memberInitExpression.Type, ctorArgs);
            foreach (var item in memberInitExpression.Bindings)
            {
                switch (item.BindingType)
                {
                    case MemberBindingType.Assignment:
                        var m = item as MemberAssignment;
                        var value = GetObjectFromExpression(m.Expression);
                        if (m.Member.MemberType == MemberTypes.Property)
                        {
                            DataBinding.ExpressionAccessor.SetValue(newObj, m.Member.Name, value);
                        }
                        else
                        {
                            newObj.GetType().GetField(m.Member.Name).SetValue(newObj, value);
                        }
                        break;
                    case MemberBindingType.MemberBinding:
                        throw new InvalidCastException($"在表达式{memberInitExpression}中，暂不支持递归初始化");
                    case MemberBindingType.ListBinding:
                    default:
                        break;
                }
            }

            return newObj;
        }

        /// <summary>
        /// Walks a member chain down to its root. A constant root, such as the object holding a
        /// captured local, is read member by member on the way back up, so x.A.B evaluates x, then
        /// A, then B. A null Expression marks a static member, which is read from its DeclaringType
        /// with public or non-public static flags. Any other root, such as the lambda parameter,
        /// throws.
        /// </summary>
        private object GetObjectFromMemberExpression(MemberExpression memberExp)
        {
            if (memberExp.Expression != null)
            {
                if (memberExp.Expression is ConstantExpression c)
                {
                    var obj = GetObjectFromConstantExpression(c);
                    return GetMemberValue(memberExp.Member, obj);
                }
                else if (memberExp.Expression is MemberExpression m)
                {
                    var obj = GetObjectFromMemberExpression(m);
                    return GetMemberValue(memberExp.Member, obj);
                }
                else
                {
                    throw new InvalidCastException($"暂不支持解析{memberExp}");
                }
            }
            if (memberExp.Type != null)
            {
                if (memberExp.Member.MemberType != MemberTypes.Property)
                {
                    return memberExp.Member.DeclaringType.GetField(memberExp.Member.Name, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).GetValue(null);
                }
                else
                {
                    return memberExp.Member.DeclaringType.GetProperty(memberExp.Member.Name, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).GetValue(null);
                }
            }
            throw new InvalidCastException($"暂不支持解析{memberExp}");
        }

        private static object GetMemberValue(MemberInfo member, object obj)
        {
            return member is PropertyInfo pi ? pi.GetValue(obj, null) : ((FieldInfo)member).GetValue(obj);
        }

        /// <summary>
        /// Only an explicit Dispose releases Buff; the finalizer path only sets the flag. Repeated
        /// calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    Buff = null;
                }

                disposedValue = true;
            }
        }
        ~IpcClient()
        {
            Dispose(disposing: false);
        }
        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
    }
}

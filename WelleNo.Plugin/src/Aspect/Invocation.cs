using System;
using System.Reflection;


namespace WelleNo.Plugin.Aspect
{
    // 通知调用过程中使用的信息
    internal class Invocation: IInvocation
    {
        //
        // 摘要:
        //     Gets a list of arguments to method call.
        public object [] Arguments { get; }
        //
        // 摘要:
        //     Gets a list of resolved generic method arguments. If the method is not generic,
        //     returns empty array.
        public Type [] GenericArguments { get;}
        //
        // 摘要:
        //     Gets the instance on which to invoke the method.
        public object InvocationTarget { get; }
        //
        // 摘要:
        //     Gets the target method of the invocation.
        public MethodInfo Method { get; }
        //
        // 摘要:
        //     Gets the method that will be invoked on the target object.
        public MethodInfo MethodInvocationTarget { get; }
        //
        // 摘要:
        //     Gets the proxy object on which the intercepted method is invoked.
        public object Proxy { get; }
        //
        // 摘要:
        //     Gets or sets the return value of the method.
        public object ReturnValue
        {
            // Reads and writes go straight through to the wrapped invocation, so a value set here
            // is the one the proxy returns.
            get
            {
                return ProxyInvocation.ReturnValue;
            }
            set
            {
                ProxyInvocation.ReturnValue=value;
            }
        }
        //
        // 摘要:
        //     Gets the type of the target object.
        public Type TargetType { get; }
        //
        // 摘要:
        //     DynamicMethodInvocation
        public dynamic ProxyInvocation { get; }

        /// <summary>
        /// Wraps an invocation object from the proxy library, read through dynamic binding so this
        /// assembly needs no compile-time reference to that library's types.
        /// </summary>
        public Invocation(dynamic proxyInvocation)
        {
            // Stored first because ReturnValue and Proceed forward to it on every call.
            ProxyInvocation=proxyInvocation;

            // The other members are copied once here, so later changes on the wrapped object are
            // not seen through them.
            Arguments=proxyInvocation.Arguments;
            GenericArguments=proxyInvocation.GenericArguments;
            InvocationTarget=proxyInvocation.InvocationTarget;

            Method=proxyInvocation.Method;
            MethodInvocationTarget=proxyInvocation.MethodInvocationTarget;

            Proxy=proxyInvocation.Proxy;
            TargetType=proxyInvocation.TargetType;
        }


        public void Proceed()
        {
            // Does nothing when no wrapped invocation is present.
            ProxyInvocation?.Proceed();
        }
    }
}

/*
 * Describes one intercepted call as handed to an interceptor: its target, method, arguments and
 * return value. Proceed runs the underlying call, and ReturnValue is read after it.
 */
using System;
using System.Reflection;

namespace WelleNo.Plugin.Aspect
{
    public interface IInvocation
    {
        object[] Arguments { get; }

        Type[] GenericArguments { get; }

        object InvocationTarget { get; }

        MethodInfo Method { get; }

        MethodInfo MethodInvocationTarget { get; }

        object Proxy { get; }

        object ReturnValue { get; set; }

        Type TargetType { get; }

        void Proceed();
    }
}

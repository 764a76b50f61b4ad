/*
 * Base class for interceptors, usable as an attribute on classes, methods and properties.
 * AopProxy's emitted adapter, a subclass of the concrete interceptor, passes each Castle call to
 * the protected Intercept(object). That method wraps the call in an Invocation and either runs the
 * abstract Intercept(IInvocation) or lets the call proceed.
 */
using WelleNo.Plugin.Extension;
using WelleNo.Plugin.Models;
using System;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace WelleNo.Plugin.Aspect
{
    /// <summary>
    /// Intercept
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Property,
        AllowMultiple = true, Inherited = true)]
    public abstract class Interceptor : Attribute
    {
        /// <summary>
        /// Copied from the static default at construction. When false, only methods declared in the
        /// target type's own module are intercepted.
        /// </summary>
        protected bool IsAspectAllBaseModule { get; set; } = AspectAllBaseModule;

        private static bool AspectAllBaseModule { get; set; }

        /// <summary>
        /// .ctor()
        /// </summary>
        protected Interceptor()
        {
        }

        /// <summary>
        /// 拦截对象
        /// </summary>
        /// <param name="invocation"></param>
        public abstract void Intercept(IInvocation invocation);

        protected void Log(string msg)
        {
            // Besides the host options log, the message goes at Debug level to the plugin ILogger,
            // unless that logger is exactly the Logger class.
            HostOptions.Current.Log(msg);
            var ch = AppHost.Current?.PluginProvider.Get<ILogger>();
            if (ch != null && ch.GetType() != typeof(Logger))
            {
                ch.Debug(msg);
            }
        }

        protected void Intercept(object invocation)
        {
            Invocation invocation1 = new Invocation(invocation);

            // For example, an inherited ToString is declared in another module than the target
            // type, so it proceeds without interception.
            if (!IsAspectAllBaseModule && invocation1.TargetType.Module != invocation1.MethodInvocationTarget.DeclaringType.Module)
            {
                invocation1.Proceed();
                return;
            }

            bool isAccessor = false;
            if (invocation1.MethodInvocationTarget.MethodImplementationFlags == 0)
            {
                if (invocation1.MethodInvocationTarget.Name.StartsWith("get_") ||
                    invocation1.MethodInvocationTarget.Name.StartsWith("set_"))
                {
                    isAccessor = true;
                    // Strips the four-character prefix to find the property, so get_Name gives
                    // Name.
                    var name = invocation1.MethodInvocationTarget.Name.Substring(4);
                    var property = invocation1.TargetType.GetProperty(name,
                        BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    // Because this is the adapter, GetType().BaseType is the user's interceptor
                    // class, which is the attribute type to look for.
                    if (property?.GetCustomAttribute(this.GetType().BaseType) != null ||
                        invocation1.TargetType.GetCustomAttribute(this.GetType().BaseType) != null)
                    {
                        Intercept(invocation1);
                        return;
                    }
                }
            }

            // Accessors skip the method and class checks and fall through to the global check.
            if (!isAccessor && invocation1.MethodInvocationTarget.GetCustomAttribute(GetType().BaseType) != null)
            {
                Intercept(invocation1);
                return;
            }

            if (!isAccessor && invocation1.TargetType.GetCustomAttribute(GetType().BaseType) != null)
            {
                Intercept(invocation1);
                return;
            }

            // Matches a global registration keyed by the interceptor class, running its predicate
            // again on every call.
            if (AopProxy.GlobalInterceptors.TryGetValue(GetType().BaseType, out var fun) && fun(invocation1.TargetType))
            {
                Intercept(invocation1);
                return;
            }

            invocation1.Proceed();
        }
    }
}

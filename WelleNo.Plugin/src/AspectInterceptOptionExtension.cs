/*
 * Extension methods that make a plugin collection use AopPluginProvider and configure which types
 * and interceptors the proxying covers. AddAspectIntercept registers AopPluginProvider as an
 * IPluginProvider, which AppHostBuilder.Build then picks as the last provider registration, and it
 * runs the caller's options straight away. Type registration and removal go through static
 * AopProxy calls, not through the collection. The Type-based interceptor overloads reach the
 * generic methods on AspectInterceptOption through reflection.
 */
using WelleNo.Plugin.Aspect;
using WelleNo.Plugin.Extension;
using WelleNo.Plugin.Models;

using System;
using System.Linq;
using System.Reflection;

namespace WelleNo.Plugin
{
    /// <summary>
    /// 静态类扩展
    /// </summary>
    public static class AspectInterceptOptionExtension
    {
        /// <summary>
        /// 应用并初始化配置 AOP 拦截服务
        /// </summary>
        /// <param name="plugins"></param>
        public static IPluginCollection AddAspectIntercept(this IPluginCollection plugins)
        {
            return plugins.AddAspectIntercept(option =>
            {
                // Without caller options, only object is registered as a proxy type.
                option.RegisterType<object>();
            });
        }

        /// <summary>
        /// 应用并初始化配置 AOP 拦截服务
        /// </summary>
        /// <param name="plugins">插件通道</param>
        /// <param name="option">插件 AOP 拦截配置参数</param>
        public static IPluginCollection AddAspectIntercept(this IPluginCollection plugins, Action<AspectInterceptOption> option)
        {
            // Build uses the last IPluginProvider registration, so calling this after another
            // provider registration makes AopPluginProvider the one chosen.
            plugins.AddTransient<IPluginProvider, AopPluginProvider>();

            // The options run at once against a new AspectInterceptOption over the same
            // collection; a null delegate throws NullReferenceException here.
            option(new AspectInterceptOption(plugins));

            return plugins;
        }

        /// <summary>
        /// 注册需要特殊代理的类型
        /// </summary>
        /// <param name="source"></param>
        /// <param name="type"></param>
        public static AspectInterceptOption RegisterType(this AspectInterceptOption source, Type type)
        {
            AopProxy.RegisterType(type);
            return source;
        }

        /// <summary>
        /// 注册全局方法拦截器 (AOP) (将替代同一个方法上已添加的所有全局方法拦截器)
        /// </summary>
        /// <typeparam name="T"></typeparam>
        public static AspectInterceptOption RegisterGlobalInterceptorType<T>(this AspectInterceptOption op) where T : Interceptor => RegisterGlobalInterceptorType(op, typeof(T));

        /// <summary>
        /// 注册全局方法拦截器 (AOP) (将替代同一个方法上已添加的所有全局方法拦截器)
        /// </summary>
        /// <param name="interceptorType"></param>
        public static AspectInterceptOption RegisterGlobalInterceptorType(this AspectInterceptOption op, Type interceptorType) => RegisterGlobalInterceptorType(op, interceptorType, t => true);

        /// <summary>
        /// 注册全局方法拦截器 (AOP) (将替代同一个方法上已添加的所有全局方法拦截器)
        /// </summary>
        /// <param name="interceptorType"></param>
        /// <param name="needProxyTypeSelector">筛选应用拦截器的类型条件</param>
        public static AspectInterceptOption RegisterGlobalInterceptorType(this AspectInterceptOption op, Type interceptorType, Func<Type, bool> needProxyTypeSelector)
        {
            // The generic method is found by name and closed over interceptorType. A type that
            // breaks its generic constraints makes MakeGenericMethod throw ArgumentException, and
            // exceptions raised inside come back wrapped in TargetInvocationException.
            typeof(AspectInterceptOption).GetMethod(nameof(AspectInterceptOption.RegisterGlobalInterceptorType)).MakeGenericMethod(interceptorType).Invoke(op, new object[] { needProxyTypeSelector });
            return op;
        }

        /// <summary>
        /// 移除需要特殊代理的类型
        /// </summary>
        /// <param name="source"></param>
        /// <param name="type"></param>
        public static AspectInterceptOption RemoveType(this AspectInterceptOption source, Type type)
        {
            AopProxy.RemoveType(type);
            return source;
        }

        /// <summary>
        /// 移除当前已注册的指定类型的全局方法拦截器 (AOP)
        /// </summary>
        /// <param name="interceptorType">要移除的拦截器类型</param>
        public static AspectInterceptOption RemoveGlobalInterceptorType(this AspectInterceptOption op, Type interceptorType)
        {
            // This is the same reflective route as registration, but the generic remove method
            // takes no arguments.
            typeof(AspectInterceptOption).GetMethod(nameof(AspectInterceptOption.RemoveGlobalInterceptorType)).MakeGenericMethod(interceptorType).Invoke(op, Array.Empty<object>());
            return op;
        }

        /// <summary>
        /// 注册需要采用特殊代理的类型
        /// </summary>
        /// <param name="source"></param>
        /// <param name="assembly"></param>
        /// <param name="needType"></param>
        public static AspectInterceptOption RegisterType(this AspectInterceptOption source, Assembly assembly, Func<Type, bool> needType)
        {
            // Names starting with "<" cannot be declared in C# source and are skipped. A null
            // needType makes Where throw ArgumentNullException.
            assembly.GetTypes().Where(p => p.IsClass)
               .Where(p => !p.Name.StartsWith("<"))
               .Where(needType)
               .ForEach(p => AopProxy.RegisterType(p));

            return source;
        }

        /// <summary>
        /// 插件系统自身的实现是否自动注入代理
        /// </summary>
        /// <param name="source"></param>
        /// <param name="enable"></param>
        /// <returns></returns>
        public static AspectInterceptOption AspectAllBaseModule(this AspectInterceptOption source, bool enable)
        {
            // This writes the non-public static AspectAllBaseModule property on Interceptor
            // through reflection, so the switch is global rather than tied to this option object.
            typeof(Interceptor).GetProperty("AspectAllBaseModule"
                                            , BindingFlags.Static | BindingFlags.NonPublic)
                .SetValue(null, enable);
            return source;
        }
    }
}

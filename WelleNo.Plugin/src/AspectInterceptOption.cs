/*
 * Fluent configuration for proxy generation: each method forwards a type to AopProxy and returns
 * the same instance, so calls can be chained. Interceptor registration also uses the plugin
 * collection captured at construction. It adds the interceptor type as transient before handing it
 * to AopProxy together with a selector, and removal undoes both steps in the same order.
 */
namespace WelleNo.Plugin
{
    using System;
    using System.Collections.Generic;
    using WelleNo.Plugin.Aspect;

    /// <summary>
    /// AOP拦截器配置      
    /// </summary>
    public class AspectInterceptOption
    {
        /// <summary>
        /// Plugin collection that global interceptor types are added to and removed from.
        /// </summary>
        readonly IPluginCollection plugins;
        internal AspectInterceptOption(IPluginCollection plugins)
        {
            this.plugins = plugins;
        }

        /// <summary>
        /// 注册类型自动生成代理对象
        /// </summary>
        /// <typeparam name="TSource"></typeparam> 
        /// <returns></returns>
        public AspectInterceptOption RegisterType<TSource>()
            where TSource : class
        {
            AopProxy.RegisterType(typeof(TSource));
            return this;
        }

        /// <summary>
        /// 注册全局代理拦截器
        /// </summary>
        /// <typeparam name="TSource"></typeparam>
        /// <param name="needProxyTypeSelector"></param>
        /// <returns></returns>
        public AspectInterceptOption RegisterGlobalInterceptorType<TSource>(Func<Type, bool> needProxyTypeSelector)
            where TSource : Interceptor
        {
            // Registering the interceptor as transient puts it in the plugin container; the
            // selector, a Type-to-bool test, is passed on to AopProxy unchanged.
            plugins.AddTransient(typeof(TSource));
            AopProxy.RegisterGlobalInterceptorType(typeof(TSource), needProxyTypeSelector);
            return this;
        }

        /// <summary>
        /// 取消注册类型自动生成代理对象
        /// </summary>
        /// <typeparam name="TSource"></typeparam> 
        /// <returns></returns>
        public AspectInterceptOption RemoveType<TSource>()
            where TSource : class
        {
            AopProxy.RemoveType(typeof(TSource));
            return this;
        }

        /// <summary>
        /// 取消注册全局代理拦截器
        /// </summary>
        /// <typeparam name="TSource"></typeparam>
        /// <returns></returns>
        public AspectInterceptOption RemoveGlobalInterceptorType<TSource>()
            where TSource : Interceptor
        {
            plugins.Remove(typeof(TSource));
            AopProxy.RemoveGlobalInterceptorType(typeof(TSource));
            return this;
        }
    }
}

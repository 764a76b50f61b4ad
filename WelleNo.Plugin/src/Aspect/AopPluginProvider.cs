/*
 * Resolves plugin instances from the registered descriptors and builds them through the AOP proxy
 * logic so interceptors apply. Get sends generic requests to GetGenericTypeInstance, which handles
 * open-generic registrations and IEnumerable<T> requests, and all other requests to Gets, which
 * walks matching descriptors newest first. Each descriptor yields its cached instance, its factory
 * result, or an instance from TryBuildProxyIntance. For Singleton lifetimes the first instance
 * built is stored back on the descriptor, so later calls reuse it. The activator is handed this
 * provider.
 */
using WelleNo.Plugin.DIReflection;
using WelleNo.Plugin.Models;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace WelleNo.Plugin.Aspect
{
    internal sealed class AopPluginProvider : IPluginProvider
    {
        /// <summary>
        /// 依赖激活器
        /// </summary>
        private readonly DependencyInjectionActivator activator;
        private readonly ILogger<AopPluginProvider> logger;

        public AopPluginProvider(
            IPluginCollection plugins,
            ILogger<AopPluginProvider> logger)
        {
            PluginDescriptors = plugins;
            activator = new DependencyInjectionActivator(this);
            this.logger = logger;
        }

        public IPluginCollection PluginDescriptors { get; }

        /// <summary>
        /// 获取指定类型的对象
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public object Get(Type type)
        {
            // Generic types take a separate path because a registration may name only the open
            // definition, e.g. IRepo<> registered and IRepo<User> requested.
            if (type.IsGenericType)
                return GetGenericTypeInstance(type);
            // Gets is lazy, so FirstOrDefault stops at the first assignable instance and later
            // descriptors are never built; null means nothing matched or every match produced
            // null.
            return Gets(type).FirstOrDefault(p => p != null && type.IsAssignableFrom(p.GetType()));
        }

        private object GetGenericTypeInstance(Type type)
        {
            // Only requests whose generic definition is IEnumerable<> reach the collection branch
            // below; any other generic type is a single-instance request.
            if (!typeof(IEnumerable<>).IsAssignableFrom(type.GetGenericTypeDefinition()))
            {
                if (type.IsInterface)
                {
                    PluginDescriptor descriptor = null;
                    // Takes the last registration whose interface matches the request's open
                    // definition and whose implementation is a concrete generic class, so the most
                    // recent registration wins.
                    descriptor = PluginDescriptors.LastOrDefault(p => p.InterfaceType.IsAssignableFrom(type.GetGenericTypeDefinition()) &&
                        !p.ImplementationType.IsInterface && p.ImplementationType.IsGenericType);
                    if (descriptor == null)
                        return Gets(type).FirstOrDefault(p => p != null && type.IsAssignableFrom(p.GetType()));
                    if (descriptor.ImplementationInstance != null && type.IsAssignableFrom(descriptor.ImplementationInstance.GetType()))
                        return descriptor.ImplementationInstance;
                    var instanceType = descriptor.ImplementationType;
                    // An open implementation is closed with the request's arguments, e.g. Repo<>
                    // for IRepo<User> becomes Repo<User>, and that concrete class is what gets
                    // built.
                    if (instanceType.IsGenericTypeDefinition)
                        type = instanceType.MakeGenericType(type.GetGenericArguments());
                    // Built through the proxy logic, as the other paths are, so interceptors apply.
                    // With ThrowExceptionIfCreateInstanceFailed set, a null instance throws;
                    // otherwise null is returned.
                    var obj = DependencyInjectionOption.Current.ThrowExceptionIfCreateInstanceFailed
                        ? TryBuildProxyIntance(type) ?? throw new InvalidOperationException($"无法创建{type}类实例，因为所需依赖无法完全构造") : TryBuildProxyIntance(type);
                    if (descriptor.Lifetime == Lifetime.Singleton)
                        descriptor.ImplementationInstance = obj;
                    return obj;
                }
                else
                {
                    return Gets(type).FirstOrDefault(p => p != null && type.IsAssignableFrom(p.GetType()));
                }
            }
            else
            {
                List<object> values = null;
                // For IEnumerable<X> this is X, the element type every returned item must fit.
                var typeParam = type.GetGenericArguments().FirstOrDefault();
                // A generic interface element, e.g. IEnumerable<IRepo<User>>, first gathers one
                // instance per open-generic registration, then appends what Gets finds for the
                // closed type.
                if (typeParam.IsGenericType && typeParam.IsInterface)
                {
                    values = new List<object>();
                    var currentTypeParamDescriptors = PluginDescriptors.Where(p => p.InterfaceType.IsAssignableFrom(typeParam.GetGenericTypeDefinition()) && !p.ImplementationType.IsInterface && p.ImplementationType.IsGenericType);
                    foreach (var descriptor in currentTypeParamDescriptors)
                    {
                        if (descriptor.ImplementationInstance != null && typeParam.IsAssignableFrom(descriptor.ImplementationInstance.GetType()))
                            values.Add(descriptor.ImplementationInstance);
                        else
                        {
                            var instanceType = descriptor.ImplementationType;
                            if (instanceType.IsGenericTypeDefinition)
                                instanceType = instanceType.MakeGenericType(typeParam.GetGenericArguments());
                            // Built through the proxy logic so interceptors apply.
                            var resultObj = TryBuildProxyIntance(instanceType);
                            if (resultObj != null)
                            {
                                if (descriptor.Lifetime == Lifetime.Singleton)
                                    descriptor.ImplementationInstance = resultObj;
                                // Open-generic results are kept to one per concrete type, so two
                                // registrations of the same implementation add one item.
                                if (values.FirstOrDefault(o => o.GetType() == resultObj.GetType()) == null)
                                    values.Add(resultObj);
                            }
                        }
                    }
                    values.AddRange(Gets(typeParam).Where(p => p != null && typeParam.IsAssignableFrom(p.GetType())));
                }
                else
                    values = Gets(typeParam)?.ToList();
                if (values != null)
                {
                    // Enumerable.Cast<X> is called by reflection because X is known only at run
                    // time; it wraps the object list as IEnumerable<X>, and each element is cast
                    // only when the caller enumerates.
                    return typeof(Enumerable)
                        .GetMethod("Cast", BindingFlags.Public | BindingFlags.Static)
                        .MakeGenericMethod(type.GetGenericArguments().FirstOrDefault())
                        .Invoke(null, new object[] { values });
                }
            }
            return null;
        }

        /// <summary>
        /// Yields one instance per descriptor whose interface is assignable to or from the
        /// requested type, newest registration first; the ToList snapshot is taken on the first
        /// MoveNext, so descriptors added during enumeration are not seen.
        /// </summary>
        private IEnumerable<object> Gets(Type type)
        {
            if (type != null)
            {
                foreach (var descriptor in
                    PluginDescriptors
                    .Where(p => p.InterfaceType.IsAssignableFrom(type) || type.IsAssignableFrom(p.InterfaceType))
                    .Select(p => p)
                    .Reverse()
                    .ToList())
                {
                    if (descriptor.ImplementationInstance != null)
                    {
                        yield return descriptor.ImplementationInstance;
                    }
                    else
                    {
                        if (descriptor.ImplementationFactory != null)
                        {
                            // The factory receives this provider to resolve its own dependencies;
                            // for any non-Singleton lifetime it runs again on every enumeration.
                            var implementationInstance = descriptor.ImplementationFactory(this);
                            if (descriptor.Lifetime == Lifetime.Singleton)
                                descriptor.ImplementationInstance = implementationInstance;
                            yield return implementationInstance;
                        }
                        else
                        {
                            // A null from a failed build is yielded as well; callers drop it with
                            // their p != null filters.
                            var implementationInstance = TryBuildProxyIntance(descriptor.ImplementationType);
                            if (descriptor.Lifetime == Lifetime.Singleton)
                                descriptor.ImplementationInstance = implementationInstance;
                            yield return implementationInstance;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Non-proxy types go straight to the activator. For proxy types, the first constructor
        /// whose parameters the activator can fill is used. With no interceptor types a plain
        /// instance is built; otherwise AopProxy.Of wraps it and members are injected. If the proxy
        /// throws, the error is logged and a plain instance is built from the same parameters. With
        /// no satisfiable constructor, null is returned.
        /// </summary>
        private object TryBuildProxyIntance(Type type)
        {
            object resultObj = null;
            if (!AopProxy.IsProxyType(type))
            {
                resultObj = activator.CreateTypeInstance(type);
            }
            else
            {
                foreach (var constructor in type.GetConstructors(BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic))
                {
                    if (activator.TryGetConstructorParameters(constructor, out var parameters))
                    {
                        var interceptorTypes = AopProxy.GetInterceptorTypes(type);
                        if (interceptorTypes == null || interceptorTypes.Length == 0)
                            return activator.CreateTypeInstance(type, parameters);
                        try
                        {
                            resultObj = AopProxy.Of(type, parameters, interceptorTypes);
                            activator.TryInjectMember(resultObj);
                            return resultObj;
                        }
                        catch (Exception ex)
                        {
                            logger.Error(ex);
                        }
                        return activator.CreateTypeInstance(type, parameters);
                    }
                }
            }
            return resultObj;
        }

    }
}

/*
 * Two IPluginCollection stores, the descriptor that records each registration, and the provider
 * that resolves types from a descriptor collection. PluginProvider reads its collection on every
 * request, so descriptors added after it is built are still found. It walks matching descriptors
 * from the newest backwards and returns a stored instance, calls a factory, or asks
 * DependencyInjectionActivator to construct the implementation type. Singleton results are written
 * back into the descriptor's ImplementationInstance, the state shared between requests, while
 * transient ones are made anew each time; generic requests take a separate path that closes open
 * generic implementations and builds IEnumerable<T> results.
 */
using WelleNo.Plugin.DIReflection;
using WelleNo.Plugin.Extension;
using WelleNo.Plugin.Models;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace WelleNo.Plugin
{
    /// <summary>
    /// A list-backed collection that keeps descriptors in registration order; PluginProvider.Build
    /// uses it.
    /// </summary>
    internal sealed class PluginCollection : IPluginCollection
    {
        private readonly List<PluginDescriptor> services;

        public PluginCollection() : this(null) { }

        public PluginCollection(List<PluginDescriptor> pluginDescriptors)
        {
            // A list passed in is used directly, not copied, so later changes through either
            // reference are seen by both.
            services = pluginDescriptors ?? new List<PluginDescriptor>();
        }

        public PluginDescriptor this[int index]
        {
            get
            {
                return services[index];
            }
            set
            {
                services[index] = value;
            }
        }

        public int Count => services.Count;

        public bool IsReadOnly => false;

        public void Add(PluginDescriptor item)
        {
            services.Add(item);
        }

        public void Clear()
        {
            services.Clear();
        }

        public bool Contains(PluginDescriptor item)
        {
            return services.Contains(item);
        }

        public void CopyTo(PluginDescriptor[] array, int arrayIndex)
        {
            services.CopyTo(array, arrayIndex);
        }

        public IEnumerator<PluginDescriptor> GetEnumerator()
        {
            return services.GetEnumerator();
        }

        public int IndexOf(PluginDescriptor item)
        {
            return services.IndexOf(item);
        }

        public void Insert(int index, PluginDescriptor item)
        {
            services.Insert(index, item);
        }

        public bool Remove(PluginDescriptor item)
        {
            return services.Remove(item);
        }

        public void RemoveAt(int index)
        {
            services.RemoveAt(index);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// HashMap 方式的 Plugin 集合
    /// </summary>
    internal class HashMapPluginCollection : IPluginCollection
    {
        /// <summary>
        /// Descriptors are grouped by type key; each key holds every descriptor filed under it, in
        /// the order they were added.
        /// </summary>
        private readonly Dictionary<Type, List<PluginDescriptor>> services;

        public HashMapPluginCollection() : this(null) { }

        public HashMapPluginCollection(Dictionary<Type, List<PluginDescriptor>> pluginDescriptors)
        {
            services = pluginDescriptors ?? new Dictionary<Type, List<PluginDescriptor>>();
        }

        /// <summary>
        /// Index positions follow the dictionary's enumeration order of keys, not registration
        /// order.
        /// </summary>
        public PluginDescriptor this[int index]
        {
            get
            {
                // Returns the newest descriptor under the key at that position.
                return services.ElementAt(index).Value.LastOrDefault();
            }
            set
            {
                // The setter appends to that key's list instead of replacing the entry.
                services[services.ElementAt(index).Key].Add(value);
            }
        }

        /// <summary>
        /// Counts keys, not descriptors.
        /// </summary>
        public int Count => services.Count;

        public bool IsReadOnly => false;

        /// <summary>
        /// A descriptor whose lookup type is an interface is filed twice: under its implementation
        /// type and under the interface. For example, (IEventHandler, WindowEventBinding) lands in
        /// both the WindowEventBinding list and the IEventHandler list.
        /// </summary>
        public void Add(PluginDescriptor item)
        {
            var instType = item.InterfaceType;
            if (instType.IsInterface)
            {
                if (services.TryGetValue(item.ImplementationType, out var plugins))
                {
                    plugins.Add(item);
                }
                else
                    services[item.ImplementationType] = new List<PluginDescriptor> { item };
            }
            if (services.TryGetValue(instType, out var pluginList))
            {
                pluginList.Add(item);
            }
            else services[instType] = new List<PluginDescriptor> { item };
        }

        public void Clear()
        {
            services.Clear();
        }

        /// <summary>
        /// Checks only whether the item's lookup type has a key.
        /// </summary>
        public bool Contains(PluginDescriptor item)
        {
            return services.ContainsKey(item.InterfaceType);
        }

        public void CopyTo(PluginDescriptor[] array, int arrayIndex)
        {
            throw new NotSupportedException();
        }

        public IEnumerator<PluginDescriptor> GetEnumerator()
        {
            // Enumerates every list in turn.
            return services.Values.SelectMany(p => p).GetEnumerator();
        }

        public int IndexOf(PluginDescriptor item)
        {
            throw new NotSupportedException();
        }

        public void Insert(int index, PluginDescriptor item)
        {
            throw new NotSupportedException();
        }

        public bool Remove(PluginDescriptor item)
        {
            // Drops the whole list under the item's lookup type, with every descriptor in it, and
            // leaves any entry under its implementation type.
            return services.Remove(item.InterfaceType);
        }

        public void RemoveAt(int index)
        {
            throw new NotSupportedException();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Exact-key lookup with no assignability matching.
        /// </summary>
        public bool TryGetValue(Type key, out List<PluginDescriptor> plugins)
        {
            return services.TryGetValue(key, out plugins);
        }
    }

    /// <summary>
    /// Exactly one of ImplementationInstance, ImplementationFactory, or the type pair with a
    /// lifetime decides how the provider produces the object.
    /// </summary>
    public sealed class PluginDescriptor
    {
        /// <summary>
        /// Instance constructors set no lifetime; the provider returns the instance directly, so
        /// lifetime is not consulted for them.
        /// </summary>
        public PluginDescriptor(Type interfaceType, object instance)
        {
            ImplementationType = InterfaceType = interfaceType;
            ImplementationInstance = instance;
        }
        public PluginDescriptor(Type interfaceType, Type implementationType, object instance)
        {
            InterfaceType = interfaceType;
            ImplementationType = implementationType;
            ImplementationInstance = instance;
        }

        /// <summary>
        /// With a factory, the lookup type doubles as the implementation type, and the provider
        /// calls the factory with itself.
        /// </summary>
        public PluginDescriptor(Type interfaceType, Func<IPluginProvider, object> factory, Lifetime lifetime)
        {
            ImplementationType = InterfaceType = interfaceType;
            Lifetime = lifetime;
            ImplementationFactory = factory;
        }
        public PluginDescriptor(Type interfaceType, Type implementationType, Lifetime lifetime)
        {
            InterfaceType = interfaceType;
            ImplementationType = implementationType;
            Lifetime = lifetime;
        }

        public Type InterfaceType { get; }

        public Type ImplementationType { get; }

        /// <summary>
        /// Settable inside the assembly so the provider can cache singleton results here.
        /// </summary>
        public object ImplementationInstance { get; internal set; }

        public Lifetime Lifetime { get; }

        public Func<IPluginProvider, object> ImplementationFactory { get; }
    }

    /// <summary>
    /// Plugin 提供者
    /// </summary>
    public sealed class PluginProvider : IPluginProvider
    {
        /// <summary>
        /// Created with this provider so that construction can go back through it.
        /// </summary>
        private readonly DependencyInjectionActivator activator;

        public PluginProvider(IPluginCollection services)
        {
            PluginDescriptors = services;
            activator = new DependencyInjectionActivator(this);
        }

        /// <summary>
        /// Builds a list-backed collection, lets the caller fill it, and wraps it; the provider
        /// keeps that same collection.
        /// </summary>
        public static IPluginProvider Build(Action<IPluginCollection> action)
        {
            IPluginCollection services = new PluginCollection();
            action.Invoke(services);
            return new PluginProvider(services);
        }

        public IPluginCollection PluginDescriptors { get; }

        /// <summary>
        /// Generic types go to the generic path. Otherwise the newest matching descriptor whose
        /// object is non-null and assignable wins, and because Gets is lazy, older descriptors are
        /// not constructed once a match is found.
        /// </summary>
        public object Get(Type type)
        {
            if (type.IsGenericType)
            {
                return GetGenericTypeInstance(type);
            }
            return Gets(type).FirstOrDefault(p => p != null && type.IsAssignableFrom(p.GetType()));
        }
        private object GetGenericTypeInstance(Type type)
        {
            // Any generic type other than an IEnumerable<T> request takes this branch.
            if (!typeof(IEnumerable<>).IsAssignableFrom(type.GetGenericTypeDefinition()))
            {
                if (type.IsInterface)
                {
                    PluginDescriptor pluginDescriptor = null;
                    // Looks for the newest descriptor whose lookup type is assignable from the
                    // requested type's generic definition and whose implementation is a generic
                    // class. For example, with (IFoo<>, Foo<>) registered, a request for IFoo<int>
                    // finds it.
                    pluginDescriptor = PluginDescriptors.LastOrDefault(p => (p.InterfaceType.IsAssignableFrom(type.GetGenericTypeDefinition())
                                    && !p.ImplementationType.IsInterface
                            && p.ImplementationType.IsGenericType));
                    if (pluginDescriptor == null)
                        return Gets(type).FirstOrDefault(p => p != null && type.IsAssignableFrom(p.GetType()));

                    // A cached closed instance is reused only if it fits the requested closed
                    // type.
                    if (pluginDescriptor.ImplementationInstance != null && type.IsAssignableFrom(pluginDescriptor.ImplementationInstance.GetType()))
                        return pluginDescriptor.ImplementationInstance;
                    var instType = pluginDescriptor.ImplementationType;
                    // Closing Foo<> with the requested arguments gives Foo<int>, which is then
                    // constructed.
                    if (instType.IsGenericTypeDefinition)
                    {
                        type = instType.MakeGenericType(type.GetGenericArguments());
                    }
                    object resultObj;
                    // With this option set, a null from the activator becomes an
                    // InvalidOperationException; otherwise null is returned.
                    if (DependencyInjectionOption.Current.ThrowExceptionIfCreateInstanceFailed)
                        resultObj = activator.CreateTypeInstance(type) ?? throw new InvalidOperationException($"无法创建{type}类实例，因为所需依赖无法完全构造");
                    else
                        resultObj = activator.CreateTypeInstance(type);
                    // The closed instance is cached on the open-generic descriptor and reused only
                    // when it matches the requested type argument.
                    if (pluginDescriptor.Lifetime == Lifetime.Singleton)
                    {
                        pluginDescriptor.ImplementationInstance = resultObj;
                    }


                    return resultObj;
                }
                else
                {
                    return Gets(type).FirstOrDefault(p => p != null && type.IsAssignableFrom(p.GetType()));
                }
            }
            else
            {
                List<object> resultList = null;
                var typeParam = type.GetGenericArguments().FirstOrDefault();
                // For IEnumerable<IFoo<int>>, open generic implementations are closed and
                // constructed; any other element type goes straight to Gets.
                if (typeParam.IsGenericType && typeParam.IsInterface)  // 泛型接口参数，特殊处理
                {
                    resultList = new List<object>();
                    // All matching open generic descriptors are used here, not just the newest.
                    var pluginDescriptors = PluginDescriptors.Where(p => (p.InterfaceType.IsAssignableFrom(typeParam.GetGenericTypeDefinition())
                                    && !p.ImplementationType.IsInterface
                            && p.ImplementationType.IsGenericType));
                    foreach (PluginDescriptor pluginDescriptor in pluginDescriptors)
                    {
                        if (pluginDescriptor.ImplementationInstance != null && typeParam.IsAssignableFrom(pluginDescriptor.ImplementationInstance.GetType()))
                            resultList.Add(pluginDescriptor.ImplementationInstance);
                        else
                        {
                            var instType = pluginDescriptor.ImplementationType;
                            if (instType.IsGenericTypeDefinition)
                            {
                                instType = instType.MakeGenericType(typeParam.GetGenericArguments());
                            }
                            var instance = activator.CreateTypeInstance(instType);
                            if (instance != null)
                            {
                                if (pluginDescriptor.Lifetime == Lifetime.Singleton)
                                {
                                    pluginDescriptor.ImplementationInstance = instance;
                                }
                                // Skips an instance whose runtime type is already in the list, so
                                // an implementation type appears at most once from this loop.
                                if (resultList.FirstOrDefault(o => o.GetType() == instance.GetType()) == null)
                                    resultList.Add(instance);
                            }
                        }
                    }
                    // Descriptors registered under the element type itself are added after the
                    // closed-generic results.
                    resultList.AddRange(Gets(typeParam));
                }
                else
                    resultList = Gets(typeParam).ToList();

                if (resultList != null)
                {
                    // Enumerable.OfType<T> is called through reflection to turn the object list
                    // into IEnumerable<T>; it drops nulls and anything not of type T.
                    return typeof(Enumerable)
                        .GetMethod("OfType", BindingFlags.Public | BindingFlags.Static)
                        .MakeGenericMethod(type.GetGenericArguments().FirstOrDefault())
                        .Invoke(null, new object[] { resultList });  // 数组而不需要继续创建接口对象
                }
            }
            return null;
        }

        /// <summary>
        /// Matches descriptors whose lookup type is assignable either way with the requested type,
        /// reversed so the newest comes first; a null type yields nothing.
        /// </summary>
        private IEnumerable<object> Gets(Type type)
        {
            if (type != null)
            {
                // 返回数组时候，不进行接口对象的直接实例化因为数组数量不确定是否正确，需要自行确定，对于命名服务可以添加多个，对于非命名服务，要考虑后添加覆盖之前的
                foreach (PluginDescriptor pluginDescriptor in PluginDescriptors
                    .Where(p => p.InterfaceType.IsAssignableFrom(type) || type.IsAssignableFrom(p.InterfaceType))
                    .Select(p=>p).Reverse().ToList())
                {
                    // A stored instance is returned as is, which is how singletons are reused.
                    if (pluginDescriptor.ImplementationInstance != null)
                        yield return pluginDescriptor.ImplementationInstance;
                    else if (pluginDescriptor.ImplementationFactory != null)
                    {
                        // The factory gets this provider; a singleton's factory result is cached,
                        // so the factory runs once.
                        var resultObj = pluginDescriptor.ImplementationFactory.Invoke(this);
                        if (pluginDescriptor.Lifetime == Lifetime.Singleton)
                        {
                            pluginDescriptor.ImplementationInstance = resultObj;
                        }
                        yield return resultObj;
                    }
                    else
                    {
                        var resultObj = activator.CreateTypeInstance(pluginDescriptor.ImplementationType);
                        if (pluginDescriptor.Lifetime == Lifetime.Singleton)
                        {
                            pluginDescriptor.ImplementationInstance = resultObj;
                        }

                        yield return resultObj;
                    }
                }
            }
        }

        /// <summary>
        /// Gives the same result as Get.
        /// </summary>
        public object GetService(Type serviceType)
        {
            return Get(serviceType);
        }
    }
}

/*
 * Resolves registered plugins from a map of descriptor lists and builds missing instances through
 * a reflection-based activator. Get sends generic requests to GetGenericTypeInstance and all
 * others to Gets. Gets walks matching descriptors newest first and returns a stored instance, a
 * factory result or an activator-built object, storing it back on the descriptor when the lifetime
 * is singleton. Generic interfaces registered with open implementations are closed over the
 * requested type arguments, and IEnumerable requests gather every match into a typed sequence. The
 * extension methods add a fallback that builds unregistered types, and a lookup by full type name
 * cached in a process-wide dictionary.
 */
using WelleNo.Plugin;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace WelleNo.Plugin
{
    /// <summary>
    /// Serves both the plugin interface and IServiceProvider, so code written against either one
    /// gets the same resolution rules.
    /// </summary>
    internal class HashMapPluginProvider : IPluginProvider, IServiceProvider
    {
        /// <summary>
        /// Built with this provider passed in, so CreateTypeInstance runs against the same
        /// registrations.
        /// </summary>
        private readonly DIReflection.DependencyInjectionActivator activator;
        /// <summary>
        /// Kept as the concrete map type because lookups need TryGetValue, which yields a list of
        /// descriptors per key; PluginDescriptors exposes the same object.
        /// </summary>
        private HashMapPluginCollection pluginDescriptors;

        public HashMapPluginProvider(IPluginCollection services)
        {
            // A HashMapPluginCollection is used as is, so later additions to it are seen here; any
            // other collection is copied into a new map that later additions to the source do not
            // reach.
            if (services is HashMapPluginCollection p)
            {
                this.PluginDescriptors = this.pluginDescriptors = p;
            }
            else
            {
                HashMapPluginCollection map = new HashMapPluginCollection();
                foreach (PluginDescriptor item in services)
                {
                    map.Add(item);
                }
                this.PluginDescriptors = this.pluginDescriptors = map;
            }
            // Created last because it receives the provider itself.
            this.activator = new DIReflection.DependencyInjectionActivator(this);
        }

        public IPluginCollection PluginDescriptors { get; }

        public virtual object Get(Type type)
        {
            if (type.IsGenericType)
            {
                return this.GetGenericTypeInstance(type);
            }
            // Takes the first non-null candidate from Gets that is an instance of the type;
            // because Gets yields lazily, descriptors after the match are never activated.
            return this.Gets(type).FirstOrDefault(p => p != null && type.IsAssignableFrom(p.GetType()));
        }

        private object GetGenericTypeInstance(Type type)
        {
            // Requests whose generic definition passes this IEnumerable<> check, such as
            // IEnumerable<IHandler>, take the collection branch below; other generic types resolve
            // one instance.
            if (!typeof(IEnumerable<>).IsAssignableFrom(type.GetGenericTypeDefinition()))
            {
                if (type.IsInterface)
                {
                    // 获取接口类型
                    PluginDescriptor interfaceDes = null;
                    // Open generic registrations are looked up under the open definition, so
                    // IRepo<User> finds the list stored for IRepo<>; with no list stored the
                    // result is null.
                    if (!this.pluginDescriptors.TryGetValue(type.GetGenericTypeDefinition(), out List<PluginDescriptor>? desInterfaces))
                    {
                        return null;
                    }
                    // Picks the most recently added descriptor whose implementation is a concrete
                    // generic type.
                    interfaceDes = desInterfaces.LastOrDefault(p => p.InterfaceType.IsAssignableFrom(type.GetGenericTypeDefinition()) && !p.ImplementationType.IsInterface && p.ImplementationType.IsGenericType);
                    if (interfaceDes == null)
                    {
                        return null;
                    }
                    // A stored instance is reused only if it fits the closed request; a singleton
                    // stored for IRepo<User> does not fit IRepo<Order>, so that request builds a
                    // new object, which then replaces the stored one.
                    if (interfaceDes.ImplementationInstance != null && type.IsAssignableFrom(interfaceDes.ImplementationInstance.GetType()))
                    {
                        return interfaceDes.ImplementationInstance;
                    }

                    Type implementType = interfaceDes.ImplementationType;
                    if (implementType.IsGenericTypeDefinition)
                    {
                        // Closes the open implementation over the requested arguments, e.g. Repo<>
                        // asked for as IRepo<User> becomes Repo<User>.
                        type = implementType.MakeGenericType(type.GetGenericArguments());
                    }

                    // With ThrowExceptionIfCreateInstanceFailed set, a null from the activator
                    // becomes an InvalidOperationException; otherwise the null is returned.
                    object instance = DependencyInjectionOption.Current.ThrowExceptionIfCreateInstanceFailed
                        ? this.activator.CreateTypeInstance(type) ?? throw new InvalidOperationException($"无法创建{type}类实例，因为所需依赖无法完全构造")
                        : this.activator.CreateTypeInstance(type);
                    if (interfaceDes.Lifetime == Lifetime.Singleton)
                    {
                        interfaceDes.ImplementationInstance = instance;
                    }

                    return instance;
                }
                else
                {
                    // Generic classes and structs fall back to a lookup under the closed type
                    // through Gets.
                    return this.Gets(type).FirstOrDefault(p => p != null && type.IsAssignableFrom(p.GetType()));
                }
            }
            else
            {
                List<object> list = null;
                Type genericTypeArgumentsType = type.GetGenericArguments().FirstOrDefault();
                // A generic interface element type, for example IHandler<Order>, is resolved
                // through open registrations; any other element type uses the ordinary Gets path.
                if (genericTypeArgumentsType.IsGenericType && genericTypeArgumentsType.IsInterface)
                {
                    list = new List<object>();
                    // Unlike the Gets path, which gives an empty sequence when nothing is
                    // registered, a missing open registration here returns null.
                    if (!this.pluginDescriptors.TryGetValue(genericTypeArgumentsType.GetGenericTypeDefinition(), out List<PluginDescriptor>? desList))
                    {
                        return null;
                    }

                    // Every matching descriptor is used, in registration order.
                    IEnumerable<PluginDescriptor> interfaceDes = desList.Where(p => p.InterfaceType.IsAssignableFrom(genericTypeArgumentsType.GetGenericTypeDefinition()) && !p.ImplementationType.IsInterface && p.ImplementationType.IsGenericType);

                    foreach (PluginDescriptor des in interfaceDes)
                    {
                        if (des.ImplementationInstance != null && genericTypeArgumentsType.IsAssignableFrom(des.ImplementationInstance.GetType()))
                        {
                            list.Add(des.ImplementationInstance);
                            continue;
                        }

                        Type implementType = des.ImplementationType;
                        if (implementType.IsGenericTypeDefinition)
                        {
                            implementType = implementType.MakeGenericType(genericTypeArgumentsType.GetGenericArguments());
                        }

                        // Objects the activator fails to build are skipped rather than thrown,
                        // regardless of the option checked in the single-instance branch.
                        object resultObj = this.activator.CreateTypeInstance(implementType);
                        if (resultObj == null)
                        {
                            continue;
                        }

                        if (des.Lifetime == Lifetime.Singleton)
                        {
                            des.ImplementationInstance = resultObj;
                        }

                        // Keeps one built object per runtime type, so two descriptors with the
                        // same implementation add one entry; reused stored instances are added
                        // without this check.
                        if (list.FirstOrDefault(o => o.GetType() == resultObj.GetType()) == null)
                        {
                            list.Add(resultObj);
                        }
                    }
                }
                else
                {
                    // Gets runs to completion here, so every matching descriptor is activated and
                    // singletons are stored.
                    list = this.Gets(genericTypeArgumentsType)?.ToList();
                }
                if (list != null)
                {
                    // Enumerable.OfType turns the List<object> into a sequence of the element
                    // type, dropping nulls and items of other types; the result is lazy and
                    // filters as the caller enumerates.
                    return typeof(Enumerable).GetMethod("OfType", BindingFlags.Static | BindingFlags.Public)
                        .MakeGenericMethod(type.GetGenericArguments().FirstOrDefault())
                        .Invoke(null, new object[] { list });
                }
            }
            return null;
        }

        /// <summary>
        /// Yields one object per descriptor under the exact key whose interface type is related to
        /// the requested type in either direction.
        /// </summary>
        private IEnumerable<object> Gets(Type type)
        {
            if (type == null || !this.pluginDescriptors.TryGetValue(type, out List<PluginDescriptor>? des))
            {
                yield break;
            }
            // The filtered descriptors are reversed and copied to a list before iterating, so the
            // newest registration is tried first.
            foreach (var item in des.Where(p => p.InterfaceType.IsAssignableFrom(type) || type.IsAssignableFrom(p.InterfaceType)).Select(p => p).Reverse().ToList())
            {
                if (item.ImplementationInstance != null)
                {
                    yield return item.ImplementationInstance;
                }
                else if (item.ImplementationFactory != null)
                {
                    // The factory receives this provider; a non-null singleton result is stored,
                    // and later resolutions return it instead of calling the factory again.
                    object instance = item.ImplementationFactory(this);
                    if (item.Lifetime == Lifetime.Singleton)
                    {
                        item.ImplementationInstance = instance;
                    }

                    yield return instance;
                }
                else
                {
                    // A null from the activator is still yielded; Get drops it through its
                    // non-null filter.
                    object instance = this.activator.CreateTypeInstance(item.ImplementationType);
                    if (item.Lifetime == Lifetime.Singleton)
                    {
                        item.ImplementationInstance = instance;
                    }

                    yield return instance;
                }
            }
        }

        /// <summary>
        /// Lets code using IServiceProvider resolve through the same rules as Get.
        /// </summary>
        public object GetService(Type serviceType) => this.Get(serviceType);
    }

    public static class IPluginProviderExtension
    {
        /// <summary>
        /// 获取类型的实例，未注册时创建一个新实例
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static T Get<T>(this IPluginProvider provider)
        {
            if (provider == null)
            {
                throw new ArgumentNullException(nameof(provider));
            }
            // A registered type comes from the provider; when that gives null, the type is built
            // by a new activator over the provider, so unregistered concrete classes still
            // resolve.
            object instance = provider.Get(typeof(T));
            instance ??= new DIReflection.DependencyInjectionActivator(provider).CreateTypeInstance(typeof(T));
            return (T)instance;
        }

        /// <summary>
        /// 根据类型全名获取类型的实例
        /// </summary>
        /// <returns></returns>
        public static object Get(this IPluginProvider provider, string typeName)
        {
            if (provider == null)
            {
                throw new ArgumentNullException(nameof(provider));
            }

            if (string.IsNullOrEmpty(typeName))
            {
                return null;
            }

            // 检查缓存
            if (TypeNameCache.TypeNameMap.TryGetValue(typeName, out Type cacheType))
            {
                return provider.Get(cacheType);
            }

            // Searches descriptors from the end for one whose implementation type, any base class
            // of it, or any interface they implement has the given full name, and takes that
            // descriptor's InterfaceType rather than the matched type; with Foo registered for
            // IBar, Foo's name resolves IBar.
            Type type = provider.PluginDescriptors.LastOrDefault(p =>
            {
                Type t = p.ImplementationType;
                while (t != null && t != typeof(object))
                {
                    if (t.FullName == typeName)
                    {
                        return true;
                    }
                    foreach (Type inter in t.GetInterfaces())
                    {
                        if (inter.FullName == typeName)
                        {
                            return true;
                        }
                    }
                    t = t.BaseType;
                }
                return false;
            })?.InterfaceType;
            if (type != null)
            {
                // Only successful matches are cached; misses are searched again on every call, and
                // since the cache is static a name stored through one provider is reused by every
                // provider.
                TypeNameCache.TypeNameMap[typeName] = type;
                return provider.Get(type);
            }
            return null;
        }
    }

    /// <summary>
    /// Shared by all providers for the life of the process; entries are never removed.
    /// </summary>
    internal static class TypeNameCache
    {
        public static ConcurrentDictionary<string, Type> TypeNameMap { get; } = new();
    }
}

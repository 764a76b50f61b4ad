/*
 * Resolves registered plugins for a service type by asking the provider for an IEnumerable of that
 * type, with wrappers that filter to T or resolve a type name first.
 */
using DevExpress.Mvvm;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelleNo.Plugin
{
    public static class PluginProviderExtension2
    {
        public static IEnumerable<object> Gets(this IPluginProvider provider, Type type)
        {
            // "as" yields null when the returned object is not an IEnumerable<object>.
            return provider.Get(typeof(IEnumerable<>).MakeGenericType(type)) as IEnumerable<object>;
        }
        public static IEnumerable<T> Gets<T>(this IPluginProvider provider)
        {
            if (provider == null)
                throw new ArgumentNullException(nameof(provider));
            return Gets(provider, typeof(T)).OfType<T>();
        }

        /// <summary>
        /// As an iterator, nothing runs until enumeration, including the null check; an empty or
        /// unresolved name yields nothing.
        /// </summary>
        public static IEnumerable<T> Gets<T>(this IPluginProvider provider, string typeName)
        {
            if (provider == null)
                throw new ArgumentNullException(nameof(provider));
            if (!string.IsNullOrEmpty(typeName))
            {
                if (!TypeNameCache.TypeNameMap.TryGetValue(typeName, out var type))
                    type = provider.PluginDescriptors.LastOrDefault(p =>
                    {
                        for (var tt = p.ImplementationType; tt != null && tt != typeof(object); tt = tt.BaseType)
                        {
                            if (tt.FullName == typeName)
                                return true;
                        }
                        return false;
                    })?.InterfaceType;

                if (type != null)
                {
                    // Drops null entries and items not assignable to T.
                    foreach (var result in Gets(provider, type).Where(p => p != null).OfType<T>())
                    {
                        yield return result;
                    }
                }
            }
        }
    }
}

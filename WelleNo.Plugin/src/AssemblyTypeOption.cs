/*
 * Holds the descriptors found in one assembly scan, and offers chained calls that change how those
 * types are registered in the plugin collection. Each call edits plugins at once and returns the
 * same instance. Order matters: Except removes by implementation type, so it also clears
 * registrations that AsImplementedInterfaces added. Calling Except first does not last, because
 * AsImplementedInterfaces re-adds every entry of typeList.
 */
namespace WelleNo.Plugin
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using WelleNo.Plugin.Extension;

    /// <summary>
    /// 程序集类型注册配置      
    /// </summary>
    public class AssemblyTypeOption
    {
        readonly IPluginCollection plugins;
        /// <summary>
        /// The scanned descriptors; they are only read, and the collection edits all go to plugins.
        /// </summary>
        readonly IReadOnlyList<PluginDescriptor> typeList;
        /// <summary>
        /// Decides between transient and singleton when types are re-added by interface.
        /// </summary>
        readonly Lifetime lifetime;

        internal AssemblyTypeOption(IPluginCollection plugins, IReadOnlyList<PluginDescriptor> typeList, Lifetime lifetime)
        {
            this.plugins = plugins;
            this.typeList = typeList;
            this.lifetime = lifetime;
        }

        /// <summary>
        /// 批量注册所有已实现接口 
        /// </summary> 
        /// <returns></returns>
        public AssemblyTypeOption AsImplementedInterfaces()
        {
            // Takes out the existing descriptors first, so that each type is left registered under
            // its interfaces rather than under both forms.
            typeList.ForEach(p => plugins.Remove(p));
            typeList.ForEach(t =>
            {
                // IDisposable is skipped, so a type whose only interface is IDisposable reaches
                // the else branch and gets its original descriptor back.
                var interfaceTypeList = t.ImplementationType.GetInterfaces().Where(i => typeof(IDisposable) != i).ToArray();
                if (interfaceTypeList.Length > 0)
                {
                    interfaceTypeList.ForEach(i =>
                    {
                        var interfaceType = i;
                        // For a generic class Repo<T> : IRepo<T>, the interface comes back as
                        // IRepo<T> and is registered as the open IRepo<>; only a single argument
                        // named exactly "T" qualifies.
                        if (interfaceType.IsGenericType && !interfaceType.IsGenericTypeDefinition && interfaceType.GenericTypeArguments.Length == 1 && interfaceType.GenericTypeArguments[0].Name == "T")
                        {
                            interfaceType = interfaceType.GetGenericTypeDefinition();//泛型改开放类型
                        }

                        // Any lifetime other than Transient is registered as a singleton.
                        if (lifetime == Lifetime.Transient)
                        {
                            plugins.AddTransient(interfaceType, t.ImplementationType);
                        }
                        else
                        {
                            plugins.AddSingleton(interfaceType, t.ImplementationType);
                        }
                    });
                }
                else
                {
                    plugins.Add(t);
                }
            });
            return this;
        }

        /// <summary>
        /// 启用Aop自动拦截器全部方法   
        /// </summary>
        /// <returns></returns>
        public AssemblyTypeOption EnableAspectInterceptors()
        {
            plugins.AddAspectIntercept(p =>
            {
                typeList.ForEach(t =>
                {
                    p.RegisterType(t.ImplementationType);
                });
            });
            return this;
        }

        /// <summary>
        /// 从类型发现组件中排除特定类型
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public AssemblyTypeOption Except<T>()
        {
            // Every registration of the type goes, including those AsImplementedInterfaces made.
            typeList.Where(p => typeof(T).IsAssignableFrom(p.ImplementationType)).ForEach(p => { plugins.Where(d => d.ImplementationType == p.ImplementationType).ToList().ForEach(d => plugins.Remove(d)); });
            return this;
        }

        /// <summary>
        /// 从类型发现组件中排除特定类型
        /// </summary> 
        /// <returns></returns>
        public AssemblyTypeOption Except(Type type)
        {
            // For an open generic such as Repo<>, only generic implementations match, and a closed
            // one is compared through its definition, so both Repo<> and Repo<int> are dropped.
            typeList.Where(p => type.IsGenericType && type.IsGenericTypeDefinition ?
                                   p.ImplementationType.IsGenericType && (p.ImplementationType.IsGenericTypeDefinition ? type.IsAssignableFrom(p.ImplementationType) : type.IsAssignableFrom(p.ImplementationType.GetGenericTypeDefinition())) :
                                   type.IsAssignableFrom(p.ImplementationType)).ForEach(p => { plugins.Where(d => d.ImplementationType == p.ImplementationType).ToList().ForEach(d => plugins.Remove(d)); });

            return this;
        }
    }
}

/*
 * Builds objects by reflection for the plugin container. CreateTypeInstance picks the first
 * constructor whose parameters can all be resolved from the IPluginProvider and creates the
 * instance. TryInjectMember then fills its null class- or interface-typed fields and properties,
 * as enabled by DependencyInjectionOption.Current. Member injection finds a registration through
 * TryGetDescriptor and skips a member when the target's own type matches that registration or when
 * an implementation constructor would take the target back. Whether failures return null or throw
 * is decided by option flags read at each call.
 */
using System;
using System.Linq;
using System.Reflection;
using WelleNo.Plugin.DataBinding;
using WelleNo.Plugin.Models;

namespace WelleNo.Plugin.DIReflection
{
    /// <summary>
    /// 构造反射依赖注入实例
    /// </summary>
    sealed class DependencyInjectionActivator
    {
        /// <summary>
        /// Source of both the registrations searched by TryGetDescriptor and the resolved instances
        /// used as constructor arguments and member values.
        /// </summary>
        private readonly IPluginProvider plugins;

        public DependencyInjectionActivator(IPluginProvider plugins)
        {
            this.plugins = plugins;
        }

        /// <summary>
        /// 构造类型实例
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        /// <exception cref="InvalidOperationException"></exception>
        public object CreateTypeInstance(Type type)
        {
            // An open generic definition such as List<> cannot be instantiated, so it yields null
            // without reaching the failure checks below, even when throwing is enabled.
            if (type.IsGenericTypeDefinition)
            {
                return null;
            }
            bool success = false;
            object instance = null;
            object[] parameters = null;
            ConstructorInfo constructor = null;
            // Constructors, public and non-public, are tried in reverse of the order
            // GetConstructors returns, and the first one whose parameters all resolve wins. When
            // none resolves, constructor and parameters still describe the last one tried, which
            // the error messages below report on.
            foreach (var item in type.GetConstructors(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).Reverse())
            {
                constructor = item;
                // The assignment inside the condition leaves success true only for the constructor
                // that ended the loop.
                if ((success = TryGetConstructorParameters(constructor, out parameters)))
                {
                    break;
                }
            }

            // An exception thrown by the chosen constructor or during member injection is only
            // logged here, leaving instance null so the option check below decides between
            // returning null and throwing.
            try
            {
                if (success)
                {
                    instance = CreateTypeInstance(type, parameters);
                }
            }
            catch (Exception e)
            {
                HostOptions.Current.Log(e.Message + "->\n" + e.StackTrace);
            }

            if (DependencyInjectionOption.Current.ThrowExceptionIfCreateInstanceFailed && instance == null)
            {
                // success with a null instance means construction or injection failed after every
                // argument was resolved.
                if (success)
                {
                    throw new InvalidOperationException(string.Format("无法创建{0}类实例，因为该类型构造函数内发生未捕获的异常", type));
                }
                else if (constructor == null)
                {
                    // constructor stays null only when the type has no instance constructor at
                    // all, so the loop never ran.
                    throw new InvalidOperationException(string.Format("无法创建{0}类实例，因为该类型不存在构造函数或IOC容器中不存在实现类", type));

                }
                else if (parameters != null)
                {
                    // Lists the parameter types that resolved to null, joined by "、"; for a
                    // constructor (ILog log, IStore store) where only store failed, the message
                    // names just IStore's full name, and if both failed it names both, as
                    // "A.ILog、A.IStore".
                    var paramsInfo = constructor.GetParameters();
                    var paramTypes = parameters.Select((p, i) => { return p != null ? "" : paramsInfo[i].ParameterType.FullName; }).Where((p) => p.Length > 0).Aggregate((x, y) => x + "、" + y);
                    throw new InvalidOperationException(string.Format("无法创建{0}类实例，因为无法创建{1}类实例", type, paramTypes));
                }
            }
            return instance;
        }

        /// <summary>
        /// 构造类型实例
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public object CreateTypeInstance(Type type, object[] paramList)
        {
            // Non-public binding allows private and internal constructors; the runtime picks the
            // constructor matching the argument types, and a null paramList, as produced for a
            // parameterless constructor, selects the parameterless one. Injection runs after the
            // constructor body, so members the constructor already set are not null and are kept.
            object instance = Activator.CreateInstance(type, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, paramList, null);
            TryInjectMember(instance);
            return instance;
        }

        /// <summary>
        /// 尝试注入成员
        /// </summary>
        /// <param name="obj"></param>
        public void TryInjectMember(object obj)
        {
            //根据选项确定是否注入
            if (obj == null) return;
            // Field and property injection are switched on separately, and the same non-public
            // flag widens both to non-public members.
            if (DependencyInjectionOption.Current.IsFieldInjectionEnabled)
            {
                this.FillObjectFields(obj, DependencyInjectionOption.Current.IsNotPublicMemberInjectionEnabled);
            }
            if (DependencyInjectionOption.Current.IsPropertyInjectionEnabled)
            {
                this.FillObjectProperties(obj, DependencyInjectionOption.Current.IsNotPublicMemberInjectionEnabled);
            }
        }

        /// <summary>
        /// 尝试获取描述符
        /// </summary>
        /// <param name="type"></param>
        /// <param name="descriptor"></param>
        /// <returns></returns>
        bool TryGetDescriptor(Type type, out PluginDescriptor descriptor)
        {
            // Every branch takes the LastOrDefault match, so when several registrations fit, the
            // one listed last in PluginDescriptors wins.
            descriptor = null;
            if (!type.IsGenericType)
            {
                descriptor = plugins.PluginDescriptors.LastOrDefault((p) =>
                {
                    // Assignability in either direction counts: the member type may be a base of
                    // the registered interface type or derive from it.
                    return p.InterfaceType.IsAssignableFrom(type) || type.IsAssignableFrom(p.InterfaceType);
                });
            }
            else if (!typeof(System.Collections.Generic.IEnumerable<>).IsAssignableFrom(type.GetGenericTypeDefinition()))
            {
                // A closed generic interface such as IRepository<User> is matched through its
                // definition IRepository<> against registrations whose implementation is a
                // non-interface generic type, i.e. an open generic registration.
                if (type.IsInterface)
                {
                    descriptor = plugins.PluginDescriptors.LastOrDefault((p) =>
                    {
                        return p.InterfaceType.IsAssignableFrom(type.GetGenericTypeDefinition()) && !p.ImplementationType.IsInterface && p.ImplementationType.IsGenericType;
                    });
                }
                else
                {
                    // A closed generic class is matched like a non-generic type, by assignability
                    // either way.
                    descriptor = plugins.PluginDescriptors.LastOrDefault((p) =>
                    {
                        return p.InterfaceType.IsAssignableFrom(type) || type.IsAssignableFrom(p.InterfaceType);
                    });
                }

            }
            else
            {
                // When the definition passes the IEnumerable<> check, only the first type argument
                // is examined; a generic interface argument such as IHandler<Order> is matched
                // through its open definition IHandler<>, otherwise the whole type is compared.
                var typeParam = type.GetGenericArguments().FirstOrDefault();
                if (typeParam.IsGenericType && typeParam.IsInterface)
                {
                    descriptor = plugins.PluginDescriptors.LastOrDefault((p) =>
                    {
                        return p.InterfaceType.IsAssignableFrom(typeParam.GetGenericTypeDefinition()) && !p.ImplementationType.IsInterface && p.ImplementationType.IsGenericType;
                    });
                }
                else
                {
                    descriptor = plugins.PluginDescriptors.LastOrDefault((p) =>
                    {
                        return p.InterfaceType.IsAssignableFrom(type) || type.IsAssignableFrom(p.InterfaceType);
                    });
                }
            }
            // true only means a registration exists; whether the provider can build the value is
            // checked later by the caller.
            return descriptor != null;
        }

        /// <summary>
        /// 注入字段
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="IsNotPublicMemberInjectionEnabled"></param>
        public void FillObjectFields(object obj, bool IsNotPublicMemberInjectionEnabled = false)
        {
            if (obj == null) return;
            var type = obj.GetType();
            // DeclaredOnly limits injection to fields declared on the runtime type itself, so
            // fields inherited from base classes are not filled; value-type fields are dropped by
            // the class-or-interface filter.
            foreach (var field in (IsNotPublicMemberInjectionEnabled ? type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly) :
                type.GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)).Where((p) => p.FieldType.IsClass || p.FieldType.IsInterface))
            {
                PluginDescriptor descriptor;
                // Only fields still null are filled, so values set by the constructor are kept.
                if (field.GetValue(obj) == null && TryGetDescriptor(field.FieldType, out descriptor))
                {
                    // If the target itself implements the registered interface, the field is not
                    // filled, since resolving it would build another object of the same kind.
                    bool createInstanceable = !descriptor.InterfaceType.IsAssignableFrom(obj.GetType());
                    // Circular dependency check: any public constructor of the registered
                    // implementation that takes a parameter assignable from the target's type
                    // would need the target, so injection either throws or skips this field, per
                    // ThrowExceptionIfLoopInjection.
                    foreach (var item in descriptor.ImplementationType.GetConstructors())
                    {
                        if (item.GetParameters().FirstOrDefault((p) => p.ParameterType.IsAssignableFrom(obj.GetType())) != null)
                        {
                            if (DependencyInjectionOption.Current.ThrowExceptionIfLoopInjection)
                            {
                                throw new InvalidOperationException(string.Format("在{0}类实例的字段 {1} 中检测到循环依赖注入，注入将终止，否则发生堆栈溢出", type, field.Name));
                            }
                            else
                            {
                                createInstanceable = false;
                                break;
                            }

                        }
                    }
                    if (createInstanceable)
                    {
                        // Resolves by the field's declared type; a null result is stored as is
                        // unless ThrowExceptionIfMemberInjectionFailed is set.
                        var value = this.plugins.Get(field.FieldType);
                        if (value == null && DependencyInjectionOption.Current.ThrowExceptionIfMemberInjectionFailed)
                        {
                            throw new InvalidOperationException(string.Format("{0}类实例的字段 {1} 所需依赖无法构造", type, field.Name));
                        }
                        field.SetValue(obj, value);
                    }
                }
            }
        }

        /// <summary>
        /// 注入属性
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="IsNotPublicMemberInjectionEnabled"></param>
        public void FillObjectProperties(object obj, bool IsNotPublicMemberInjectionEnabled = false)
        {
            if (obj == null) return;
            var type = obj.GetType();
            // Mirrors field injection for properties with both a getter and a setter; values are
            // read and written through ExpressionAccessor by property name.
            foreach (var prop in (IsNotPublicMemberInjectionEnabled ? type.GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly) :
                type.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)).Where((p) => p.CanRead && p.CanWrite && (p.PropertyType.IsClass || p.PropertyType.IsInterface)))
            {
                PluginDescriptor descriptor;
                // Only properties that currently read as null are filled.
                if (ExpressionAccessor.GetValue(obj, prop.Name) == null && TryGetDescriptor(prop.PropertyType, out descriptor))
                {
                    // Same self-type and circular dependency checks as for fields.
                    bool createInstanceable = !descriptor.InterfaceType.IsAssignableFrom(obj.GetType());
                    foreach (var item in descriptor.ImplementationType.GetConstructors())
                    {
                        if (item.GetParameters().FirstOrDefault((p) => p.ParameterType.IsAssignableFrom(obj.GetType())) != null)
                        {
                            if (DependencyInjectionOption.Current.ThrowExceptionIfLoopInjection)
                            {
                                throw new InvalidOperationException(string.Format("在{0}类实例的属性 {1} 中检测到循环依赖注入，注入将终止，否则发生堆栈溢出", type, prop.Name));
                            }
                            else
                            {
                                createInstanceable = false;
                                break;
                            }

                        }
                    }
                    if (createInstanceable)
                    {
                        var value = this.plugins.Get(prop.PropertyType);
                        if (value == null && DependencyInjectionOption.Current.ThrowExceptionIfMemberInjectionFailed)
                        {
                            throw new InvalidOperationException(string.Format("{0}类实例的属性 {1} 所需依赖无法构造", type, prop.Name));
                        }
                        ExpressionAccessor.SetValue(obj, prop.Name, value);
                    }
                }
            }
        }

        /// <summary>
        /// 尝试获取构造函数参数
        /// </summary>
        /// <param name="constructor"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        internal bool TryGetConstructorParameters(ConstructorInfo constructor, out object[] parameters)
        {
            // parameters stays null for a parameterless constructor, so a true result leads to
            // CreateTypeInstance(type, null), which selects that constructor.
            parameters = null;
            if (constructor == null) return false;
            var items = constructor.GetParameters();
            if (items.Length == 0) return true;
            parameters = new object[items.Length];
            Type type = null;
            for (int i = 0; i < items.Length; i++)
            {
                // An exception from the provider ends the attempt with false, leaving the array
                // partly filled; the caller reports its null entries as the unresolved types.
                try
                {
                    type = items[i].ParameterType;
                    parameters[i] = this.plugins.Get(type);
                }
                catch (Exception)
                {
                    return false;
                }
            }

            // A null from the provider for any parameter also rejects the constructor, so the
            // caller moves on to the next candidate.
            return parameters.All((p) => p != null);
        }
    }
}

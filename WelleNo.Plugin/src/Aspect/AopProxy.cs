/*
 * Builds Castle DynamicProxy class proxies whose calls pass through Interceptor subclasses,
 * reaching Castle only by reflection on Castle.Core.dll loaded from the application base
 * directory. Each interceptor class gets a cached adapter type, emitted at runtime, that derives
 * from it and implements Castle's IInterceptor. The adapter forwards each call to the protected
 * Interceptor.Intercept(object). Interceptors for a target come either from explicit arguments or
 * from GetInterceptorTypes, which gathers Interceptor attributes on the type and its members plus
 * matching global registrations. The registered type set and the global interceptor table are
 * shared static state. IsProxyType and GetInterceptorTypes read them, and Interceptor also reads
 * the global table at call time.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using System.Windows;
using WelleNo.Plugin.Extension;

namespace WelleNo.Plugin.Aspect
{
    /// <summary>
    /// AopProxy
    /// </summary>
    public static class AopProxy
    {
        /// <summary>
        /// 需要代理的类型
        /// </summary>
        private static HashSet<Type> NeedProxyTypes { get; } = new HashSet<Type>();

        /// <summary>
        /// Maps an interceptor class to a predicate that chooses the target types it applies to.
        /// IsProxyType and GetInterceptorTypes consult it, and Interceptor.Intercept(object) checks
        /// it again on every intercepted call, keyed by the user's interceptor class.
        /// </summary>
        internal static Dictionary<Type, Func<Type, bool>> GlobalInterceptors { get; } = new Dictionary<Type, Func<Type, bool>>();

        /// <summary>
        /// The adapter type built for each interceptor type.
        /// </summary>
        private static ConcurrentDictionary<Type, Type> ProxyTypes { get; } = new ConcurrentDictionary<Type, Type>();

        /// <summary>
        /// One ProxyGenerator instance, created in the static constructor and used as the target of
        /// every CreateClassProxy call.
        /// </summary>
        private static object CastleProxyGenerator { get; set; }
        private static MethodInfo CastleProxyGeneratorCreateMethodInfo { get; set; }
        private static Type CastleInterceptorProxyType { get; set; }
        /// <summary>
        /// Castle's IInterceptor type. It is needed at runtime to build a typed IInterceptor[] and
        /// to give each emitted adapter its interface.
        /// </summary>
        private static Type IInterceptorType { get; set; }

        /// <summary>
        /// 初始化
        /// </summary>
        static AopProxy()
        {
            // Runs once, before AopProxy is first used. If the file is absent, the
            // FileNotFoundException surfaces wrapped in a TypeInitializationException, and
            // AopProxy stays unusable for the rest of the AppDomain.
            var file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Castle.Core.dll");
            if (!File.Exists(file))
                throw new FileNotFoundException($"未找到Castle模块，请使用NuGet安装Castle.Core依赖", file);

            var assembly = Assembly.LoadFile(file);
            Type t = assembly.GetType("Castle.DynamicProxy.ProxyGenerator");

            // Picks the overload by its parameter list. The third parameter is compared by full
            // name because the Castle type is only known at runtime. If no overload matches, the
            // property stays null.
            CastleProxyGeneratorCreateMethodInfo = t.GetMethods(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(p =>
            {
                if (p.Name == "CreateClassProxy")
                {
                    var ps = p.GetParameters();
                    if (ps.Length == 3 && ps[0].ParameterType == typeof(Type) &&
                        (ps[1].ParameterType == typeof(object[])) && (ps[2].ParameterType.FullName == "Castle.DynamicProxy.IInterceptor[]"))
                        return true;
                }

                return false;
            });

            CastleProxyGenerator = Activator.CreateInstance(t);

            IInterceptorType = assembly.GetType("Castle.DynamicProxy.IInterceptor");
        }

        /// <summary>
        /// 注册代理
        /// </summary>
        /// <param name="sourceType"></param>
        internal static void RegisterType(Type sourceType)
        {
            // Adds a type that IsProxyType should accept; adding the same type twice has no
            // effect.
            NeedProxyTypes.Add(sourceType);
        }

        /// <summary>
        /// 注册全局拦截器
        /// </summary>
        /// <param name="interceptorType"></param>
        /// <param name="needProxyType"></param>
        internal static void RegisterGlobalInterceptorType(Type interceptorType, Func<Type, bool> needProxyType)
        {
            if (!typeof(Interceptor).IsAssignableFrom(interceptorType))
                throw new ArgumentException($"{interceptorType}不是拦截器");
            // A null predicate means the interceptor applies to every type. Registering the same
            // interceptor class again replaces its predicate.
            if (needProxyType == null)
                needProxyType = t => true;
            GlobalInterceptors[interceptorType] = needProxyType;
        }

        /// <summary>
        /// 是否存在
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        internal static bool IsProxyType(Type type)
        {
            // WPF DependencyObject types and their subclasses are rejected before any registration
            // is looked at.
            if (typeof(DependencyObject).IsAssignableFrom(type))
                return false;

            // A non-public type can be proxied only when its assembly exposes internals to the
            // dynamic proxy assembly, among any others it exposes them to.
            if (!type.IsPublic)
            {
                if (!type.Assembly.GetCustomAttributes<InternalsVisibleToAttribute>().Any(p => p.AssemblyName == "DynamicProxyGenAssembly2"))
                    return false;
            }

            bool result;

            // The lookup tries an exact match in the registered set first, then any registered
            // type assignable from the given one. For example, with typeof(Repo<>) registered,
            // Repo<int> misses the exact check, is replaced by Repo<> below, and then matches.
            if (type.IsGenericType)
            {
                if (type.IsGenericTypeDefinition)
                {
                    result = NeedProxyTypes.Contains(type);
                    if (!result)
                        result = NeedProxyTypes.FirstOrDefault(t => t.IsAssignableFrom(type)) != null;
                }
                else
                {
                    result = NeedProxyTypes.Contains(type);
                    if (!result)
                    {
                        // From here on, type holds the open definition, so the global predicates
                        // below receive Repo<> rather than Repo<int>.
                        type = type.GetGenericTypeDefinition();
                        result = NeedProxyTypes.FirstOrDefault(t => t.IsAssignableFrom(type)) != null;
                    }
                }
            }
            else
            {
                result = NeedProxyTypes.Contains(type);
                if (!result)
                {
                    result = NeedProxyTypes.FirstOrDefault(t => t.IsAssignableFrom(type)) != null;
                }
            }

            // Reached only when the registered set gave no match; the first global predicate that
            // accepts the type makes it proxyable.
            if (!result)
            {
                foreach (var t in GlobalInterceptors)
                {
                    if (t.Value(type))
                        return true;
                }
            }


            return result;
        }

        #region 生成代理对象

        /// <summary>
        /// 生成代理）
        /// </summary>
        /// <typeparam name="TSource"></typeparam>
        /// <returns></returns>
        public static TSource Of<TSource>() where TSource : class
        {
            return Of(typeof(TSource)) as TSource;
        }

        /// <summary>
        /// 生成代理（带拦截器）
        /// </summary>
        /// <typeparam name="TSource"></typeparam>
        /// <typeparam name="TProxy"></typeparam>
        /// <returns></returns>
        public static TSource Of<TSource, TProxy>()
            where TSource : class
            where TProxy : Interceptor
        {
            // Uses only TProxy, ignoring interceptor attributes on TSource, and passes no
            // constructor arguments.
            return Of(typeof(TSource), Array.Empty<object>(), typeof(TProxy)) as TSource;
        }

        /// <summary>
        /// 生成代理（）
        /// </summary>
        /// <typeparam name="TSource"></typeparam>
        /// <returns></returns>
        public static TSource Of<TSource>(object[] ctorParams) where TSource : class
        {
            return Of(typeof(TSource), ctorParams) as TSource;
        }

        /// <summary>
        /// 生成代理（带拦截器）
        /// </summary>
        /// <typeparam name="TSource"></typeparam>
        /// <typeparam name="TProxy"></typeparam>
        /// <returns></returns>
        public static TSource Of<TSource, TProxy>(object[] ctorParams)
            where TSource : class
            where TProxy : Interceptor
        {
            return Of(typeof(TSource), ctorParams, typeof(TProxy)) as TSource;
        }

        public static object Of(Type sourceType)
        {
            return Of(sourceType, Array.Empty<object>());
        }

        /// <summary>
        /// 生成代理（）
        /// </summary>
        /// <param name="sourceType"></param>
        /// <returns></returns>
        public static object Of(Type sourceType, object[] ctorParams)
        {
            // GetInterceptorTypes returns Interceptor[], so this binds to the Interceptor[]
            // overload. That overload returns a plain, unproxied instance when nothing is found.
            var interceptors = GetInterceptorTypes(sourceType);
            return Of(sourceType, ctorParams, interceptors);
        }

        /// <summary>
        /// 生成代理（带拦截器）
        /// </summary>
        /// <param name="sourceType"></param>
        /// <param name="interceptors"></param>
        /// <returns></returns>
        public static object Of(Type sourceType, params Type[] interceptors)
        {
            return Of(sourceType, null, interceptors);
        }

        /// <summary>
        /// 生成代理（带拦截器）
        /// </summary>
        /// <param name="sourceType"></param>
        /// <param name="interceptors"></param>
        /// <returns></returns>
        public static object Of(Type sourceType, object[] ctorParams, params Type[] interceptors)
        {
            if (interceptors == null)
                throw new ArgumentNullException(nameof(interceptors));

            if (interceptors.Length == 0)
                throw new ArgumentOutOfRangeException(nameof(interceptors));

            if (!interceptors.All(p => typeof(Interceptor).IsAssignableFrom(p)))
                throw new ArgumentException($"存在未继承{typeof(Interceptor)}基类的拦截器");

            // Each interceptor class is replaced by its emitted adapter, which is instantiated
            // through its parameterless constructor; Castle receives these adapters, not the
            // interceptor classes.
            interceptors = interceptors.Select(p => BuildProxyType(p)).ToArray();
            var interceptorInss = interceptors.Select(p => Activator.CreateInstance(p)).ToArray();

            // IInterceptor is only known at runtime, so Cast and ToArray are closed over it and
            // invoked by reflection. This yields the IInterceptor[] that CreateClassProxy
            // requires; an object[] would not convert to that parameter type.
            var castType = typeof(Enumerable).GetMethod("Cast").MakeGenericMethod(IInterceptorType).Invoke(null, new object[]
                { interceptorInss });

            var result = typeof(Enumerable).GetMethod("ToArray").MakeGenericMethod(IInterceptorType).Invoke(null,
                new object[]
                {
                    castType
                });

            // Castle builds a subclass of sourceType, so only its virtual members are intercepted,
            // and ctorParams must fit one of its constructors.
            return CastleProxyGeneratorCreateMethodInfo.Invoke(CastleProxyGenerator,
                new object[] { sourceType, ctorParams, result });
        }

        /// <summary>
        /// 生成代理（带拦截器）
        /// </summary>
        /// <param name="sourceType"></param>
        /// <param name="interceptors"></param>
        /// <returns></returns>
        public static object Of(Type sourceType, object[] ctorParams, params Interceptor[] interceptors)
        {
            if (interceptors == null)
                throw new ArgumentNullException(nameof(interceptors));

            // With no interceptors no proxy is built; a plain instance is created from ctorParams.
            if (interceptors.Length == 0)
                return Activator.CreateInstance(sourceType, ctorParams);

            // The attributes are replaced by adapter instances, one per element and in the same
            // order, so index i pairs attribute i with adapter i below.
            var interceptorInss = interceptors.Select(p => BuildProxyType(p.GetType())).ToArray()
                .Select(p => Activator.CreateInstance(p)).ToArray();

            IMapper mapper = new Mapper();
            // Each adapter is freshly built with its parameterless constructor, so every attribute
            // instance is handed to the mapper together with the adapter at the same index.
            for (int i = 0; i < interceptors.Length; i++)
            {
                mapper.Map(interceptors[i], interceptorInss[i]);
            }

            var castType = typeof(Enumerable).GetMethod("Cast").MakeGenericMethod(IInterceptorType).Invoke(null, new object[]
                { interceptorInss });

            var result = typeof(Enumerable).GetMethod("ToArray").MakeGenericMethod(IInterceptorType).Invoke(null,
                new object[]
                {
                    castType
                });

            return CastleProxyGeneratorCreateMethodInfo.Invoke(CastleProxyGenerator,
                new object[] { sourceType, ctorParams, result });
        }

        #endregion

        #region Helper

        /// <summary>
        /// True only for non-interface types that carry at least one interceptor attribute or match
        /// a global predicate; unlike IsProxyType, it ignores the registered set.
        /// </summary>
        public static bool CanProxy(Type type)
        {
            if (type.IsInterface)
                return false;
            var at = GetInterceptorTypes(type);
            if (at == null)
                return false;
            if (at.Length == 0)
                return false;
            return true;
        }

        /// <summary>
        /// 获取类型的拦截器特性
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        internal static Interceptor[] GetInterceptorTypes(Type type)
        {
            // Keeps an attribute only when it is an Interceptor; every other attribute maps to
            // null and is filtered out.
            Func<object, Interceptor> atbToAopIns = attribute =>
            {
                if (!typeof(Interceptor).IsAssignableFrom(attribute.GetType()))
                    return null;
                return attribute as Interceptor;
            };

            // Gathers Interceptor attributes from all instance properties and methods, public and
            // non-public, concatenating the per-member lists. It then unions them with the
            // attributes found on the type itself.
            var list = type
                .GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Select(m => new
                {
                    m.Name,
                    IInterceptors = m.GetCustomAttributes()?.Select(atbToAopIns).Where(a => a != null).ToList()
                })
                .Where(p => p.IInterceptors != null && p.IInterceptors.Count > 0)
                .Select(v => v.IInterceptors)
                .AggregateOrDefault((x, y) =>
                {
                    x.AddRange(y);
                    return x;
                })
                .SafeUnion(
                 type
                     .GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                     .Select(m => new
                     {
                         m,
                         IInterceptors = m.GetCustomAttributes()?.Select(atbToAopIns)
                             .Where(a => a != null).ToList()
                     })
                     .Where(p => p.IInterceptors != null && p.IInterceptors.Count > 0)
                     .Select(v => v.IInterceptors)
                     .AggregateOrDefault((x, y) =>
                     {
                         x.AddRange(y);
                         return x;
                     }));

            var instance = type.GetCustomAttributes()?.Select(atbToAopIns).Where(p => p != null).ToList();

            // Deduplication is keyed on the runtime class. For example, a Log attribute on a
            // method and another on the class leave one Log instance.
            var list1 = list.SafeUnion(instance).Where(p => p != null).Distinct(p => p.GetType()).ToList();

            // Each global interceptor whose predicate accepts the type is added as a new instance
            // of its class, appended after the deduplication step.
            foreach (var global in GlobalInterceptors)
            {
                if (global.Value(type))
                    list1.Add(global.Key.CreateInstance<Interceptor>());
            }

            return list1.ToArray();
        }

        /// <summary>
        /// 构建代理类型
        /// </summary>
        /// <param name="sourceType"></param>
        /// <returns></returns>
        internal static Type BuildProxyType(Type sourceType)
        {
            // The emitted adapter lives in another assembly and derives from this class, so the
            // class must be public. IsPublic is false for nested types, so a public nested
            // interceptor class is also rejected.
            if (!sourceType.IsPublic)
            {
                var msg = "类型" + sourceType.FullName + "必须标记为public";
                // Logs through the host logger when an AppHost exists, otherwise through a new
                // Logger, before throwing.
                ILogger logger = AppHost.Current?.Logger ?? new Logger();
                logger.Error(msg);
                throw new ArgumentException(msg);
            }

            // Adapters are cached per interceptor class; a hit skips emitting another dynamic
            // assembly.
            if (ProxyTypes.TryGetValue(sourceType, out var proxyType))
                return proxyType;

            // Names derive from the class name: LogInterceptor gives LogInterceptorProxyAssembly,
            // LogInterceptorProxyModule and LogInterceptorProxy.
            var asmName = sourceType.Name + "ProxyAssembly";
            var moduleName = sourceType.Name + "ProxyModule";
            var typeName = sourceType.Name + "Proxy";

            var aName = new AssemblyName(asmName);
            var domain = AppDomain.CurrentDomain;
            // A run-only dynamic assembly is defined once per interceptor type; later calls reuse
            // its adapter type.
            var ab = domain.DefineDynamicAssembly(aName, AssemblyBuilderAccess.Run);
            var modBuilder = ab.DefineDynamicModule(moduleName);
            // The adapter is a public subclass of the interceptor class. SetTypeBuilder adds its
            // constructor and IInterceptor implementation before CreateType runs.
            var typeBuilder = modBuilder.DefineType(typeName, TypeAttributes.Public, sourceType);
            SetTypeBuilder(typeBuilder, sourceType);
            // If two threads build the same adapter at once, GetOrAdd keeps the first stored type
            // and returns it to both callers.
            return ProxyTypes.GetOrAdd(sourceType, typeBuilder.CreateType());
        }

        /// <summary>
        /// 构建类型构造器
        /// </summary>
        /// <param name="typeBuilder"></param>
        /// <param name="sourcceType"></param>
        private static void SetTypeBuilder(TypeBuilder typeBuilder, Type sourcceType)
        {
            // Castle's IInterceptor declares a single method, Intercept(IInvocation), which First
            // picks up.
            var interceptMethod = IInterceptorType.GetMethods().First();
            typeBuilder.AddInterfaceImplementation(IInterceptorType);
            // GetConstructor with Type.EmptyTypes finds only a public parameterless constructor,
            // so interceptor classes need one.
            var constructor = sourcceType.GetConstructor(Type.EmptyTypes);

            if (constructor == null)
                throw new ArgumentException($"{sourcceType}必须存在一个无参构造函数");
            
            // Constructor
            var typeBuilderCtor = typeBuilder.DefineConstructor(MethodAttributes.Public, CallingConventions.Standard,
                Type.EmptyTypes);

            var ilGenerator = typeBuilderCtor.GetILGenerator();
            // The constructor body only loads this and calls the base parameterless constructor.
            ilGenerator.Emit(OpCodes.Ldarg_0);
            ilGenerator.Emit(OpCodes.Call, constructor);
            ilGenerator.Emit(OpCodes.Ret);

            // Intercept Method
            var buildArgsTypes = interceptMethod.GetParameters().Select(p => p.ParameterType).ToArray();
            // FamANDAssem (2) combined with Family (4) gives 6, the value of Public. The method is
            // therefore public and virtual, which lets the runtime bind it to the IInterceptor
            // method with the same name and signature.
            var attributes = MethodAttributes.FamANDAssem | MethodAttributes.Family | MethodAttributes.Virtual;
            var invokeBuilder =
                typeBuilder.DefineMethod(interceptMethod.Name, attributes, CallingConventions.Standard,
                    interceptMethod.ReturnType, buildArgsTypes);

            var invokeBuilderIlGenerator = invokeBuilder.GetILGenerator();
            invokeBuilderIlGenerator.Emit(OpCodes.Nop);
            // Passes this and Castle's invocation to the inherited protected
            // Interceptor.Intercept(object), found by its single object parameter. That method
            // wraps the invocation and decides whether the user's Intercept(IInvocation) runs.
            invokeBuilderIlGenerator.Emit(OpCodes.Ldarg_0);
            invokeBuilderIlGenerator.Emit(OpCodes.Ldarg_1);
            invokeBuilderIlGenerator.Emit(OpCodes.Call, sourcceType.GetMethod("Intercept",
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(object) },
                null));
            invokeBuilderIlGenerator.Emit(OpCodes.Nop);
            invokeBuilderIlGenerator.Emit(OpCodes.Ret);
        }

        /// <summary>
        /// 移除初始化
        /// </summary>
        /// <param name="sourceType"></param>
        internal static void RemoveType(Type sourceType)
        {
            // Affects only later IsProxyType checks; proxies already created keep their
            // interceptors.
            NeedProxyTypes.Remove(sourceType);
        }

        /// <summary>
        /// 移除全局拦载
        /// </summary>
        /// <param name="sourceType"></param>
        internal static void RemoveGlobalInterceptorType(Type sourceType)
        {
            // Existing proxies also stop matching the global check in
            // Interceptor.Intercept(object), which reads this table on every call. Cached adapter
            // types stay in place.
            GlobalInterceptors.Remove(sourceType);
        }
        #endregion
    }
}

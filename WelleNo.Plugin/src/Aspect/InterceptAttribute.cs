/*
 * Class attribute that names an interceptor class; it may be applied several times and is
 * inherited by subclasses.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace WelleNo.Plugin.Aspect
{
    /// <summary>
    /// Intercept
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public class InterceptAttribute : Attribute
    {
        /// <summary>
        /// 类型
        /// </summary>
        public Type InterceptType { get; }

        /// <summary>
        /// .ctor()
        /// </summary>
        /// <param name="type"></param>
        public InterceptAttribute(Type type)
        {
            // A null type, or any type not derived from Interceptor, throws when reflection
            // instantiates the attribute.
            if (!typeof(Interceptor).IsAssignableFrom(type))
                throw new ArgumentException($"{type}未继承{typeof(Interceptor).FullName}基类");

            InterceptType = type;
        }
    }
}

/*
 * Reflection helpers: type tests, array element lookup, Activator-based construction and attaching
 * a handler to an event given as EventInfo. The three AddEvent overloads all turn the handler into
 * one of shape (object, object), which Delegate.CreateDelegate then binds to the event's own
 * handler type.
 */
using System;
using System.Reflection;

namespace WelleNo.Plugin.Extension
{
    public static class TypeExtension
    {
        public static bool IsDelegateType(this Type type)
        {
            // IsSubclassOf excludes the type itself, so Delegate gives false while declared
            // delegate types give true.
            return type.IsSubclassOf(typeof(Delegate));
        }

        public static Type GetArrayType(this Type type)
        {
            if (!type.IsArray) throw new ArgumentException(type.FullName + "不是数组，无法获取数组类型");
            // Every "[]" is removed, so "System.Int32[][]" also becomes "System.Int32";
            // Assembly.GetType returns null when that name is not found in the array type's
            // assembly.
            var tFullName = type.FullName.Replace("[]", string.Empty);
            return type.Assembly.GetType(tFullName);
        }

        /// <summary>
        /// 实例化
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="type"></param>
        /// <returns></returns>
        public static T CreateInstance<T>(this Type type)
        {
            return (T)CreateInstance(type);
        }

        /// <summary>
        /// 实例化
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static object CreateInstance(this Type type)
        {
            return Activator.CreateInstance(type);
        }

        /// <summary>
        /// 实例化并带初始化参数
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="type"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        public static T CreateInstance<T>(this Type type, object[] param)
        {
            return (T)CreateInstance(type, param);
        }

        /// <summary>
        /// 实例化并带初始化参数
        /// </summary>
        /// <param name="type"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        public static object CreateInstance(this Type type, object[] param)
        {
            return Activator.CreateInstance(type, param);
        }

        public static void AddEvent(this EventInfo eventInfo, object sender, Action action)
        {
            Action<object, object> @delegate = (s, e) =>
            {
                action();
            };
            eventInfo.AddEvent(sender, @delegate);
        }

        public static void AddEvent(this EventInfo eventInfo, object sender, Action<object, object> action)
        {
            // CreateDelegate binds the lambda's target and method to the event's handler type.
            // This works for handlers like EventHandler, whose two parameters are reference types,
            // and throws ArgumentException when the signatures cannot bind.
            var eventHandler = Delegate.CreateDelegate(eventInfo.EventHandlerType, action.Target, action.Method);
            eventInfo.AddEventHandler(sender, eventHandler);
        }

        public static void AddEvent<TSender,TArgs>(this EventInfo eventInfo, TSender sender, Action<TSender,TArgs> action)
        {
            Action<object, object> @delegate = (s, e) =>
            {
                // The casts run on each raise, so a sender or argument of another type throws
                // InvalidCastException at that point.
                action((TSender)s, (TArgs)e);
            };
            var eventHandler = Delegate.CreateDelegate(eventInfo.EventHandlerType, @delegate.Target, @delegate.Method);
            eventInfo.AddEventHandler(sender, eventHandler);
        }
    }
}

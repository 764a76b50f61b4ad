/*
 * Gets and sets properties by name through compiled expression-tree delegates. One delegate is
 * cached per runtime type name and property name, so the reflection lookup and compilation happen
 * only on the first call for each pair. The untyped setter casts both the instance and the value
 * when it runs. The generic overload forwards to a nested generic class that keeps its own cache
 * per value type and assigns the value without a conversion. A null instance or an unknown
 * property is ignored: setters return without effect and the getter returns null.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;

namespace WelleNo.Plugin.DataBinding
{
    internal static class ExpressionAccessor
    {
        /// <summary>
        /// Keyed by Type.ToString() plus "." plus the property name, e.g. "MyApp.Person.Name";
        /// setters and getters use separate caches.
        /// </summary>
        private static Dictionary<string, Action<object, object>> SetExpressionCache { get; } = new Dictionary<string, Action<object, object>>();

        private static Dictionary<string, Func<object, object>> GetExpressionCache { get; } = new Dictionary<string, Func<object, object>>();

        public static void SetValue(this object ins, string propertyName, object value)
        {
            if (ins == null)
            {
                return;
            }
            var key = ins.GetType()?.ToString() + "." + propertyName;

            // A cache hit skips the reflection lookup entirely, so the property is resolved only
            // the first time a given type and property pair is set.
            if (SetExpressionCache.TryGetValue(key, out var dele))
            {
                dele.Invoke(ins, value);
                return;
            }
            PropertyInfo propertyInfo = ins.GetType().GetProperty(propertyName);
            if (propertyInfo == null)
            {
                // Misses are not cached, so an unknown property repeats the reflection lookup on
                // every call.
                return;
            }
            Type type = propertyInfo.PropertyType;
            ParameterExpression parameterExpression = Expression.Parameter(typeof(object), "p");
            ParameterExpression parameterExpression2 = Expression.Parameter(typeof(object), "v");
            UnaryExpression left = Expression.Convert(parameterExpression, ins.GetType());
            // The value is cast to the property type at call time, so a value of an incompatible
            // type fails with InvalidCastException when the delegate runs.
            UnaryExpression right = Expression.Convert(parameterExpression2, type);
            // Compiles the equivalent of (p, v) => ((InstanceType)p).Property = (PropertyType)v.
            dele = Expression.Lambda<Action<object, object>>(
                Expression.Assign(
                    Expression.Property(left, propertyName),
                    right),
                [parameterExpression, parameterExpression2]).Compile();
            SetExpressionCache[key] = dele;
            dele.Invoke(ins, value);
        }


        /// <summary>
        /// Chosen when the value's static type is known; a separate cache exists for each
        /// TPropertyValue.
        /// </summary>
        public static void SetValue<TPropertyValue>(this object ins, string propertyName, TPropertyValue value)
        {
            ExpressionAccessorGen<TPropertyValue>.SetValue(ins, propertyName, value);
        }


        public static object GetValue(this object ins, string propertyName)
        {
            if (ins == null)
            {
                return null;
            }

            var keyg = ins.GetType()?.ToString() + "." + propertyName;

            if (GetExpressionCache.TryGetValue(keyg, out var deleg))
            {
                return deleg.Invoke(ins);
            }

            PropertyInfo propertyInfo = ins.GetType().GetProperty(propertyName);
            if (propertyInfo == null)
            {
                return null;
            }
            ParameterExpression parameterExpression = Expression.Parameter(typeof(object), "p");
            UnaryExpression left = Expression.Convert(parameterExpression, ins.GetType());
            // Compiles the equivalent of p => ((InstanceType)p).Property and caches it under the
            // same key format.
            deleg = Expression.Lambda<Func<object, object>>(Expression.Property(left, propertyName), [parameterExpression]).Compile();
            GetExpressionCache[keyg] = deleg;
            return deleg.Invoke(ins);
        }

        /// <summary>
        /// Each closed generic type has its own static cache, so keys only collide within one value
        /// type.
        /// </summary>
        private static class ExpressionAccessorGen<T>
        {
            private static Dictionary<string, Action<object, T>> SetExpressionCache { get; } = new Dictionary<string, Action<object, T>>();

            public static void SetValue(object ins, string propertyName, T value)
            {
                if (ins == null)
                {
                    return;
                }
                var key = ins.GetType()?.ToString() + "." + propertyName;

                if (SetExpressionCache.TryGetValue(key, out var dele))
                {
                    dele.Invoke(ins, value);
                    return;
                }
                PropertyInfo propertyInfo = ins.GetType().GetProperty(propertyName);
                if (propertyInfo == null)
                {
                    return;
                }
                ParameterExpression parameterExpression = Expression.Parameter(typeof(object), "p");
                ParameterExpression parameterExpression2 = Expression.Parameter(typeof(T), "v");
                UnaryExpression left = Expression.Convert(parameterExpression, ins.GetType());
                // No conversion is built around the value, so Expression.Assign rejects a T that
                // cannot be reference-assigned to the property type (for example int to a long
                // property) when the delegate is built.
                dele = Expression.Lambda<Action<object, T>>(Expression.Assign(Expression.Property(left, propertyName), parameterExpression2), [parameterExpression, parameterExpression2]).Compile();
                SetExpressionCache[key] = dele;
                dele.Invoke(ins, value);
            }
        }
    }
}

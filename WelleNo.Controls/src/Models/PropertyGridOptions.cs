/*
 * Typed layer over PropertyGridOptions that registers data sources for properties of T through the
 * base AddDataSource overloads. Build creates a fresh instance and hands it to the caller's
 * delegate. Each typed overload reads the property name from a member-access lambda. It then uses
 * the DataSourceKey from that property's PropertyGridAttribute as the key, falling back to the
 * property name.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;

namespace WelleNo.Controls.Models
{
    public class PropertyGridOptions<T> : PropertyGridOptions where T : class
    {
        internal PropertyGridOptions()
        {

        }

        /// <summary>
        /// 建造者模式
        /// </summary>
        public static void Build(Action<PropertyGridOptions<T>> config)
        {
            config.Invoke(new PropertyGridOptions<T>());
        }

        public PropertyGridOptions AddDataSource<K>(Expression<Func<T, K>> propertyKey, Func<object> dataSourceFunc)
        {
            // The lambda body must be a plain member access such as x => x.Name, or this cast
            // throws; GetProperty only finds public properties of T.
            string key = ((MemberExpression)propertyKey.Body).Member.Name;
            string dataSourceKey = typeof(T).GetProperty(key).GetCustomAttribute<PropertyGridAttribute>()?.DataSourceKey;

            return AddDataSource(typeof(T), dataSourceKey ?? key, dataSourceFunc);
        }

        public PropertyGridOptions AddDataSource<K>(Expression<Func<T, K>> propertyKey, Func<object> dataSourceFunc, PropertyGridControlType controlType)
        {
            string key = ((MemberExpression)propertyKey.Body).Member.Name;
            string dataSourceKey = typeof(T).GetProperty(key).GetCustomAttribute<PropertyGridAttribute>()?.DataSourceKey;

            return AddDataSource(typeof(T), dataSourceKey ?? key, dataSourceFunc, controlType, p => p);
        }

        public PropertyGridOptions AddDataSource<K>(Expression<Func<T, K>> propertyKey, Func<object> dataSourceFunc, PropertyGridControlType controlType, Func<object, K> formatter)
        {
            string key = ((MemberExpression)propertyKey.Body).Member.Name;
            string dataSourceKey = typeof(T).GetProperty(key).GetCustomAttribute<PropertyGridAttribute>()?.DataSourceKey;

            // Wraps the typed formatter so the base overload receives a function from object to
            // object.
            return AddDataSource(typeof(T), dataSourceKey ?? key, dataSourceFunc, controlType, p => formatter(p));
        }
    }
}

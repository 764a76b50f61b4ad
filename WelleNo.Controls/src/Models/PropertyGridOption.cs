/*
 * Lets app code tie a property type and a string key to a data-source factory, a value formatter
 * and a control type, and look them up again later. PropertyGridAttribute only holds a display
 * name and an optional key. PropertyGridOptions keeps every registration in one static two-level
 * dictionary, keyed first by type and then by key, so all instances see the same entries. The
 * constructor is internal, so outside code gets an instance only inside the Build callback, where
 * it chains AddDataSource calls. Later readers call GetDataSource, and entries can be dropped one
 * key at a time or per type.
 */
using System;
using System.Collections.Generic;

namespace WelleNo.Controls.Models
{
    /// <summary>
    /// Stores a display name and an optional data-source key; with the one-argument constructor
    /// DataSourceKey stays null.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class PropertyGridAttribute : Attribute
    {
        public string Name { get; set; }

        public string DataSourceKey { get; set; }

        public PropertyGridAttribute(string name)
        {
            this.Name = name;
        }
        public PropertyGridAttribute(string name, string dataSourceKey)
        {
            this.Name = name;
            this.DataSourceKey = dataSourceKey;
        }
    }

    public class PropertyGridOptions
    {
        internal PropertyGridOptions()
        {
        }

        /// <summary>
        /// Static, so entries outlive the options object that added them. Lookups use the exact
        /// Type as key, so an entry registered for a base class is not found for a derived type.
        /// </summary>
        private static Dictionary<Type, Dictionary<string, (Func<object> dataSourceFunc, Func<object, object> formatter, PropertyGridControlType controlType)>> TypeDataSources { get; set; }
            = new Dictionary<Type, Dictionary<string, (Func<object> dataSourceFunc, Func<object, object> formatter, PropertyGridControlType controlType)>>();

        /// <summary>
        /// The options instance is thrown away after config returns; only what config put into the
        /// static registry remains.
        /// </summary>
        public static void Build(Action<PropertyGridOptions> config)
        {
            PropertyGridOptions option = new PropertyGridOptions();
            config(option);
        }
        /// <summary>
        /// Registering the same key for the same type again overwrites the earlier entry. A null
        /// formatter is stored as identity, so GetDataSource never hands out a null formatter.
        /// </summary>
        public PropertyGridOptions AddDataSource(Type type, string key, Func<object> dataSourceFunc, PropertyGridControlType controlType, Func<object, object> formatter)
        {
            if (TypeDataSources.TryGetValue(type, out var list))
            {
                list[key] = (dataSourceFunc, formatter ?? (p => p), controlType);
            }
            else
            {
                TypeDataSources[type] = new Dictionary<string, (Func<object> dataSourceFunc, Func<object, object> formatter, PropertyGridControlType controlType)>()
                    {
                        {key,(dataSourceFunc,formatter??(p=>p),controlType) }
                    };
            }
            return this;
        }

        public PropertyGridOptions AddDataSource(Type type, string key, Func<object> dataSourceFunc, PropertyGridControlType controlType)
        {
            return this.AddDataSource(type, key, dataSourceFunc, controlType, p => p);
        }

        public PropertyGridOptions AddDataSource(Type type, string key, Func<object> dataSourceFunc)
        {
            return this.AddDataSource(type, key, dataSourceFunc, PropertyGridControlType.Default, null);
        }

        public PropertyGridOptions AddDataSource<T>(string key, Func<object> dataSourceFunc, PropertyGridControlType controlType) where T : class
        {
            return this.AddDataSource(typeof(T), key, dataSourceFunc, controlType, p => p);
        }

        public PropertyGridOptions AddDataSource<T>(string key, Func<object> dataSourceFunc, PropertyGridControlType controlType, Func<object, object> formatter) where T : class
        {
            return this.AddDataSource(typeof(T), key, dataSourceFunc, controlType, formatter);
        }

        public PropertyGridOptions AddDataSource<T>(string key, Func<object> dataSourceFunc) where T : class
        {
            return this.AddDataSource(typeof(T), key, dataSourceFunc, PropertyGridControlType.Default, null);
        }

        /// <summary>
        /// On a miss the out values fall back to Default and identity and the method returns null.
        /// On a hit the factory runs on every call, so each call may produce a new object.
        /// </summary>
        public object GetDataSource(Type type, string key, out PropertyGridControlType controlType, out Func<object, object> formatter)
        {
            controlType = PropertyGridControlType.Default;
            formatter = p => p;

            if (TypeDataSources.TryGetValue(type, out var list)
                 && list.TryGetValue(key, out var option))
            {
                controlType = option.controlType;
                formatter = option.formatter;
                return option.dataSourceFunc();
            }
            return null;
        }

        public object GetDataSource<T>(string key, out PropertyGridControlType controlType, out Func<object, object> formatter) where T : class
        {
            return this.GetDataSource(typeof(T), key, out controlType, out formatter);
        }

        public void RemoveDataSource<T>(string key) where T : class
        {
            RemoveDataSource(typeof(T), key);
        }
        /// <summary>
        /// An unknown type or key is ignored, and the inner dictionary is kept even when its last
        /// key is removed.
        /// </summary>
        private void RemoveDataSource(Type type, string key)
        {
            if (TypeDataSources.TryGetValue(type, out var list))
            {
                list.Remove(key);
            }
        }

        public void RemoveDataSource<T>() where T : class
        {
            RemoveDataSource(typeof(T));
        }
        /// <summary>
        /// Drops every key of the type at once; an unknown type is ignored.
        /// </summary>
        private void RemoveDataSource(Type type)
        {
            TypeDataSources.Remove(type);
        }
    }
}

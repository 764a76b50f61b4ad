/*
 * Makes a deep copy of an object graph as a new instance of a requested type, using reflection.
 * Members are matched by name, ignoring case. Value types and strings are assigned as they are,
 * and other members go back through Map, which sends generic collections and dictionaries to
 * EnumerableClone and sends arrays and other objects to ObjectClone. A thread-static table pairs
 * each object ObjectClone copies with its copy, so shared and cyclic references keep their shape.
 * If a step throws, Map instead round-trips the source through Newtonsoft.Json, which it loads
 * from the application base directory by reflection.
 */
using WelleNo.Plugin.Aspect;
using WelleNo.Plugin.DataBinding;
using WelleNo.Plugin.Models;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.IO;

namespace WelleNo.Plugin
{
    #region R IMapper
    /// <summary>
    /// The only instance state is the cached JSON methods; the copy table is shared by all
    /// instances on a thread.
    /// </summary>
    internal sealed class Mapper : IMapper
    {
        /// <summary>
        /// 映射
        /// </summary>
        /// <typeparam name="T">目标类型</typeparam>
        /// <param name="source"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentException"></exception>
        /// <exception cref="InvalidCastException"></exception>
        public T Map<T>(object source) where T : class
        {
            // A null source gives null for any T, before the interface check runs.
            if (source == null)
                return default(T);
            // T is limited to reference types, so the direct return below is reached only for
            // strings, which come back as the same instance.
            if (typeof(T).IsInterface)
                throw new ArgumentException($"{typeof(T)}是接口，无法实例化");
            //基础类型直接返回对象
            if (CanDirectCopy(source.GetType()) && source.GetType() == typeof(T))
                return source as T;
            // An object met again in the graph being copied (a child pointing back at its parent)
            // gets the copy already made for it, so a cycle is not followed without end.
            if (copies != null && copies.TryGetValue(source, out var copy) && copy is T)
                return (T)copy;
            // Only the call that finds no table creates it, and only that call clears it in
            // finally. Nested Map calls therefore share one table, and the next top-level call
            // starts empty. The table matches keys by reference, so equal but distinct objects get
            // separate copies.
            var outermost = copies == null;
            if (outermost)
                copies = new ConditionalWeakTable<object, object>();
            T result;
            try
            {
                // Generic collections, of value types too, are copied item by item: copying a
                // List<int> field by field would map its own int[] through a List<int> again without end.
                // The dictionary test checks the open generic definition, which an open Dictionary<,>
                // does not satisfy against IDictionary.
                if (source.GetType().IsGenericType && (typeof(IEnumerable).IsAssignableFrom(source.GetType()) || typeof(IDictionary).IsAssignableFrom(source.GetType().GetGenericTypeDefinition())))
                    result = EnumerableClone<T>(source);
                else
                    result = ObjectClone<T>(source);
            }
            catch (Exception)
            {
                // An interface-typed member fails before the nested call's own try, so it reaches
                // this catch and the whole source goes through JSON. Failures inside a nested
                // call's try are handled at that nested level.
                if (deserializeObjectMethod == null)
                {
                    // The JSON methods are looked up once and kept on this instance. While the DLL
                    // is absent, the file check repeats on every failure.
                    var jsonAssemblyPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Newtonsoft.Json.dll");
                    if (File.Exists(jsonAssemblyPath))
                    {
                        var jsonConvertType = Assembly.LoadFrom(jsonAssemblyPath).GetType("Newtonsoft.Json.JsonConvert");
                        serializeObjectMethod = jsonConvertType.GetMethod("SerializeObject", BindingFlags.Static | BindingFlags.Public, null, new[] { typeof(object) }, null);
                        deserializeObjectMethod = jsonConvertType.GetMethod("DeserializeObject", BindingFlags.Static | BindingFlags.Public, null, new[] { typeof(string), typeof(Type) }, null);
                    }
                }
                if (deserializeObjectMethod == null)
                    throw new InvalidCastException($"不支持{source.GetType()}到{typeof(T)}的映射");
                // Both calls go through reflection, so Newtonsoft.Json is needed only when a copy
                // fails. Exceptions from them come out wrapped as TargetInvocationException.
                var json = serializeObjectMethod.Invoke(null, new object[] { source }) as string;
                result = (T)deserializeObjectMethod.Invoke(null, new object[] { json, typeof(T) });
            }
            finally
            {
                if (outermost)
                    copies = null;
            }
            return result;
        }
        /// <summary>
        /// 获取真实的对象类型，如果是代理类型则返回原始的类型
        /// </summary>
        /// <param name="sourceType"></param>
        /// <returns></returns>
        private Type GetProxyType(Type sourceType)
        {
            // Framework types are never looked up as proxies.
            if (sourceType.FullName.StartsWith("System."))
                return sourceType;
            try
            {
                // A type that AopProxy.Of rejects by throwing is kept as it is; otherwise the
                // runtime type of the returned object becomes the target type.
                return AopProxy.Of(sourceType).GetType();
            }
            catch (Exception)
            {
            }
            return sourceType;
        }
        /// <summary>
        /// 按名称复制字段和属性到新对象
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="source"></param>
        /// <returns></returns>
        private T ObjectClone<T>(object source) where T : class
        {
            if (source.GetType().IsArray)
            {
                // Stripping "[]" gives the element type name, so Ns.Foo[] yields Ns.Foo, which is
                // looked up in the array type's assembly. The array is wrapped in a List<Ns.Foo>,
                // copied through Map like any list, and turned back into an array by
                // Enumerable.ToArray.
                var sourceListItemType = source.GetType().FullName.Replace("[]", string.Empty);
                var sourceListItemSystemType = source.GetType().Assembly.GetType(sourceListItemType);
                var sourceList = Activator.CreateInstance(typeof(List<>).MakeGenericType(sourceListItemSystemType), source);
                var targetList = GetType().GetMethod("Map").MakeGenericMethod(sourceList.GetType()).Invoke(this, new object[] { sourceList });
                return (T)typeof(System.Linq.Enumerable).GetMethod("ToArray", BindingFlags.Public | BindingFlags.Static).MakeGenericMethod(sourceListItemSystemType).Invoke(null, new object[] { targetList });
            }
            // T needs a public parameterless constructor; without one this throws and Map falls
            // back to JSON.
            var target = Activator.CreateInstance<T>();
            // The copy is registered before its members are copied, so a member leading back to
            // source gets this target. ConditionalWeakTable.Add throws on a key already present,
            // which happens when an earlier copy of this source had another type, hence the Remove
            // first.
            copies.Remove(source);
            copies.Add(source, target);
            // When T is named like a Castle proxy, nested members are mapped to GetProxyType's
            // result for their declared type rather than to the declared type itself.
            var newPropIsProxy = typeof(T).FullName.StartsWith("Castle") && typeof(T).FullName.EndsWith("Proxy");
            var sourceFields = source.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            var targetFields = typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            // Fields are copied only when both sides have the same type; all others are skipped. A
            // struct is assigned whole, so reference fields inside it are shared with the source,
            // not copied.
            foreach (var sourceField in sourceFields)
            {
                var targetField = targetFields.FirstOrDefault(p => p.Name.Equals(sourceField.Name, StringComparison.OrdinalIgnoreCase));
                if (targetField == null)
                    continue;
                try
                {
                    var fieldValue = sourceField.GetValue(source);
                    if (targetField.FieldType == sourceField.FieldType)
                    {
                        // A null member maps to null through Map's first check.
                        targetField.SetValue(target, CanDirectCopy(targetField.FieldType) ? fieldValue : GetType().GetMethod("Map").MakeGenericMethod(newPropIsProxy ? this.GetProxyType(sourceField.FieldType) : sourceField.FieldType).Invoke(this, new object[] { fieldValue }));
                    }
                }
                catch (TargetParameterCountException e)
                {
                    //索引器
                }
            }
            // The field loop has already set auto-property backing fields. For a property whose
            // value went through ObjectClone, the second Map call finds it in the table and sets
            // the same copy again.
            var sourceProps = source.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Where(p => p.CanRead).ToList();
            var targetProps = typeof(T).GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Where(p => p.CanWrite).ToList();
            foreach (var sourceProp in sourceProps)
            {
                var targetProp = targetProps.FirstOrDefault(p => p.Name.Equals(sourceProp.Name, StringComparison.OrdinalIgnoreCase));
                if (targetProp == null)
                    continue;
                try
                {
                    // GetValue on an indexer without index arguments throws
                    // TargetParameterCountException, which the catch below skips. Any other
                    // exception leaves this method and makes Map fall back to JSON.
                    var propValue = sourceProp.GetValue(source);
                    if (targetProp.PropertyType == sourceProp.PropertyType)
                    {
                        targetProp.SetValue(target, CanDirectCopy(targetProp.PropertyType) ? propValue : GetType().GetMethod("Map").MakeGenericMethod(newPropIsProxy ? this.GetProxyType(sourceProp.PropertyType) : sourceProp.PropertyType).Invoke(this, new object[] { propValue }));
                        continue;
                    }
                    else
                    {
                        // Properties of differing types are handed to ControlPropertyBinding by
                        // target property name, with the source value as text; a null value stays
                        // null.
                        new ControlPropertyBinding().SetProperty(target, new ControlProperty { Property = targetProp.Name, Value = propValue?.ToString() });
                        continue;
                    }
                }
                catch (TargetParameterCountException e)
                {
                    //索引器
                }
            }

            return target;
        }
        /// <summary>
        /// 映射集合和字典
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="source"></param>
        /// <returns></returns>
        private T EnumerableClone<T>(object source) where T : class
        {
            Type itemType = null;
            // This is true when T is a closed Dictionary<,>, since its generic definition is
            // Dictionary<,> itself. A non-generic T makes GetGenericTypeDefinition throw, sending
            // Map to JSON.
            if (typeof(Dictionary<,>).IsAssignableFrom(typeof(T).GetGenericTypeDefinition()))
            {
                dynamic target = Activator.CreateInstance<T>();
                // Each item is a KeyValuePair handled through dynamic. Copied values are mapped to
                // T's value type argument.
                foreach (dynamic item in source as IEnumerable)
                {
                    // Keys and values are tested by their runtime types. A null Value is added as
                    // it is.
                    if (CanDirectCopy(item.Key.GetType()))
                    {
                        //Key为基础类型
                        if (item.Value == null || CanDirectCopy(item.Value.GetType()))
                            //Value为基础类型
                            target.Add(item.Key, item.Value);
                        else
                            //Value不为基础类型
                            target.Add(item.Key, (dynamic)GetType().GetMethod("Map").MakeGenericMethod(typeof(T).GetGenericArguments().Last()).Invoke(this, new object[] { item.Value }));
                    }
                    else
                    {
                        // A key that is not a value type or string is mapped to T's key type
                        // argument, so the new dictionary is keyed by copies. Add throws on equal
                        // keys, which sends Map to JSON.
                        dynamic val = GetType().GetMethod("Map").MakeGenericMethod(typeof(T).GetGenericArguments().First()).Invoke(this, new object[] { item.Key });
                        if (item.Value == null || CanDirectCopy(item.Value.GetType()))
                            target.Add(val, item.Value);
                        else
                        {
                            target.Add(val, (dynamic)GetType().GetMethod("Map").MakeGenericMethod(typeof(T).GetGenericArguments().Last()).Invoke(this, new object[] { item.Value }));
                        }
                    }
                }

                return (T)target;
            }
            // For a list, the first type argument is the item target type, for example Foo for
            // List<Foo>.
            itemType = typeof(T).GetGenericArguments()[0];
            if (AopProxy.IsProxyType(itemType))
                itemType = GetProxyType(itemType);
            // T must implement the non-generic IList, as List<T> does; otherwise the cast throws
            // and Map falls back to JSON.
            var targetList = (IList)Activator.CreateInstance<T>();
            foreach (var item in source as IEnumerable)
            {
                // Nulls, value-type items and strings are added as they are. For List<int>, every
                // item takes the second branch.
                if (null == item)
                    targetList.Add(null);
                else if (CanDirectCopy(item.GetType()))
                    targetList.Add(item);
                else
                {
                    var targetItem = GetType().GetMethod("Map").MakeGenericMethod(itemType).Invoke(this, new[] { item });
                    targetList.Add(targetItem);
                }
                   
            }
            return (T)targetList;
        }

        private bool CanDirectCopy(Type type)
        {
            // Enums and structs count as value types, so they are copied as a whole.
            return type.IsValueType || type == typeof(string);
        }

        /// <summary>
        /// These are filled on the first JSON fallback that finds the DLL. Only
        /// deserializeObjectMethod is tested, since both are set together.
        /// </summary>
        MethodInfo serializeObjectMethod;
        MethodInfo deserializeObjectMethod;

        /// <summary>The copies made so far by the outermost Map call on this thread, by their source.</summary>
        [ThreadStatic]
        private static ConditionalWeakTable<object, object> copies;
    }
    #endregion
}

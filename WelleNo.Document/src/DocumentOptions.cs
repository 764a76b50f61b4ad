/*
 * Holds the settings for one document operation: three callbacks plus a string-to-string
 * dictionary. The class acts as that dictionary itself by forwarding every IDictionary and
 * ICollection member to the inner Options instance. A static GlobalOptions instance serves as a
 * template. CreateByGlobal and Clone build new instances that share the callback delegates but get
 * their own copy of the entries, so editing a copy leaves the source untouched. Each new instance
 * starts with DocumentIgnoreAttributeEnabled set to "True", but the factory methods and Clone
 * replace that seeded dictionary with a copied one.
 */
using System;
using System.Collections.Generic;

namespace WelleNo.Document
{
    /// <summary>
    /// 文档选项
    /// </summary>
    public class DocumentOptions : System.Collections.Generic.IDictionary<string, string>, System.Collections.Generic.ICollection<KeyValuePair<string, string>>, System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, string>>, System.Collections.IEnumerable, System.ICloneable
    {
        /// <summary>
        /// 获取或设置文档处理一个对象后的操作
        /// </summary>
        public Action<object, DocumentProcessEventArgs> DocumentProcessed { get; set; }
        /// <summary>
        /// 获取或设置当存储时的操作
        /// </summary>
        public Action<object, DocumentProcessEventArgs> DocumentSaved { get; set; }
        /// <summary>
        /// 获取或设置错误时的操作
        /// </summary>
        public Action<object, DocumentProcessEventArgs> ErrorOccurred { get; set; }

        /// <summary>
        /// Shared by every caller in the process; null until assigned, for example by
        /// AddGlobalOptions.
        /// </summary>
        static DocumentOptions _globalOptions;

        /// <summary>
        /// 全局文档选项
        /// </summary>
        public static DocumentOptions GlobalOptions
        {
            get => _globalOptions;
            set => _globalOptions = value;
        }

        /// <summary>
        /// 获取或设置选项
        /// </summary>
        public IDictionary<string, string> Options { get; internal set; } = new Dictionary<string, string>();
        /// <summary>
        /// 创建文档选项实例
        /// </summary>
        public DocumentOptions()
        {
            // Seeded so a plain new instance reports the ignore-attribute filter as enabled;
            // CreateByGlobal loses this entry when GlobalOptions is null, because its initializer
            // swaps in an empty dictionary.
            Options["DocumentIgnoreAttributeEnabled"] = bool.TrueString;
        }

        /// <summary>
        /// 创建新的文档选项
        /// </summary>
        /// <param name="config">设置选项</param>
        /// <returns></returns>
        public static DocumentOptions CreateNew(Action<DocumentOptions> config)
        {
            var option = new DocumentOptions();
            // A null config throws here; otherwise the instance is returned exactly as the
            // callback left it.
            config(option);
            return option;
        }

        /// <summary>
        /// 使用全局选项做为初始化，不会覆盖全局选项
        /// </summary>
        /// <returns></returns>
        public static DocumentOptions CreateByGlobal()
        {
            return CreateByGlobal(op => { });
        }

        /// <summary>
        /// 使用全局选项做为初始化，不会覆盖全局选项
        /// </summary>
        /// <param name="config">设置局部选项</param>
        /// <returns></returns>
        public static DocumentOptions CreateByGlobal(Action<DocumentOptions> config)
        {
            // The object initializer runs after the constructor, so the seeded entry is
            // overwritten by a copy of the global entries, or by an empty dictionary when there is
            // no global instance. Delegates are copied by reference, so both instances invoke the
            // same handlers.
            var option = new DocumentOptions
            {
                DocumentProcessed = DocumentOptions.GlobalOptions?.DocumentProcessed,
                DocumentSaved = DocumentOptions.GlobalOptions?.DocumentSaved,
                ErrorOccurred = DocumentOptions.GlobalOptions?.ErrorOccurred,
                Options = new Dictionary<string, string>(DocumentOptions.GlobalOptions?.Options ?? new Dictionary<string, string>(0))
            };
            // Runs after the copy, so anything the callback sets overrides the global value only
            // in this instance.
            config(option);
            return option;
        }

        /// <summary>
        /// 返回一个循环访问集合的枚举数。
        /// </summary>
        /// <returns>
        /// 用于循环访问集合的 <see cref="T:System.Collections.Generic.IEnumerator`1"/>。
        /// </returns>
        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            return Options.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public ICollection<string> Keys => Options.Keys;

        public ICollection<string> Values => Options.Values;

        public int Count => Options.Count;

        public bool IsReadOnly => false;

        /// <summary>
        /// With the Dictionary instances this class creates, a missing key throws
        /// KeyNotFoundException, and keys compare case-sensitively. The setter overwrites, unlike
        /// Add, which throws on a duplicate key.
        /// </summary>
        public string this[string key] { get => Options[key]; set => Options[key] = value; }

        public bool ContainsKey(string key)
        {
            return Options.ContainsKey(key);
        }

        public void Add(string key, string value)
        {
            Options.Add(key, value);
        }

        public bool Remove(string key)
        {
            return Options.Remove(key);
        }

        public bool TryGetValue(string key, out string value)
        {
            return Options.TryGetValue(key, out value);
        }

        public void Add(KeyValuePair<string, string> item)
        {
            ((ICollection<KeyValuePair<string, string>>)Options).Add(item);
        }

        public void Clear()
        {
            Options.Clear();
        }

        public bool Contains(KeyValuePair<string, string> item)
        {
            return Options.Contains(item);
        }

        public void CopyTo(KeyValuePair<string, string>[] array, int arrayIndex)
        {
            Options.CopyTo(array, arrayIndex);
        }

        public bool Remove(KeyValuePair<string, string> item)
        {
            return ((ICollection<KeyValuePair<string, string>>)Options).Remove(item);
        }

        public object Clone()
        {
            // Same shallow copy as CreateByGlobal; the ?? covers Options having been set to null
            // through its internal setter.
            var option = new DocumentOptions
            {
                DocumentProcessed = DocumentProcessed,
                DocumentSaved = DocumentSaved,
                ErrorOccurred = ErrorOccurred,
                Options = new Dictionary<string, string>(Options ?? new Dictionary<string, string>(0))
            };
            return option;
        }
    }
}

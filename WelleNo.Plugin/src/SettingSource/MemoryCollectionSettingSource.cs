/*
 * Serves settings from an in-memory string dictionary supplied at construction. Load does nothing,
 * while TryGet reads and Set writes directly into that same dictionary object, so changes show up
 * for every other holder of it.
 */
using System.Collections.Generic;

namespace WelleNo.Plugin.SettingSource
{
    /// <summary>
    /// 启用此选项时，将从内存中加载键值对
    /// </summary>
    sealed class MemoryCollectionSettingSource : ISettingSource
    {
        /// <summary>
        /// 设置源
        /// </summary>
        public object Source
        {
            get;
            set;
        }

        public MemoryCollectionSettingSource(IDictionary<string, string> keyValuePairs)
        {
            // A null dictionary leaves Source null, which makes Set do nothing and TryGet return
            // false.
            if (keyValuePairs == null) return;
            this.Source = keyValuePairs;
        }

        /// <summary>
        /// 加载
        /// </summary>
        public void Load()
        {
        }

        /// <summary>
        /// 设置值
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public void Set(string key, string value)
        {
            // The indexer adds a missing key or overwrites an existing one.
            if (this.Source == null) return;
            (this.Source as IDictionary<string, string>)[key] = value;
        }

        /// <summary>
        /// 获取值
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool TryGet(string key, out string value)
        {
            value = null;
            if (this.Source == null) return false;
            return (this.Source as IDictionary<string, string>).TryGetValue(key, out value);
        }
    }
}

using System.Collections.Generic;

namespace WelleNo.Plugin
{
    /// <summary>
    /// 设置
    /// </summary>
    public interface ISetting
    {
        /// <summary>
        /// Indexer form of TryGet and Set.
        /// </summary>
        string this[string key] { get; set; }
        /// <summary>
        /// 设置源
        /// </summary>
        IList<ISettingSource> Sources { get; }
        /// <summary>
        /// Returns false when no source holds the key.
        /// </summary>
        bool TryGet(string key, out string value);
        /// <summary>
        /// 设置
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        void Set(string key,string value);
    }
}

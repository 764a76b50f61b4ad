/*
 * Serves settings from the application configuration's appSettings section. Load takes a snapshot
 * into a new NameValueCollection, and TryGet and Set work only on that snapshot, so Load must run
 * before either and Set never writes back to the configuration file.
 */
using System.Collections.Specialized;
using System.Configuration;
using System.Linq;
using WelleNo.Plugin.SettingSource;

namespace WelleNo.Plugin.SettingSource
{
    /// <summary>
    /// 默认情况下，从App.Config文件中加载
    /// </summary>
    sealed class WpfAppConfigurationSource : ISettingSource
    {
        public object Source
        {
            get;
            set;
        }

        /// <summary>
        /// 加载
        /// </summary>
        public void Load()
        {
            // Set changes only this copy, and calling Load again discards those changes.
            this.Source = new NameValueCollection(ConfigurationManager.AppSettings);
        }

        /// <summary>
        /// 设置值
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public void Set(string key, string value)
        {
            (this.Source as NameValueCollection)[key] = value;
        }

        /// <summary>
        /// 获取值
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool TryGet(string key, out string value)
        {
            NameValueCollection valuePairs = this.Source as NameValueCollection;
            // GetValues returns null for a missing key, making TryGet false; for a key with
            // several values only the first is returned.
            value = valuePairs.GetValues(key)?.FirstOrDefault();
            return value != null;
        }
    }

}

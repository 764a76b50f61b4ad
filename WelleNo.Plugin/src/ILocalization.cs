using System.Collections.Generic;
using System.Windows;

namespace WelleNo.Plugin
{
    /// <summary>
    /// 本地化
    /// </summary>
    public interface ILocalization
    {
        /// <summary>
        /// 语言
        /// </summary>
        IEnumerable<ResourceDictionary> Languages { get; }
        /// <summary>
        /// Raised after ChangeLocalization switches the current language.
        /// </summary>
        event System.EventHandler LanguageChanged;
        /// <summary>
        /// 当前语言名称
        /// </summary>
        string CurrentLanguageName { get; }
        /// <summary>
        /// 当前语言
        /// </summary>
        ResourceDictionary CurrentLanguage { get; }
        /// <summary>
        /// 获取字符串
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        string GetString(string key);
        /// <summary>
        /// 改变本地化语言
        /// </summary>
        /// <param name="langRes"></param>
        /// <returns></returns>
        bool ChangeLocalization(ResourceDictionary langRes);
    }
}

/*
 * Combines several setting sources into one view. Reads search the sources from the most recently
 * added backwards, so a later source overrides an earlier one with the same key, while writes go
 * to every source.
 */
using System.Collections.Generic;

namespace WelleNo.Plugin
{
    /// <summary>
    /// 程序配置集合，所有配置均通过一个一个项目存储。
    /// </summary>
    internal sealed class Setting : ISetting
    {
        /// <summary>
        /// 获取指定的配置
        /// </summary>
        /// <param name="key">配置key，区分大小写</param>
        /// <returns>配置文本</returns>
        public string this[string key]
        {
            get
            {
                // A missing key throws KeyNotFoundException; TryGet is the non-throwing path.
                return TryGet(key, out string value) ? value : throw new KeyNotFoundException(nameof(key));
            }
            set => this.Set(key, value);
        }

        /// <summary>
        /// 获取配置源集合
        /// </summary>
        public IList<ISettingSource> Sources { get; } = new List<ISettingSource>();

        /// <summary>
        /// 根据指定key，尝试（倒序的）获取value
        /// </summary>
        /// <param name="key">配置项目的key</param>
        /// <param name="value">获取到的配置</param>
        /// <returns>是否获取成功</returns>
        public bool TryGet(string key, out string value)
        {
            value = null;

            // 倒序
            for (int i = this.Sources.Count - 1; i > -1; i--)
            {
                // The first source that reports the key wins, even when the value it gives is
                // null.
                if (this.Sources[i].TryGet(key, out value))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 全部设置
        /// </summary>
        public void Set(string key, string value)
        {
            // Sources are written in order; if one throws, those after it are not updated.
            foreach (ISettingSource item in this.Sources)
            {
                item.Set(key, value);
            }
        }
    }
}

namespace WelleNo.Plugin
{
    /// <summary>
    /// 设置源
    /// </summary>
    public interface ISettingSource
    {
        /// <summary>
        /// 加载
        /// </summary>
        void Load();
        /// <summary>
        /// 源
        /// </summary>
        object Source { get; set; }
        /// <summary>
        /// 设置键值对
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        void Set(string key,string value);
        /// <summary>
        /// 尝试获取值
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        bool TryGet(string key,out string value);
    }
}

namespace WelleNo.Plugin
{
    /// <summary>
    /// 事件处理程序
    /// </summary>
    public interface IEventHandler
    {
        /// <summary>
        /// 设置事件
        /// </summary>
        /// <param name="control"></param>
        /// <param name="eventName"></param>
        /// <param name="handler"></param>
        /// <returns></returns>
        bool SetEvent(object control, string eventName, string handler);
    }
}

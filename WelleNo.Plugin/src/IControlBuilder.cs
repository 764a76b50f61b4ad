namespace WelleNo.Plugin
{
    /// <summary>
    /// 控件建造者
    /// </summary>
    public interface IControlBuilder
    {
        /// <summary>
        /// 能创建的控件类型
        /// </summary>
        string CanCreateControlType { get; }

        /// <summary>
        /// 创建控件
        /// </summary>
        /// <returns></returns>
        object CreateControl();

        /// <summary>
        /// 设置属性
        /// </summary>
        /// <param name="control"></param>
        /// <param name="propertyName"></param>
        /// <param name="propertyValue"></param>
        /// <returns></returns>
        bool SetProperty(object control, string propertyName, string propertyValue);
    }
}

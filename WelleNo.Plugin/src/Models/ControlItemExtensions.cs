namespace WelleNo.Plugin.Models
{
    using System;
    using System.Xml.Serialization;

    /// <summary>
    /// 控件项模型扩展 
    /// </summary>
    public static class ControlItemExtensions
    {
        /// <summary>
        /// 设置Id 
        /// </summary>
        /// <param name="item"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static TClass Id<TClass>(this TClass item, string value) where TClass : ControlItem
        {
            item.Id = value;
            return item;
        }

        /// <summary>
        /// 设置索引
        /// </summary>
        /// <param name="item"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static TClass Index<TClass>(this TClass item, int value) where TClass : ControlItem
        {
            item.Index = value;
            return item;
        }

        /// <summary>
        /// 设置是否可用
        /// </summary>
        /// <param name="item"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static TClass IsEnabled<TClass>(this TClass item, bool value) where TClass : ControlItem
        {
            item.IsEnabled = value;
            return item;
        }

        /// <summary>
        /// 设置是否可见
        /// </summary>
        /// <param name="item"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static TClass IsVisible<TClass>(this TClass item, bool value) where TClass : ControlItem
        {
            item.IsVisible = value;
            return item;
        }

        /// <summary>
        /// 设置Tag 
        /// </summary>
        /// <param name="item"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static TClass Tag<TClass>(this TClass item, object value) where TClass : ControlItem
        {
            item.Tag = value;
            return item;
        }

        /// <summary>
        /// 设置类型   
        /// </summary>
        /// <param name="item"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static TClass ControlType<TClass>(this TClass item, string value) where TClass : ControlItem
        {
            item.ControlType = value;
            return item;
        }

        /// <summary>
        /// 设置描述   
        /// </summary>
        /// <param name="item"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static TClass Description<TClass>(this TClass item, string value) where TClass : ControlItem
        {
            item.Description = value;
            return item;
        }

        /// <summary>
        /// 设置数据上下文  
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public static TClass DataContext<TClass, TDataContext>(this TClass item) where TClass : ControlItem
        {
            // Stores the full type name, for example "App.ViewModels.MainViewModel".
            item.DataContext = typeof(TDataContext).FullName;
            return item;
        }

        /// <summary>
        /// 设置数据上下文  
        /// </summary>
        /// <param name="item"></param>
        /// <param name="dataContextId">ViewItem.Id</param>
        /// <returns></returns> 
        public static TClass DataContext<TClass, TDataContext>(this TClass item, string dataContextId) where TClass : ControlItem
        {
            // Stores the id and the type name joined by '#'. For example, id "main" gives
            // "main#App.ViewModels.MainViewModel".
            item.DataContext = dataContextId + $"#{typeof(TDataContext).FullName}";
            return item;
        }

        /// <summary>
        /// 设置数据上下文  
        /// </summary>
        /// <param name="item"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static TClass DataContext<TClass>(this TClass item, string value) where TClass : ControlItem
        {
            item.DataContext = value;
            return item;
        }

        /// <summary>
        /// 添加事件  
        /// </summary>
        /// <param name="item"></param>
        /// <param name="eventName"></param>
        /// <param name="handler"></param>
        /// <returns></returns>
        public static TClass Event<TClass>(this TClass item, string eventName, string handler) where TClass : ControlItem
        {
            // Each call adds a new entry, so the same event name given twice is stored twice.
            item.ControlEvents.Add(new ControlEvent(eventName, handler));
            return item;
        }
    }
}

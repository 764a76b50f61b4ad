/*
 * Bindable pair of an event name and a handler name for a control definition, raising
 * PropertyChanged when either is set.
 */
using System.ComponentModel;

namespace WelleNo.Plugin.Models
{
    /// <summary>
    /// 绑定组件事件
    /// </summary>
    public class ControlEvent : INotifyPropertyChanged
    {
        private string cevent;
        private string handler;

        /// <summary>
        /// 构造函数
        /// </summary>
        public ControlEvent()
        {
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="cevent">事件名</param>
        /// <param name="handler">事件委托</param>
        public ControlEvent(string cevent, string handler)
        {
            // The fields are assigned directly, so construction raises no PropertyChanged.
            this.cevent = cevent;
            this.handler = handler;
        }

        #region 属性

        /// <summary>
        /// 事件名
        /// </summary>
        public string Event
        {
            get => cevent; set
            {
                cevent = value;
                // The notification fires on every set, even when the new value equals the old one.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Event)));
            }
        }

        /// <summary>
        /// 事件委托
        /// </summary>
        public string Handler
        {
            get => handler; set
            {
                handler = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Handler)));
            }
        }

        #endregion

        #region INotifyPropertyChanged接口

        /// <summary>
        /// Raised by both setters with the changed property's name.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}

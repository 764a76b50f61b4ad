/*
 * Bindable pair of a control property name and its value held as text, raising PropertyChanged
 * when either is set.
 */
using System.ComponentModel;

namespace WelleNo.Plugin.Models
{
    /// <summary>
    /// 组件的属性和值实体
    /// </summary>
    public class ControlProperty : INotifyPropertyChanged
    {
        private string property;
        private string value;

        /// <summary>
        /// 构造函数
        /// </summary>
        public ControlProperty()
        {
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="property">控件属性</param>
        /// <param name="value">控件属性值</param>
        public ControlProperty(string property, string value)
        {
            // The fields are assigned directly, so construction raises no PropertyChanged.
            this.property = property;
            this.value = value;
        }

        #region 属性

        /// <summary>
        /// 属性
        /// </summary>
        public string Property
        {
            get => property; set
            {
                property = value;
                // Notification fires on every set, even if the value is unchanged.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Property)));
            }
        }

        /// <summary>
        /// 属性值
        /// </summary>
        public string Value
        {
            // In the getter, value names the field. In the setter it is the implicit parameter,
            // which is why the field is written through this.value.
            get => value; set
            {
                this.value = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value)));
            }
        }

        #endregion

        #region INotifyPropertyChanged接口

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}

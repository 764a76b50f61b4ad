/*
 * Holds one field of a sampling-point card: the field name and its text value. Both setters notify
 * only when the value actually changes.
 */
using DevExpress.Mvvm;

namespace WelleNo.GaltaTec.Lib.Models
{
    /// <summary>
    /// 采样点卡片图层信息
    /// </summary>
    public class SamplingCardInfo : BindableBase
    {
        /// <summary>
        /// 字段名
        /// </summary>
        public string FeidName
        {
            get => this.feidName;
            set => SetProperty(ref feidName, value, () => RaisePropertiesChanged(nameof(FeidName)));
        }
        private string feidName;

        /// <summary>
        /// 字段值
        /// </summary>
        public string FeidValue
        {
            get => this.feidValue;
            set => SetProperty(ref feidValue, value, () => RaisePropertiesChanged(nameof(FeidValue)));
        }
        private string feidValue;
    }
}

/*
 * Holds one bindable row of a sample group: a check flag, the group name, its members and a sample
 * count. Each setter stores its value and notifies only when the value changes.
 */
using DevExpress.Mvvm;
using DevExpress.Xpf.Grid;

namespace WelleNo.GaltaTec.Lib.Models
{
    public class GroupSampleModel : BindableBase
    {
        public bool IsChecked 
        {
            get => isChecked;
            set => SetProperty(ref isChecked, value, () => RaisePropertyChanged(nameof(IsChecked)));
        }
        bool isChecked;

        /// <summary>
        /// 分组名
        /// </summary>
        public string Group
        {
            get => this.group;
            set => SetProperty(ref group, value, () => RaisePropertyChanged(nameof(Group)));
        }
        private string group;

        /// <summary>
        /// 分组成员
        /// </summary>
        public string Members
        {
            // Members is a single string, not a collection. SampleCount is set separately and is
            // never worked out from Members here.
            get => this.members;
            set => SetProperty(ref members, value, () => RaisePropertyChanged(nameof(Members)));
        }
        private string members;

        /// <summary>
        /// 野复点数量
        /// </summary>
        public int SampleCount
        {
            get => this.sampleCount;
            set => SetProperty(ref sampleCount, value, () => RaisePropertyChanged(nameof(SampleCount)));
        }
        private int sampleCount;
    }
}

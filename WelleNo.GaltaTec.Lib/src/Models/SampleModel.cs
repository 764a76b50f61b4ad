/*
 * Holds one quality-check task batch in a list that the user can tick. The constructor stores an
 * ILocalization. The Status setter needs that object to turn the status codes "0", "1" and "2"
 * into localized text. Status therefore holds display text, not the code, and reading it back does
 * not return the code that was set. Other setters go through SetProperty, but Status assigns its
 * field directly and always raises notification.
 */
using DevExpress.Mvvm;
using WelleNo.Plugin;
using System.Text;

namespace WelleNo.GaltaTec.Lib.Models
{
    /// <summary>
    /// 质检任务批次
    /// </summary>
    class SampleModel : BindableBase
    {
        /// <summary>
        /// 本地话配置
        /// </summary>
        public ILocalization Localization { get; }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="localization">本地化配置</param>
        public SampleModel(ILocalization localization)
        {
            // Status uses Localization, and the constructor is the only place it is set. The value
            // passed in must therefore be usable before Status is first assigned.
            Localization = localization;
        }

        /// <summary>
        /// 选中状态
        /// </summary>
        public bool IsChecked
        {
            get => this.isChecked;
            set => SetProperty(ref isChecked, value, () => RaisePropertiesChanged(nameof(IsChecked)));
        }
        private bool isChecked;

        /// <summary>
        /// Id
        /// </summary>
        public long Id
        {
            get => this.id;
            set => SetProperty(ref id, value, () => RaisePropertiesChanged(nameof(Id)));
        }
        private long id;

        /// <summary>
        /// 任务批次编号
        /// </summary>
        public string SampleId
        {
            get => this.sampleId;
            set => SetProperty(ref sampleId, value, () => RaisePropertiesChanged(nameof(SampleId)));
        }
        private string sampleId;

        /// <summary>
        /// 状态
        /// </summary>
        public string Status
        {
            get => this.status;
            set 
            {
                // For example, "1" stores GetString("ProcessingString"). Any other value,
                // including null or text read back from the getter, matches no case and leaves the
                // old status in place.
                switch (value)
                {
                    case "0":
                        status = Localization.GetString("UnProcessedString");
                        break;
                    case "1":
                        status = Localization.GetString("ProcessingString");
                            break;
                    case "2":
                        status = Localization.GetString("ProcessedString");
                        break;
                }
                // Notification is raised on every assignment, even when no case matched and
                // nothing changed.
                RaisePropertiesChanged(nameof(Status));
            }
        }
        private  string status;
    }
}

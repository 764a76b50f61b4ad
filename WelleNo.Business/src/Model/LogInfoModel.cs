/*
 * Wraps a SysLoginfo entity for binding; the implicit conversion lets a SysLoginfo be used
 * directly wherever a LogInfoModel is expected.
 */
using DevExpress.Mvvm;
using WelleNo.DbModels;

namespace WelleNo.Business.Model
{
    public class LogInfoModel:BindableBase
    {
        private SysLoginfo _loginfo;
        public SysLoginfo Loginfo
        {
            get
            {
                // The getter never returns null: after null is assigned, the next read creates and
                // keeps a new empty SysLoginfo without raising a notification.
                if (_loginfo == null) _loginfo = new SysLoginfo();
                return _loginfo;
            }
            set
            {
                SetProperty(ref _loginfo, value, "Loginfo", () => RaisePropertiesChanged(nameof(Loginfo)));
            }
        }

        public static implicit operator LogInfoModel(SysLoginfo info)
        {
            return new LogInfoModel() { Loginfo = info };
        }
    }
}

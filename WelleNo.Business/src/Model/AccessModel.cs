/*
 * Holds the path, user password and default flag of a file-based data source as bindable
 * properties. Each setter stores the value and then raises a change notification with no equality
 * check, so bound views are told of every assignment, even one that repeats the current value.
 */
using DevExpress.Mvvm;
using System.ComponentModel;

namespace WelleNo.Business.Model
{
    public class AccessModel:BindableBase
    {
        private bool _isDefault;
        private string _path;
        private string _userPwd;

        [Description("文件路径")]
        public string Path
        {
            get => _path;
            set
            {
                _path = value;
                RaisePropertiesChanged(nameof(Path));
            }
        }

        [Description("用户密码")]
        public string UserPwd
        {
            get => _userPwd;
            set
            {
                _userPwd = value;
                RaisePropertiesChanged(nameof(UserPwd));
            }
        }

        [Description("是否为默认数据源")]
        public bool IsDefault
        {
            get => _isDefault;
            set
            {
                _isDefault = value;
                RaisePropertiesChanged(nameof(IsDefault));
            }
        }
    }
}

/*
 * Bindable settings for a file-based data source: path, user name, password and a default flag,
 * with Chinese display labels held in the Description attributes. Each setter stores the value and
 * then notifies, even when the new value equals the old one. No property validates its input, so
 * empty paths or credentials are kept as given.
 */
using System.ComponentModel;
using DevExpress.Mvvm;

namespace WelleNo.Business.Model
{
    public class MDBModel:BindableBase
    {
        /// <summary>
        /// The default flag starts false; each instance holds its own flag, and this class does not
        /// clear the flag on any other model.
        /// </summary>
        private bool _isDefault;
        private string _path;
        private string _userName;
        private string _userPwd;
        /// <summary>文件路径</summary>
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

        /// <summary>用户名</summary>
        [Description("用户名")]
        public string UserName
        {
            get => _userName;
            set
            {
                _userName = value;
                RaisePropertiesChanged(nameof(UserName));
            }
        }

        /// <summary>用户密码</summary>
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

        /// <summary>是否为默认数据源</summary>
        [Description("是否为默认数据源")]
        public bool IsDefault
        {
            get => _isDefault;
            set
            {
                // Notification fires unconditionally, so assigning the same flag again still
                // refreshes any bindings.
                _isDefault = value;
                RaisePropertiesChanged(nameof(IsDefault));
            }
        }
    }
}

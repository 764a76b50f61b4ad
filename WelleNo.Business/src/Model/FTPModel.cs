/*
 * Holds the server address, folder, user name, password and default flag of an FTP data source as
 * bindable properties. Every setter assigns and then raises a change notification unconditionally,
 * so repeating the current value still notifies bound views.
 */
using DevExpress.Mvvm;
using System.ComponentModel;

namespace WelleNo.Business.Model
{
    public class FTPModel:BindableBase
    {
        private string _folder;
        private bool _isDefault;
        /// <summary>
        /// Server is labelled as the server IP by its attribute, but the setter accepts any string
        /// without checking its form.
        /// </summary>
        private string _server;
        private string _userName;
        private string _userPwd;

        [Description("服务器IP")]
        public string Server
        {
            get => _server;
            set
            {
                _server = value;
                RaisePropertiesChanged(nameof(Server));
            }
        }

        [Description("文件夹名")]
        public string Folder
        {
            get => _folder;
            set
            {
                _folder = value;
                RaisePropertiesChanged(nameof(Folder));
            }
        }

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

        [Description("密 码")]
        public string UserPwd
        {
            get => _userPwd;
            set
            {
                _userPwd = value;
                RaisePropertiesChanged(nameof(UserPwd));
            }
        }

        /// <summary>
        /// Shares its Description text with AccessModel.IsDefault, so both kinds of source show the
        /// default flag under the same label.
        /// </summary>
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

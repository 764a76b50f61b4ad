/*
 * Holds the settings for a shared-folder data source: server address, folder name, user name,
 * password and a default-source flag. Each is a bindable property labelled through its Description
 * attribute.
 */
using DevExpress.Mvvm;
using System.ComponentModel;

namespace WelleNo.Business.Model
{
    public class SharedFoldersModel : BindableBase
    {

        [Description("服务器IP")]
        public string Server
        {
            get
            {
                return _server;
            }
            set
            {
                // The setters assign and notify unconditionally, so even an unchanged value raises
                // a change event.
                _server = value;
                RaisePropertiesChanged(nameof(Server));
            }
        }
        [Description("文件夹名称")]
        public string Folder
        {
            get
            {
                return _folder;
            }
            set
            {
                _folder = value;
                RaisePropertiesChanged(nameof(Folder));
            }
        }
        [Description("用户名")]
        public string UserName
        {
            get
            {
                return _userName;
            }
            set
            {
                _userName = value;
                RaisePropertiesChanged(nameof(UserName));
            }
        }
        [Description("密 码")]
        public string UserPwd
        {
            get
            {
                return _userPwd;
            }
            set
            {
                _userPwd = value;
                RaisePropertiesChanged(nameof(UserPwd));
            }
        }
        /// <summary>
        /// The flag is only stored here; nothing in this class stops other sources from also being
        /// marked as default.
        /// </summary>
        [Description("是否为默认数据源")]
        public bool IsDefault
        {
            get
            {
                return _isDefault;
            }
            set
            {
                _isDefault = value;
                RaisePropertiesChanged(nameof(IsDefault));
            }
        }


        /// <summary>
        /// No field has an initializer, so the strings start null and IsDefault starts false until
        /// set.
        /// </summary>
        private string _server;
        private string _folder;
        private string _userName;
        private string _userPwd;
        private bool _isDefault;


    }
}

/*
 * Holds the settings for a SQLite file data source as bindable properties: the file path, a
 * password and a default-source flag. Each property carries its display label in a Description
 * attribute.
 */
using WelleNo.Utility.Common;
using DevExpress.Mvvm;
using System.ComponentModel;  

namespace WelleNo.Business.Model
{
    public class SQLiteModel : BindableBase
    {

        [Description("文件路径")]
        public string Path
        {
            get
            {
                return _path;
            }
            set
            {
                // Each setter stores and notifies without comparing, so assigning the same value
                // again still raises a change event.
                _path = value;
                RaisePropertiesChanged(nameof(Path));
            }
        }
        [Description("用户密码")]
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

        private string _path;
        private string _userPwd;
        private bool _isDefault;

    }
}

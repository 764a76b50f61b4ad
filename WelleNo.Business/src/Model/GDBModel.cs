/*
 * Bindable settings for a file-based data source: path, user name, password and a default flag.
 * Each setter stores the value and raises a change notification on every assignment, with no
 * equality check or validation. The Description attributes carry the Chinese display labels.
 */
using System.ComponentModel;
using DevExpress.Mvvm;

namespace WelleNo.Business.Model
{
    public class GDBModel:BindableBase
    {
        private bool _isDefault;
        private string _path;
        private string _userName;
        private string _userPwd;
        /// <summary>文件路径</summary>
        [Description("文件路径")]
        public string Path { get => _path;
            set { _path = value; RaisePropertiesChanged(nameof(Path)); } }

        /// <summary>用户名</summary>
        [Description("用户名")]
        public string UserName { get => _userName;
            set { _userName = value; RaisePropertiesChanged(nameof(UserName)); } }

        /// <summary>用户密码</summary>
        [Description("用户密码")]
        public string UserPwd { get => _userPwd; 
            set { _userPwd = value; RaisePropertiesChanged(nameof(UserPwd)); } }

        /// <summary>是否为默认数据源</summary>
        [Description("是否为默认数据源")]
        public bool IsDefault { get => _isDefault;
            set { _isDefault = value; RaisePropertiesChanged(nameof(IsDefault)); } }
    }
}

/*
 * Bindable settings for an Oracle data source, plus a default flag, like OracleModel, but with the
 * shorter property names Server, Port, Sid, UserName and UserPwd. Binding paths written for
 * OracleModel therefore do not match this class. The port starts at 1521, the standard Oracle
 * listener port. Every setter stores the value and notifies, even when the value is unchanged, and
 * nothing validates input.
 */
using System.ComponentModel;
using DevExpress.Mvvm;

namespace WelleNo.Business.Model
{
    public class OracleSdeModel : BindableBase
    {

        /// <summary>
        /// The port is kept as a string, so any text, including text that is not a number, replaces
        /// this default.
        /// </summary>
        private string _port = "1521";
        /// <summary>
        /// Starts false; the flag belongs only to this instance, and no other model is updated when
        /// it changes.
        /// </summary>
        private bool _isDefault;
        private string _server;
        private string _sid;
        private string _userName;
        private string _userPwd;

        /// <summary>服务器IP</summary>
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

        /// <summary>端口</summary>
        [Description("端口")]
        public string Port
        {
            get => _port;
            set
            {
                _port = value;
                RaisePropertiesChanged(nameof(Port));
            }
        }

        /// <summary>实例名</summary>
        [Description("实例名")]
        public string Sid
        {
            get => _sid;
            set
            {
                _sid = value;
                RaisePropertiesChanged(nameof(Sid));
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
                _isDefault = value;
                RaisePropertiesChanged(nameof(IsDefault));
            }
        }
    }
}

/*
 * Bindable settings for a PostGIS data source, plus a default flag, with Chinese labels in the
 * Description attributes. It uses the property names Server, Port, DbName, UserName and UserPwd,
 * so binding paths differ from those of PostgreSqlModel, which uses the Db* names. The port starts
 * at 5432, the standard PostgreSQL port. Every setter stores the value and notifies on each
 * assignment, with no validation or equality check.
 */
using System.ComponentModel;
using DevExpress.Mvvm;

namespace WelleNo.Business.Model
{
    public class PostGISModel : BindableBase
    {

        private string _dbName;
        /// <summary>
        /// This default holds until another port is entered; as a string, it accepts any text.
        /// </summary>
        private string _port = "5432";
        /// <summary>
        /// Starts false; each instance keeps its own flag, and this class does not clear the flag
        /// on other data source models.
        /// </summary>
        private bool _isDefault;
        private string _server;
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

        /// <summary>端 口</summary>
        [Description("端 口")]
        public string Port
        {
            get => _port;
            set
            {
                _port = value;
                RaisePropertiesChanged(nameof(Port));
            }
        }

        /// <summary>数据库名</summary>
        [Description("数据库名")]
        public string DbName
        {
            get => _dbName;
            set
            {
                _dbName = value;
                RaisePropertiesChanged(nameof(DbName));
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

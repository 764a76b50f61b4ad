/*
 * Holds the settings for an SDE spatial database on SQL Server: server, port, service name,
 * database name, user name, password and a default-source flag. Every property is bindable and
 * labelled by its Description attribute. Each setter stores the value and notifies without
 * checking whether it changed.
 */
using DevExpress.Mvvm;
using System.ComponentModel;  

namespace WelleNo.Business.Model
{
    public class SqlServerSdeModel : BindableBase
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
                _server = value;
                RaisePropertiesChanged(nameof(Server));
            }
        }

        /// <summary>
        /// Defaults to "1433" as text. A port entered later is stored exactly as given, with no
        /// numeric or range check.
        /// </summary>
        private string _port = "1433";
        [Description("端 口")]
        public string Port
        {
            get
            {
                return _port;
            }
            set
            {
                _port = value;
                RaisePropertiesChanged(nameof(Port));
            }
        }
        /// <summary>
        /// Service and DbName are independent fields; setting either one leaves the other
        /// untouched, so both must be filled separately.
        /// </summary>
        [Description("服务名")]
        public string Service
        {
            get
            {
                return _service;
            }
            set
            {
                _service = value;
                RaisePropertiesChanged(nameof(Service));
            }
        }

        [Description("数据库名")]
        public string DbName
        {
            get
            {
                return _dbName;
            }
            set
            {
                _dbName = value;
                RaisePropertiesChanged(nameof(DbName));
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


        /// <summary>
        /// Apart from the port, every field starts as null or false.
        /// </summary>
        private string _server;
        private string _service;
        private string _dbName;
        private string _userName;
        private string _userPwd;
        private bool _isDefault;

    }
}

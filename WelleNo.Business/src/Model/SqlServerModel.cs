/*
 * Holds the connection settings for a SQL Server data source as bindable properties labelled by
 * their Description attributes: server, port, database name, user, password and a default-source
 * flag. The setters store and notify without comparing against the old value.
 */
using DevExpress.Mvvm;
using System.ComponentModel;  

namespace WelleNo.Business.Model
{
    public class SqlServerModel : BindableBase
    {

        [Description("服务器IP")]
        public string DbServer
        {
            get
            {
                return _dbServer;
            }
            set
            {
                _dbServer = value;
                RaisePropertiesChanged(nameof(DbServer));
            }
        }

        /// <summary>
        /// The port starts as "1433", the usual SQL Server port. It is kept as text, so nothing
        /// here checks that a new value is numeric or lies in the 1–65535 range.
        /// </summary>
        private string _dbPort = "1433";
        [Description("端 口")]
        public string DbPort
        {
            get
            {
                return _dbPort;
            }
            set
            {
                _dbPort = value;
                RaisePropertiesChanged(nameof(DbPort));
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
        public string DbUser
        {
            get
            {
                return _dbUser;
            }
            set
            {
                _dbUser = value;
                RaisePropertiesChanged(nameof(DbUser));
            }
        }
        [Description("密 码")]
        public string DbPwd
        {
            get
            {
                return _dbPwd;
            }
            set
            {
                _dbPwd = value;
                RaisePropertiesChanged(nameof(DbPwd));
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
        /// These fields have no initializers, so the other strings start null and IsDefault starts
        /// false until the view or a caller sets them.
        /// </summary>
        private string _dbServer;
        private string _dbName;
        private string _dbUser;
        private string _dbPwd;
        private bool _isDefault;

    }
}

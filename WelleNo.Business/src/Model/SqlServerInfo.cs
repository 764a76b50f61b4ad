/*
 * Bindable SQL Server connection fields (server, database name, user and password) are all kept as
 * strings, and DbType is fixed to DBMSType.SqlServer. There is no port property, so any port would
 * have to be carried inside DbServer. Every assignment raises a notification, whether or not the
 * value changed.
 */
using DevExpress.Mvvm;
using PWMIS.Common;

namespace WelleNo.Business.Model
{
    public class SqlServerInfo:BindableBase
    {
        private string _dbName;
        private string _dbPwd;
        private string _dbServer;
        private string _dbUser;
        /// <summary>
        /// Expression-bodied and read-only, so this type always reports SqlServer.
        /// </summary>
        public DBMSType DbType => DBMSType.SqlServer;

        public string DbServer
        {
            get => _dbServer;
            set
            {
                _dbServer = value;
                RaisePropertiesChanged(nameof(DbServer));
            }
        }

        public string DbName
        {
            get => _dbName;
            set
            {
                _dbName = value;
                RaisePropertiesChanged(nameof(DbName));
            }
        }

        public string DbUser
        {
            get => _dbUser;
            set
            {
                _dbUser = value;
                RaisePropertiesChanged(nameof(DbUser));
            }
        }

        public string DbPwd
        {
            get => _dbPwd;
            set
            {
                _dbPwd = value;
                RaisePropertiesChanged(nameof(DbPwd));
            }
        }
    }
}

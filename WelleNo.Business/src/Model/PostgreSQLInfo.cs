/*
 * Bindable PostgreSQL connection fields (server, port, database name, user and password) are all
 * strings, and DbType is fixed to DBMSType.PostgreSQL. Every assignment raises a notification,
 * even when the value is unchanged. No field has a default, so the port is null until set, whereas
 * PostgreSqlModel starts at 5432.
 */
using DevExpress.Mvvm;
using PWMIS.Common;

namespace WelleNo.Business.Model
{
    public class PostgreSQLInfo:BindableBase
    {

        private string _dbName;
        /// <summary>
        /// The port is kept as text; nothing here checks that it is numeric or within range.
        /// </summary>
        private string _dbPort;
        private string _dbPwd;
        private string _dbServer;
        private string _dbUser;

        /// <summary>
        /// Expression-bodied and read-only, so this type always reports PostgreSQL and needs no
        /// backing field.
        /// </summary>
        public DBMSType DbType => DBMSType.PostgreSQL;

        public string DbServer
        {
            get => _dbServer;
            set
            {
                _dbServer = value;
                RaisePropertiesChanged(nameof(DbServer));
            }
        }

        public string DbPort
        {
            get => _dbPort;
            set
            {
                _dbPort = value;
                RaisePropertiesChanged(nameof(DbPort));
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

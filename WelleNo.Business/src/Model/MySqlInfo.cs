/*
 * Bindable MySQL connection fields (server, port, database name, user and password) are all kept
 * as strings, and DbType is fixed to DBMSType.MySql. Every assignment raises a notification,
 * whether or not the value changed. No field has a default value, so the port stays null until it
 * is set, unlike in MySqlModel.
 */
using DevExpress.Mvvm;
using PWMIS.Common;

namespace WelleNo.Business.Model
{
    public class MySqlInfo:BindableBase
    {

        private string _dbName;
        /// <summary>
        /// The port is stored as text, and nothing in this class checks that it is numeric or
        /// within range.
        /// </summary>
        private string _dbPort;
        private string _dbPwd;
        private string _dbServer;
        private string _dbUser;

        /// <summary>
        /// Expression-bodied, so DbType is read-only, needs no backing field, and always reports
        /// MySql.
        /// </summary>
        public DBMSType DbType => DBMSType.MySql;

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

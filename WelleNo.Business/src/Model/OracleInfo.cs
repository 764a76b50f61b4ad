/*
 * Bindable Oracle connection fields (server, port, DbSid, user and password) are held as strings,
 * and DbType is fixed to DBMSType.Oracle. Every assignment raises a notification, even for an
 * unchanged value. No field has a default, so the port is null until set, whereas OracleModel
 * starts at 1521.
 */
using DevExpress.Mvvm;
using PWMIS.Common;

namespace WelleNo.Business.Model
{
    public class OracleInfo:BindableBase
    {

        /// <summary>
        /// The port is kept as text; nothing here checks that it is numeric.
        /// </summary>
        private string _dbPort;
        private string _dbPwd;
        private string _dbServer;
        private string _dbSid;
        private string _dbUser;

        /// <summary>
        /// Expression-bodied and read-only, so this type always reports Oracle and needs no backing
        /// field.
        /// </summary>
        public DBMSType DbType => DBMSType.Oracle;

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

        public string DbSid
        {
            get => _dbSid;
            set
            {
                _dbSid = value;
                RaisePropertiesChanged(nameof(DbSid));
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

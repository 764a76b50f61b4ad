using System.ComponentModel;
using DevExpress.Mvvm;

namespace WelleNo.Business.Model
{
    /// <summary>
    /// Bindable settings for a PostgreSQL data source, plus a default flag, using the same Db*
    /// property names as PostgreSQLInfo but with no DbType. The port starts at 5432, the standard
    /// PostgreSQL port. Chinese display labels are held in the Description attributes. Each setter
    /// stores the value and notifies on every assignment, with no validation or equality check.
    /// </summary>
    public class PostgreSqlModel : BindableBase
    {

        private string _dbName;
        /// <summary>
        /// This default applies until the user enters another port; as a string, it accepts text
        /// that is not a number as well.
        /// </summary>
        private string _dbPort = "5432";
        private string _dbPwd;
        private string _dbServer;
        private string _dbUser;
        /// <summary>
        /// Starts false; each instance holds its own flag, and nothing in this class keeps only one
        /// data source marked as default.
        /// </summary>
        private bool _isDefault;

        /// <summary>服务器IP</summary>
        [Description("服务器IP")]
        public string DbServer
        {
            get => _dbServer;
            set
            {
                _dbServer = value;
                RaisePropertiesChanged(nameof(DbServer));
            }
        }

        /// <summary>端 口</summary>
        [Description("端 口")]
        public string DbPort
        {
            get => _dbPort;
            set
            {
                _dbPort = value;
                RaisePropertiesChanged(nameof(DbPort));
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
        public string DbUser
        {
            get => _dbUser;
            set
            {
                _dbUser = value;
                RaisePropertiesChanged(nameof(DbUser));
            }
        }

        /// <summary>密 码</summary>
        [Description("密 码")]
        public string DbPwd
        {
            get => _dbPwd;
            set
            {
                _dbPwd = value;
                RaisePropertiesChanged(nameof(DbPwd));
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

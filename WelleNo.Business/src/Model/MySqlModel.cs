/*
 * Bindable settings for a MySQL data source, plus a default flag, with the Chinese labels held in
 * the Description attributes. Unlike MySqlInfo, this model carries no DbType, and its port starts
 * at the standard MySQL port 3306 rather than null. Each setter stores the value and then notifies
 * on every assignment, with no validation or equality check.
 */
using System.ComponentModel;
using DevExpress.Mvvm;

namespace WelleNo.Business.Model
{
    public class MySqlModel : BindableBase
    {

        private string _dbName;
        /// <summary>
        /// This default applies until another port is entered; because the port is kept as a
        /// string, any text is accepted, including text that is not a number.
        /// </summary>
        private string _dbPort = "3306";
        private string _dbPwd;
        private string _dbServer;
        private string _dbUser;
        /// <summary>
        /// Starts false; each instance keeps its own flag, and nothing in this class clears the
        /// flag on other data source models.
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

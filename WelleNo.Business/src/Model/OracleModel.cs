/*
 * Bindable settings for an Oracle data source, plus a default flag, with Chinese labels in the
 * Description attributes; DbSid is labelled there as the instance name. The port starts at 1521,
 * the standard Oracle listener port, and the model carries no DbType, unlike OracleInfo. Each
 * setter stores the value and notifies on every assignment, without validation.
 */
using System.ComponentModel;
using DevExpress.Mvvm;

namespace WelleNo.Business.Model
{
    public class OracleModel:BindableBase
    {
      
        /// <summary>
        /// This default holds until the user enters another port; as a string, it accepts any text.
        /// </summary>
        private string _dbPort = "1521";
        private string _dbPwd;
        private string _dbServer;
        private string _dbSid;
        private string _dbUser;
        /// <summary>
        /// Starts false; each instance keeps its own flag, and this class does nothing to keep only
        /// one data source marked as default.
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

        /// <summary>实例名</summary>
        [Description("实例名")]
        public string DbSid
        {
            get => _dbSid;
            set
            {
                _dbSid = value;
                RaisePropertiesChanged(nameof(DbSid));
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

/*
 * Holds the file path and password for a SQLite connection as bindable properties. DbType is fixed
 * to DBMSType.SQLite, and each setter raises a notification even when the value is unchanged.
 */
using DevExpress.Mvvm;
using PWMIS.Common;

namespace WelleNo.Business.Model
{
    public class SQLiteInfo:BindableBase
    {
        private string _dbPath;
        private string _dbPwd;
        public DBMSType DbType => DBMSType.SQLite;

        public string DbPath
        {
            get => _dbPath;
            set
            {
                _dbPath = value;
                RaisePropertiesChanged(nameof(DbPath));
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

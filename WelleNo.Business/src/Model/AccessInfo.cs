/*
 * Holds the file path and password for an Access connection as bindable properties. DbType is
 * fixed to DBMSType.Access, and each setter raises a change notification even when the value is
 * unchanged.
 */
using DevExpress.Mvvm;
using PWMIS.Common;

namespace WelleNo.Business.Model
{
    public class AccessInfo:BindableBase
    {
        private string _dbPath;
        private string _dbPwd;
        public DBMSType DbType => DBMSType.Access;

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

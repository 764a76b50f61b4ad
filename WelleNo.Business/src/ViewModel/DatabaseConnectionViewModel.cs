/*
 * Edits, tests and saves the database connection settings kept encrypted in
 * Configs\DBConnectInfo.txt under the application root. The constructor decrypts and deserializes
 * the file into ConnectInfo and copies its fields into the per-engine info object that matches
 * DbType. The view edits those objects, and GetConnectInfo later rebuilds a flat DbConnectInfo
 * from whichever one matches the current ConnectInfo.DbType. Testing opens a connection built from
 * that result, while saving makes it DbHelper's active settings and rewrites the file. Save and
 * cancel both end by sending true under the DatabaseConnection messenger token.
 */
using DevExpress.Mvvm;
using DevExpress.Mvvm.UI;
using Newtonsoft.Json;
using PWMIS.Common;
using PWMIS.DataProvider.Data;
using WelleNo.Business.Model;
using WelleNo.Plugin;
using WelleNo.Utility.Common;
using WelleNo.Utility.Db;
using System;
using System.IO;
using System.Windows.Input;

namespace WelleNo.Business.ViewModel
{
    public class DatabaseConnectionViewModel : ViewModelBase
    {
        /// <summary>
        /// Holds the selected engine in DbType plus the flat fields last read from the file; only
        /// DbType is consulted when settings are gathered again.
        /// </summary>
        private DbConnectInfo _connectInfo = new DbConnectInfo();
        /// <summary>
        /// There is one editable object per engine, so switching DbType in the view keeps each
        /// engine's entries separate; only the one matching DbType is read back.
        /// </summary>
        private PostgreSQLInfo _postgreSQLInfo = new PostgreSQLInfo();
        private SQLiteInfo _sqlLiteInfo = new SQLiteInfo();
        private MySqlInfo _mySqlInfo = new MySqlInfo();
        private OracleInfo _oracleInfo = new OracleInfo();
        private SqlServerInfo _sqlServerInfo = new SqlServerInfo();
        private AccessInfo _accessInfo = new AccessInfo();

        public DatabaseConnectionViewModel()
        {
            var strFileName = Path.Combine(PathHelper.GetCurrentRootPath(), @"Configs\DBConnectInfo.txt");

            // A missing or empty file leaves every per-engine object at its defaults and
            // preselects PostgreSQL.
            if (!File.Exists(strFileName) || string.IsNullOrEmpty(File.ReadAllText(strFileName)))
            {
                ConnectInfo.DbType = DBMSType.PostgreSQL;
                return;
            }

            var infosZipJson = File.ReadAllText(strFileName);
            // The file holds the encrypted form written by SaveEvent, so it is decrypted with the
            // matching SecurityHelper call before JSON parsing.
            var connectInfo = JsonConvert.DeserializeObject<DbConnectInfo>(SecurityHelper.SDecryptString(infosZipJson));
            ConnectInfo = connectInfo;
            // The fields copied depend on the engine. PostgreSQL and MySQL take server, port,
            // name, user and password; Oracle takes a SID instead of a name; SQL Server has no
            // port; SQLite and Access take only a path and a password.
            switch (ConnectInfo.DbType)
            {
                case DBMSType.PostgreSQL:
                    PostgreSQLInfo.DbServer = ConnectInfo.DbServer;
                    PostgreSQLInfo.DbPort = ConnectInfo.DbPort;
                    PostgreSQLInfo.DbName = ConnectInfo.DbName;
                    PostgreSQLInfo.DbUser = ConnectInfo.DbUser;
                    PostgreSQLInfo.DbPwd = ConnectInfo.DbPwd;
                    break;
                case DBMSType.SQLite:
                    SqliteInfo.DbPath = ConnectInfo.DbPath;
                    SqliteInfo.DbPwd = ConnectInfo.DbPwd;
                    break;
                case DBMSType.MySql:
                    MySqlInfo.DbServer = ConnectInfo.DbServer;
                    MySqlInfo.DbPort = ConnectInfo.DbPort;
                    MySqlInfo.DbName = ConnectInfo.DbName;
                    MySqlInfo.DbUser = ConnectInfo.DbUser;
                    MySqlInfo.DbPwd = ConnectInfo.DbPwd;
                    break;
                case DBMSType.Oracle:
                    OracleInfo.DbServer = ConnectInfo.DbServer;
                    OracleInfo.DbPort = ConnectInfo.DbPort;
                    OracleInfo.DbSid = ConnectInfo.DbSid;
                    OracleInfo.DbUser = ConnectInfo.DbUser;
                    OracleInfo.DbPwd = ConnectInfo.DbPwd;
                    break;
                case DBMSType.SqlServer:
                    SqlServerInfo.DbServer = ConnectInfo.DbServer;
                    SqlServerInfo.DbName = ConnectInfo.DbName;
                    SqlServerInfo.DbUser = ConnectInfo.DbUser;
                    SqlServerInfo.DbPwd = ConnectInfo.DbPwd;
                    break;
                case DBMSType.Access:
                    AccessInfo.DbPath = ConnectInfo.DbPath;
                    AccessInfo.DbPwd = ConnectInfo.DbPwd;
                    break;
            }
        }

        /// <summary>
        /// The setter raises change notification for the whole object, so the view rebinds when the
        /// file's settings replace the default instance.
        /// </summary>
        public DbConnectInfo ConnectInfo
        {
            get => _connectInfo;
            set
            {
                _connectInfo = value;
                RaisePropertiesChanged(nameof(ConnectInfo));
            }
        }

        public PostgreSQLInfo PostgreSQLInfo
        {
            get => _postgreSQLInfo;
            set
            {
                _postgreSQLInfo = value;
                RaisePropertiesChanged(nameof(PostgreSQLInfo));
            }
        }

        public SQLiteInfo SqliteInfo
        {
            get => _sqlLiteInfo;
            set
            {
                _sqlLiteInfo = value;
                RaisePropertiesChanged(nameof(SqliteInfo));
            }
        }

        public MySqlInfo MySqlInfo
        {
            get => _mySqlInfo;
            set
            {
                _mySqlInfo = value;
                RaisePropertiesChanged(nameof(MySqlInfo));
            }
        }

        public OracleInfo OracleInfo
        {
            get => _oracleInfo;
            set
            {
                _oracleInfo = value;
                RaisePropertiesChanged(nameof(OracleInfo));
            }
        }

        public SqlServerInfo SqlServerInfo
        {
            get => _sqlServerInfo;
            set
            {
                _sqlServerInfo = value;
                RaisePropertiesChanged(nameof(SqlServerInfo));
            }
        }

        public AccessInfo AccessInfo
        {
            get => _accessInfo;
            set
            {
                _accessInfo = value;
                RaisePropertiesChanged(nameof(AccessInfo));
            }
        }

        /// <summary>
        /// Each read of these properties wraps its handler in a new DelegateCommand.
        /// </summary>
        public ICommand SQLitePathCommand => new DelegateCommand(SQLitePathEvent);
        public ICommand AccessPathCommand => new DelegateCommand(AccessPathEvent);
        public ICommand TestConnectCommand => new DelegateCommand(TestConnectEvent);
        public ICommand SaveCommand => new DelegateCommand(SaveEvent);
        public ICommand CancelCommand => new DelegateCommand(CancelEvent);

        /// <summary>
        /// Opens a file picker for .db or .db3 files; cancelling leaves DbPath unchanged.
        /// </summary>
        public void SQLitePathEvent()
        {
            var service = new OpenFileDialogService()
            {
                Title = @"选择SQLite文件路径",
                Filter = "SQLite文件|*.db|SQLite文件|*.db3"
            };
            if (!service.ShowDialog())
                return;
            // This assigns whatever GetFullFileName returns once a file was chosen.
            SqliteInfo.DbPath = service.GetFullFileName();
        }

        /// <summary>
        /// Same pattern for Access, accepting .db3 and .mdb files.
        /// </summary>
        public void AccessPathEvent()
        {
            var service = new OpenFileDialogService()
            {
                Title = @"选择Access文件路径",
                Filter = "Access文件|*.db3;*.mdb"
            };
            if (!service.ShowDialog())
                return;
            AccessInfo.DbPath = service.GetFullFileName();
        }

        /// <summary>
        /// Builds an ADO helper from the gathered settings and tries to open its connection,
        /// reporting and logging a failure, or reporting success otherwise.
        /// </summary>
        public void TestConnectEvent()
        {
            var connectInfo = GetConnectInfo();
            var adoHelper = DbHelper.GetAdoHelper(connectInfo);
            var connection = ((CommonDB)adoHelper).GetDbConnection();
            // Only a Closed connection is opened; in any other state the attempt is skipped and
            // success is reported directly.
            if (connection.State == System.Data.ConnectionState.Closed)
            {
                try
                {
                    connection.Open();
                }
                catch (Exception e)
                {
                    MessageService.ShowError(@"连接失败");
                    LogHelper.Debug(e);
                    return;
                }
                finally
                {
                    // Runs after both success and failure, so a connection opened for the test is
                    // closed again; on failure the return takes effect after this close.
                    connection.Close();
                }
            }
            MessageService.ShowMessage(@"连接成功");
        }

        public void SaveEvent()
        {
            // The gathered settings become DbHelper.DbInfo before anything is written, so the
            // helper holds them before the file is saved.
            var connectInfo = GetConnectInfo();
            DbHelper.DbInfo = connectInfo;
            DbHelper.GetAdoHelper(connectInfo);
            var infosJson = JsonConvert.SerializeObject(connectInfo);
            // The serialized JSON is encrypted before storage; the constructor reverses these two
            // steps in the opposite order.
            var infosZipJson = SecurityHelper.SEncryptString(infosJson);
            var strFileName = Path.Combine(PathHelper.GetCurrentRootPath(), @"Configs\DBConnectInfo.txt");
            var strPath = Path.GetDirectoryName(strFileName);
            // File.WriteAllText does not create missing folders, so the Configs directory is
            // created first.
            if (!Directory.Exists(strPath))
            {
                Directory.CreateDirectory(strPath);
            }
            File.WriteAllText(strFileName, infosZipJson);
            var infosZipJson1 = File.ReadAllText(strFileName);
            var savedJson = SecurityHelper.SDecryptString(infosZipJson1);
            var savedInfo = JsonConvert.DeserializeObject<DbConnectInfo>(savedJson);
            // Sends true on the DatabaseConnection token, the same message CancelEvent sends, so
            // recipients cannot tell saving from cancelling by the message alone.
            Messenger.Default.Send(true, "DatabaseConnection");
        }

        /// <summary>
        /// Builds a fresh DbConnectInfo holding DbType plus only the fields that engine uses,
        /// copied from its per-engine object. For example, with SQLite selected the result carries
        /// DbPath and DbPwd and leaves server, port, name and user at their defaults. A DbType
        /// outside the six cases yields an object with defaults only.
        /// </summary>
        private DbConnectInfo GetConnectInfo()
        {
            var connectInfo = new DbConnectInfo();
            switch (ConnectInfo.DbType)
            {
                case DBMSType.PostgreSQL:
                    connectInfo.DbType = DBMSType.PostgreSQL;
                    connectInfo.DbServer = PostgreSQLInfo.DbServer;
                    connectInfo.DbPort = PostgreSQLInfo.DbPort;
                    connectInfo.DbName = PostgreSQLInfo.DbName;
                    connectInfo.DbUser = PostgreSQLInfo.DbUser;
                    connectInfo.DbPwd = PostgreSQLInfo.DbPwd;
                    break;
                case DBMSType.SQLite:
                    connectInfo.DbType = DBMSType.SQLite;
                    connectInfo.DbPath = SqliteInfo.DbPath;
                    connectInfo.DbPwd = SqliteInfo.DbPwd;
                    break;
                case DBMSType.MySql:
                    connectInfo.DbType = DBMSType.MySql;
                    connectInfo.DbServer = MySqlInfo.DbServer;
                    connectInfo.DbPort = MySqlInfo.DbPort;
                    connectInfo.DbName = MySqlInfo.DbName;
                    connectInfo.DbUser = MySqlInfo.DbUser;
                    connectInfo.DbPwd = MySqlInfo.DbPwd;
                    break;
                case DBMSType.Oracle:
                    connectInfo.DbType = DBMSType.Oracle;
                    connectInfo.DbServer = OracleInfo.DbServer;
                    connectInfo.DbPort = OracleInfo.DbPort;
                    connectInfo.DbSid = OracleInfo.DbSid;
                    connectInfo.DbUser = OracleInfo.DbUser;
                    connectInfo.DbPwd = OracleInfo.DbPwd;
                    break;
                case DBMSType.SqlServer:
                    connectInfo.DbType = DBMSType.SqlServer;
                    connectInfo.DbServer = SqlServerInfo.DbServer;
                    connectInfo.DbName = SqlServerInfo.DbName;
                    connectInfo.DbUser = SqlServerInfo.DbUser;
                    connectInfo.DbPwd = SqlServerInfo.DbPwd;
                    break;
                case DBMSType.Access:
                    connectInfo.DbType = DBMSType.Access;
                    connectInfo.DbPath = AccessInfo.DbPath;
                    connectInfo.DbPwd = AccessInfo.DbPwd;
                    break;
            }
            return connectInfo;
        }

        /// <summary>
        /// Sends the same true message as a successful save, without touching the settings or the
        /// file.
        /// </summary>
        public void CancelEvent()
        {
            Messenger.Default.Send(true, "DatabaseConnection");
        }
    }
}

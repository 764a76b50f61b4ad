/*
 * Backs the dialog that adds or edits a saved data source record. The parameterless constructor
 * reads Configs\DataSourceCollection.xml into DataSource, one DataSourceGroupModel per group
 * element, each holding parallel Types and Paths lists. The edit constructor runs that first, then
 * selects the group and type matching an existing record and fills that group's Model from it.
 * CurrentIndex and each group's CurrentType together pick the type string that TestConnectionEvent
 * and SaveConnectionEvent switch on, while the bound connection model arrives as the command
 * parameter. Saving inserts a new SysDatasource or changes the one passed in, raises
 * UpdateDataSource or UpdateEditSource, and then broadcasts through Messenger.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Input;
using System.Xml;
using DevExpress.Mvvm;
using WelleNo.Business.Model;
using WelleNo.DbModels;
using WelleNo.Plugin;
using WelleNo.Utility.Common;
using WelleNo.Utility.Db;
using PWMIS.DataMap.Entity;

namespace WelleNo.Business.ViewModel
{
    // 添加/编辑数据源 ViewModel
    public class AddDataSourceViewModel : ViewModelBase
    {
        /// <summary>
        /// True after the parameterless constructor and false once the edit constructor has run;
        /// SaveConnectionEvent uses it to choose between inserting a new row and changing
        /// _datasource. The edit constructor can assign this readonly field after chaining to
        /// this(), because both assignments happen during construction and the later one wins.
        /// </summary>
        private readonly bool _isAdd;
        /// <summary>
        /// The record being edited, set only by the edit constructor and null in add mode. The edit
        /// branches of SaveConnectionEvent write the form values straight into this object and use
        /// its Id to exclude it from the duplicate-name check.
        /// </summary>
        private readonly SysDatasource _datasource;

        /// <summary>
        ///PostgreSqlSde数据
        /// </summary>
        public PostgreSqlSdeModel PostgreSqlSde { get; set; }

        /// <summary>
        ///Oracle数据
        /// </summary>
        public OracleSdeModel OracleSde { get; set; }

        /// <summary>
        ///SqlServerSde数据
        /// </summary>
        public SqlServerSdeModel SqlServerSde { get; set; }

        /// <summary>
        ///MDB数据
        /// </summary>
        public MDBModel MDBFile { get; set; }

        /// <summary>
        ///GDB数据
        /// </summary>
        public GDBModel GDBFile { get; set; }
        /// <summary>
        /// 当前索引
        /// </summary>
        private int _currentIndex;
        /// <summary>
        /// Index into DataSource of the selected group. The setter raises the change notification
        /// on every assignment, whether or not the value changed. The commands read
        /// DataSource[CurrentIndex] without a range check, so the value must lie between 0 and
        /// DataSource.Count - 1 when they run.
        /// </summary>
        public int CurrentIndex
        {
            get => _currentIndex;
            set
            {
                _currentIndex = value;
                RaisePropertiesChanged(nameof(CurrentIndex));
            }
        }

        /// <summary>
        /// 数据源分组
        /// </summary>
        public ObservableCollection<DataSourceGroupModel> DataSource { get; set; } = new ObservableCollection<DataSourceGroupModel>();
        /// <summary>
        /// 数据构造函数
        /// </summary>
        public AddDataSourceViewModel()
        {
            // Set here first because the edit constructor chains to this one and then overrides
            // the value with false.
            _isAdd = true;
            // The config location is built from the application root returned by PathHelper plus a
            // fixed relative path under Configs.
            var configPath = Path.Combine(PathHelper.GetCurrentRootPath(), "Configs\\DataSourceCollection.xml");
            if (!File.Exists(configPath))
            {
                // With no config file the dialog keeps an empty DataSource, and the edit
                // constructor's loop then finds nothing to select.
                MessageService.ShowError("未找到数据源配置文件！");
                return;
            }
            var xDoc = new XmlDocument();
            xDoc.Load(configPath);
            // Selects only the direct child elements named group under the root element; a null or
            // empty result leaves DataSource empty, the same as a missing file.
            var nodeGroups = xDoc.DocumentElement.SelectNodes("group");
            if (nodeGroups == null || nodeGroups.Count <= 0)  return;
            foreach (XmlNode nodeGroup in nodeGroups)
            {
                // One group model per group element; its Group header comes from the header
                // attribute and is null when that attribute is missing.
                var dataModel = new DataSourceGroupModel();
                dataModel.Group = nodeGroup.Attributes["header"]?.Value;
                // Each child node adds one entry to Types and one to Paths in the same step, so
                // the two lists stay aligned: Types[k] and Paths[k] describe the same entry. A
                // missing attribute adds null rather than skipping the slot, which keeps the
                // alignment. The index k is what CurrentType later refers to.
                foreach (XmlNode node in nodeGroup.ChildNodes)
                {
                    dataModel.Types.Add(node.Attributes["type"]?.Value);
                    dataModel.Paths.Add(node.Attributes["modelPath"]?.Value);
                }
                // The CLR type name comes from the first modelPath in the group, with "/" changed
                // to ".". For example, "/Model/MDBModel" gives "WelleNo.Business.Model.MDBModel".
                // Type.GetType with a name that has no assembly qualifier searches only the
                // calling assembly and mscorlib, and returns null when no match is found.
                var typeStr = "WelleNo.Business" + dataModel.Paths.FirstOrDefault()?.Replace("/", ".");
                dataModel.ModelType = Type.GetType(typeStr);
                // Every group element yields one entry, in file order, even when ModelType
                // resolves to null; the position in this list is what CurrentIndex refers to.
                DataSource.Add(dataModel);
            }
        }
        /// <summary>
        /// 编辑构造函数
        /// </summary>
        public AddDataSourceViewModel(DataSourceModel model,SysDatasource data):this()
        {
            // Runs after the parameterless constructor has filled DataSource, which the loop below
            // depends on. It switches the instance to edit mode and keeps the record so
            // SaveConnectionEvent can change it.
            _isAdd = false;
            _datasource = data;
            for (var i = 0; i < DataSource.Count; i++)
            {
                // Searches each group for the stored Dbtype as an exact, case-sensitive match.
                // Example: a group whose Types are MDB and GDB, with a record of type GDB, gives
                // dex 1. CurrentIndex then becomes that group's index and CurrentType becomes 1,
                // the same pair SaveConnectionEvent later uses to read the type back.
                var dex = DataSource[i].Types.IndexOf(model.DatasourceInfo.Dbtype);
                if (dex <= -1) continue;
                CurrentIndex = i;
                DataSource[i].CurrentType = dex;

                // Name and Remarks are copied into the selected group so the form shows them;
                // SaveConnectionEvent reads them back from the same group.
                DataSource[i].Name = model.DatasourceInfo.Datasourcename;
                DataSource[i].Remarks = model.DatasourceInfo.Remarks;

                // Builds a fresh model of the type's class from the stored columns and assigns it
                // to the group's Model. Isdefault is a short, and only the value 1 maps to
                // IsDefault true; 0 or any other value gives false.
                switch (model.DatasourceInfo.Dbtype)
                {
                    case "PostgreSqlSde":
                        // The PostgreSQL SDE model takes server, port, database name, user and
                        // password from the matching Db columns.
                        var postgreSqlSde = new PostgreSqlSdeModel()
                        {
                            Server = model.DatasourceInfo.Dbserver,
                            Port = model.DatasourceInfo.Dbport,
                            DbName = model.DatasourceInfo.Dbname,
                            UserName = model.DatasourceInfo.Dbuser,
                            UserPwd = model.DatasourceInfo.Dbpwd,
                            IsDefault = model.DatasourceInfo.Isdefault == 1
                        };
                        DataSource[i].Model = postgreSqlSde;
                        break;
                    // For Oracle SDE the stored Dbsid fills Sid; this type carries no database
                    // name.
                    case "OracleSde":
                        var oracleSde = new OracleSdeModel()
                        {
                            Server = model.DatasourceInfo.Dbserver,
                            Port = model.DatasourceInfo.Dbport,
                            Sid = model.DatasourceInfo.Dbsid,
                            UserName = model.DatasourceInfo.Dbuser,
                            UserPwd = model.DatasourceInfo.Dbpwd,
                            IsDefault = model.DatasourceInfo.Isdefault == 1
                        };
                        DataSource[i].Model = oracleSde;
                        break;
                    case "SqlServerSde":
                        var sqlServerSde = new SqlServerSdeModel()
                        {
                            Server = model.DatasourceInfo.Dbserver,
                            Port = model.DatasourceInfo.Dbport,
                            DbName = model.DatasourceInfo.Dbname,
                            UserName = model.DatasourceInfo.Dbuser,
                            UserPwd = model.DatasourceInfo.Dbpwd,
                            IsDefault = model.DatasourceInfo.Isdefault == 1
                        };
                        DataSource[i].Model = sqlServerSde;
                        break;
                    // File-based types carry only a path and the default flag.
                    case "MDB":
                        var mdb = new MDBModel()
                        {
                            Path = model.DatasourceInfo.Dbpath,
                            IsDefault = model.DatasourceInfo.Isdefault == 1
                        };
                        DataSource[i].Model = mdb;
                        break;
                    case "GDB":
                        var gdb = new GDBModel()
                        {
                            Path = model.DatasourceInfo.Dbpath,
                            IsDefault = model.DatasourceInfo.Isdefault == 1
                        };
                        DataSource[i].Model = gdb;
                        break;
                    // SpatiaLite is file-based like MDB and GDB and uses the same two columns.
                    case "SpatiaLite":
                        var spatiaLite = new SpatiaLiteModel()
                        {
                            Path = model.DatasourceInfo.Dbpath,
                            IsDefault = model.DatasourceInfo.Isdefault == 1
                        };
                        DataSource[i].Model = spatiaLite;
                        break;
                    case "PostGIS":
                        var postGis = new PostGISModel()
                        {
                            Server = model.DatasourceInfo.Dbserver,
                            Port = model.DatasourceInfo.Dbport,
                            DbName = model.DatasourceInfo.Dbname,
                            UserName = model.DatasourceInfo.Dbuser,
                            UserPwd = model.DatasourceInfo.Dbpwd,
                            IsDefault = model.DatasourceInfo.Isdefault == 1
                        };
                        DataSource[i].Model = postGis;
                        break;
                    // The non-SDE server models use Db-prefixed property names, unlike the SDE
                    // models, but read the same stored columns.
                    case "Oracle":
                        var oracle = new OracleModel()
                        {
                            DbServer = model.DatasourceInfo.Dbserver,
                            DbPort = model.DatasourceInfo.Dbport,
                            DbSid = model.DatasourceInfo.Dbsid,
                            DbUser = model.DatasourceInfo.Dbuser,
                            DbPwd = model.DatasourceInfo.Dbpwd,
                            IsDefault = model.DatasourceInfo.Isdefault == 1
                        };
                        DataSource[i].Model = oracle;
                        break;
                    case "SqlServer":
                        var sqlServer = new SqlServerModel()
                        {
                            DbServer = model.DatasourceInfo.Dbserver,
                            DbPort = model.DatasourceInfo.Dbport,
                            DbName = model.DatasourceInfo.Dbname,
                            DbUser = model.DatasourceInfo.Dbuser,
                            DbPwd = model.DatasourceInfo.Dbpwd,
                            IsDefault = model.DatasourceInfo.Isdefault == 1
                        };
                        DataSource[i].Model = sqlServer;
                        break;
                    // Access and SQLite also carry a password next to the file path.
                    case "Access":
                        var access = new AccessModel()
                        {
                            Path = model.DatasourceInfo.Dbpath,
                            UserPwd = model.DatasourceInfo.Dbpwd,
                            IsDefault = model.DatasourceInfo.Isdefault == 1
                        };
                        DataSource[i].Model = access;
                        break;
                    case "MySql":
                        var mySql = new MySqlModel()
                        {
                            DbServer = model.DatasourceInfo.Dbserver,
                            DbPort = model.DatasourceInfo.Dbport,
                            DbName = model.DatasourceInfo.Dbname,
                            DbUser = model.DatasourceInfo.Dbuser,
                            DbPwd = model.DatasourceInfo.Dbpwd,
                            IsDefault = model.DatasourceInfo.Isdefault == 1
                        };
                        DataSource[i].Model = mySql;
                        break;
                    case "SQLite":
                        var sqlLite = new SQLiteModel()
                        {
                            Path = model.DatasourceInfo.Dbpath,
                            UserPwd = model.DatasourceInfo.Dbpwd,
                            IsDefault = model.DatasourceInfo.Isdefault == 1
                        };
                        DataSource[i].Model = sqlLite;
                        break;
                    case "PostgreSql":
                        var pgSql = new PostgreSqlModel()
                        {
                            DbServer = model.DatasourceInfo.Dbserver,
                            DbPort = model.DatasourceInfo.Dbport,
                            DbName = model.DatasourceInfo.Dbname,
                            DbUser = model.DatasourceInfo.Dbuser,
                            DbPwd = model.DatasourceInfo.Dbpwd,
                            IsDefault = model.DatasourceInfo.Isdefault == 1
                        };
                        DataSource[i].Model = pgSql;
                        break;
                    // FTP records reuse Dbserver for the host and Dbpath for the folder.
                    case "FTP":
                        var ftpModel = new FTPModel()
                        {
                            Server = model.DatasourceInfo.Dbserver,
                            Folder = model.DatasourceInfo.Dbpath,
                            UserName = model.DatasourceInfo.Dbuser,
                            UserPwd = model.DatasourceInfo.Dbpwd,
                            IsDefault = model.DatasourceInfo.Isdefault == 1
                        };
                        DataSource[i].Model = ftpModel;
                        break;
                    // Shared folders store the share's host in Dbserver and its directory in
                    // Dbpath, the same columns FTP uses.
                    case "SharedFolders":
                        var sharedFolders = new SharedFoldersModel()
                        {
                            Server = model.DatasourceInfo.Dbserver,
                            Folder = model.DatasourceInfo.Dbpath,//共享目录
                            UserName = model.DatasourceInfo.Dbuser,
                            UserPwd = model.DatasourceInfo.Dbpwd,
                            IsDefault = model.DatasourceInfo.Isdefault == 1
                        };
                        DataSource[i].Model = sharedFolders;
                        break;
                    // A type that is listed in the config but has no case here leaves its group
                    // selected with no Model.
                    default:
                        DataSource[i].Model = null;
                        break;
                }

                // Stops at the first group that contains the type, so if the same type string
                // appears in two groups only the earlier one is selected. When no group contains
                // it, CurrentIndex stays 0 and no Model is set.
                break;
            }
        }
        /// <summary>
        ///类型选择改变命令
        /// </summary>
        public ICommand SelectChangedCommand => new DelegateCommand(() =>
        {
            // Clears the name and remarks of the current group when the type selection changes, so
            // values typed for one type are not carried over to another. The property is
            // expression-bodied, so every read creates a new DelegateCommand, and the two commands
            // below behave the same way.
            DataSource[CurrentIndex].Name = "";
            DataSource[CurrentIndex].Remarks = "";
        });
        /// <summary>
        /// 测试连接命令
        /// </summary>
        public ICommand TestConnectionCommand => new DelegateCommand<object>(TestConnectionEvent);
        /// <summary>
        /// 保存连接命令
        /// </summary>
        public ICommand SaveConnectionCommand => new DelegateCommand<object>(SaveConnectionEvent);

        #region Event

        /// <summary>
        /// Raised after a new SysDatasource has been inserted, with that record as the argument.
        /// </summary>
        public event EventHandler<DataSourceModel> UpdateDataSource;
        /// <summary>
        /// Raised after an edited record has been changed, with _datasource as the argument, so
        /// listeners receive the same object this dialog changed.
        /// </summary>
        public event EventHandler<DataSourceModel> UpdateEditSource;
        
        /// <summary>
        /// Tests the current form values without saving. The type string picks one of several
        /// helpers, and the bound model arrives as obj and is cast with as. A parameter of another
        /// class therefore becomes null, and the null-conditional reads turn each field into null.
        /// Every path ends in a success or failure message, and nothing is returned to the caller.
        /// </summary>
        private void TestConnectionEvent(object obj)
        {
            // The type is read from the current group's Types at its CurrentType index, and it
            // must match a case label exactly to be tested.
            var type = DataSource[CurrentIndex].Types[DataSource[CurrentIndex].CurrentType];
            var sdeConStr = "";
            var info = new DbConnectInfo();
            // The ArcGIS helper is created by name from the WelleNo.Arcgis.Core assembly.
            // Activator.CreateInstance returns an ObjectHandle, Unwrap yields the object, and the
            // dynamic variable lets ConnectToGeoDb bind at run time. This runs before the switch
            // for every type, so an assembly that cannot be loaded makes the whole test throw,
            // including for types that never use it.
            var helperClassName = "WelleNo.Arcgis.Core.DataServer.GeoDbConnectionHelper";
            var instance = Activator.CreateInstance("WelleNo.Arcgis.Core", helperClassName);
            dynamic helper = instance.Unwrap();
            // The PostGIS and SpatiaLite helpers are also built on every call, and each case uses
            // at most one of them.
            PgsqlConnectionHelper pgHelper = new PgsqlConnectionHelper();
            SpatiaLiteConnectionHelper spatiaHelper = new SpatiaLiteConnectionHelper();
            bool connect = false;
            bool connectGeo = false;
            // Holds the provider built by DbHelper for the relational cases and stays null for the
            // others.
            PWMIS.DataProvider.Data.AdoHelper ado = null;
            switch (type)
            {
                case "PostgreSqlSde":
                    var model = obj as PostgreSqlSdeModel;
                    // Builds a semicolon-separated key=value string and writes the literal text
                    // null for any empty or missing field. Example: server gis, port 5151, an
                    // empty database, user u and password p give
                    // SERVER=gis;PORT=5151;DATABASE=null;USER=u;PASSWORD=p;. The helper receives
                    // this string with the type name as its first argument.
                    sdeConStr = "SERVER=" + (string.IsNullOrEmpty(model?.Server) ? "null" : model.Server) + ";PORT=" +
                                (string.IsNullOrEmpty(model?.Port) ? "null" : model.Port) + ";DATABASE=" +
                                (string.IsNullOrEmpty(model?.DbName) ? "null" : model.DbName) + ";USER=" +
                                (string.IsNullOrEmpty(model?.UserName) ? "null" : model.UserName) + ";PASSWORD=" +
                                (string.IsNullOrEmpty(model?.UserPwd) ? "null" : model.UserPwd) + ";";
                    // The dynamic call's result is converted to bool at run time.
                    connectGeo = helper.ConnectToGeoDb("PostgreSqlSde", sdeConStr) ;
                    if (connectGeo)
                        MessageService.ShowMessage("测试连接成功！");
                    else
                        MessageService.ShowError("测试连接失败！");
                    break;
                case "OracleSde":
                    var oracleSde = obj as OracleSdeModel;
                    // Same layout as the PostgreSQL SDE string, except that the Sid goes under the
                    // SERVICE key instead of DATABASE.
                    sdeConStr = "SERVER=" + (string.IsNullOrEmpty(oracleSde?.Server) ? "null" : oracleSde.Server) + ";PORT=" +
                                (string.IsNullOrEmpty(oracleSde?.Port) ? "null" : oracleSde.Port) + ";SERVICE=" +
                                (string.IsNullOrEmpty(oracleSde?.Sid) ? "null" : oracleSde.Sid) + ";USER=" +
                                (string.IsNullOrEmpty(oracleSde?.UserName) ? "null" : oracleSde.UserName) + ";PASSWORD=" +
                                (string.IsNullOrEmpty(oracleSde?.UserPwd) ? "null" : oracleSde.UserPwd) + ";";
                    connectGeo = helper.ConnectToGeoDb("OracleSde", sdeConStr);
                    if (connectGeo)
                        MessageService.ShowMessage("测试连接成功！");
                    else
                        MessageService.ShowError("测试连接失败！");
                    break;
                case "SqlServerSde":
                    var sqlSde = obj as SqlServerSdeModel;
                    sdeConStr = "SERVER=" + (string.IsNullOrEmpty(sqlSde?.Server) ? "null" : sqlSde.Server) + ";PORT=" +
                                (string.IsNullOrEmpty(sqlSde?.Port) ? "null" : sqlSde.Port) + ";DATABASE=" +
                                (string.IsNullOrEmpty(sqlSde?.DbName) ? "null" : sqlSde.DbName) + ";USER=" +
                                (string.IsNullOrEmpty(sqlSde?.UserName) ? "null" : sqlSde.UserName) + ";PASSWORD=" +
                                (string.IsNullOrEmpty(sqlSde?.UserPwd) ? "null" : sqlSde.UserPwd) + ";";
                    connectGeo = helper.ConnectToGeoDb("SqlServerSde", sdeConStr);
                    if (connectGeo)
                        MessageService.ShowMessage("测试连接成功！");
                    else
                        MessageService.ShowError("测试连接失败！");
                    break;
                case "MDB":
                    var mdb = obj as MDBModel;
                    // Personal and file geodatabases pass their path as the whole connection
                    // argument, and a null model or path is passed on as null.
                    sdeConStr = mdb?.Path;
                    connect = helper.ConnectToGeoDb("MDB", sdeConStr);
                    if (connect)
                        MessageService.ShowMessage("测试连接成功！");
                    else
                        MessageService.ShowError("测试连接失败！");
                    break;
                case "GDB":
                    var gdb = obj as GDBModel;
                    sdeConStr = gdb?.Path;
                    connect = helper.ConnectToGeoDb("GDB", sdeConStr);
                    if (connect)
                        MessageService.ShowMessage("测试连接成功！");
                    else
                        MessageService.ShowError("测试连接失败！");
                    break;
                case "SpatiaLite":
                    var spatialite = obj as SpatiaLiteModel;
                    sdeConStr = spatialite?.Path;
                    // SpatiaLite is tested through its own helper rather than the ArcGIS one.
                    connect = spatiaHelper.ConnectToSpatiaLite(sdeConStr);
                    if (connect)
                        MessageService.ShowMessage("测试连接成功！");
                    else
                        MessageService.ShowError("测试连接失败！");
                    break;
                case "PostGIS":
                    var postgresql = obj as PostGISModel;
                    // Uses HOST rather than SERVER as the first key, with the same null
                    // substitution for empty fields.
                    sdeConStr = "HOST=" + (string.IsNullOrEmpty(postgresql?.Server) ? "null" : postgresql.Server) + ";PORT=" +
                                (string.IsNullOrEmpty(postgresql?.Port) ? "null" : postgresql.Port) + ";DATABASE=" +
                                (string.IsNullOrEmpty(postgresql?.DbName) ? "null" : postgresql.DbName) + ";USER=" +
                                (string.IsNullOrEmpty(postgresql?.UserName) ? "null" : postgresql.UserName) + ";PASSWORD=" +
                                (string.IsNullOrEmpty(postgresql?.UserPwd) ? "null" : postgresql.UserPwd) + ";";
                    // The result comes from PgsqlConnectionHelper.ConnectPostgre, which is given
                    // the HOST-style string.
                    connect = pgHelper.ConnectPostgre(sdeConStr);
                    if (connect)
                        MessageService.ShowMessage("测试连接成功！");
                    else
                        MessageService.ShowError("测试连接失败！");
                    break;
                case "Oracle":
                    var oracle = obj as OracleModel;
                    // Relational types fill a DbConnectInfo with a DBMSType and the fields that
                    // type needs, let DbHelper build the AdoHelper, and then share
                    // TestAdoConection for opening and reporting. Fields a case does not set keep
                    // their defaults.
                    info.DbType = PWMIS.Common.DBMSType.Oracle;
                    info.DbServer = oracle?.DbServer;
                    info.DbPort = oracle?.DbPort;
                    info.DbSid = oracle?.DbSid;
                    info.DbUser = oracle?.DbUser;
                    info.DbPwd = oracle?.DbPwd;
                    // GetAdoHelper turns the filled DbConnectInfo into a provider-specific
                    // AdoHelper. TestAdoConection then opens the connection and shows the message
                    // itself, so this case shows none of its own.
                    ado = DbHelper.GetAdoHelper(info);
                    TestAdoConection(ado);
                    break;
                case "SqlServer":
                    var sqlServer = obj as SqlServerModel;
                    info.DbType = PWMIS.Common.DBMSType.SqlServer;
                    info.DbServer = sqlServer?.DbServer;
                    info.DbName = sqlServer?.DbName;
                    info.DbUser = sqlServer?.DbUser;
                    info.DbPwd = sqlServer?.DbPwd;
                    ado = DbHelper.GetAdoHelper(info);
                    TestAdoConection(ado);
                    break;
                case "Access":
                    var access = obj as AccessModel;
                    // File databases fill DbPath and DbPwd instead of the server fields.
                    info.DbType = PWMIS.Common.DBMSType.Access;
                    info.DbPath = access?.Path;
                    info.DbPwd = access?.UserPwd;
                    ado = DbHelper.GetAdoHelper(info);
                    TestAdoConection(ado);
                    break;
                case "MySql":
                    var mySql = obj as MySqlModel;
                    info.DbType = PWMIS.Common.DBMSType.MySql;
                    info.DbServer = mySql?.DbServer;
                    info.DbPort = mySql?.DbPort;
                    info.DbName = mySql?.DbName;
                    info.DbUser = mySql?.DbUser;
                    info.DbPwd = mySql?.DbPwd;
                    ado = DbHelper.GetAdoHelper(info);
                    TestAdoConection(ado);
                    break;
                case "SQLite":
                    var sqlLite = obj as SQLiteModel;
                    info.DbType = PWMIS.Common.DBMSType.SQLite;
                    info.DbPath = sqlLite?.Path;
                    info.DbPwd = sqlLite?.UserPwd;
                    ado = DbHelper.GetAdoHelper(info);
                    TestAdoConection(ado);
                    break;
                case "PostgreSql":
                    var pgSql = obj as PostgreSqlModel;
                    info.DbType = PWMIS.Common.DBMSType.PostgreSQL;
                    info.DbServer = pgSql?.DbServer;
                    info.DbPort = pgSql?.DbPort;
                    info.DbName = pgSql?.DbName;
                    info.DbUser = pgSql?.DbUser;
                    info.DbPwd = pgSql?.DbPwd;
                    ado = DbHelper.GetAdoHelper(info);
                    TestAdoConection(ado);
                    break;
                case "FTP":
                    var ftpModel = obj as FTPModel;
                    // FTP is checked by passing server, folder, user and password in that order.
                    connect = FTPConnectionHelper.CheckFtp(ftpModel?.Server, ftpModel?.Folder, ftpModel.UserName,ftpModel.UserPwd);
                    if (connect)
                        MessageService.ShowMessage("测试连接成功！");
                    else
                        MessageService.ShowError("测试连接失败！");
                    break;
                case "SharedFolders":
                    var sharedFolders = obj as SharedFoldersModel;
                    // The UNC path is built from server and folder. Example: server files and
                    // folder maps give \\files\maps, while a null folder leaves a trailing
                    // backslash, as in \\files\.
                    var sharepath = @"\\" + sharedFolders?.Server + "\\" + sharedFolders?.Folder;
                    connect = ShareFoldersConnectionHelper.connectState(sharepath, sharedFolders?.UserName, sharedFolders?.UserPwd);
                    if (connect)
                        MessageService.ShowMessage("测试连接成功！");
                    else
                        MessageService.ShowError("测试连接失败！");
                    break;
                default:
                    // Types without a case here only get a not-supported notice.
                    MessageService.ShowMessage("暂不支持测试该数据源");
                    break;
            }
        }

        /// <summary>
        /// Opens the connection from the given AdoHelper to show whether the settings work. When
        /// the connection is Closed it is opened and then closed again in finally, whether the open
        /// succeeds or fails. When the state is anything other than Closed, the open is skipped and
        /// success is shown directly.
        /// </summary>
        private void TestAdoConection(PWMIS.DataProvider.Data.AdoHelper ado)
        {
            // The connection object comes from the AdoHelper, and its initial state decides
            // whether an open is attempted.
            var conn = ado.GetDbConnection();
            // 打开连接
            if (conn.State == System.Data.ConnectionState.Closed)
            {
                try
                {
                    conn.Open();
                }
                catch (Exception err)
                {
                    // A failure shows one fixed message, logs the exception detail through
                    // LogHelper.Debug, and returns before the success message.
                    MessageService.ShowError("测试连接失败！");
                    LogHelper.Debug(err);
                    return;
                }
                finally
                {
                    // Runs after both outcomes of Open, including the early return in catch, so a
                    // connection opened here is closed before the method ends.
                    conn.Close();
                }
            }

            MessageService.ShowMessage("测试连接成功！");
        }

        /// <summary>
        /// Validates the current form and either inserts a new record or updates _datasource. In
        /// most cases the checks run in a fixed order: empty name, then a model of the expected
        /// class, then the required fields for the type, then the duplicate-name query. Any failed
        /// check returns early without touching the database, the events or the Messenger
        /// broadcast.
        /// </summary>
        private void SaveConnectionEvent(object obj)
        {
            // The type is resolved the same way as in TestConnectionEvent, and it decides how each
            // case reads obj.
            var type = DataSource[CurrentIndex].Types[DataSource[CurrentIndex].CurrentType];
            var isExist = false;
            // A new record object is prepared up front but used only by the add branches.
            var dataSourceInfo = new SysDatasource();
            var name = DataSource[CurrentIndex].Name;
            var remarks = DataSource[CurrentIndex].Remarks;
            // The name is checked before the type switch, so every type requires one; empty
            // remarks are allowed.
            if (string.IsNullOrEmpty(name))
            {
                MessageService.ShowMessage("数据源名称为空，请输入！");
                return;
            }
            // Each case repeats one pattern: cast obj to the type's model, return silently if it
            // is null, require the type's fields, then branch on _isAdd. There is no default case,
            // so a type without a case saves nothing but still reaches the Messenger broadcast at
            // the end.
            switch (type)
            {
                case "PostgreSqlSde":
                    var model = obj as PostgreSqlSdeModel;
                    // A null model ends the save with no message.
                    if (model == null) return;
                    // All five server fields are required for this type, and an empty string
                    // counts as missing.
                    if (string.IsNullOrEmpty(model.Server) || string.IsNullOrEmpty(model.Port) ||
                        string.IsNullOrEmpty(model.DbName) || string.IsNullOrEmpty(model.UserName) ||
                        string.IsNullOrEmpty(model.UserPwd))
                    {
                        MessageService.ShowMessage("请输入完整的参数信息！");
                        return;
                    }
                    // Add mode checks the name against every stored record.
                    if (_isAdd)
                    {
                        // The duplicate check runs after field validation, so an incomplete form
                        // never reaches the database query.
                        isExist = IsNameExist(name);
                        if (isExist)
                        {
                            MessageService.ShowMessage("数据源名称已存在！");
                            return;
                        }
                        // A new record gets a GUID string as its Id and the current local time as
                        // its registration date.
                        dataSourceInfo.Id = Guid.NewGuid().ToString();
                        dataSourceInfo.Datasourcename = name;
                        dataSourceInfo.Remarks = remarks;
                        dataSourceInfo.Dbtype = type;
                        dataSourceInfo.Dbserver = model.Server;
                        dataSourceInfo.Dbport = model.Port;
                        dataSourceInfo.Dbname = model.DbName;
                        dataSourceInfo.Dbuser = model.UserName;
                        dataSourceInfo.Dbpwd = model.UserPwd;
                        dataSourceInfo.Regusterationdate = DateTime.Now;
                        // The flag is stored as a short, 1 for true and 0 for false, which is the
                        // same encoding the edit constructor decodes.
                        dataSourceInfo.Isdefault = model.IsDefault ? (short)1 : (short)0;
                        // The sort value is the number of records before this insert, as counted
                        // by GetCount. Example: with three records already stored, the new one
                        // gets 3.
                        dataSourceInfo.Sortvalue = GetCount();
                        // The insert happens before the event, so listeners receive a record that
                        // is already written to the database.
                        DbHelper.Insert(dataSourceInfo);
                        // With no subscribers the insert still happens and nothing else is
                        // notified.
                        UpdateDataSource?.Invoke(this, dataSourceInfo);
                    }
                    else
                    {
                        // Edit mode ignores the record's own Id when checking for duplicates, so
                        // saving under its unchanged name passes.
                        isExist = IsNameExist(name,_datasource);
                        if (isExist)
                        {
                            MessageService.ShowMessage("数据源名称已存在");
                            return;
                        }
                        // Dbtype is reassigned here, so an edited record takes the selected
                        // type.
                        _datasource.Datasourcename = name;
                        _datasource.Dbtype = type;
                        _datasource.Remarks = remarks;
                        _datasource.Dbserver = model.Server;
                        _datasource.Dbport = model.Port;
                        _datasource.Dbname = model.DbName;
                        _datasource.Dbuser = model.UserName;
                        _datasource.Dbpwd = model.UserPwd;
                        // IsDefault is stored as 1 or 0 in both modes. The registration date is
                        // reset to now on every edit, not only on creation.
                        _datasource.Isdefault = model.IsDefault ? (short)1 : (short)0;
                        _datasource.Regusterationdate = DateTime.Now;
                        // No database call is made in this branch; the changed shared object goes
                        // to the UpdateEditSource listeners.
                        UpdateEditSource?.Invoke(this, _datasource);
                    }

                    break;
                // OracleSde requires Sid in place of DbName and stores it in Dbsid.
                case "OracleSde":
                    var oracleSde = obj as OracleSdeModel;
                    if (oracleSde == null) return;
                    if (string.IsNullOrEmpty(oracleSde.Server) || string.IsNullOrEmpty(oracleSde.Port) ||
                        string.IsNullOrEmpty(oracleSde.Sid) || string.IsNullOrEmpty(oracleSde.UserName) ||
                        string.IsNullOrEmpty(oracleSde.UserPwd))
                    {
                        MessageService.ShowMessage("请输入完整的参数信息！");
                        return;
                    }
                    if (_isAdd)
                    {
                        isExist = IsNameExist(name);
                        if (isExist)
                        {
                            MessageService.ShowMessage("数据源名称已存在！");
                            return;
                        }
                        dataSourceInfo.Id = Guid.NewGuid().ToString();
                        dataSourceInfo.Datasourcename = name;
                        dataSourceInfo.Remarks = remarks;
                        dataSourceInfo.Dbtype = type;
                        dataSourceInfo.Dbserver = oracleSde.Server;
                        dataSourceInfo.Dbport = oracleSde.Port;
                        dataSourceInfo.Dbsid = oracleSde.Sid;
                        dataSourceInfo.Dbuser = oracleSde.UserName;
                        dataSourceInfo.Dbpwd = oracleSde.UserPwd;
                        dataSourceInfo.Regusterationdate = DateTime.Now;
                        dataSourceInfo.Isdefault = oracleSde.IsDefault ? (short)1 : (short)0;
                        dataSourceInfo.Sortvalue = GetCount();
                        DbHelper.Insert(dataSourceInfo);
                        UpdateDataSource?.Invoke(this, dataSourceInfo);
                    }
                    else
                    {
                        isExist = IsNameExist(name, _datasource);
                        if (isExist)
                        {
                            MessageService.ShowMessage("数据源名称已存在");
                            return;
                        }
                        _datasource.Datasourcename = name;
                        _datasource.Remarks = remarks;
                        _datasource.Dbtype = type;
                        _datasource.Dbserver = oracleSde.Server;
                        _datasource.Dbport = oracleSde.Port;
                        _datasource.Dbsid = oracleSde.Sid;
                        _datasource.Dbuser = oracleSde.UserName;
                        _datasource.Dbpwd = oracleSde.UserPwd;
                        _datasource.Isdefault = oracleSde.IsDefault ? (short)1 : (short)0;
                        _datasource.Regusterationdate = DateTime.Now;
                        UpdateEditSource?.Invoke(this, _datasource);
                    }

                    break;
                case "SqlServerSde":
                    var sqlServerSde = obj as SqlServerSdeModel;
                    if (sqlServerSde == null) return;
                    if (string.IsNullOrEmpty(sqlServerSde.Server) || string.IsNullOrEmpty(sqlServerSde.Port) ||
                        string.IsNullOrEmpty(sqlServerSde.DbName) || string.IsNullOrEmpty(sqlServerSde.UserName) ||
                        string.IsNullOrEmpty(sqlServerSde.UserPwd))
                    {
                        MessageService.ShowMessage("请输入完整的参数信息！");
                        return;
                    }
                    if (_isAdd)
                    {
                        isExist = IsNameExist(name);
                        if (isExist)
                        {
                            MessageService.ShowMessage("数据源名称已存在！");
                            return;
                        }
                        dataSourceInfo.Id = Guid.NewGuid().ToString();
                        dataSourceInfo.Datasourcename = name;
                        dataSourceInfo.Remarks = remarks;
                        dataSourceInfo.Dbtype = type;
                        dataSourceInfo.Dbserver = sqlServerSde.Server;
                        dataSourceInfo.Dbport = sqlServerSde.Port;
                        dataSourceInfo.Dbname = sqlServerSde.DbName;
                        dataSourceInfo.Dbuser = sqlServerSde.UserName;
                        dataSourceInfo.Dbpwd = sqlServerSde.UserPwd;
                        dataSourceInfo.Regusterationdate = DateTime.Now;
                        dataSourceInfo.Isdefault = sqlServerSde.IsDefault ? (short)1 : (short)0;
                        dataSourceInfo.Sortvalue = GetCount();
                        DbHelper.Insert(dataSourceInfo);
                        UpdateDataSource?.Invoke(this, dataSourceInfo);
                    }
                    else
                    {
                        isExist = IsNameExist(name, _datasource);
                        if (isExist)
                        {
                            MessageService.ShowMessage("数据源名称已存在");
                            return;
                        }
                        _datasource.Datasourcename = name;
                        _datasource.Remarks = remarks;
                        _datasource.Dbtype = type;
                        _datasource.Dbserver = sqlServerSde.Server;
                        _datasource.Dbport = sqlServerSde.Port;
                        _datasource.Dbname = sqlServerSde.DbName;
                        _datasource.Dbuser = sqlServerSde.UserName;
                        _datasource.Dbpwd = sqlServerSde.UserPwd;
                        _datasource.Isdefault = sqlServerSde.IsDefault ? (short)1 : (short)0;
                        _datasource.Regusterationdate = DateTime.Now;
                        UpdateEditSource?.Invoke(this, _datasource);
                    }

                    break;
                // MDB needs only a path; the server, user and password columns are not written for
                // this type.
                case "MDB":
                    var mdb = obj as MDBModel;
                    if (mdb == null) return;
                    if (string.IsNullOrEmpty(mdb.Path))
                    {
                        MessageService.ShowMessage("请输入路径信息！");
                        return;
                    }
                    if (_isAdd)
                    {
                        isExist = IsNameExist(name);
                        if (isExist)
                        {
                            MessageService.ShowMessage("数据源名称已存在！");
                            return;
                        }
                        dataSourceInfo.Id = Guid.NewGuid().ToString();
                        dataSourceInfo.Datasourcename = name;
                        dataSourceInfo.Remarks = remarks;
                        dataSourceInfo.Dbtype = type;
                        dataSourceInfo.Dbpath = mdb.Path;
                        dataSourceInfo.Regusterationdate = DateTime.Now;
                        dataSourceInfo.Isdefault = mdb.IsDefault ? (short)1 : (short)0;
                        dataSourceInfo.Sortvalue = GetCount();
                        DbHelper.Insert(dataSourceInfo);
                        UpdateDataSource?.Invoke(this, dataSourceInfo);
                    }
                    else
                    {
                        isExist = IsNameExist(name, _datasource);
                        if (isExist)
                        {
                            MessageService.ShowMessage("数据源名称已存在");
                            return;
                        }
                        _datasource.Datasourcename = name;
                        _datasource.Remarks = remarks;
                        _datasource.Dbtype = type;
                        _datasource.Dbpath = mdb.Path;
                        _datasource.Isdefault = mdb.IsDefault ? (short)1 : (short)0;
                        _datasource.Regusterationdate = DateTime.Now;
                        UpdateEditSource?.Invoke(this, _datasource);
                    }

                    break;
                // GDB follows the same path-only rules as MDB.
                case "GDB":
                    var gdb = obj as GDBModel;
                    if (gdb == null) return;
                    if (string.IsNullOrEmpty(gdb.Path))
                    {
                        MessageService.ShowMessage("请输入路径信息！");
                        return;
                    }
                    if (_isAdd)
                    {
                        isExist = IsNameExist(name);
                        if (isExist)
                        {
                            MessageService.ShowMessage("数据源名称已存在！");
                            return;
                        }
                        dataSourceInfo.Id = Guid.NewGuid().ToString();
                        dataSourceInfo.Datasourcename = name;
                        dataSourceInfo.Remarks = remarks;
                        dataSourceInfo.Dbtype = type;
                        dataSourceInfo.Dbpath = gdb.Path;
                        dataSourceInfo.Regusterationdate = DateTime.Now;
                        dataSourceInfo.Isdefault = gdb.IsDefault ? (short)1 : (short)0;
                        dataSourceInfo.Sortvalue = GetCount();
                        DbHelper.Insert(dataSourceInfo);
                        UpdateDataSource?.Invoke(this, dataSourceInfo);
                    }
                    else
                    {
                        isExist = IsNameExist(name, _datasource);
                        if (isExist)
                        {
                            MessageService.ShowMessage("数据源名称已存在");
                            return;
                        }
                        _datasource.Datasourcename = name;
                        _datasource.Remarks = remarks;
                        _datasource.Dbtype = type;
                        _datasource.Dbpath = gdb.Path;
                        _datasource.Isdefault = gdb.IsDefault ? (short)1 : (short)0;
                        _datasource.Regusterationdate = DateTime.Now;
                        UpdateEditSource?.Invoke(this, _datasource);
                    }

                    break;
                // SpatiaLite follows the same path-only rules as MDB, with SpatiaLite as the
                // stored type string.
                case "SpatiaLite":
                    var spatiaLite = obj as SpatiaLiteModel;
                    if (spatiaLite == null) return;
                    if (string.IsNullOrEmpty(spatiaLite.Path))
                    {
                        MessageService.ShowMessage("请输入路径信息！");
                        return;
                    }
                    if (_isAdd)
                    {
                        isExist = IsNameExist(name);
                        if (isExist)
                        {
                            MessageService.ShowMessage("数据源名称已存在！");
                            return;
                        }
                        dataSourceInfo.Id = Guid.NewGuid().ToString();
                        dataSourceInfo.Datasourcename = name;
                        dataSourceInfo.Remarks = remarks;
                        dataSourceInfo.Dbtype = type;
                        dataSourceInfo.Dbpath = spatiaLite.Path;
                        dataSourceInfo.Regusterationdate = DateTime.Now;
                        dataSourceInfo.Isdefault = spatiaLite.IsDefault ? (short)1 : (short)0;
                        dataSourceInfo.Sortvalue = GetCount();
                        DbHelper.Insert(dataSourceInfo);
                        UpdateDataSource?.Invoke(this, dataSourceInfo);
                    }
                    else
                    {
                        isExist = IsNameExist(name, _datasource);
                        if (isExist)
                        {
                            MessageService.ShowMessage("数据源名称已存在");
                            return;
                        }
                        _datasource.Datasourcename = name;
                        _datasource.Remarks = remarks;
                        _datasource.Dbtype = type;
                        _datasource.Dbpath = spatiaLite.Path;
                        _datasource.Isdefault = spatiaLite.IsDefault ? (short)1 : (short)0;
                        _datasource.Regusterationdate = DateTime.Now;
                        UpdateEditSource?.Invoke(this, _datasource);
                    }
                    break;
                // PostGIS requires the same five fields as the PostgreSQL SDE case and stores them
                // in the same columns.
                case "PostGIS":
                    var postGis = obj as PostGISModel;
                    if (postGis == null) return;
                    if (string.IsNullOrEmpty(postGis.Server) || string.IsNullOrEmpty(postGis.Port) ||
                        string.IsNullOrEmpty(postGis.DbName) || string.IsNullOrEmpty(postGis.UserName) ||
                        string.IsNullOrEmpty(postGis.UserPwd))
                    {
                        MessageService.ShowMessage("请输入完整的参数信息！");
                        return;
                    }
                    if (_isAdd)
                    {
                        isExist = IsNameExist(name);
                        if (isExist)
                        {
                            MessageService.ShowMessage("数据源名称已存在！");
                            return;
                        }
                        dataSourceInfo.Id = Guid.NewGuid().ToString();
                        dataSourceInfo.Datasourcename = name;
                        dataSourceInfo.Remarks = remarks;
                        dataSourceInfo.Dbtype = type;
                        dataSourceInfo.Dbserver = postGis.Server;
                        dataSourceInfo.Dbport = postGis.Port;
                        dataSourceInfo.Dbname = postGis.DbName;
                        dataSourceInfo.Dbuser = postGis.UserName;
                        dataSourceInfo.Dbpwd = postGis.UserPwd;
                        dataSourceInfo.Regusterationdate = DateTime.Now;
                        dataSourceInfo.Isdefault = postGis.IsDefault ? (short)1 : (short)0;
                        dataSourceInfo.Sortvalue = GetCount();
                        DbHelper.Insert(dataSourceInfo);
                        UpdateDataSource?.Invoke(this, dataSourceInfo);
                    }
                    else
                    {
                        isExist = IsNameExist(name, _datasource);
                        if (isExist)
                        {
                            MessageService.ShowMessage("数据源名称已存在");
                            return;
                        }
                        _datasource.Datasourcename = name;
                        _datasource.Remarks = remarks;
                        _datasource.Dbtype = type;
                        _datasource.Dbserver = postGis.Server;
                        _datasource.Dbport = postGis.Port;
                        _datasource.Dbname = postGis.DbName;
                        _datasource.Dbuser = postGis.UserName;
                        _datasource.Dbpwd = postGis.UserPwd;
                        _datasource.Isdefault = postGis.IsDefault ? (short)1 : (short)0;
                        _datasource.Regusterationdate = DateTime.Now;
                        UpdateEditSource?.Invoke(this, _datasource);
                    }

                    break;
                // This case reads the name and remarks from DataSource[CurrentIndex] directly and
                // reports a duplicate with ShowError. It checks no required fields, so server
                // values are saved exactly as given.
                case "Oracle":
                    var oracle = obj as OracleModel;
                    if (_isAdd)
                    {
                        // DataSource[CurrentIndex].Name is the same value already read into name
                        // at the top of the method.
                        isExist = IsNameExist(DataSource[CurrentIndex].Name);
                        if (isExist)
                        {
                            MessageService.ShowError("数据源名称已存在！");
                            return;
                        }
                        dataSourceInfo.Id = Guid.NewGuid().ToString();
                        dataSourceInfo.Datasourcename = DataSource[CurrentIndex].Name;
                        dataSourceInfo.Remarks = DataSource[CurrentIndex].Remarks;
                        dataSourceInfo.Dbtype = type;
                        dataSourceInfo.Dbserver = oracle?.DbServer;
                        dataSourceInfo.Dbport = oracle?.DbPort;
                        dataSourceInfo.Dbsid = oracle?.DbSid;
                        dataSourceInfo.Dbuser = oracle?.DbUser;
                        dataSourceInfo.Dbpwd = oracle?.DbPwd;
                        dataSourceInfo.Isdefault = oracle.IsDefault ? (short)1 : (short)0;
                        dataSourceInfo.Regusterationdate = DateTime.Now;
                        dataSourceInfo.Sortvalue = GetCount();
                        DbHelper.Insert(dataSourceInfo);
                        UpdateDataSource?.Invoke(this, dataSourceInfo);
                    }
                    else
                    {
                        isExist = IsNameExist(DataSource[CurrentIndex].Name, _datasource);
                        if (isExist)
                        {
                            MessageService.ShowError("数据源名称已存在！");
                            return;
                        }
                        _datasource.Datasourcename = DataSource[CurrentIndex].Name;
                        _datasource.Remarks = DataSource[CurrentIndex].Remarks;
                        // The Oracle edit branch rewrites Dbtype on an
                        // existing record.
                        _datasource.Dbtype = type;
                        _datasource.Dbserver = oracle?.DbServer;
                        _datasource.Dbport = oracle?.DbPort;
                        _datasource.Dbsid = oracle?.DbSid;
                        _datasource.Dbuser = oracle?.DbUser;
                        _datasource.Dbpwd = oracle?.DbPwd;
                        _datasource.Isdefault = oracle.IsDefault ? (short)1 : (short)0;
                        _datasource.Regusterationdate = DateTime.Now;
                        // The Oracle edit branch is the only one in this method that calls
                        // DbHelper.Update before raising UpdateEditSource.
                        DbHelper.Update(_datasource);
                        UpdateEditSource?.Invoke(this, _datasource);
                    }
                    break;
                // SqlServer requires server, port, database name, user and password.
                case "SqlServer":
                    var sqlServer = obj as SqlServerModel;
                    if (sqlServer == null) return;
                    if (string.IsNullOrEmpty(sqlServer.DbServer) || string.IsNullOrEmpty(sqlServer.DbPort) ||
                        string.IsNullOrEmpty(sqlServer.DbName) || string.IsNullOrEmpty(sqlServer.DbUser) ||
                        string.IsNullOrEmpty(sqlServer.DbPwd))
                    {
                        MessageService.ShowMessage("请输入完整的参数信息！");
                        return;
                    }
                    if (_isAdd)
                    {
                        isExist = IsNameExist(name);
                        if (isExist)
                        {
                            MessageService.ShowMessage("数据源名称已存在！");
                            return;
                        }
                        dataSourceInfo.Id = Guid.NewGuid().ToString();
                        dataSourceInfo.Datasourcename = name;
                        dataSourceInfo.Remarks = remarks;
                        dataSourceInfo.Dbtype = type;
                        dataSourceInfo.Dbserver = sqlServer.DbServer;
                        dataSourceInfo.Dbport = sqlServer.DbPort;
                        dataSourceInfo.Dbname = sqlServer.DbName;
                        dataSourceInfo.Dbuser = sqlServer.DbUser;
                        dataSourceInfo.Dbpwd = sqlServer.DbPwd;
                        dataSourceInfo.Regusterationdate = DateTime.Now;
                        dataSourceInfo.Isdefault = sqlServer.IsDefault ? (short)1 : (short)0;
                        dataSourceInfo.Sortvalue = GetCount();
                        DbHelper.Insert(dataSourceInfo);
                        UpdateDataSource?.Invoke(this, dataSourceInfo);
                    }
                    else
                    {
                        isExist = IsNameExist(name, _datasource);
                        if (isExist)
                        {
                            MessageService.ShowMessage("数据源名称已存在");
                            return;
                        }
                        _datasource.Datasourcename = name;
                        _datasource.Remarks = remarks;
                        _datasource.Dbtype = type;
                        _datasource.Dbserver = sqlServer.DbServer;
                        _datasource.Dbport = sqlServer.DbPort;
                        _datasource.Dbname = sqlServer.DbName;
                        _datasource.Dbuser = sqlServer.DbUser;
                        _datasource.Dbpwd = sqlServer.DbPwd;
                        _datasource.Isdefault = sqlServer.IsDefault ? (short)1 : (short)0;
                        _datasource.Regusterationdate = DateTime.Now;
                        UpdateEditSource?.Invoke(this, _datasource);
                    }
                    break;
                // Access requires only the path; the password is stored as given, whether empty or
                // not.
                case "Access":
                    var access = obj as AccessModel;
                    if (access == null) return;
                    if (string.IsNullOrEmpty(access.Path))
                    {
                        MessageService.ShowMessage("请输入路径信息！");
                        return;
                    }
                    if (_isAdd)
                    {
                        isExist = IsNameExist(name);
                        if (isExist)
                        {
                            MessageService.ShowMessage("数据源名称已存在！");
                            return;
                        }
                        dataSourceInfo.Id = Guid.NewGuid().ToString();
                        dataSourceInfo.Datasourcename = name;
                        dataSourceInfo.Remarks = remarks;
                        dataSourceInfo.Dbtype = type;
                        dataSourceInfo.Dbpath = access.Path;
                        // The file password goes into Dbpwd, the same column the server types use
                        // for their password.
                        dataSourceInfo.Dbpwd = access.UserPwd;
                        dataSourceInfo.Regusterationdate = DateTime.Now;
                        dataSourceInfo.Isdefault = access.IsDefault ? (short)1 : (short)0;
                        dataSourceInfo.Sortvalue = GetCount();
                        DbHelper.Insert(dataSourceInfo);
                        UpdateDataSource?.Invoke(this, dataSourceInfo);
                    }
                    else
                    {
                        isExist = IsNameExist(name, _datasource);
                        if (isExist)
                        {
                            MessageService.ShowMessage("数据源名称已存在");
                            return;
                        }
                        _datasource.Datasourcename = name;
                        _datasource.Remarks = remarks;
                        _datasource.Dbtype = type;
                        _datasource.Dbpath = access.Path;
                        _datasource.Dbpwd = access.UserPwd;
                        _datasource.Isdefault = access.IsDefault ? (short)1 : (short)0;
                        _datasource.Regusterationdate = DateTime.Now;
                        UpdateEditSource?.Invoke(this, _datasource);
                    }
                    break;
                // MySql requires the same five fields as SqlServer and uses the same columns.
                case "MySql":
                    var mySql = obj as MySqlModel;
                    if (mySql == null) return;
                    if (string.IsNullOrEmpty(mySql.DbServer) || string.IsNullOrEmpty(mySql.DbPort) ||
                        string.IsNullOrEmpty(mySql.DbName) || string.IsNullOrEmpty(mySql.DbUser) ||
                        string.IsNullOrEmpty(mySql.DbPwd))
                    {
                        MessageService.ShowMessage("请输入完整的参数信息！");
                        return;
                    }
                    if (_isAdd)
                    {
                        isExist = IsNameExist(name);
                        if (isExist)
                        {
                            MessageService.ShowMessage("数据源名称已存在！");
                            return;
                        }
                        dataSourceInfo.Id = Guid.NewGuid().ToString();
                        dataSourceInfo.Datasourcename = name;
                        dataSourceInfo.Remarks = remarks;
                        dataSourceInfo.Dbtype = type;
                        dataSourceInfo.Dbserver = mySql.DbServer;
                        dataSourceInfo.Dbport = mySql.DbPort;
                        dataSourceInfo.Dbname = mySql.DbName;
                        dataSourceInfo.Dbuser = mySql.DbUser;
                        dataSourceInfo.Dbpwd = mySql.DbPwd;
                        dataSourceInfo.Regusterationdate = DateTime.Now;
                        dataSourceInfo.Isdefault = mySql.IsDefault ? (short)1 : (short)0;
                        dataSourceInfo.Sortvalue = GetCount();
                        DbHelper.Insert(dataSourceInfo);
                        UpdateDataSource?.Invoke(this, dataSourceInfo);
                    }
                    else
                    {
                        isExist = IsNameExist(name, _datasource);
                        if (isExist)
                        {
                            MessageService.ShowMessage("数据源名称已存在");
                            return;
                        }
                        _datasource.Datasourcename = name;
                        _datasource.Remarks = remarks;
                        _datasource.Dbtype = type;
                        _datasource.Dbserver = mySql.DbServer;
                        _datasource.Dbport = mySql.DbPort;
                        _datasource.Dbname = mySql.DbName;
                        _datasource.Dbuser = mySql.DbUser;
                        _datasource.Dbpwd = mySql.DbPwd;
                        _datasource.Isdefault = mySql.IsDefault ? (short)1 : (short)0;
                        _datasource.Regusterationdate = DateTime.Now;
                        UpdateEditSource?.Invoke(this, _datasource);
                    }
                    break;
                // SQLite follows the Access rules: only the path is required, and the password is
                // stored as given.
                case "SQLite":
                    var sqlLite = obj as SQLiteModel;
                    if (sqlLite == null) return;
                    if (string.IsNullOrEmpty(sqlLite.Path))
                    {
                        MessageService.ShowMessage("请输入路径信息！");
                        return;
                    }
                    if (_isAdd)
                    {
                        isExist = IsNameExist(name);
                        if (isExist)
                        {
                            MessageService.ShowMessage("数据源名称已存在！");
                            return;
                        }
                        dataSourceInfo.Id = Guid.NewGuid().ToString();
                        dataSourceInfo.Datasourcename = name;
                        dataSourceInfo.Remarks = remarks;
                        dataSourceInfo.Dbtype = type;
                        dataSourceInfo.Dbpath = sqlLite.Path;
                        dataSourceInfo.Dbpwd = sqlLite.UserPwd;
                        dataSourceInfo.Regusterationdate = DateTime.Now;
                        dataSourceInfo.Isdefault = sqlLite.IsDefault ? (short)1 : (short)0;
                        dataSourceInfo.Sortvalue = GetCount();
                        DbHelper.Insert(dataSourceInfo);
                        UpdateDataSource?.Invoke(this, dataSourceInfo);
                    }
                    else
                    {
                        isExist = IsNameExist(name, _datasource);
                        if (isExist)
                        {
                            MessageService.ShowMessage("数据源名称已存在");
                            return;
                        }
                        _datasource.Datasourcename = name;
                        _datasource.Remarks = remarks;
                        _datasource.Dbtype = type;
                        _datasource.Dbpath = sqlLite.Path;
                        _datasource.Dbpwd = sqlLite.UserPwd;
                        _datasource.Isdefault = sqlLite.IsDefault ? (short)1 : (short)0;
                        _datasource.Regusterationdate = DateTime.Now;
                        UpdateEditSource?.Invoke(this, _datasource);
                    }
                    break;
                // PostgreSql requires the same five fields as SqlServer and MySql.
                case "PostgreSql":
                    var pgSql = obj as PostgreSqlModel;
                    if (pgSql == null) return;
                    if (string.IsNullOrEmpty(pgSql.DbServer) || string.IsNullOrEmpty(pgSql.DbPort) ||
                        string.IsNullOrEmpty(pgSql.DbName) || string.IsNullOrEmpty(pgSql.DbUser) ||
                        string.IsNullOrEmpty(pgSql.DbPwd))
                    {
                        MessageService.ShowMessage("请输入完整的参数信息！");
                        return;
                    }
                    if (_isAdd)
                    {
                        isExist = IsNameExist(name);
                        if (isExist)
                        {
                            MessageService.ShowMessage("数据源名称已存在！");
                            return;
                        }
                        dataSourceInfo.Id = Guid.NewGuid().ToString();
                        dataSourceInfo.Datasourcename = name;
                        dataSourceInfo.Remarks = remarks;
                        dataSourceInfo.Dbtype = type;
                        dataSourceInfo.Dbserver = pgSql.DbServer;
                        dataSourceInfo.Dbport = pgSql.DbPort;
                        dataSourceInfo.Dbname = pgSql.DbName;
                        dataSourceInfo.Dbuser = pgSql.DbUser;
                        dataSourceInfo.Dbpwd = pgSql.DbPwd;
                        dataSourceInfo.Regusterationdate = DateTime.Now;
                        dataSourceInfo.Isdefault = pgSql.IsDefault ? (short)1 : (short)0;
                        dataSourceInfo.Sortvalue = GetCount();
                        DbHelper.Insert(dataSourceInfo);
                        UpdateDataSource?.Invoke(this, dataSourceInfo);
                    }
                    else
                    {
                        isExist = IsNameExist(name, _datasource);
                        if (isExist)
                        {
                            MessageService.ShowMessage("数据源名称已存在");
                            return;
                        }
                        _datasource.Datasourcename = name;
                        _datasource.Remarks = remarks;
                        _datasource.Dbtype = type;
                        _datasource.Dbserver = pgSql.DbServer;
                        _datasource.Dbport = pgSql.DbPort;
                        _datasource.Dbname = pgSql.DbName;
                        _datasource.Dbuser = pgSql.DbUser;
                        _datasource.Dbpwd = pgSql.DbPwd;
                        _datasource.Isdefault = pgSql.IsDefault ? (short)1 : (short)0;
                        _datasource.Regusterationdate = DateTime.Now;
                        UpdateEditSource?.Invoke(this, _datasource);
                    }
                    break;
                // FTP requires server, user and password, while Folder is optional. A missing
                // value shows the same path prompt the file types use.
                case "FTP":
                    var ftpModel = obj as FTPModel;
                    if (ftpModel == null) return;
                    if (string.IsNullOrEmpty(ftpModel.Server) ||
                        string.IsNullOrEmpty(ftpModel.UserName) ||
                        string.IsNullOrEmpty(ftpModel.UserPwd))
                    {
                        MessageService.ShowMessage("请输入路径信息！");
                        return;
                    }
                    if (_isAdd)
                    {
                        isExist = IsNameExist(name);
                        if (isExist)
                        {
                            MessageService.ShowMessage("数据源名称已存在！");
                            return;
                        }
                        dataSourceInfo.Id = Guid.NewGuid().ToString();
                        dataSourceInfo.Datasourcename = name;
                        dataSourceInfo.Remarks = remarks;
                        dataSourceInfo.Dbtype = type;
                        dataSourceInfo.Dbserver = ftpModel.Server;
                        // The folder may be empty and is stored as given in Dbpath.
                        dataSourceInfo.Dbpath = ftpModel.Folder;
                        dataSourceInfo.Dbuser = ftpModel.UserName;
                        dataSourceInfo.Dbpwd = ftpModel.UserPwd;
                        dataSourceInfo.Regusterationdate = DateTime.Now;
                        dataSourceInfo.Isdefault = ftpModel.IsDefault ? (short)1 : (short)0;
                        dataSourceInfo.Sortvalue = GetCount();
                        DbHelper.Insert(dataSourceInfo);
                        UpdateDataSource?.Invoke(this, dataSourceInfo);
                    }
                    else
                    {
                        isExist = IsNameExist(name, _datasource);
                        if (isExist)
                        {
                            MessageService.ShowMessage("数据源名称已存在");
                            return;
                        }
                        _datasource.Datasourcename = name;
                        _datasource.Remarks = remarks;
                        _datasource.Dbtype = type;
                        _datasource.Dbserver = ftpModel.Server;
                        _datasource.Dbpath = ftpModel.Folder;
                        _datasource.Dbuser = ftpModel.UserName;
                        _datasource.Dbpwd = ftpModel.UserPwd;
                        _datasource.Isdefault = ftpModel.IsDefault ? (short)1 : (short)0;
                        _datasource.Regusterationdate = DateTime.Now;
                        UpdateEditSource?.Invoke(this, _datasource);
                    }
                    break;
                // SharedFolders follows the FTP rules: server, user and password are required, and
                // the share's directory is optional.
                case "SharedFolders":
                    var sharedFolders = obj as SharedFoldersModel;
                    if (sharedFolders == null) return;
                    if (string.IsNullOrEmpty(sharedFolders.Server) ||
                        string.IsNullOrEmpty(sharedFolders.UserName) ||
                        string.IsNullOrEmpty(sharedFolders.UserPwd))
                    {
                        MessageService.ShowMessage("请输入路径信息！");
                        return;
                    }
                    if (_isAdd)
                    {
                        isExist = IsNameExist(name);
                        if (isExist)
                        {
                            MessageService.ShowMessage("数据源名称已存在！");
                            return;
                        }
                        dataSourceInfo.Id = Guid.NewGuid().ToString();
                        dataSourceInfo.Datasourcename = name;
                        dataSourceInfo.Remarks = remarks;
                        dataSourceInfo.Dbtype = type;
                        dataSourceInfo.Dbserver = sharedFolders.Server;
                        // The share's directory goes into Dbpath, matching what the edit
                        // constructor reads back into Folder.
                        dataSourceInfo.Dbpath = sharedFolders.Folder;
                        dataSourceInfo.Dbuser = sharedFolders.UserName;
                        dataSourceInfo.Dbpwd = sharedFolders.UserPwd;
                        dataSourceInfo.Regusterationdate = DateTime.Now;
                        dataSourceInfo.Isdefault = sharedFolders.IsDefault ? (short)1 : (short)0;
                        dataSourceInfo.Sortvalue = GetCount();
                        DbHelper.Insert(dataSourceInfo);
                        UpdateDataSource?.Invoke(this, dataSourceInfo);
                    }
                    else
                    {
                        isExist = IsNameExist(name, _datasource);
                        if (isExist)
                        {
                            MessageService.ShowMessage("数据源名称已存在");
                            return;
                        }
                        _datasource.Datasourcename = name;
                        _datasource.Remarks = remarks;
                        _datasource.Dbtype = type;
                        _datasource.Dbserver = sharedFolders.Server;
                        _datasource.Dbpath = sharedFolders.Folder;
                        _datasource.Dbuser = sharedFolders.UserName;
                        _datasource.Dbpwd = sharedFolders.UserPwd;
                        _datasource.Isdefault = sharedFolders.IsDefault ? (short)1 : (short)0;
                        _datasource.Regusterationdate = DateTime.Now;
                        UpdateEditSource?.Invoke(this, _datasource);
                    }
                    break;
            }
            // Broadcasts true under the AddDataSource token to Messenger recipients once a case
            // finishes without returning early, after the insert or edit and its event. It is also
            // sent when no case matched the type.
            Messenger.Default.Send(true, "AddDataSource");
        }
        /// <summary>
        /// The add-mode duplicate test. The condition is built from the Datasourcename value set on
        /// the provider entity, so the query returns the rows whose name equals name. Any row at
        /// all means the name is taken.
        /// </summary>
        private bool IsNameExist(string name)
        {
            var provider = new SysDatasource{ Datasourcename= name };
            var oql = OQL.From(provider).Select().Where(provider.Datasourcename).END;
            // QueryList loads every matching row, and only the count is used.
            var list = DbHelper.QueryList<SysDatasource>(oql);
            return list.Count != 0;
        }

        /// <summary>
        /// The edit-mode duplicate test finds rows that have the same name but a different Id.
        /// Example: editing record A named Roads and saving it as Roads finds only A, which the Id
        /// condition excludes, so the result is false. Saving it under a name held by record B
        /// returns true.
        /// </summary>
        private bool IsNameExist(string name,SysDatasource datasource)
        {
            var provider = new SysDatasource();
            // The two comparisons are joined with &, so a row must both match the name and differ
            // in Id to count.
            var oql = OQL.From(provider).Select().Where(cmp=>
                cmp.Comparer(provider.Datasourcename, OQLCompare.CompareType.Equal, name) &
                cmp.Comparer(provider.Id,OQLCompare.CompareType.NotEqual,datasource.Id)
                ).END;
            var list = DbHelper.QueryList<SysDatasource>(oql);
            return list.Count != 0;
        }

        /// <summary>
        /// Counts the stored records by loading them all and taking the list length; used only as
        /// the Sortvalue of a new record.
        /// </summary>
        private int GetCount()
        {
            var provider = new SysDatasource();
            var oql = OQL.From(provider).Select().END;
            var list = DbHelper.QueryList<SysDatasource>(oql);
            return list.Count;
        }
        #endregion
    }
}

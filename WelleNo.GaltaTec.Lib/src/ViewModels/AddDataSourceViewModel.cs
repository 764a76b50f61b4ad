/*
 * Backs a dialog that registers a new data source or edits an existing one, covering spatial
 * databases, plain relational databases, file databases, FTP servers and shared folders. The
 * parameterless constructor reads Configs\DataSourceCollection.xml into DataSource groups, each
 * holding parallel lists of type names and model paths. The editing constructor runs it first,
 * then selects the group and type that match the stored record and fills that group's Model.
 * CurrentIndex and each group's CurrentType pick the type string that both TestConnectionCommand
 * and SaveConnectionCommand switch on, and the command parameter is cast to the model class of
 * that type. Testing only reports success or failure, while saving validates the fields, checks
 * that the name is unique in SysDatasource, then inserts a new record or changes the passed one
 * and raises UpdateDataSource or UpdateEditSource.
 */
using DevExpress.Mvvm;
using PWMIS.Common;
using PWMIS.DataMap.Entity;
using PWMIS.DataProvider.Data;
using WelleNo.Arcgis.Core.DataServer;
using WelleNo.Business;
using WelleNo.Business.Model;
using WelleNo.DbModels;
using WelleNo.Plugin;
using WelleNo.Utility.Common;
using WelleNo.Utility.Db;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using System.Xml;

namespace WelleNo.GaltaTec.Lib.ViewModels
{
    /// <summary>
    /// 添加数据源
    /// </summary>
    public class AddDataSourceViewModel : ViewModelBase
    {
        /// <summary>
        /// 本地化服务
        /// </summary>
        private ILocalization localization { get; set; }
        /// <summary>
        /// 是否是添加操作
        /// </summary>
        private readonly bool _isAdd;
        /// <summary>
        /// 备份 数据源配置的信息
        /// </summary>
        private readonly SysDatasource _datasource;
        public PostgreSqlSdeModel PostgreSqlSde { get; set; }
        public OracleSdeModel OracleSde { get; set; }
        public SqlServerSdeModel SqlServerSde { get; set; }
        public MDBModel MDBFile { get; set; }
        public GDBModel GDBFile { get; set; }
        /// <summary>
        /// Filled only by the parameterless constructor, with one group per group element of the
        /// configuration file, in file order. Both commands read DataSource[CurrentIndex], so they
        /// need at least one group to be loaded; when the file is missing the collection stays
        /// empty.
        /// </summary>
        public ObservableCollection<DataSourceGroupModel> DataSource { get; set; } = new ObservableCollection<DataSourceGroupModel>();
        /// <summary>
        /// Index into DataSource of the group shown in the dialog. It starts at 0, and the editing
        /// constructor moves it to the group whose Types contain the stored Dbtype.
        /// </summary>
        private int _currentIndex;
        /// <summary>
        /// The setter raises the change notification on every assignment, including one that sets
        /// the same value again, and does no range check against DataSource.Count.
        /// </summary>
        public int CurrentIndex
        {
            get { return _currentIndex; }
            set
            {
                _currentIndex = value;
                RaisePropertiesChanged("CurrentIndex");
            }
        }
        /// <summary>
        /// Each read of the property builds a new DelegateCommand. Running it blanks the name and
        /// remarks of the current group, so a name typed for one source type does not stay in the
        /// fields after the selection changes within that group.
        /// </summary>
        public ICommand SelectChangedCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // Only the group at CurrentIndex is cleared; other groups keep their Name and
                    // Remarks, and the group's Model is left as it is.
                    DataSource[CurrentIndex].Name = "";
                    DataSource[CurrentIndex].Remarks = "";
                });
            }
        }
        /// <summary>
        /// The command parameter is handed to TestConnectionEvent unchanged, as the model object of
        /// the selected type; a new command is built on each read of the property.
        /// </summary>
        public ICommand TestConnectionCommand
        {
            get
            {
                return new DelegateCommand<object>(TestConnectionEvent);
            }
        }

        /// <summary>
        /// 测试数据库连接状态
        /// </summary>
        /// <param name="obj"></param>
        private void TestConnectionEvent(object obj)
        {
            // The selected type string comes from the current group's Types list at its
            // CurrentType index, the same lookup SaveConnectionEvent uses. It must equal one of
            // the case labels below exactly, or the default branch runs. Example: with
            // CurrentIndex 1 and that group's CurrentType 2, the third type entry of the second
            // group element decides the branch.
            string type = DataSource[CurrentIndex].Types[DataSource[CurrentIndex].CurrentType];
            string connStr = "";
            // One DbConnectInfo serves the six ADO branches; each sets DbType and only the fields
            // its database needs before DbHelper.GetAdoHelper turns it into a helper.
            DbConnectInfo connectInfo = new DbConnectInfo();
            string str2 = "WelleNo.Arcgis.Core.DataServer.GeoDbConnectionHelper";
            // The helper type is created by assembly name and full type name at run time, and the
            // result is used as dynamic. ConnectToGeoDb is therefore bound only when it is called,
            // so renaming the type, its namespace, the "WelleNo.Arcgis.Core" assembly or the
            // method fails at test time rather than at compile time. The instance is created on
            // every test, before the switch, whichever source type is selected.
            System.Runtime.Remoting.ObjectHandle myob = System.Activator.CreateInstance("WelleNo.Arcgis.Core", str2);
            //通过反射来实例化对象
            dynamic obj1 = myob.Unwrap();
            // Both helpers are built on every call, but only the SpatiaLite branch calls
            // spatiaLiteConnectionHelper and only the PostGIS branch calls pgsqlConnectionHelper.
            // helper stays null outside the ADO branches.
            PgsqlConnectionHelper pgsqlConnectionHelper = new PgsqlConnectionHelper();
            SpatiaLiteConnectionHelper spatiaLiteConnectionHelper = new SpatiaLiteConnectionHelper();
            AdoHelper helper = null;
            switch (type)
            {
                case "PostgreSqlSde":
                    PostgreSqlSdeModel pgsqlsdeModel = obj as PostgreSqlSdeModel;
                    // The as cast yields null when the parameter is another model class, the ?.
                    // accesses then give null, and IsNullOrEmpty turns that into the literal text
                    // null. Example: Server host1, Port 5432, empty DbName, user u and password p
                    // build SERVER=host1;PORT=5432;DATABASE=null;USER=u;PASSWORD=p; with a
                    // trailing semicolon.
                    connStr = "SERVER=" + (string.IsNullOrEmpty(pgsqlsdeModel?.Server) ? "null" : pgsqlsdeModel?.Server)
                           + ";PORT=" + (string.IsNullOrEmpty(pgsqlsdeModel?.Port) ? "null" : pgsqlsdeModel?.Port)
                           + ";DATABASE=" + (string.IsNullOrEmpty(pgsqlsdeModel?.DbName) ? "null" : pgsqlsdeModel?.DbName)
                           + ";USER=" + (string.IsNullOrEmpty(pgsqlsdeModel?.UserName) ? "null" : pgsqlsdeModel?.UserName)
                           + ";PASSWORD=" + (string.IsNullOrEmpty(pgsqlsdeModel?.UserPwd) ? "null" : pgsqlsdeModel?.UserPwd) + ";";
                    // The first argument names the source kind to the geodatabase helper and
                    // matches the case label. The result is used directly as the if condition, so
                    // it has to convert to bool at run time. The outcome is only shown to the
                    // user; nothing is stored.
                    if (obj1.ConnectToGeoDb("PostgreSqlSde", connStr))
                    {
                        MessageService.ShowMessage(localization.GetString("DataBaseTestSucess"));
                    }
                    else
                    {
                        MessageService.ShowError(localization.GetString("DataBaseTestFailed"));
                    }
                    break;
                case "OracleSde":
                    OracleSdeModel oraclesdeModel = obj as OracleSdeModel;
                    // Oracle SDE uses the same key layout as PostgreSqlSde, except that the third
                    // key is SERVICE and is filled from Sid instead of a database name. Empty
                    // values again become the text null.
                    connStr = "SERVER=" + (string.IsNullOrEmpty(oraclesdeModel?.Server) ? "null" : oraclesdeModel?.Server)
                            + ";PORT=" + (string.IsNullOrEmpty(oraclesdeModel?.Port) ? "null" : oraclesdeModel?.Port)
                            + ";SERVICE=" + (string.IsNullOrEmpty(oraclesdeModel?.Sid) ? "null" : oraclesdeModel?.Sid)
                            + ";USER=" + (string.IsNullOrEmpty(oraclesdeModel?.UserName) ? "null" : oraclesdeModel?.UserName)
                            + ";PASSWORD=" + (string.IsNullOrEmpty(oraclesdeModel?.UserPwd) ? "null" : oraclesdeModel?.UserPwd) + ";";
                    if (obj1.ConnectToGeoDb("OracleSde", connStr))
                    {
                        MessageService.ShowMessage(localization.GetString("DataBaseTestSucess"));
                    }
                    else
                    {
                        MessageService.ShowError(localization.GetString("DataBaseTestFailed"));
                    }
                    break;
                case "SqlServerSde":
                    SqlServerSdeModel sqlsdModel = obj as SqlServerSdeModel;
                    // SqlServerSde builds the same SERVER, PORT, DATABASE, USER and PASSWORD
                    // string as PostgreSqlSde from the same model fields; only the kind name
                    // passed to ConnectToGeoDb differs.
                    connStr = "SERVER=" + (string.IsNullOrEmpty(sqlsdModel?.Server) ? "null" : sqlsdModel?.Server)
                            + ";PORT=" + (string.IsNullOrEmpty(sqlsdModel?.Port) ? "null" : sqlsdModel?.Port)
                            + ";DATABASE=" + (string.IsNullOrEmpty(sqlsdModel?.DbName) ? "null" : sqlsdModel?.DbName)
                            + ";USER=" + (string.IsNullOrEmpty(sqlsdModel?.UserName) ? "null" : sqlsdModel?.UserName)
                            + ";PASSWORD=" + (string.IsNullOrEmpty(sqlsdModel?.UserPwd) ? "null" : sqlsdModel?.UserPwd) + ";";
                    if (obj1.ConnectToGeoDb("SqlServerSde", connStr))
                    {
                        MessageService.ShowMessage(localization.GetString("DataBaseTestSucess"));
                    }
                    else
                    {
                        MessageService.ShowError(localization.GetString("DataBaseTestFailed"));
                    }
                    break;
                case "MDB":
                    MDBModel mdbModel = obj as MDBModel;
                    // File geodatabases pass the path alone as the connection string, with no key
                    // names and no null substitution. A missing model or an empty path therefore
                    // reaches ConnectToGeoDb as null or empty.
                    connStr = mdbModel?.Path;
                    if (obj1.ConnectToGeoDb("MDB", connStr))
                    {
                        MessageService.ShowMessage(localization.GetString("DataBaseTestSucess"));
                    }
                    else
                    {
                        MessageService.ShowError(localization.GetString("DataBaseTestFailed"));
                    }
                    break;
                case "GDB":
                    GDBModel gdbModel = obj as GDBModel;
                    // GDB follows the MDB branch, passing the path as is and GDB as the kind name.
                    connStr = gdbModel?.Path;
                    if (obj1.ConnectToGeoDb("GDB", connStr))
                    {
                        MessageService.ShowMessage(localization.GetString("DataBaseTestSucess"));
                    }
                    else
                    {
                        MessageService.ShowError(localization.GetString("DataBaseTestFailed"));
                    }
                    break;
                case "SpatiaLite":
                    SpatiaLiteModel spatialiteModel0 = obj as SpatiaLiteModel;
                    connStr = spatialiteModel0?.Path;
                    // SpatiaLite files are checked through SpatiaLiteConnectionHelper with the
                    // path alone, not through the geodatabase helper created by reflection.
                    if (spatiaLiteConnectionHelper.ConnectToSpatiaLite(connStr))
                    {
                        MessageService.ShowMessage(localization.GetString("DataBaseTestSucess"));
                    }
                    else
                    {
                        MessageService.ShowError(localization.GetString("DataBaseTestFailed"));
                    }
                    break;
                case "PostGIS":
                    PostGISModel postgisModel = obj as PostGISModel;
                    // PostGIS goes to PgsqlConnectionHelper.ConnectPostgre, and its string starts
                    // with HOST= instead of SERVER=; the other keys and the null substitution
                    // match the SDE branches. Example: Server host1 and Port 5432 give a string
                    // beginning HOST=host1;PORT=5432;DATABASE= followed by the name.
                    connStr = "HOST=" + (string.IsNullOrEmpty(postgisModel?.Server) ? "null" : postgisModel?.Server)
                             + ";PORT=" + (string.IsNullOrEmpty(postgisModel?.Port) ? "null" : postgisModel?.Port)
                             + ";DATABASE=" + (string.IsNullOrEmpty(postgisModel?.DbName) ? "null" : postgisModel?.DbName)
                             + ";USER=" + (string.IsNullOrEmpty(postgisModel?.UserName) ? "null" : postgisModel?.UserName)
                             + ";PASSWORD=" + (string.IsNullOrEmpty(postgisModel?.UserPwd) ? "null" : postgisModel?.UserPwd) + ";";
                    if (pgsqlConnectionHelper.ConnectPostgre(connStr))
                    {
                        MessageService.ShowMessage(localization.GetString("DataBaseTestSucess"));
                    }
                    else
                    {
                        MessageService.ShowError(localization.GetString("DataBaseTestFailed"));
                    }
                    break;
                case "Oracle":
                    OracleModel oacleModel = obj as OracleModel;
                    // The plain Oracle branch copies server, port, SID, user and password into
                    // connectInfo and leaves DbName and DbPath unset. TestAdoConection then opens
                    // and closes the connection and shows the message itself.
                    connectInfo.DbType = DBMSType.Oracle;
                    connectInfo.DbServer = oacleModel?.DbServer;
                    connectInfo.DbPort = oacleModel?.DbPort;
                    connectInfo.DbSid = oacleModel?.DbSid;
                    connectInfo.DbUser = oacleModel?.DbUser;
                    connectInfo.DbPwd = oacleModel?.DbPwd;
                    helper = DbHelper.GetAdoHelper(connectInfo);
                    TestAdoConection(helper);
                    break;

                case "SqlServer":
                    SqlServerModel sqlserverModel = obj as SqlServerModel;
                    // For SqlServer, connectInfo gets server, database name, user and password;
                    // this branch does not set DbPort.
                    connectInfo.DbType = DBMSType.SqlServer;
                    connectInfo.DbServer = sqlserverModel?.DbServer;
                    connectInfo.DbName = sqlserverModel?.DbName;
                    connectInfo.DbUser = sqlserverModel?.DbUser;
                    connectInfo.DbPwd = sqlserverModel?.DbPwd;
                    helper = DbHelper.GetAdoHelper(connectInfo);
                    TestAdoConection(helper);
                    break;

                case "Access":
                    AccessModel accessModel = obj as AccessModel;
                    // Access needs only the file path and an optional password, and the rest of
                    // connectInfo stays unset.
                    connectInfo.DbType = DBMSType.Access;
                    connectInfo.DbPath = accessModel?.Path;
                    connectInfo.DbPwd = accessModel?.UserPwd;
                    helper = DbHelper.GetAdoHelper(connectInfo);
                    TestAdoConection(helper);
                    break;

                case "MySql":
                    MySqlModel mysqlModel = obj as MySqlModel;
                    // MySql copies all five network fields, the same set the PostgreSql branch
                    // further down uses.
                    connectInfo.DbType = DBMSType.MySql;
                    connectInfo.DbServer = mysqlModel?.DbServer;
                    connectInfo.DbPort = mysqlModel?.DbPort;
                    connectInfo.DbName = mysqlModel?.DbName;
                    connectInfo.DbUser = mysqlModel?.DbUser;
                    connectInfo.DbPwd = mysqlModel?.DbPwd;
                    helper = DbHelper.GetAdoHelper(connectInfo);
                    TestAdoConection(helper);
                    break;

                case "SQLite":
                    SQLiteModel sqliteModel = obj as SQLiteModel;
                    // SQLite is tested through the ADO helper with path and password, unlike
                    // SpatiaLite, which uses its own helper above.
                    connectInfo.DbType = DBMSType.SQLite;
                    connectInfo.DbPath = sqliteModel?.Path;
                    connectInfo.DbPwd = sqliteModel?.UserPwd;
                    helper = DbHelper.GetAdoHelper(connectInfo);
                    TestAdoConection(helper);
                    break;

                case "PostgreSql":
                    PostgreSqlModel pgsqlModel = obj as PostgreSqlModel;
                    // This plain PostgreSql branch goes through DbHelper and TestAdoConection. The
                    // PostGIS branch, with the same model fields, builds its own string for
                    // PgsqlConnectionHelper instead.
                    connectInfo.DbType = DBMSType.PostgreSQL;
                    connectInfo.DbServer = pgsqlModel?.DbServer;
                    connectInfo.DbPort = pgsqlModel?.DbPort;
                    connectInfo.DbName = pgsqlModel?.DbName;
                    connectInfo.DbUser = pgsqlModel?.DbUser;
                    connectInfo.DbPwd = pgsqlModel?.DbPwd;
                    helper = DbHelper.GetAdoHelper(connectInfo);
                    TestAdoConection(helper);
                    break;

                case "FTP":
                    FTPModel ftpmodel = obj as FTPModel;
                    // FTP passes server, folder, user name and password separately to
                    // FTPConnectionHelper.CheckFtp rather than as a connection string, and the
                    // boolean result picks the message.
                    if (FTPConnectionHelper.CheckFtp(ftpmodel?.Server, ftpmodel?.Folder, ftpmodel.UserName, ftpmodel.UserPwd))
                    {
                        MessageService.ShowMessage(localization.GetString("DataBaseTestSucess"));
                    }
                    else
                    {
                        MessageService.ShowError(localization.GetString("DataBaseTestFailed"));
                    }
                    break;

                case "SharedFolders":
                    SharedFoldersModel sharedFoldersmodel = obj as SharedFoldersModel;
                    // The share path is joined as a UNC name: two leading backslashes, the server,
                    // one backslash, then the folder. Example: Server fs1 and Folder maps give
                    // \\fs1\maps. Because string concatenation treats null as empty, a null server
                    // or folder joins as an empty piece.
                    if (ShareFoldersConnectionHelper.connectState("\\\\" + sharedFoldersmodel?.Server + "\\" + sharedFoldersmodel?.Folder, sharedFoldersmodel?.UserName, sharedFoldersmodel?.UserPwd))
                    {
                        MessageService.ShowMessage(localization.GetString("DataBaseTestSucess"));
                    }
                    else
                    {
                        MessageService.ShowError(localization.GetString("DataBaseTestFailed"));
                    }
                    break;
                default:
                    // Any type string not matched above, including one from a configuration entry
                    // that has no branch here, gets only an informational message, and no
                    // connection is tried.
                    MessageService.ShowMessage("暂不支持测试该数据源");
                    break;
            }
        }

        /// <summary>
        /// Opens and closes the connection from the given AdoHelper once and reports the result to
        /// the user. Callers pass a helper built from connectInfo; the method never sees the type
        /// string.
        /// </summary>
        private void TestAdoConection(AdoHelper ado)
        {
            System.Data.IDbConnection conn = ado.GetDbConnection();
            // Only a connection in the Closed state is opened. If GetDbConnection returns a
            // connection in any other state, the open step is skipped and success is reported at
            // once.
            if (conn.State == System.Data.ConnectionState.Closed)
            {
                try
                {
                    conn.Open();
                }
                catch (Exception ex)
                {
                    // The failure message goes to the user and the exception only to the debug
                    // log, when a logger exists. The return keeps the success message below from
                    // showing as well.
                    MessageService.ShowError(localization.GetString("DataBaseTestFailed"));
                    AppHost.Current.Logger?.Debug(ex);
                    return;
                }
                finally
                {
                    // The finally block runs after a successful Open and after the catch,
                    // including its return, so the test does not leave a connection it opened
                    // open.
                    conn.Close();
                }
            }
            // Reached after a successful open and close, or when the connection was not Closed to
            // begin with.
            MessageService.ShowMessage(localization.GetString("DataBaseTestSucess"));
        }

        /// <summary>
        /// The command parameter is the model of the selected type; SaveConnectionEvent casts it
        /// according to the selected type string.
        /// </summary>
        public ICommand SaveConnectionCommand
        {
            get
            {
                return new DelegateCommand<object>(SaveConnectionEvent);
            }
        }

        /// <summary>
        /// Raised after a new record has been inserted, with that record converted to
        /// DataSourceModel. Only the add path raises it.
        /// </summary>
        public event EventHandler<DataSourceModel> UpdateDataSource;

        /// <summary>
        /// Raised on the edit path after the fields of the record passed to the editing constructor
        /// have been changed; that same object, converted to DataSourceModel, is handed on.
        /// </summary>
        public event EventHandler<DataSourceModel> UpdateEditSource;


        /// <summary>
        /// Builds the type list for the dialog. The localization service is fetched first because
        /// group headers are localized while the file is read. _isAdd is set to true here, and the
        /// editing constructor sets it to false after this body has run.
        /// </summary>
        public AddDataSourceViewModel()
        {
            localization = AppHost.Current.PluginProvider.Get<ILocalization>();
            _isAdd = true;
            // The configuration path is relative to the root path returned by PathHelper. When the
            // file is absent, the error is shown and the constructor returns with DataSource empty
            // and _isAdd still true.
            string file = Path.Combine(PathHelper.GetCurrentRootPath(), @"Configs\DataSourceCollection.xml");
            if (!File.Exists(file))
            {
                MessageService.ShowError("未找到数据源配置文件！");
                return;
            }
            XmlDocument doc = new XmlDocument();
            doc.Load(file);
            // Only direct child elements named group under the document root are read. Each
            // group's header attribute is used as a localization key, not as display text; a
            // missing header passes null to GetString.
            XmlNodeList nodes = doc.DocumentElement.SelectNodes("group");
            if (nodes != null && nodes.Count > 0)
            {
                foreach (XmlNode node in nodes)
                {
                    DataSourceGroupModel group = new DataSourceGroupModel()
                    {
                        Group = localization.GetString(node.Attributes["header"]?.Value)
                    };
                    // Every child node of a group adds one entry to Types and one to Paths, so the
                    // two lists stay parallel and an index into Types is also valid in Paths. A
                    // child without a type or modelPath attribute adds null.
                    foreach (XmlNode item in node.ChildNodes)
                    {
                        group.Types.Add(item.Attributes["type"]?.Value);
                        group.Paths.Add(item.Attributes["modelPath"]?.Value);
                    }
                    //获取model
                    string path = "WelleNo.Business" + group.Paths.FirstOrDefault()?.Replace("/", ".");
                    // ModelType comes from the first child's modelPath only: slashes become dots,
                    // the result is appended to WelleNo.Business, and that name is looked up in
                    // WelleNo.Business.dll. Example: a modelPath of /Model/Foo gives
                    // WelleNo.Business.Model.Foo. A group with no children looks up the bare name
                    // WelleNo.Business, and GetType returns null when no such type exists.
                    group.ModelType = Assembly.LoadFrom("WelleNo.Business.dll").GetType(path);
                    // Groups are added in file order, and that order fixes the indexes later held
                    // in CurrentIndex.
                    DataSource.Add(group);
                }
            }
        }
        /// <summary>
        /// Opens the dialog for an existing record. model supplies what is shown, while data is
        /// kept in _datasource as the object the save command later changes and hands on. this()
        /// runs first, so DataSource is already filled when the loop searches it.
        /// </summary>
        public AddDataSourceViewModel(DataSourceModel model, SysDatasource data) : this()
        {
            _isAdd = false;
            _datasource = data;
            for (int i = 0; i < DataSource.Count; i++)
            {
                // The stored Dbtype is looked up in each group's Types list. IndexOf compares
                // strings exactly, so a type stored with different letter case matches no group.
                // When no group contains it, nothing is selected and CurrentIndex stays 0.
                int itemIndex = DataSource[i].Types.IndexOf(model.DatasourceInfo.Dbtype);
                if (itemIndex > -1)
                {
                    // CurrentIndex is set before the group's own fields. The trailing break stops
                    // the search at the first group that lists the type, so a type listed in two
                    // groups is always opened in the earlier one.
                    CurrentIndex = i;
                    DataSource[i].CurrentType = itemIndex;
                    DataSource[i].Name = model.DatasourceInfo.Datasourcename;
                    DataSource[i].Remarks = model.DatasourceInfo.Remarks;
                    // Each branch rebuilds the model class that the save command casts to for that
                    // type and copies the stored fields back into it. An Isdefault of 1 becomes
                    // IsDefault true, and any other value becomes false.
                    switch (model.DatasourceInfo.Dbtype)
                    {
                        case "PostgreSqlSde":
                            PostgreSqlSdeModel pgsqlsdeModel = new PostgreSqlSdeModel()
                            {
                                Server = model.DatasourceInfo.Dbserver,
                                Port = model.DatasourceInfo.Dbport,
                                DbName = model.DatasourceInfo.Dbname,
                                UserName = model.DatasourceInfo.Dbuser,
                                UserPwd = model.DatasourceInfo.Dbpwd,
                                IsDefault = model.DatasourceInfo.Isdefault == 1
                            };
                            // The rebuilt model is stored on the group's Model, not on the
                            // PostgreSqlSde property of this view model.
                            DataSource[i].Model = pgsqlsdeModel;
                            break;
                        case "OracleSde":
                            OracleSdeModel oraclesdeModel = new OracleSdeModel()
                            {
                                Server = model.DatasourceInfo.Dbserver,
                                Port = model.DatasourceInfo.Dbport,
                                Sid = model.DatasourceInfo.Dbsid,
                                UserName = model.DatasourceInfo.Dbuser,
                                UserPwd = model.DatasourceInfo.Dbpwd,
                                IsDefault = model.DatasourceInfo.Isdefault == 1
                            };
                            DataSource[i].Model = oraclesdeModel;
                            break;
                        case "SqlServerSde":
                            SqlServerSdeModel sqlserversdeModel = new SqlServerSdeModel()
                            {
                                Server = model.DatasourceInfo.Dbserver,
                                Port = model.DatasourceInfo.Dbport,
                                DbName = model.DatasourceInfo.Dbname,
                                UserName = model.DatasourceInfo.Dbuser,
                                UserPwd = model.DatasourceInfo.Dbpwd,
                                IsDefault = model.DatasourceInfo.Isdefault == 1
                            };
                            DataSource[i].Model = sqlserversdeModel;
                            break;
                        // File types restore only the path and the default flag, since the MDB,
                        // GDB and SpatiaLite save branches store nothing else for them.
                        case "MDB":
                            MDBModel mdbModel = new MDBModel()
                            {
                                Path = model.DatasourceInfo.Dbpath,
                                IsDefault = model.DatasourceInfo.Isdefault == 1
                            };
                            DataSource[i].Model = mdbModel;
                            break;
                        case "GDB":
                            GDBModel gdbModel = new GDBModel()
                            {
                                Path = model.DatasourceInfo.Dbpath,
                                IsDefault = model.DatasourceInfo.Isdefault == 1
                            };
                            DataSource[i].Model = gdbModel;
                            break;
                        case "SpatiaLite":
                            SpatiaLiteModel spatialiteModel = new SpatiaLiteModel()
                            {
                                Path = model.DatasourceInfo.Dbpath,
                                IsDefault = model.DatasourceInfo.Isdefault == 1
                            };
                            DataSource[i].Model = spatialiteModel;
                            break;
                        case "PostGIS":
                            PostGISModel postgisModel = new PostGISModel()
                            {
                                Server = model.DatasourceInfo.Dbserver,
                                Port = model.DatasourceInfo.Dbport,
                                DbName = model.DatasourceInfo.Dbname,
                                UserName = model.DatasourceInfo.Dbuser,
                                UserPwd = model.DatasourceInfo.Dbpwd,
                                IsDefault = model.DatasourceInfo.Isdefault == 1
                            };
                            DataSource[i].Model = postgisModel;
                            break;
                        case "Oracle":
                            OracleModel oracleModel = new OracleModel()
                            {
                                DbServer = model.DatasourceInfo.Dbserver,
                                DbPort = model.DatasourceInfo.Dbport,
                                DbSid = model.DatasourceInfo.Dbsid,
                                DbUser = model.DatasourceInfo.Dbuser,
                                DbPwd = model.DatasourceInfo.Dbpwd,
                                IsDefault = model.DatasourceInfo.Isdefault == 1
                            };
                            DataSource[i].Model = oracleModel;
                            break;
                        case "SqlServer":
                            SqlServerModel sqlserverModel = new SqlServerModel()
                            {
                                DbServer = model.DatasourceInfo.Dbserver,
                                DbPort = model.DatasourceInfo.Dbport,
                                DbName = model.DatasourceInfo.Dbname,
                                DbUser = model.DatasourceInfo.Dbuser,
                                DbPwd = model.DatasourceInfo.Dbpwd,
                                IsDefault = model.DatasourceInfo.Isdefault == 1
                            };
                            DataSource[i].Model = sqlserverModel;
                            break;
                        // Access and SQLite restore a password next to the path, because their
                        // save branches store one.
                        case "Access":
                            AccessModel accessModel = new AccessModel()
                            {
                                Path = model.DatasourceInfo.Dbpath,
                                UserPwd = model.DatasourceInfo.Dbpwd,
                                IsDefault = model.DatasourceInfo.Isdefault == 1
                            };
                            DataSource[i].Model = accessModel;
                            break;
                        case "MySql":
                            MySqlModel mysqlModel = new MySqlModel()
                            {
                                DbServer = model.DatasourceInfo.Dbserver,
                                DbPort = model.DatasourceInfo.Dbport,
                                DbName = model.DatasourceInfo.Dbname,
                                DbUser = model.DatasourceInfo.Dbuser,
                                DbPwd = model.DatasourceInfo.Dbpwd,
                                IsDefault = model.DatasourceInfo.Isdefault == 1
                            };
                            DataSource[i].Model = mysqlModel;
                            break;
                        case "SQLite":
                            SQLiteModel sqliteModel = new SQLiteModel()
                            {
                                Path = model.DatasourceInfo.Dbpath,
                                UserPwd = model.DatasourceInfo.Dbpwd,
                                IsDefault = model.DatasourceInfo.Isdefault == 1
                            };
                            DataSource[i].Model = sqliteModel;
                            break;
                        case "PostgreSql":
                            PostgreSqlModel pgsqlModel = new PostgreSqlModel()
                            {
                                DbServer = model.DatasourceInfo.Dbserver,
                                DbPort = model.DatasourceInfo.Dbport,
                                DbName = model.DatasourceInfo.Dbname,
                                DbUser = model.DatasourceInfo.Dbuser,
                                DbPwd = model.DatasourceInfo.Dbpwd,
                                IsDefault = model.DatasourceInfo.Isdefault == 1
                            };
                            DataSource[i].Model = pgsqlModel;
                            break;
                        // FTP and shared folders keep the folder in the Dbpath column, so Folder
                        // is read back from Dbpath and the server from Dbserver.
                        case "FTP":
                            FTPModel ftpmodel = new FTPModel()
                            {
                                Server = model.DatasourceInfo.Dbserver,
                                Folder = model.DatasourceInfo.Dbpath,
                                UserName = model.DatasourceInfo.Dbuser,
                                UserPwd = model.DatasourceInfo.Dbpwd,
                                IsDefault = model.DatasourceInfo.Isdefault == 1
                            };
                            DataSource[i].Model = ftpmodel;
                            break;
                        case "SharedFolders":
                            SharedFoldersModel sharedFoldersmodel = new SharedFoldersModel()
                            {
                                Server = model.DatasourceInfo.Dbserver,
                                Folder = model.DatasourceInfo.Dbpath,
                                UserName = model.DatasourceInfo.Dbuser,
                                UserPwd = model.DatasourceInfo.Dbpwd,
                                IsDefault = model.DatasourceInfo.Isdefault == 1
                            };
                            DataSource[i].Model = sharedFoldersmodel;
                            break;
                        // A stored type that a group lists but that has no branch here leaves that
                        // group with a null Model.
                        default:
                            DataSource[i].Model = null;
                            break;
                    }
                    // Leaves the for loop, not just the switch, once the matching group has been
                    // filled.
                    break;
                }
            }
        }

        /// <summary>
        /// Validates the entered values for the selected type, then either inserts a new
        /// SysDatasource or changes _datasource. Every failed check shows a message and returns
        /// before anything is written, except a null model, which returns silently. Each branch
        /// runs in the same order: cast, field check, name check, fill, then write or event.
        /// </summary>
        private void SaveConnectionEvent(object obj)
        {
            // Uses the same lookup as the test command, so the type that was tested is the type
            // that gets saved.
            string type = DataSource[CurrentIndex].Types[DataSource[CurrentIndex].CurrentType];
            SysDatasource datasource = new SysDatasource();
            string name = DataSource[CurrentIndex].Name;
            string remarks = DataSource[CurrentIndex].Remarks;
            // The name check comes before the type switch, so an empty name stops every type,
            // including any that has no branch below. Remarks may be empty.
            if (string.IsNullOrEmpty(name))
            {
                MessageService.ShowMessage("数据源名称为空，请输入！");
                return;
            }
            switch (type)
            {
                case "PostgreSqlSde":
                    PostgreSqlSdeModel pgsqlsde = obj as PostgreSqlSdeModel;
                    // A parameter that is not a PostgreSqlSdeModel ends the save with no message,
                    // and the AddDataSource notification at the end is not sent.
                    if (pgsqlsde == null)
                    {
                        return;
                    }
                    else if (string.IsNullOrEmpty(pgsqlsde.Server)
                       || string.IsNullOrEmpty(pgsqlsde.Port)
                       || string.IsNullOrEmpty(pgsqlsde.DbName)
                       || string.IsNullOrEmpty(pgsqlsde.UserName)
                       || string.IsNullOrEmpty(pgsqlsde.UserPwd))
                    {
                        MessageService.ShowMessage("请输入完整的参数信息！");
                        return;
                    }
                    // _isAdd chooses between insert and edit. In add mode the name must not exist
                    // at all. In edit mode the overload excludes the record being edited, so
                    // keeping an unchanged name passes.
                    if (_isAdd)
                    {
                        if (IsNameExist(name))
                        {
                            MessageService.ShowMessage("数据源名称已存在！");
                            return;
                        }
                        // A new record gets a fresh GUID string as its Id, and Regusterationdate
                        // takes the local time of the save.
                        datasource.Id = Guid.NewGuid().ToString();
                        datasource.Datasourcename = name;
                        datasource.Remarks = remarks;
                        datasource.Dbtype = "PostgreSqlSde";
                        datasource.Dbserver = pgsqlsde.Server;
                        datasource.Dbport = pgsqlsde.Port;
                        datasource.Dbname = pgsqlsde.DbName;
                        datasource.Dbuser = pgsqlsde.UserName;
                        datasource.Dbpwd = pgsqlsde.UserPwd;
                        datasource.Regusterationdate = DateTime.Now;
                        // The default flag is stored as a short, 1 for true and 0 for false, the
                        // same encoding the editing constructor reads back.
                        datasource.Isdefault = pgsqlsde.IsDefault ? (short)1 : (short)0;
                        // Sortvalue is the number of rows counted before the insert. Example: with
                        // three records already stored, the new one gets 3.
                        datasource.Sortvalue = (long)GetCount();
                        // The insert runs before UpdateDataSource, so listeners receive a record
                        // that is already in the table.
                        DbHelper.Insert(datasource);
                        UpdateDataSource?.Invoke(this, (DataSourceModel)datasource);
                    }
                    else
                    {
                        // The edit branch changes the object passed in by the caller and then
                        // raises UpdateEditSource. It does not call DbHelper itself, so writing
                        // the change is left to the listener. Dbtype is set to the selected type.
                        if (IsNameExist(name, _datasource))
                        {
                            MessageService.ShowMessage("数据源名称已存在");
                            return;
                        }
                        // These assignments change the object handed to the editing constructor,
                        // so whoever holds that reference sees the new values even when no
                        // listener is attached. The Id is left as it was.
                        _datasource.Datasourcename = name;
                        _datasource.Remarks = remarks;
                        _datasource.Dbtype = "PostgreSqlSde";
                        _datasource.Dbserver = pgsqlsde.Server;
                        _datasource.Dbport = pgsqlsde.Port;
                        _datasource.Dbname = pgsqlsde.DbName;
                        _datasource.Dbuser = pgsqlsde.UserName;
                        _datasource.Dbpwd = pgsqlsde.UserPwd;
                        _datasource.Isdefault = pgsqlsde.IsDefault ? (short)1 : (short)0;
                        _datasource.Regusterationdate = DateTime.Now;
                        UpdateEditSource?.Invoke(this, (DataSourceModel)_datasource);
                    }
                    break;

                case "OracleSde":
                    // OracleSde requires a Sid in place of a database name and stores it in Dbsid;
                    // otherwise it follows the PostgreSqlSde branch.
                    OracleSdeModel oraclesde = obj as OracleSdeModel;
                    if (oraclesde == null)
                    {
                        return;
                    }
                    else if (string.IsNullOrEmpty(oraclesde.Server)
                       || string.IsNullOrEmpty(oraclesde.Port)
                       || string.IsNullOrEmpty(oraclesde.Sid)
                       || string.IsNullOrEmpty(oraclesde.UserName)
                       || string.IsNullOrEmpty(oraclesde.UserPwd))
                    {
                        MessageService.ShowMessage("请输入完整的参数信息！");
                        return;
                    }
                    if (_isAdd)
                    {
                        if (IsNameExist(name))
                        {
                            MessageService.ShowMessage("数据源名称已存在！");
                            return;
                        }
                        datasource.Id = Guid.NewGuid().ToString();
                        datasource.Datasourcename = name;
                        datasource.Remarks = remarks;
                        datasource.Dbtype = "OracleSde";
                        datasource.Dbserver = oraclesde.Server;
                        datasource.Dbport = oraclesde.Port;
                        datasource.Dbsid = oraclesde.Sid;
                        datasource.Dbuser = oraclesde.UserName;
                        datasource.Dbpwd = oraclesde.UserPwd;
                        datasource.Regusterationdate = DateTime.Now;
                        datasource.Isdefault = oraclesde.IsDefault ? (short)1 : (short)0;
                        datasource.Sortvalue = (long)GetCount();
                        DbHelper.Insert(datasource);
                        UpdateDataSource?.Invoke(this, (DataSourceModel)datasource);
                    }
                    else
                    {
                        if (IsNameExist(name, _datasource))
                        {
                            MessageService.ShowMessage("数据源名称已存在");
                            return;
                        }
                        _datasource.Datasourcename = name;
                        _datasource.Remarks = remarks;
                        _datasource.Dbtype = "OracleSde";
                        _datasource.Dbserver = oraclesde.Server;
                        _datasource.Dbport = oraclesde.Port;
                        _datasource.Dbsid = oraclesde.Sid;
                        _datasource.Dbuser = oraclesde.UserName;
                        _datasource.Dbpwd = oraclesde.UserPwd;
                        _datasource.Isdefault = oraclesde.IsDefault ? (short)1 : (short)0;
                        _datasource.Regusterationdate = DateTime.Now;
                        UpdateEditSource?.Invoke(this, (DataSourceModel)_datasource);
                    }
                    break;

                case "SqlServerSde":
                    SqlServerSdeModel sqlserversde = obj as SqlServerSdeModel;
                    if (sqlserversde == null)
                    {
                        return;
                    }
                    else if (string.IsNullOrEmpty(sqlserversde.Server)
                       || string.IsNullOrEmpty(sqlserversde.Port)
                       || string.IsNullOrEmpty(sqlserversde.DbName)
                       || string.IsNullOrEmpty(sqlserversde.UserName)
                       || string.IsNullOrEmpty(sqlserversde.UserPwd))
                    {
                        MessageService.ShowMessage("请输入完整的参数信息！");
                        return;
                    }
                    if (_isAdd)
                    {
                        if (IsNameExist(name))
                        {
                            MessageService.ShowMessage("数据源名称已存在！");
                            return;
                        }
                        datasource.Id = Guid.NewGuid().ToString();
                        datasource.Datasourcename = name;
                        datasource.Remarks = remarks;
                        datasource.Dbtype = "SqlServerSde";
                        datasource.Dbserver = sqlserversde.Server;
                        datasource.Dbport = sqlserversde.Port;
                        datasource.Dbname = sqlserversde.DbName;
                        datasource.Dbuser = sqlserversde.UserName;
                        datasource.Dbpwd = sqlserversde.UserPwd;
                        datasource.Regusterationdate = DateTime.Now;
                        datasource.Isdefault = sqlserversde.IsDefault ? (short)1 : (short)0;
                        datasource.Sortvalue = (long)GetCount();
                        DbHelper.Insert(datasource);
                        UpdateDataSource?.Invoke(this, (DataSourceModel)datasource);
                    }
                    else
                    {
                        if (IsNameExist(name, _datasource))
                        {
                            MessageService.ShowMessage("数据源名称已存在");
                            return;
                        }
                        _datasource.Datasourcename = name;
                        _datasource.Remarks = remarks;
                        _datasource.Dbtype = "SqlServerSde";
                        _datasource.Dbserver = sqlserversde.Server;
                        _datasource.Dbport = sqlserversde.Port;
                        _datasource.Dbname = sqlserversde.DbName;
                        _datasource.Dbuser = sqlserversde.UserName;
                        _datasource.Dbpwd = sqlserversde.UserPwd;
                        _datasource.Isdefault = sqlserversde.IsDefault ? (short)1 : (short)0;
                        _datasource.Regusterationdate = DateTime.Now;
                        UpdateEditSource?.Invoke(this, (DataSourceModel)_datasource);
                    }
                    break;

                case "MDB":
                    // The file types need only a path, and name, remarks, path and default flag
                    // are all that gets stored.
                    MDBModel mdbfile = obj as MDBModel;
                    if (mdbfile == null)
                    {
                        return;
                    }
                    else if (string.IsNullOrEmpty(mdbfile.Path))
                    {
                        MessageService.ShowMessage("请输入路径信息！");
                        return;
                    }
                    if (_isAdd)
                    {
                        if (IsNameExist(name))
                        {
                            MessageService.ShowMessage("数据源名称已存在！");
                            return;
                        }
                        datasource.Id = Guid.NewGuid().ToString();
                        datasource.Datasourcename = name;
                        datasource.Remarks = remarks;
                        datasource.Dbtype = "MDB";
                        datasource.Dbpath = mdbfile.Path;
                        datasource.Regusterationdate = DateTime.Now;
                        datasource.Isdefault = mdbfile.IsDefault ? (short)1 : (short)0;
                        datasource.Sortvalue = (long)GetCount();
                        DbHelper.Insert(datasource);
                        UpdateDataSource?.Invoke(this, (DataSourceModel)datasource);
                    }
                    else
                    {
                        if (IsNameExist(name, _datasource))
                        {
                            MessageService.ShowMessage("数据源名称已存在");
                            return;
                        }
                        _datasource.Datasourcename = name;
                        _datasource.Remarks = remarks;
                        _datasource.Dbtype = "MDB";
                        _datasource.Dbpath = mdbfile.Path;
                        _datasource.Isdefault = mdbfile.IsDefault ? (short)1 : (short)0;
                        _datasource.Regusterationdate = DateTime.Now;
                        UpdateEditSource?.Invoke(this, (DataSourceModel)_datasource);
                    }
                    break;

                case "GDB":
                    GDBModel gdbfile = obj as GDBModel;
                    if (gdbfile == null)
                    {
                        return;
                    }
                    else if (string.IsNullOrEmpty(gdbfile.Path))
                    {
                        MessageService.ShowMessage("请输入路径信息！");
                        return;
                    }
                    if (_isAdd)
                    {
                        if (IsNameExist(name))
                        {
                            MessageService.ShowMessage("数据源名称已存在！");
                            return;
                        }
                        datasource.Id = Guid.NewGuid().ToString();
                        datasource.Datasourcename = name;
                        datasource.Remarks = remarks;
                        datasource.Dbtype = "GDB";
                        datasource.Dbpath = gdbfile.Path;
                        datasource.Regusterationdate = DateTime.Now;
                        datasource.Isdefault = gdbfile.IsDefault ? (short)1 : (short)0;
                        datasource.Sortvalue = (long)GetCount();
                        DbHelper.Insert(datasource);
                        UpdateDataSource?.Invoke(this, (DataSourceModel)datasource);
                    }
                    else
                    {
                        if (IsNameExist(name, _datasource))
                        {
                            MessageService.ShowMessage("数据源名称已存在");
                            return;
                        }
                        _datasource.Datasourcename = name;
                        _datasource.Remarks = remarks;
                        _datasource.Dbtype = "GDB";
                        _datasource.Dbpath = gdbfile.Path;
                        _datasource.Isdefault = gdbfile.IsDefault ? (short)1 : (short)0;
                        _datasource.Regusterationdate = DateTime.Now;
                        UpdateEditSource?.Invoke(this, (DataSourceModel)_datasource);
                    }
                    break;
                case "SpatiaLite":
                    // SpatiaLite is saved the same way as MDB and GDB, under its own type string.
                    SpatiaLiteModel sqliteFile = obj as SpatiaLiteModel;
                    if (sqliteFile == null)
                    {
                        return;
                    }
                    else if (string.IsNullOrEmpty(sqliteFile.Path))
                    {
                        MessageService.ShowMessage("请输入路径信息！");
                        return;
                    }
                    if (_isAdd)
                    {
                        if (IsNameExist(name))
                        {
                            MessageService.ShowMessage("数据源名称已存在！");
                            return;
                        }
                        datasource.Id = Guid.NewGuid().ToString();
                        datasource.Datasourcename = name;
                        datasource.Remarks = remarks;
                        datasource.Dbtype = "SpatiaLite";
                        datasource.Dbpath = sqliteFile.Path;
                        datasource.Regusterationdate = DateTime.Now;
                        datasource.Isdefault = sqliteFile.IsDefault ? (short)1 : (short)0;
                        datasource.Sortvalue = (long)GetCount();
                        DbHelper.Insert(datasource);
                        UpdateDataSource?.Invoke(this, (DataSourceModel)datasource);
                    }
                    else
                    {
                        if (IsNameExist(name, _datasource))
                        {
                            MessageService.ShowMessage("数据源名称已存在");
                            return;
                        }
                        _datasource.Datasourcename = name;
                        _datasource.Remarks = remarks;
                        _datasource.Dbtype = "SpatiaLite";
                        _datasource.Dbpath = sqliteFile.Path;
                        _datasource.Isdefault = sqliteFile.IsDefault ? (short)1 : (short)0;
                        _datasource.Regusterationdate = DateTime.Now;
                        UpdateEditSource?.Invoke(this, (DataSourceModel)_datasource);
                    }
                    break;

                case "PostGIS":
                    // PostGIS requires the same five fields as the SDE types and stores them in
                    // the same columns.
                    PostGISModel postgisModel = obj as PostGISModel;
                    if (postgisModel == null)
                    {
                        return;
                    }
                    else if (string.IsNullOrEmpty(postgisModel.Server)
                       || string.IsNullOrEmpty(postgisModel.Port)
                       || string.IsNullOrEmpty(postgisModel.DbName)
                       || string.IsNullOrEmpty(postgisModel.UserName)
                       || string.IsNullOrEmpty(postgisModel.UserPwd))
                    {
                        MessageService.ShowMessage("请输入完整的参数信息！");
                        return;
                    }
                    if (_isAdd)
                    {
                        if (IsNameExist(name))
                        {
                            MessageService.ShowMessage("数据源名称已存在！");
                            return;
                        }
                        datasource.Id = Guid.NewGuid().ToString();
                        datasource.Datasourcename = name;
                        datasource.Remarks = remarks;
                        datasource.Dbtype = "PostGIS";
                        datasource.Dbserver = postgisModel.Server;
                        datasource.Dbport = postgisModel.Port;
                        datasource.Dbname = postgisModel.DbName;
                        datasource.Dbuser = postgisModel.UserName;
                        datasource.Dbpwd = postgisModel.UserPwd;
                        datasource.Regusterationdate = DateTime.Now;
                        datasource.Isdefault = postgisModel.IsDefault ? (short)1 : (short)0;
                        datasource.Sortvalue = (long)GetCount();
                        DbHelper.Insert(datasource);
                        UpdateDataSource?.Invoke(this, (DataSourceModel)datasource);
                    }
                    else
                    {
                        if (IsNameExist(name, _datasource))
                        {
                            MessageService.ShowMessage("数据源名称已存在");
                            return;
                        }
                        _datasource.Datasourcename = name;
                        _datasource.Remarks = remarks;
                        _datasource.Dbtype = "PostGIS";
                        _datasource.Dbserver = postgisModel.Server;
                        _datasource.Dbport = postgisModel.Port;
                        _datasource.Dbname = postgisModel.DbName;
                        _datasource.Dbuser = postgisModel.UserName;
                        _datasource.Dbpwd = postgisModel.UserPwd;
                        _datasource.Isdefault = postgisModel.IsDefault ? (short)1 : (short)0;
                        _datasource.Regusterationdate = DateTime.Now;
                        UpdateEditSource?.Invoke(this, (DataSourceModel)_datasource);
                    }
                    break;

                // The Oracle branch reads name and remarks from DataSource[CurrentIndex] again
                // instead of using the local copies; they hold the same values taken at the start
                // of this method. Its name messages use ShowError, where the other branches use
                // ShowMessage.
                case "Oracle":
                    OracleModel oracleconnect = obj as OracleModel;
                    if (oracleconnect == null)
                    {
                        return;
                    }
                    else if (string.IsNullOrEmpty(oracleconnect.DbServer)
                       || string.IsNullOrEmpty(oracleconnect.DbPort)
                       || string.IsNullOrEmpty(oracleconnect.DbSid)
                       || string.IsNullOrEmpty(oracleconnect.DbUser)
                       || string.IsNullOrEmpty(oracleconnect.DbPwd))
                    {
                        MessageService.ShowMessage("请输入完整的参数信息！");
                        return;
                    }
                    if (_isAdd)
                    {
                        if (IsNameExist(DataSource[CurrentIndex].Name))
                        {
                            MessageService.ShowError("数据源名称已存在！");
                            return;
                        }
                        datasource.Id = Guid.NewGuid().ToString();
                        datasource.Datasourcename = DataSource[CurrentIndex].Name;
                        datasource.Remarks = DataSource[CurrentIndex].Remarks;
                        datasource.Dbtype = "Oracle";
                        datasource.Dbserver = oracleconnect?.DbServer;
                        datasource.Dbport = oracleconnect?.DbPort;
                        datasource.Dbsid = oracleconnect?.DbSid;
                        datasource.Dbuser = oracleconnect?.DbUser;
                        datasource.Dbpwd = oracleconnect?.DbPwd;
                        datasource.Isdefault = oracleconnect.IsDefault ? (short)1 : (short)0;
                        datasource.Regusterationdate = DateTime.Now;
                        datasource.Sortvalue = (long)GetCount();
                        DbHelper.Insert(datasource);
                        UpdateDataSource?.Invoke(this, (DataSourceModel)datasource);
                    }
                    else
                    {
                        if (IsNameExist(DataSource[CurrentIndex].Name, _datasource))
                        {
                            MessageService.ShowError("数据源名称已存在！");
                            return;
                        }
                        _datasource.Datasourcename = DataSource[CurrentIndex].Name;
                        _datasource.Remarks = DataSource[CurrentIndex].Remarks;
                        _datasource.Dbtype = "Oracle";
                        _datasource.Dbserver = oracleconnect?.DbServer;
                        _datasource.Dbport = oracleconnect?.DbPort;
                        _datasource.Dbsid = oracleconnect?.DbSid;
                        _datasource.Dbuser = oracleconnect?.DbUser;
                        _datasource.Dbpwd = oracleconnect?.DbPwd;
                        _datasource.Isdefault = oracleconnect.IsDefault ? (short)1 : (short)0;
                        _datasource.Regusterationdate = DateTime.Now;
                        // This edit branch writes the change with DbHelper.Update before raising
                        // UpdateEditSource, so the record is already stored when listeners run.
                        DbHelper.Update(_datasource);
                        UpdateEditSource?.Invoke(this, (DataSourceModel)_datasource);
                    }
                    break;

                case "SqlServer":
                    SqlServerModel sqlserverconnect = obj as SqlServerModel;
                    if (sqlserverconnect == null)
                    {
                        return;
                    }
                    // The SqlServer branch requires DbPort as well as server, name, user and
                    // password, and stores the port in Dbport.
                    if (string.IsNullOrEmpty(sqlserverconnect.DbServer)
                       || string.IsNullOrEmpty(sqlserverconnect.DbPort)
                       || string.IsNullOrEmpty(sqlserverconnect.DbName)
                       || string.IsNullOrEmpty(sqlserverconnect.DbUser)
                       || string.IsNullOrEmpty(sqlserverconnect.DbPwd))
                    {
                        MessageService.ShowMessage("请输入完整的参数信息！");
                        return;
                    }
                    if (_isAdd)
                    {
                        if (IsNameExist(name))
                        {
                            MessageService.ShowMessage("数据源名称已存在！");
                            return;
                        }
                        datasource.Id = Guid.NewGuid().ToString();
                        datasource.Datasourcename = name;
                        datasource.Remarks = remarks;
                        datasource.Dbtype = "SqlServer";
                        datasource.Dbserver = sqlserverconnect.DbServer;
                        datasource.Dbport = sqlserverconnect.DbPort;
                        datasource.Dbname = sqlserverconnect.DbName;
                        datasource.Dbuser = sqlserverconnect.DbUser;
                        datasource.Dbpwd = sqlserverconnect.DbPwd;
                        datasource.Regusterationdate = DateTime.Now;
                        datasource.Isdefault = sqlserverconnect.IsDefault ? (short)1 : (short)0;
                        datasource.Sortvalue = (long)GetCount();
                        DbHelper.Insert(datasource);
                        UpdateDataSource?.Invoke(this, (DataSourceModel)datasource);
                    }
                    else
                    {
                        if (IsNameExist(name, _datasource))
                        {
                            MessageService.ShowMessage("数据源名称已存在");
                            return;
                        }
                        _datasource.Datasourcename = name;
                        _datasource.Remarks = remarks;
                        _datasource.Dbtype = "SqlServer";
                        _datasource.Dbserver = sqlserverconnect.DbServer;
                        _datasource.Dbport = sqlserverconnect.DbPort;
                        _datasource.Dbname = sqlserverconnect.DbName;
                        _datasource.Dbuser = sqlserverconnect.DbUser;
                        _datasource.Dbpwd = sqlserverconnect.DbPwd;
                        _datasource.Isdefault = sqlserverconnect.IsDefault ? (short)1 : (short)0;
                        _datasource.Regusterationdate = DateTime.Now;
                        UpdateEditSource?.Invoke(this, (DataSourceModel)_datasource);
                    }
                    break;

                case "Access":
                    AccessModel accessconnect = obj as AccessModel;
                    if (accessconnect == null)
                    {
                        return;
                    }
                    // Access requires only the path. The password is optional and is stored as
                    // given, empty included.
                    if (string.IsNullOrEmpty(accessconnect.Path))
                    {
                        MessageService.ShowMessage("请输入路径信息！");
                        return;
                    }
                    if (_isAdd)
                    {
                        if (IsNameExist(name))
                        {
                            MessageService.ShowMessage("数据源名称已存在！");
                            return;
                        }
                        datasource.Id = Guid.NewGuid().ToString();
                        datasource.Datasourcename = name;
                        datasource.Remarks = remarks;
                        datasource.Dbtype = "Access";
                        datasource.Dbpath = accessconnect.Path;
                        datasource.Dbpwd = accessconnect.UserPwd;
                        datasource.Regusterationdate = DateTime.Now;
                        datasource.Isdefault = accessconnect.IsDefault ? (short)1 : (short)0;
                        datasource.Sortvalue = (long)GetCount();
                        DbHelper.Insert(datasource);
                        UpdateDataSource?.Invoke(this, (DataSourceModel)datasource);
                    }
                    else
                    {
                        if (IsNameExist(name, _datasource))
                        {
                            MessageService.ShowMessage("数据源名称已存在");
                            return;
                        }
                        _datasource.Datasourcename = name;
                        _datasource.Remarks = remarks;
                        _datasource.Dbtype = "Access";
                        _datasource.Dbpath = accessconnect.Path;
                        _datasource.Dbpwd = accessconnect.UserPwd;
                        _datasource.Isdefault = accessconnect.IsDefault ? (short)1 : (short)0;
                        _datasource.Regusterationdate = DateTime.Now;
                        UpdateEditSource?.Invoke(this, (DataSourceModel)_datasource);
                    }
                    break;

                // MySql requires all five network fields and stores them in the same columns as
                // the PostgreSql branch.
                case "MySql":
                    MySqlModel mysqlconnect = obj as MySqlModel;
                    if (mysqlconnect == null)
                    {
                        return;
                    }
                    else if (string.IsNullOrEmpty(mysqlconnect.DbServer)
                       || string.IsNullOrEmpty(mysqlconnect.DbPort)
                       || string.IsNullOrEmpty(mysqlconnect.DbName)
                       || string.IsNullOrEmpty(mysqlconnect.DbUser)
                       || string.IsNullOrEmpty(mysqlconnect.DbPwd))
                    {
                        MessageService.ShowMessage("请输入完整的参数信息！");
                        return;
                    }
                    if (_isAdd)
                    {
                        if (IsNameExist(name))
                        {
                            MessageService.ShowMessage("数据源名称已存在！");
                            return;
                        }
                        datasource.Id = Guid.NewGuid().ToString();
                        datasource.Datasourcename = name;
                        datasource.Remarks = remarks;
                        datasource.Dbtype = "MySql";
                        datasource.Dbserver = mysqlconnect.DbServer;
                        datasource.Dbport = mysqlconnect.DbPort;
                        datasource.Dbname = mysqlconnect.DbName;
                        datasource.Dbuser = mysqlconnect.DbUser;
                        datasource.Dbpwd = mysqlconnect.DbPwd;
                        datasource.Regusterationdate = DateTime.Now;
                        datasource.Isdefault = mysqlconnect.IsDefault ? (short)1 : (short)0;
                        datasource.Sortvalue = (long)GetCount();
                        DbHelper.Insert(datasource);
                        UpdateDataSource?.Invoke(this, (DataSourceModel)datasource);
                    }
                    else
                    {
                        if (IsNameExist(name, _datasource))
                        {
                            MessageService.ShowMessage("数据源名称已存在");
                            return;
                        }
                        _datasource.Datasourcename = name;
                        _datasource.Remarks = remarks;
                        _datasource.Dbtype = "MySql";
                        _datasource.Dbserver = mysqlconnect.DbServer;
                        _datasource.Dbport = mysqlconnect.DbPort;
                        _datasource.Dbname = mysqlconnect.DbName;
                        _datasource.Dbuser = mysqlconnect.DbUser;
                        _datasource.Dbpwd = mysqlconnect.DbPwd;
                        _datasource.Isdefault = mysqlconnect.IsDefault ? (short)1 : (short)0;
                        _datasource.Regusterationdate = DateTime.Now;
                        UpdateEditSource?.Invoke(this, (DataSourceModel)_datasource);
                    }
                    break;

                case "SQLite":
                    // SQLite requires a path, and the password may be empty.
                    SQLiteModel sqliteconnect = obj as SQLiteModel;
                    if (sqliteconnect == null)
                    {
                        return;
                    }
                    else if (string.IsNullOrEmpty(sqliteconnect.Path))
                    {
                        MessageService.ShowMessage("请输入路径信息！");
                        return;
                    }
                    if (_isAdd)
                    {
                        if (IsNameExist(name))
                        {
                            MessageService.ShowMessage("数据源名称已存在！");
                            return;
                        }
                        datasource.Id = Guid.NewGuid().ToString();
                        datasource.Datasourcename = name;
                        datasource.Remarks = remarks;
                        datasource.Dbtype = "SQLite";
                        datasource.Dbpath = sqliteconnect.Path;
                        datasource.Dbpwd = sqliteconnect.UserPwd;
                        datasource.Regusterationdate = DateTime.Now;
                        datasource.Isdefault = sqliteconnect.IsDefault ? (short)1 : (short)0;
                        datasource.Sortvalue = (long)GetCount();
                        DbHelper.Insert(datasource);
                        UpdateDataSource?.Invoke(this, (DataSourceModel)datasource);
                    }
                    else
                    {
                        if (IsNameExist(name, _datasource))
                        {
                            MessageService.ShowMessage("数据源名称已存在");
                            return;
                        }
                        _datasource.Datasourcename = name;
                        _datasource.Remarks = remarks;
                        _datasource.Dbtype = "SQLite";
                        _datasource.Dbpath = sqliteconnect.Path;
                        _datasource.Dbpwd = sqliteconnect.UserPwd;
                        _datasource.Isdefault = sqliteconnect.IsDefault ? (short)1 : (short)0;
                        _datasource.Regusterationdate = DateTime.Now;
                        UpdateEditSource?.Invoke(this, (DataSourceModel)_datasource);
                    }
                    break;

                case "PostgreSql":
                    // Plain PostgreSql checks the same five fields as MySql. The type string it
                    // stores is PostgreSql, distinct from PostgreSqlSde and PostGIS.
                    PostgreSqlModel pgsqlconnect = obj as PostgreSqlModel;
                    if (pgsqlconnect == null)
                    {
                        return;
                    }
                    if (string.IsNullOrEmpty(pgsqlconnect.DbServer)
                       || string.IsNullOrEmpty(pgsqlconnect.DbPort)
                       || string.IsNullOrEmpty(pgsqlconnect.DbName)
                       || string.IsNullOrEmpty(pgsqlconnect.DbUser)
                       || string.IsNullOrEmpty(pgsqlconnect.DbPwd))
                    {
                        MessageService.ShowMessage("请输入完整的参数信息！");
                        return;
                    }
                    if (_isAdd)
                    {
                        if (IsNameExist(name))
                        {
                            MessageService.ShowMessage("数据源名称已存在！");
                            return;
                        }
                        datasource.Id = Guid.NewGuid().ToString();
                        datasource.Datasourcename = name;
                        datasource.Remarks = remarks;
                        datasource.Dbtype = "PostgreSql";
                        datasource.Dbserver = pgsqlconnect.DbServer;
                        datasource.Dbport = pgsqlconnect.DbPort;
                        datasource.Dbname = pgsqlconnect.DbName;
                        datasource.Dbuser = pgsqlconnect.DbUser;
                        datasource.Dbpwd = pgsqlconnect.DbPwd;
                        datasource.Regusterationdate = DateTime.Now;
                        datasource.Isdefault = pgsqlconnect.IsDefault ? (short)1 : (short)0;
                        datasource.Sortvalue = (long)GetCount();
                        DbHelper.Insert(datasource);
                        UpdateDataSource?.Invoke(this, (DataSourceModel)datasource);
                    }
                    else
                    {
                        if (IsNameExist(name, _datasource))
                        {
                            MessageService.ShowMessage("数据源名称已存在");
                            return;
                        }
                        _datasource.Datasourcename = name;
                        _datasource.Remarks = remarks;
                        _datasource.Dbtype = "PostgreSql";
                        _datasource.Dbserver = pgsqlconnect.DbServer;
                        _datasource.Dbport = pgsqlconnect.DbPort;
                        _datasource.Dbname = pgsqlconnect.DbName;
                        _datasource.Dbuser = pgsqlconnect.DbUser;
                        _datasource.Dbpwd = pgsqlconnect.DbPwd;
                        _datasource.Isdefault = pgsqlconnect.IsDefault ? (short)1 : (short)0;
                        _datasource.Regusterationdate = DateTime.Now;
                        UpdateEditSource?.Invoke(this, (DataSourceModel)_datasource);
                    }
                    break;

                case "FTP":
                    // FTP requires server, user name and password, and a missing one shows the
                    // path prompt. Folder may be empty.
                    FTPModel ftpdir = obj as FTPModel;
                    if (ftpdir == null)
                    {
                        return;
                    }
                    else if (string.IsNullOrEmpty(ftpdir.Server)
                       || string.IsNullOrEmpty(ftpdir.UserName)
                       || string.IsNullOrEmpty(ftpdir.UserPwd))
                    {
                        MessageService.ShowMessage("请输入路径信息！");
                        return;
                    }
                    if (_isAdd)
                    {
                        if (IsNameExist(name))
                        {
                            MessageService.ShowMessage("数据源名称已存在！");
                            return;
                        }
                        datasource.Id = Guid.NewGuid().ToString();
                        datasource.Datasourcename = name;
                        datasource.Remarks = remarks;
                        datasource.Dbtype = "FTP";
                        datasource.Dbserver = ftpdir.Server;
                        // Folder goes into Dbpath, which is where the editing constructor reads it
                        // back from.
                        datasource.Dbpath = ftpdir.Folder;
                        datasource.Dbuser = ftpdir.UserName;
                        datasource.Dbpwd = ftpdir.UserPwd;
                        datasource.Regusterationdate = DateTime.Now;
                        datasource.Isdefault = ftpdir.IsDefault ? (short)1 : (short)0;
                        datasource.Sortvalue = (long)GetCount();
                        DbHelper.Insert(datasource);
                        UpdateDataSource?.Invoke(this, (DataSourceModel)datasource);
                    }
                    else
                    {
                        if (IsNameExist(name, _datasource))
                        {
                            MessageService.ShowMessage("数据源名称已存在");
                            return;
                        }
                        _datasource.Datasourcename = name;
                        _datasource.Remarks = remarks;
                        _datasource.Dbtype = "FTP";
                        _datasource.Dbserver = ftpdir.Server;
                        _datasource.Dbpath = ftpdir.Folder;
                        _datasource.Dbuser = ftpdir.UserName;
                        _datasource.Dbpwd = ftpdir.UserPwd;
                        _datasource.Isdefault = ftpdir.IsDefault ? (short)1 : (short)0;
                        _datasource.Regusterationdate = DateTime.Now;
                        UpdateEditSource?.Invoke(this, (DataSourceModel)_datasource);
                    }
                    break;

                case "SharedFolders":
                    // Shared folders use the same checks and columns as FTP. The server and folder
                    // saved here are the pieces the test joins into a UNC path.
                    SharedFoldersModel shardfolderdir = obj as SharedFoldersModel;
                    if (shardfolderdir == null)
                    {
                        return;
                    }
                    else if (string.IsNullOrEmpty(shardfolderdir.Server)
                       || string.IsNullOrEmpty(shardfolderdir.UserName)
                       || string.IsNullOrEmpty(shardfolderdir.UserPwd))
                    {
                        MessageService.ShowMessage("请输入路径信息！");
                        return;
                    }
                    if (_isAdd)
                    {
                        if (IsNameExist(name))
                        {
                            MessageService.ShowMessage("数据源名称已存在！");
                            return;
                        }
                        datasource.Id = Guid.NewGuid().ToString();
                        datasource.Datasourcename = name;
                        datasource.Remarks = remarks;
                        datasource.Dbtype = "SharedFolders";
                        datasource.Dbserver = shardfolderdir.Server;
                        datasource.Dbpath = shardfolderdir.Folder;
                        datasource.Dbuser = shardfolderdir.UserName;
                        datasource.Dbpwd = shardfolderdir.UserPwd;
                        datasource.Regusterationdate = DateTime.Now;
                        datasource.Isdefault = shardfolderdir.IsDefault ? (short)1 : (short)0;
                        datasource.Sortvalue = (long)GetCount();
                        DbHelper.Insert(datasource);
                        UpdateDataSource?.Invoke(this, (DataSourceModel)datasource);
                    }
                    else
                    {
                        if (IsNameExist(name, _datasource))
                        {
                            MessageService.ShowMessage("数据源名称已存在");
                            return;
                        }
                        _datasource.Datasourcename = name;
                        _datasource.Remarks = remarks;
                        _datasource.Dbtype = "SharedFolders";
                        _datasource.Dbserver = shardfolderdir.Server;
                        _datasource.Dbpath = shardfolderdir.Folder;
                        _datasource.Dbuser = shardfolderdir.UserName;
                        _datasource.Dbpwd = shardfolderdir.UserPwd;
                        _datasource.Isdefault = shardfolderdir.IsDefault ? (short)1 : (short)0;
                        _datasource.Regusterationdate = DateTime.Now;
                        UpdateEditSource?.Invoke(this, (DataSourceModel)_datasource);
                    }
                    break;
            }
            // Sent after every save that finishes its branch, add or edit. Because the switch has
            // no default, it is also sent when the type has no branch here. Receivers registered
            // for the AddDataSource token get the value true.
            Messenger.Default.Send(true, "AddDataSource");
        }

        /// <summary>
        /// Returns whether any stored record has exactly this name. The name is placed on a fresh
        /// entity, and the query's condition is built from that entity's Datasourcename field. The
        /// matching rows are loaded in full only to be counted.
        /// </summary>
        private bool IsNameExist(string name)
        {
            SysDatasource datasource = new SysDatasource()
            {
                Datasourcename = name,
            };
            OQL q = OQL.From(datasource)
                .Select()
                .Where(datasource.Datasourcename);
            IList<SysDatasource> list = DbHelper.QueryList<SysDatasource>(q.END);
            // An empty result means the name is free.
            return list.Count != 0;
        }

        /// <summary>
        /// Edit-mode variant that looks for another record with the same name, leaving out the one
        /// whose Id equals that of datasource. Example: keeping record A's current name finds only
        /// A, which the NotEqual condition removes, so the result is false.
        /// </summary>
        private bool IsNameExist(string name, SysDatasource datasource)
        {
            SysDatasource info = new SysDatasource();
            // The two comparisons are joined with &, so a row must match the name and also differ
            // in Id.
            OQL q = OQL.From(info)
                .Select()
                .Where(cmp => cmp.Comparer(info.Datasourcename, OQLCompare.CompareType.Equal, name)
                   & cmp.Comparer(info.Id, OQLCompare.CompareType.NotEqual, datasource.Id));
            IList<SysDatasource> list = DbHelper.QueryList<SysDatasource>(q.END);
            return list.Count != 0;
        }


        /// <summary>
        /// Counts all SysDatasource rows by loading them and taking the list count. The add
        /// branches use this count as the new record's Sortvalue.
        /// </summary>
        private int GetCount()
        {
            OQL q = OQL.From(new SysDatasource()).Select();
            IList<SysDatasource> list = DbHelper.QueryList<SysDatasource>(q.END);
            return list.Count;
        }
    }
}

/*
 * A WPF view model that lists registered data sources and offers commands to add, edit, test,
 * delete and filter them. The list is loaded in the background when DbHelper.DbInfo is set, and
 * each continuation runs on the synchronization context that was current at the call, so the
 * collection changes where the bindings expect them. Add and edit open an AddDataSource dialog and
 * listen to its view model's events. Their handlers keep at most one source flagged as default,
 * save the changes through DbHelper.Update and rebuild DataSourceModels sorted by Sortvalue,
 * highest first. The test command chooses how to connect from the source's Dbtype string.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DevExpress.Mvvm;
using WelleNo.Plugin.Extension;
using PWMIS.Common;
using PWMIS.DataMap.Entity;
using PWMIS.DataProvider.Data;
using WelleNo.Business.Model;
using WelleNo.Business.Service;
using WelleNo.Business.View;
using WelleNo.DbModels;
using WelleNo.Plugin;
using WelleNo.Utility.Common;
using WelleNo.Utility.Db;
using System.Windows.Input;

namespace WelleNo.Business.ViewModel
{
    public class RegisterDataSourceViewModel : ViewModelBase
    {
        #region Property
        /// <summary>
        /// The constructor sets this to the first loaded source. The commands take their model as a
        /// parameter and never read this property.
        /// </summary>
        private WelleNo.Business.Model.DataSourceModel _selectedModel;
        public WelleNo.Business.Model.DataSourceModel SelectedModel
        {
            get { return _selectedModel; }
            set
            {
                _selectedModel = value;
                // The setter does not compare values, so it raises the change notification on
                // every assignment, even when the value is the same.
                RaisePropertiesChanged("SelectedModel");
            }
        }
        /// <summary>
        /// 数据源展示Model
        /// </summary>
        ObservableCollection<DataSourceModel> _dataSourceModels = new ObservableCollection<DataSourceModel>();
        /// <summary>
        /// Both dialog handlers replace this collection with a new instance. Anything that listens
        /// to CollectionChanged on the old instance stops getting updates, so views must bind
        /// through this property.
        /// </summary>
        public ObservableCollection<DataSourceModel> DataSourceModels
        {
            get { return _dataSourceModels; }
            set
            {
                _dataSourceModels = value;
                RaisePropertiesChanged("DataSourceModels");
            }
        }
        /// <summary>
        /// Setting the filter does not run a search. SearchEvent reads it when SearchCommand or
        /// FilterChangedCommand runs.
        /// </summary>
        private string _filter;

        /// <summary>
        /// 过滤内容
        /// </summary>
        public string Filter
        {
            get { return _filter; }
            set
            {
                _filter = value;
                RaisePropertiesChanged("Filter");
            }
        }
        #endregion

        #region ctor
        public RegisterDataSourceViewModel()
        {
            // When DbInfo is null, the list stays empty and nothing is selected.
            // TaskScheduler.FromCurrentSynchronizationContext throws InvalidOperationException if
            // no synchronization context is current, so the view model must be built on the UI
            // thread.
            if(DbHelper.DbInfo != null)
                DataSourceService.GetInfoAsync().ContinueWith(r =>
                {
                    // If GetInfoAsync faulted, reading Result throws an AggregateException inside
                    // the continuation, and no item is added.
                    r.Result.ForEach(p =>
                    {
                        var model = new DataSourceModel() { DatasourceInfo = p };
                        DataSourceModels.Add(model);
                    });
                    if (DataSourceModels.Count > 0)
                    {
                        SelectedModel = DataSourceModels[0];
                    }
                }, System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext());
        }
        #endregion
        #region Export
        /// <summary>
        /// 添加
        /// </summary>
        public ICommand AddCommand
        {
            // Each read builds a new DelegateCommand with no CanExecute, so the command is always
            // enabled. A missing selection is handled inside each handler instead.
            get { return new DelegateCommand(AddEvent); }
        }
        /// <summary>
        /// 编辑
        /// </summary>
        public ICommand EditCommand
        {
            get { return new DelegateCommand<DataSourceModel>(EditEvent); }
        }
        /// <summary>
        /// 验证
        /// </summary>
        public ICommand VerifyCommand
        {
            get { return new DelegateCommand<DataSourceModel>(VerifyEvent); }
        }
        /// <summary>
        /// 删除
        /// </summary>
        public ICommand DeleteCommand
        {
            get { return new DelegateCommand<DataSourceModel>(DeleteEvent); }
        }
        /// <summary>
        /// 查询
        /// </summary>
        public ICommand SearchCommand
        {
            get { return new DelegateCommand(SearchEvent); }
        }
        /// <summary>
        /// 过滤条件改变
        /// </summary>
        public ICommand FilterChangedCommand
        {
            // This command runs the same handler as SearchCommand, so a change to the filter and a
            // search click do the same thing.
            get { return new DelegateCommand(SearchEvent); }
        }
        #endregion

        #region Event
        /// <summary>
        /// 添加
        /// </summary>
        private void AddEvent()
        {
            // The handler is subscribed before ShowDialog. The dialog is modal, so this method
            // returns only after it closes, and any event raised while it is open reaches the list
            // first.
            var view=new AddDataSource();
            ((AddDataSourceViewModel)view.DataContext).UpdateDataSource += RegisterDataSourceViewModel_UpdateDataSource;
            view.ShowDialog();
        }
        /// <summary>
        /// 编辑
        /// </summary>
        private void EditEvent(DataSourceModel model)
        {
            // The model is null when the view passes no selected item. The user is told, and
            // nothing is queried.
            if(model==null)
            {
                MessageService.ShowMessage("请先选择一个数据源");
                return;
            }
            // An entity that holds only the Id drives the OQL query, which selects every column
            // where Id matches. The dialog therefore gets a fresh row from the database as well as
            // the list's copy.
            var sysDatasource = new SysDatasource
            {
                Id = model.DatasourceInfo.Id
            };
            var query = OQL.From(sysDatasource).Select().Where(sysDatasource.Id).END;
            var entity = DbHelper.QueryObject<SysDatasource>(query);
            var view = new AddDataSource(model, entity);
            ((AddDataSourceViewModel)view.DataContext).UpdateEditSource += RegisterDataSourceViewModel_UpdateEditSource;
            view.ShowDialog();
            return;
        }
        /// <summary>
        /// 验证
        /// </summary>
        private void VerifyEvent(DataSourceModel model)
        {
            if (model == null)
            {
                MessageService.ShowMessage("请先选择一个数据源");
                return;
            }
            // Dbtype is matched exactly and is case-sensitive. A type that matches no case falls
            // out of the switch without any message.
            var str = model.DatasourceInfo.Dbtype;
            var value = "";
            DbConnectInfo dbConnectInfo = new DbConnectInfo();
            string ClassName = "WelleNo.Arcgis.Core.DataServer.GeoDbConnectionHelper";
            // The geodatabase helper is created by reflection before the switch, so it is created
            // for every type, including the relational ones. If the assembly or the class cannot
            // be loaded, the method throws here. The ConnectToGeoDb calls are bound only at run
            // time.
            dynamic obj = Activator.CreateInstance("WelleNo.Arcgis.Core", ClassName).Unwrap();
            var res = false;
            AdoHelper adoHelper = null;
            switch (str)
            {
                case "PostgreSqlSde":
                    // An empty field is written as the literal text null. For example, server
                    // "db01" with an empty port gives "SERVER=db01;PORT=null;DATABASE=...".
                    value = "SERVER=" + (string.IsNullOrEmpty(model.DatasourceInfo?.Dbserver) ? "null" : model.DatasourceInfo?.Dbserver) +
                        ";" + "PORT=" + (string.IsNullOrEmpty(model.DatasourceInfo?.Dbport) ? "null" : model.DatasourceInfo.Dbport) + ";DATABASE=" +
                        (string.IsNullOrEmpty(model.DatasourceInfo?.Dbname) ? "null" : model.DatasourceInfo.Dbname) + ";USER=" +
                        (string.IsNullOrEmpty(model.DatasourceInfo?.Dbuser) ? "null" : model.DatasourceInfo.Dbuser) + ";PASSWORD=" +
                        (string.IsNullOrEmpty(model.DatasourceInfo?.Dbpwd) ? "null" : model.DatasourceInfo.Dbpwd) + ";";
                    res = obj.ConnectToGeoDb("PostgreSqlSde", value);
                    if (res) MessageService.ShowMessage("测试连接成功！"); else MessageService.ShowError("测试连接失败！");
                    return;
                case "OracleSde":
                    // Oracle SDE puts Dbsid under SERVICE where the other SDE types put Dbname
                    // under DATABASE. The rest of the string follows the same pattern.
                    value = "SERVER=" + (string.IsNullOrEmpty(model.DatasourceInfo?.Dbserver) ? "null" : model.DatasourceInfo.Dbserver) + ";" + "PORT=" + (string.IsNullOrEmpty(model.DatasourceInfo?.Dbport)
                     ? "null" : model.DatasourceInfo.Dbport) + ";SERVICE=" + (string.IsNullOrEmpty(model.DatasourceInfo?.Dbsid) ? "null" : model.DatasourceInfo.Dbsid) + ";USER=" + (
                     string.IsNullOrEmpty(model.DatasourceInfo?.Dbuser) ? "null" : model.DatasourceInfo.Dbuser) + ";PASSWORD=" + (string.IsNullOrEmpty(model.DatasourceInfo?.Dbpwd) ?
                     "null" : model.DatasourceInfo.Dbpwd) + ";";
                    res = obj.ConnectToGeoDb("OracleSde", value);
                    if (res) MessageService.ShowMessage("测试连接成功！"); else MessageService.ShowError("测试连接失败！");
                    return;
                case "SqlServerSde":
                    value = "SERVER=" + (string.IsNullOrEmpty(model.DatasourceInfo?.Dbserver) ? "null" : model.DatasourceInfo.Dbserver) +
                        ";" + "PORT=" + (string.IsNullOrEmpty(model.DatasourceInfo?.Dbport) ? "null" : model.DatasourceInfo.Dbport) + ";DATABASE=" +
                        (string.IsNullOrEmpty(model.DatasourceInfo?.Dbname) ? "null" : model.DatasourceInfo.Dbname) + ";USER=" +
                        (string.IsNullOrEmpty(model.DatasourceInfo?.Dbuser) ? "null" : model.DatasourceInfo.Dbuser) + ";PASSWORD=" +
                        (string.IsNullOrEmpty(model.DatasourceInfo?.Dbpwd) ? "null" : model.DatasourceInfo.Dbpwd) + ";";
                    res = obj.ConnectToGeoDb("SqlServerSde", value);
                    if (res) MessageService.ShowMessage("测试连接成功！"); else MessageService.ShowError("测试连接失败！");
                    return;
                case "MDB":
                    // File-based geodatabases get only the path. If DatasourceInfo is null, value
                    // is null and is passed on as null.
                    value = model.DatasourceInfo?.Dbpath;
                    res = obj.ConnectToGeoDb("MDB", value);
                    if (res) MessageService.ShowMessage("测试连接成功！"); else MessageService.ShowError("测试连接失败！");
                    return;
                case "GDB":
                    value = model.DatasourceInfo?.Dbpath;
                    res = obj.ConnectToGeoDb("GDB", value);
                    if (res) MessageService.ShowMessage("测试连接成功！"); else MessageService.ShowError("测试连接失败！");
                    return;
                case "SpatiaLite":
                    value = model.DatasourceInfo?.Dbpath;
                    if (res) MessageService.ShowMessage("测试连接成功！"); else MessageService.ShowError("测试连接失败！");
                    return;
                case "PostGIS":
                    value = "HOST=" + (string.IsNullOrEmpty(model.DatasourceInfo?.Dbserver) ? "null" : model.DatasourceInfo.Dbserver) + ";" +
                        "PORT=" + (string.IsNullOrEmpty(model.DatasourceInfo?.Dbport) ? "null" : model.DatasourceInfo.Dbport)
                    + ";DATABASE=" + (string.IsNullOrEmpty(model.DatasourceInfo?.Dbname) ? "null" : model.DatasourceInfo.Dbname) + ";USER=" +
                    (string.IsNullOrEmpty(model.DatasourceInfo?.Dbuser) ? "null" : model.DatasourceInfo.Dbuser) + ";PASSWORD=" +
                    (string.IsNullOrEmpty(model.DatasourceInfo?.Dbpwd) ? "null" : model.DatasourceInfo.Dbpwd) + ";";
                    if (res) MessageService.ShowMessage("测试连接成功！"); else MessageService.ShowError("测试连接失败！");
                    return;
                case "Oracle":
                    // The Oracle settings are server, port, SID, user and password. No database
                    // name is set for this type.
                    dbConnectInfo.DbType = DBMSType.Oracle;
                    dbConnectInfo.DbServer = model.DatasourceInfo?.Dbserver;
                    dbConnectInfo.DbPort = model.DatasourceInfo?.Dbport;
                    dbConnectInfo.DbSid = model.DatasourceInfo?.Dbsid;
                    dbConnectInfo.DbUser = model.DatasourceInfo?.Dbuser;
                    dbConnectInfo.DbPwd = model.DatasourceInfo?.Dbpwd;
                    // Each relational case fills only the DbConnectInfo fields its type uses,
                    // builds an AdoHelper from them and leaves the open test and the message to
                    // TestAdoConection.
                    adoHelper = DbHelper.GetAdoHelper(dbConnectInfo);
                    TestAdoConection(adoHelper);
                    return;
                case "SqlServer":
                    // SQL Server gets no port here. It relies on whatever default GetAdoHelper
                    // applies.
                    dbConnectInfo.DbType = DBMSType.SqlServer;
                    dbConnectInfo.DbServer = model.DatasourceInfo?.Dbserver;
                    dbConnectInfo.DbName = model.DatasourceInfo?.Dbname;
                    dbConnectInfo.DbUser = model.DatasourceInfo?.Dbuser;
                    dbConnectInfo.DbPwd = model.DatasourceInfo?.Dbpwd;
                    adoHelper = DbHelper.GetAdoHelper(dbConnectInfo);
                    TestAdoConection(adoHelper);
                    return;
                case "Access":
                    // Access and SQLite are file-based, so only the path and the password are set.
                    dbConnectInfo.DbType = DBMSType.Access;
                    dbConnectInfo.DbPath = model.DatasourceInfo?.Dbpath;
                    dbConnectInfo.DbPwd = model.DatasourceInfo?.Dbpwd;
                    adoHelper = DbHelper.GetAdoHelper(dbConnectInfo);
                    TestAdoConection(adoHelper);
                    return;
                case "MySql":
                    dbConnectInfo.DbType = DBMSType.MySql;
                    dbConnectInfo.DbServer = model.DatasourceInfo?.Dbserver;
                    dbConnectInfo.DbPort = model.DatasourceInfo?.Dbport;
                    dbConnectInfo.DbName = model.DatasourceInfo?.Dbname;
                    dbConnectInfo.DbUser = model.DatasourceInfo?.Dbuser;
                    dbConnectInfo.DbPwd = model.DatasourceInfo?.Dbpwd;
                    adoHelper = DbHelper.GetAdoHelper(dbConnectInfo);
                    TestAdoConection(adoHelper);
                    return;
                case "SQLite":
                    dbConnectInfo.DbType = DBMSType.SQLite;
                    dbConnectInfo.DbPath = model.DatasourceInfo?.Dbpath;
                    dbConnectInfo.DbPwd = model.DatasourceInfo?.Dbpwd;
                    adoHelper = DbHelper.GetAdoHelper(dbConnectInfo);
                    TestAdoConection(adoHelper);
                    return;
                case "PostgreSql":
                    dbConnectInfo.DbType = DBMSType.PostgreSQL;
                    dbConnectInfo.DbServer = model.DatasourceInfo?.Dbserver;
                    dbConnectInfo.DbPort = model.DatasourceInfo?.Dbport;
                    dbConnectInfo.DbName = model.DatasourceInfo?.Dbname;
                    dbConnectInfo.DbUser = model.DatasourceInfo?.Dbuser;
                    dbConnectInfo.DbPwd = model.DatasourceInfo?.Dbpwd;
                    adoHelper = DbHelper.GetAdoHelper(dbConnectInfo);
                    TestAdoConection(adoHelper);
                    return;
                case "FTP":
                    // Dbserver is the FTP host and Dbpath the remote path. The helper's boolean
                    // result picks the message.
                    res = FTPConnectionHelper.CheckFtp(model.DatasourceInfo?.Dbserver, model.DatasourceInfo?.Dbpath, model.DatasourceInfo.Dbuser,model.DatasourceInfo.Dbpwd);
                    if (res) MessageService.ShowMessage("测试连接成功！"); else MessageService.ShowError("测试连接失败！");
                    return;
                case "SharedFolders":
                    // The UNC path is built from server and path. For example, Dbserver "fs01" and
                    // Dbpath "share\data" give \\fs01\share\data.
                    string sharedPath = "\\\\" + model.DatasourceInfo?.Dbserver + "\\" +model.DatasourceInfo?.Dbpath;
                    res = ShareFoldersConnectionHelper.connectState(sharedPath, model.DatasourceInfo?.Dbuser, model.DatasourceInfo?.Dbpwd);
                    if (res) MessageService.ShowMessage("测试连接成功！"); else MessageService.ShowError("测试连接失败！");
                    return;

            }

        }
        /// <summary>
        /// The connection is opened only if it is Closed. The finally block closes it again, even
        /// after the catch has returned, so the test leaves no connection open. A connection that
        /// is not Closed is reported as a success without an open attempt. An exception from
        /// GetDbConnection itself is not caught here.
        /// </summary>
        private void TestAdoConection(AdoHelper ado)
        {
            var conn = ado.GetDbConnection();
            if (conn.State == System.Data.ConnectionState.Closed)
            {
                try
                {
                    conn.Open();
                }
                catch (Exception ex)
                {
                    MessageService.ShowError("测试连接失败！");
                    LogHelper.Debug(ex);
                    return;
                }
                finally
                {
                    conn.Close();
                }
            }
            MessageService.ShowMessage("测试连接成功！");
        }
        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="model"></param>
        private void DeleteEvent(DataSourceModel model)
        {
            if (model == null)
            {
                MessageService.ShowMessage("请先选择一个数据源");
                return;
            }
            // Only a Yes answer deletes. The row is deleted from the database before the list item
            // is removed, so if Delete throws, the list keeps the item.
            if (MessageService.ShowQueryMessage("确认是否删除该数据源?") == System.Windows.MessageBoxResult.Yes)
            {
                DbHelper.Delete<SysDatasource>(model.DatasourceInfo);
                DataSourceModels.Remove(model);
            }
        }


        /// <summary>
        /// 查询
        /// </summary>
        private void SearchEvent()
        {
            // A null or empty filter reloads every source. Unlike the constructor, this path does
            // not change SelectedModel.
            if (string.IsNullOrEmpty(Filter))
            {
                if (DbHelper.DbInfo != null)
                    DataSourceService.GetInfoAsync().ContinueWith(r =>
                    {
                        // The list is cleared inside the continuation, so the old items stay
                        // visible until the new data arrives.
                        DataSourceModels.Clear();
                        r.Result.ForEach(p => DataSourceModels.Add((DataSourceModel)p));
                    }, System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext());
            }
            else
            {
                // The filter searches every source again, so a shorter filter brings back the
                // sources that a longer one hid. Case is ignored by upper-casing both sides, and a
                // null Datasourcename throws here.
                if (DbHelper.DbInfo != null)
                    DataSourceService.GetInfoAsync().ContinueWith(r =>
                    {
                        var l = r.Result.Select(p => (DataSourceModel)p).Where(p => p.DatasourceInfo.Datasourcename.ToUpper().Contains(Filter.ToUpper())).ToList();
                        // Filter is read when the continuation runs, not when the search starts.
                        // If the user types more while the load is running, the newer text is
                        // used.
                        DataSourceModels.Clear();
                        l.ForEach(p =>
                        {
                            DataSourceModels.Add(p);
                        });
                    }, System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext());
            }
        }
        /// <summary>
        /// Handles the add dialog's event. If the new source is the default, every listed source
        /// flagged as default is cleared in memory and saved before the new one is added. This
        /// handler does not save the new source itself.
        /// </summary>
        private void RegisterDataSourceViewModel_UpdateDataSource(object sender, DataSourceModel e)
        {
            var l = DataSourceModels.Where(p => p.DatasourceInfo.Isdefault == 1).ToList();
            if (e.DatasourceInfo.Isdefault == 1 && l.Count > 0)
            {
                l.ForEach(p =>
                {
                    p.DatasourceInfo.Isdefault = 0;
                    // The notification is raised on this view model, not on the item, once for
                    // each cleared source.
                    RaisePropertiesChanged("Isdefault");
                });
                DbHelper.Update(l.Select(p => p.DatasourceInfo).ToList());
            }
            DataSourceModels.Add(e);
            // The collection is rebuilt in sorted order, so the new item lands at its Sortvalue
            // position. For example, values 3, 1 and a new 2 become 3, 2, 1. OrderByDescending is
            // stable, so equal values keep their insertion order.
            DataSourceModels = new ObservableCollection<DataSourceModel> (DataSourceModels.OrderByDescending(item => item.DatasourceInfo.Sortvalue));

        }

        /// <summary>
        /// Handles the edit dialog's event. The edited source is matched to its list item by Id.
        /// </summary>
        private void RegisterDataSourceViewModel_UpdateEditSource(object sender, DataSourceModel e)        {
            var model = DataSourceModels.FirstOrDefault(m=>m.DatasourceInfo.Id==e.DatasourceInfo.Id); ;
            // A source that is not in the current list, for example one hidden by the filter, is
            // neither saved nor allowed to clear the other defaults here.
            if (model == null)
                return;
            // The item takes the dialog's DatasourceInfo object in place of its own, and that
            // object is the one saved.
            model.DatasourceInfo = e.DatasourceInfo;
            DbHelper.Update(model.DatasourceInfo);
            // The edited source is saved first, and then every other source still marked as
            // default is cleared. The filter on Id keeps the edited source from clearing its own
            // flag. When the edit did not set the default, the others are left as they are.
            var l = DataSourceModels.Where(p => model.DatasourceInfo.Isdefault == 1 && p.DatasourceInfo.Id != model.DatasourceInfo.Id && p.DatasourceInfo.Isdefault == 1).ToList();
            l.ForEach(p =>
            {
                p.DatasourceInfo.Isdefault = 0;
                RaisePropertiesChanged("Isdefault");
            });
            // Update is called even when the list is empty, which happens when the edit did not
            // set the default.
            DbHelper.Update(l.Select(p => p.DatasourceInfo).ToList());
            // The list is rebuilt sorted by Sortvalue, highest first, so a changed Sortvalue moves
            // the edited item. SelectedModel is not reassigned to the new collection.
            DataSourceModels = new ObservableCollection<DataSourceModel>(DataSourceModels.OrderByDescending(item => item.DatasourceInfo.Sortvalue));
        }
        #endregion 
    }
}

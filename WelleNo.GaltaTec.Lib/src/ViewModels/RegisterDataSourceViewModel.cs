/*
 * Manages the list of registered data sources shown in a WPF view. It loads the sources from the
 * database in the background and applies the results on the UI thread. It lets the user add, edit,
 * delete, filter and connection-test entries. Add and edit open the AddDataSource dialog and react
 * to events raised by its view model. Those handlers clear the default flag on other sources when
 * the saved one is the default, save the changes through DbHelper, and rebuild the list sorted by
 * Sortvalue. Connection tests branch on the stored database type string and report the outcome
 * through MessageService.
 */
using DevExpress.Mvvm;
using WelleNo.Plugin.Extension;
using Ookii.Dialogs.Wpf;
using PWMIS.DataMap.Entity;
using WelleNo.Business;
using WelleNo.Business.Model;
using WelleNo.Business.Service;
using WelleNo.DbModels;
using WelleNo.Plugin;
using WelleNo.Utility.Db;
using WelleNo.GaltaTec.Lib.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Xml.Linq;
using System.Net.Http;
using System.Text;
using Microsoft.Win32;
using ESRI.ArcGIS.Geodatabase;
using System.CodeDom;

namespace WelleNo.GaltaTec.Lib.ViewModels
{
    /// <summary>
    /// View model behind the data source registration view; all list changes are expected to happen
    /// on the UI thread that created it.
    /// </summary>
    public class RegisterDataSourceViewModel : ViewModelBase
    {
        /// <summary>
        /// Resolved once from the plugin provider and used only for the localized success and
        /// failure texts of connection tests.
        /// </summary>
        private ILocalization localization { get; set; }

        /// <summary>
        /// Backing list of the bound grid; the add and edit handlers replace it with a freshly
        /// sorted instance rather than reordering it in place.
        /// </summary>
        ObservableCollection<DataSourceModel> _dataSourceModels = new ObservableCollection<DataSourceModel>();

        /// <summary>
        /// Set to the first loaded item after the initial load; it is not changed by search, add,
        /// edit or delete.
        /// </summary>
        DataSourceModel _selectedModel;

        string _filter;

        /// <summary>
        /// Loads only when DbHelper.DbInfo is set, otherwise the list stays empty.
        /// FromCurrentSynchronizationContext throws when the calling thread has no synchronization
        /// context, so the view model must be built on the UI thread.
        /// </summary>
        public RegisterDataSourceViewModel()
        {
            localization = AppHost.Current.PluginProvider.Get<ILocalization>();

            if (DbHelper.DbInfo != null)
            {
                DataSourceService.GetInfoAsync().ContinueWith(r =>
                {
                    // Reading Result rethrows any failure of the load as an AggregateException
                    // inside this continuation.
                    r.Result.ForEach(p =>
                    {
                        // Each loaded record is wrapped in its own model item.
                        DataSourceModel model = new DataSourceModel
                        {
                            DatasourceInfo = p
                        };
                        DataSourceModels.Add(model);
                    });

                    // With an empty result SelectedModel stays null.
                    if (DataSourceModels.Count > 0)
                    {
                        SelectedModel = DataSourceModels[0];
                    }

                }, TaskScheduler.FromCurrentSynchronizationContext());
            }
        }

        public ObservableCollection<DataSourceModel> DataSourceModels
        {
            get
            {
                return _dataSourceModels;
            }
            set
            {
                // Replacing the whole collection raises a change notification so the view rebinds
                // to the new instance.
                _dataSourceModels = value; RaisePropertiesChanged(nameof(DataSourceModels));
            }
        }

        public DataSourceModel SelectedModel
        {
            get
            {
                return _selectedModel;
            }
            set
            {
                _selectedModel = value;
                RaisePropertiesChanged(nameof(SelectedModel));
            }
        }

        public string Filter
        {
            get
            {
                return _filter;
            }
            set
            {
                _filter = value;
                RaisePropertiesChanged(nameof(Filter));
            }
        }

        /// <summary>
        /// Every read of these properties builds a new DelegateCommand; the generic ones receive
        /// the item passed as the command parameter, which may be null.
        /// </summary>
        public ICommand AddCommand => new DelegateCommand(AddEvent);

        public ICommand EditCommand => new DelegateCommand<DataSourceModel>(EditEvent);

        public ICommand VerifyCommand => new DelegateCommand<DataSourceModel>(VerifyEvent);

        public ICommand DeleteCommand => new DelegateCommand<DataSourceModel>(DeleteEvent);

        public ICommand SearchCommand => new DelegateCommand(SearchEvent);

        /// <summary>
        /// Both search and filter-changed run the same search, so typing in the filter box and
        /// pressing search give the same result.
        /// </summary>
        public ICommand FilterChangedCommand => new DelegateCommand(SearchEvent);

        private void AddEvent()
        {
            // The handler is attached before ShowDialog because the dialog raises the event while
            // it is still open; ShowDialog blocks until the dialog closes.
            AddDataSource addDataSource = new AddDataSource();
            ((AddDataSourceViewModel)addDataSource.DataContext).UpdateDataSource += RegisterDataSourceViewModel_UpdateDataSource;
            addDataSource.ShowDialog();
        }

        /// <summary>
        /// Opens the edit dialog with both the list item and a fresh copy of its row read from the
        /// database by Id.
        /// </summary>
        private void EditEvent(DataSourceModel model)
        {
            if (model == null)
            {
                MessageService.ShowMessage("请先选择一个数据源");
                return;
            }

            // Only Id is set on this query entity; Where(temp.Id) turns that property value into
            // the filter of the OQL query.
            var temp = new SysDatasource
            {
                Id = model.DatasourceInfo.Id,
            };
            var result = DbHelper.QueryObject<SysDatasource>(OQL.From(temp).Select().Where(temp.Id).END);
            AddDataSource addDataSource = new AddDataSource(model, result);
            ((AddDataSourceViewModel)addDataSource.DataContext).UpdateEditSource += RegisterDataSourceViewModel_UpdateEditSource;
            addDataSource.ShowDialog();
        }

        /// <summary>
        /// Chooses how to test by Dbtype. SDE and file geodatabase types go through the reflected
        /// geodatabase helper. Relational types go through an AdoHelper built from DbConnectInfo.
        /// FTP and shared folders use their own helpers. A type matching no case shows no message
        /// at all.
        /// </summary>
        private void VerifyEvent(DataSourceModel model)
        {
            if (model == null)
            {
                MessageService.ShowMessage("请先选择一个数据源");
                return;
            }

            string type = model.DatasourceInfo.Dbtype;
            string connectStr = "";
            DbConnectInfo dbInfo = new DbConnectInfo();
            // Activator.CreateInstance(assembly, type) loads the type by assembly name and returns
            // an ObjectHandle; Unwrap yields the object. With dynamic, ConnectToGeoDb is bound at
            // run time. It is created before the switch, so a load failure stops the test for
            // every type.
            dynamic geoDbConnectionHelper = Activator.CreateInstance("WelleNo.Arcgis.Core", "WelleNo.Arcgis.Core.DataServer.GeoDbConnectionHelper").Unwrap();
            bool result = false;
            switch (type)
            {
                case "PostgreSqlSde":
                    // An empty or missing field is written as the literal text null rather than
                    // left blank. For example, server db1 with an empty port gives
                    // SERVER=db1;PORT=null;DATABASE=... followed by the other keys.
                    connectStr = "SERVER=" + (string.IsNullOrEmpty(model.DatasourceInfo?.Dbserver) ? "null" : model.DatasourceInfo?.Dbserver) + ";" +
                                                                            "PORT=" + (string.IsNullOrEmpty(model.DatasourceInfo?.Dbport) ? "null" : model.DatasourceInfo.Dbport) + ";" +
                                                                            "DATABASE=" + (string.IsNullOrEmpty(model.DatasourceInfo?.Dbname) ? "null" : model.DatasourceInfo.Dbname) + ";" +
                                                                            "USER=" + (string.IsNullOrEmpty(model.DatasourceInfo?.Dbuser) ? "null" : model.DatasourceInfo.Dbuser) + ";" +
                                                                            "PASSWORD=" + (string.IsNullOrEmpty(model.DatasourceInfo?.Dbpwd) ? "null" : model.DatasourceInfo.Dbpwd) + ";";
                    result = geoDbConnectionHelper.ConnectToGeoDb("PostgreSqlSde", connectStr);
                    if (result)
                    {
                        MessageService.ShowMessage(localization.GetString("DataBaseTestSucess"));
                    }
                    else
                    {
                        MessageService.ShowError(localization.GetString("DataBaseTestFailed"));
                    }
                    break;
                case "OracleSde":
                    // Oracle SDE uses a SERVICE key filled from Dbsid in place of a DATABASE key.
                    connectStr = "SERVER=" + (string.IsNullOrEmpty(model.DatasourceInfo?.Dbserver) ? "null" : model.DatasourceInfo.Dbserver) + ";" +
                                                                            "PORT=" + (string.IsNullOrEmpty(model.DatasourceInfo?.Dbport) ? "null" : model.DatasourceInfo.Dbport) + ";" +
                                                                            "SERVICE=" + (string.IsNullOrEmpty(model.DatasourceInfo?.Dbsid) ? "null" : model.DatasourceInfo.Dbsid) + ";" +
                                                                            "USER=" + (string.IsNullOrEmpty(model.DatasourceInfo?.Dbuser) ? "null" : model.DatasourceInfo.Dbuser) + ";" +
                                                                            "PASSWORD=" + (string.IsNullOrEmpty(model.DatasourceInfo?.Dbpwd) ? "null" : model.DatasourceInfo.Dbpwd) + ";";
                    result = geoDbConnectionHelper.ConnectToGeoDb("OracleSde", connectStr);
                    if (result)
                    {
                        MessageService.ShowMessage(localization.GetString("DataBaseTestSucess"));
                    }
                    else
                    {
                        MessageService.ShowError(localization.GetString("DataBaseTestFailed"));
                    }
                    break;
                case "SqlServerSde":
                    connectStr = "SERVER=" + (string.IsNullOrEmpty(model.DatasourceInfo?.Dbserver) ? "null" : model.DatasourceInfo.Dbserver) + ";" +
                                                                            "PORT=" + (string.IsNullOrEmpty(model.DatasourceInfo?.Dbport) ? "null" : model.DatasourceInfo.Dbport) + ";" +
                                                                            "DATABASE=" + (string.IsNullOrEmpty(model.DatasourceInfo?.Dbname) ? "null" : model.DatasourceInfo.Dbname) + ";" +
                                                                            "USER=" + (string.IsNullOrEmpty(model.DatasourceInfo?.Dbuser) ? "null" : model.DatasourceInfo.Dbuser) + ";" +
                                                                            "PASSWORD=" + (string.IsNullOrEmpty(model.DatasourceInfo?.Dbpwd) ? "null" : model.DatasourceInfo.Dbpwd) + ";";
                    result = geoDbConnectionHelper.ConnectToGeoDb("SqlServerSde", connectStr);
                    if (result)
                    {
                        MessageService.ShowMessage(localization.GetString("DataBaseTestSucess"));
                    }
                    else
                    {
                        MessageService.ShowError(localization.GetString("DataBaseTestFailed"));
                    }
                    break;
                case "MDB":
                    // File geodatabases pass the stored path itself as the connection string, with
                    // no key names.
                    connectStr = model.DatasourceInfo?.Dbpath;
                    result = geoDbConnectionHelper.ConnectToGeoDb("MDB", connectStr);
                    if (result)
                    {
                        MessageService.ShowMessage(localization.GetString("DataBaseTestSucess"));
                    }
                    else
                    {
                        MessageService.ShowError(localization.GetString("DataBaseTestFailed"));
                    }
                    break;
                case "GDB":
                    connectStr = model.DatasourceInfo?.Dbpath;
                    result = geoDbConnectionHelper.ConnectToGeoDb("GDB", connectStr);
                    if (result)
                    {
                        MessageService.ShowMessage(localization.GetString("DataBaseTestSucess"));
                    }
                    else
                    {
                        MessageService.ShowError(localization.GetString("DataBaseTestFailed"));
                    }
                    break;
                case "SpatiaLite":
                    connectStr = model.DatasourceInfo?.Dbpath;
                    if (result)
                    {
                        MessageService.ShowMessage(localization.GetString("DataBaseTestSucess"));
                    }
                    else
                    {
                        MessageService.ShowError(localization.GetString("DataBaseTestFailed"));
                    }
                    break;
                case "PostGIS":
                    // PostGIS uses HOST as the server key, unlike the SDE strings above, which use
                    // SERVER.
                    connectStr = "HOST=" + (string.IsNullOrEmpty(model.DatasourceInfo?.Dbserver) ? "null" : model.DatasourceInfo.Dbserver) + ";" +
                                                                            "PORT=" + (string.IsNullOrEmpty(model.DatasourceInfo?.Dbport) ? "null" : model.DatasourceInfo.Dbport) + ";" +
                                                                            "DATABASE=" + (string.IsNullOrEmpty(model.DatasourceInfo?.Dbname) ? "null" : model.DatasourceInfo.Dbname) + ";" +
                                                                            "USER=" + (string.IsNullOrEmpty(model.DatasourceInfo?.Dbuser) ? "null" : model.DatasourceInfo.Dbuser) + ";" +
                                                                            "PASSWORD=" + (string.IsNullOrEmpty(model.DatasourceInfo?.Dbpwd) ? "null" : model.DatasourceInfo.Dbpwd) + ";";

                    if (result)
                    {
                        MessageService.ShowMessage(localization.GetString("DataBaseTestSucess"));
                    }
                    else
                    {
                        MessageService.ShowError(localization.GetString("DataBaseTestFailed"));
                    }
                    break;
                case "Oracle":
                    // Oracle is addressed by server, port and SID; no database name is set.
                    dbInfo.DbType = PWMIS.Common.DBMSType.Oracle;
                    dbInfo.DbServer = model.DatasourceInfo?.Dbserver;
                    dbInfo.DbPort = model.DatasourceInfo?.Dbport;
                    dbInfo.DbSid = model.DatasourceInfo?.Dbsid;
                    dbInfo.DbUser = model.DatasourceInfo?.Dbuser;
                    dbInfo.DbPwd = model.DatasourceInfo?.Dbpwd;
                    var adoOracle = DbHelper.GetAdoHelper(dbInfo);
                    TestAdoConection(adoOracle);
                    break;
                case "SqlServer":
                    // SQL Server gets server, database name and credentials; no port is set.
                    dbInfo.DbType = PWMIS.Common.DBMSType.SqlServer;
                    dbInfo.DbServer = model.DatasourceInfo?.Dbserver;
                    dbInfo.DbName = model.DatasourceInfo?.Dbname;
                    dbInfo.DbUser = model.DatasourceInfo?.Dbuser;
                    dbInfo.DbPwd = model.DatasourceInfo?.Dbpwd;
                    var adoSqlServer = DbHelper.GetAdoHelper(dbInfo);
                    TestAdoConection(adoSqlServer);
                    break;
                case "Access":
                    // Access takes only a file path and an optional password.
                    dbInfo.DbType = PWMIS.Common.DBMSType.Access;
                    dbInfo.DbPath = model.DatasourceInfo?.Dbpath;
                    dbInfo.DbPwd = model.DatasourceInfo?.Dbpwd;
                    var adoAccess = DbHelper.GetAdoHelper(dbInfo);
                    TestAdoConection(adoAccess);
                    break;
                case "MySql":
                    dbInfo.DbType = PWMIS.Common.DBMSType.MySql;
                    dbInfo.DbServer = model.DatasourceInfo?.Dbserver;
                    dbInfo.DbPort = model.DatasourceInfo?.Dbport;
                    dbInfo.DbName = model.DatasourceInfo?.Dbname;
                    dbInfo.DbUser = model.DatasourceInfo?.Dbuser;
                    dbInfo.DbPwd = model.DatasourceInfo?.Dbpwd;
                    var adoMySql = DbHelper.GetAdoHelper(dbInfo);
                    TestAdoConection(adoMySql);
                    break;
                // SQLite, like Access, is reached by file path plus password.
                case "SQLite":
                    dbInfo.DbType = PWMIS.Common.DBMSType.SQLite;
                    dbInfo.DbPath = model.DatasourceInfo?.Dbpath;
                    dbInfo.DbPwd = model.DatasourceInfo?.Dbpwd;
                    var adoSQLite = DbHelper.GetAdoHelper(dbInfo);
                    TestAdoConection(adoSQLite);
                    break;
                case "PostgreSql":
                    dbInfo.DbType = PWMIS.Common.DBMSType.PostgreSQL;
                    dbInfo.DbServer = model.DatasourceInfo?.Dbserver;
                    dbInfo.DbPort = model.DatasourceInfo?.Dbport;
                    dbInfo.DbName = model.DatasourceInfo?.Dbname;
                    dbInfo.DbUser = model.DatasourceInfo?.Dbuser;
                    dbInfo.DbPwd = model.DatasourceInfo?.Dbpwd;
                    var adoPostgreSql = DbHelper.GetAdoHelper(dbInfo);
                    TestAdoConection(adoPostgreSql);
                    break;
                case "FTP":
                    // Passes server, path and credentials to the FTP check, and the boolean result
                    // selects the message.
                    bool res = FTPConnectionHelper.CheckFtp(model.DatasourceInfo?.Dbserver, model.DatasourceInfo?.Dbpath, model.DatasourceInfo.Dbuser, model.DatasourceInfo.Dbpwd);
                    if (res)
                    {
                        MessageService.ShowMessage(localization.GetString("DataBaseTestSucess"));
                    }
                    else
                    {
                        MessageService.ShowError(localization.GetString("DataBaseTestFailed"));
                    }
                    break;
                case "SharedFolders":
                    // Builds a UNC path from server and folder. For example, server fs01 and path
                    // gis give \\fs01\gis.
                    bool ress = ShareFoldersConnectionHelper.connectState("\\\\" + model.DatasourceInfo?.Dbserver + "\\" + model.DatasourceInfo?.Dbpath, model.DatasourceInfo?.Dbuser,
                                    model.DatasourceInfo?.Dbpwd);
                    if(ress)
                    {
                        MessageService.ShowMessage(localization.GetString("DataBaseTestSucess"));
                    }
                    else
                    {
                        MessageService.ShowError(localization.GetString("DataBaseTestFailed"));
                    }
                    break;
            }
        }

        /// <summary>
        /// Opens and then closes a connection to prove it is reachable. Success is reported when
        /// the open works or when the connection was not in the Closed state to begin with.
        /// </summary>
        private void TestAdoConection(PWMIS.DataProvider.Data.AdoHelper ado)
        {
            var conn = ado.GetDbConnection();
            if (conn.State == ConnectionState.Closed)
            {
                try
                {
                    conn.Open();
                }
                catch (Exception ex)
                {
                    // The return skips the success message; finally still closes the connection
                    // before the method exits.
                    MessageService.ShowError(localization.GetString("DataBaseTestFailed"));
                    AppHost.Current.Logger?.Debug(ex);
                    return;
                }
                finally
                {
                    conn.Close();
                }
            }
            MessageService.ShowMessage(localization.GetString("DataBaseTestSucess"));
        }

        /// <summary>
        /// Deletes only after the user confirms with Yes.
        /// </summary>
        private void DeleteEvent(DataSourceModel model)
        {
            if (model == null)
            {
                MessageService.ShowMessage("请先选择一个数据源");
                return;
            }

            var result = MessageService.ShowQueryMessage("确认是否删除该数据源?", null);
            if (result == MessageBoxResult.Yes)
            {
                // The row is deleted from the database before the item leaves the list, so an
                // exception from the delete leaves the list unchanged.
                DbHelper.Delete<SysDatasource>(model.DatasourceInfo);
                DataSourceModels.Remove(model);
            }
        }
        private void SearchEvent()
        {
            // An empty filter reloads every source from the database. A non-empty filter shows
            // the sources in the database whose name holds it.
            if (string.IsNullOrEmpty(Filter))
            {
                // Without DbInfo, a search does nothing and the current list stays as it is.
                if (DbHelper.DbInfo != null)
                {
                    DataSourceService.GetInfoAsync().ContinueWith(r =>
                    {
                        // Clear runs in the continuation, so the old rows stay visible until the
                        // new load arrives.
                        DataSourceModels.Clear();
                        r.Result.ForEach(p =>
                        {
                            // Relies on the conversion from the loaded record type to
                            // DataSourceModel rather than the object initializer used in the
                            // constructor.
                            DataSourceModels.Add((DataSourceModel)p);
                        });

                    }, TaskScheduler.FromCurrentSynchronizationContext());
                }
            }
            else
            {
                // The match ignores case by upper-casing both sides. For example, filter "road"
                // matches "Roads_2D". Every source is searched again, so removing text brings back
                // the rows that the longer filter hid.
                if (DbHelper.DbInfo != null)
                {
                    DataSourceService.GetInfoAsync().ContinueWith(r =>
                    {
                        // Filter is read when the continuation runs, not when the search starts,
                        // so later typing affects an earlier request. The matches are collected
                        // before Clear so the list is emptied and refilled in one step.
                        List<DataSourceModel> temp = r.Result.Select(p => (DataSourceModel)p).Where(p => p.DatasourceInfo.Datasourcename.ToUpper().Contains(Filter.ToUpper())).ToList();
                        DataSourceModels.Clear();
                        temp.ForEach(p =>
                        {
                            DataSourceModels.Add(p);
                        });
                    }, TaskScheduler.FromCurrentSynchronizationContext());
                }
            }
        }

        /// <summary>
        /// Receives a newly added source from the add dialog. If it is marked default, any sources
        /// already marked default lose the flag and are saved together in one batch update. The new
        /// item is then appended and the list re-sorted.
        /// </summary>
        private void RegisterDataSourceViewModel_UpdateDataSource(object sender, DataSourceModel e)
        {
            // Existing defaults are collected before the new item is added, so the new source is
            // never among those cleared.
            List<DataSourceModel> dataSourceModels = DataSourceModels.Where(p => p.DatasourceInfo.Isdefault == 1).ToList();

            if (e.DatasourceInfo.Isdefault == 1 && dataSourceModels.Count > 0)
            {
                dataSourceModels.ForEach(p =>
                {
                    p.DatasourceInfo.Isdefault = 0;
                    // The notification is raised on this view model under the name Isdefault, not
                    // on the changed item.
                    RaisePropertiesChanged("Isdefault");
                });
                DbHelper.Update<SysDatasource>(dataSourceModels.Select(p => p.DatasourceInfo).ToList());
            }
            DataSourceModels.Add(e);

            // Sorts by Sortvalue from high to low, so values 3, 1, 2 come out as 3, 2, 1. A new
            // collection replaces the old one, and the SelectedModel reference is left as it was.
            DataSourceModels = new ObservableCollection<DataSourceModel>(this.DataSourceModels.OrderByDescending(item => item.DatasourceInfo.Sortvalue).ToList());

        }

        /// <summary>
        /// Handles a source saved through the edit dialog. It copies the edited data onto the list
        /// item, saves it, and, when it is the default, clears the default flag on every other source.
        /// </summary>
        private void RegisterDataSourceViewModel_UpdateEditSource(object sender, DataSourceModel e)
        {
            //编辑数据源
            DataSourceModel dataSourceModel = DataSourceModels.FirstOrDefault(m => m.DatasourceInfo.Id == e.DatasourceInfo.Id);
            // If no item with the edited Id is in the list, nothing is saved or changed.
            if (dataSourceModel == null) return;
            // Swaps the record on the existing list item, so the item keeps its place in the
            // collection until the re-sort.
            dataSourceModel.DatasourceInfo = e.DatasourceInfo;

            // The edited source is saved first and the cleared defaults are saved separately in
            // the batch update below.
            DbHelper.Update<SysDatasource>(dataSourceModel.DatasourceInfo);

            // Leaves out the edited source itself. If it was just made default, it keeps the flag
            // while all others lose theirs. Other defaults are cleared only when the edited source
            // is the default.
            List<DataSourceModel> temp = DataSourceModels.Where(p => dataSourceModel.DatasourceInfo.Isdefault == 1 && p.DatasourceInfo.Id != dataSourceModel.DatasourceInfo.Id && p.DatasourceInfo.Isdefault == 1).ToList();
            temp.ForEach(p =>
            {
                p.DatasourceInfo.Isdefault = 0;
                RaisePropertiesChanged("Isdefault");
            });

            // Runs even when no other default was found, in which case the list passed is empty.
            DbHelper.Update<SysDatasource>(temp.Select(p => p.DatasourceInfo).ToList());

            // Re-sorted because the edit may have changed Sortvalue.
            DataSourceModels = new ObservableCollection<DataSourceModel>(this.DataSourceModels.OrderByDescending(item => item.DatasourceInfo.Sortvalue).ToList());

        }
    }
}

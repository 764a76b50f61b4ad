/*
 * These tests exercise the data-source pages and the connection helpers against the database
 * BusinessDb sets up. The first test copies the data-source configuration into the run folder
 * where it is missing. It then adds a SQLite source, lists and filters it, edits it, and deletes
 * it, in an order where each step uses the row the previous one saved. The second test opens
 * connections to SQLite, PostgreSQL, MariaDB (as the MySql type) and a shared folder, and checks
 * that a bad password or a missing folder fails.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using PWMIS.Common;
using WelleNo.Business;
using WelleNo.Business.Model;
using WelleNo.Business.Service;
using WelleNo.Business.ViewModel;
using WelleNo.Utility.Common;
using WelleNo.Utility.Db;
using Xunit;

namespace WelleNo.Tests.Business
{
    /// <summary>
    /// xUnit runs the classes of one named collection one after another, so tests sharing
    /// DbHelper's connection settings never run at the same time.
    /// </summary>
    [Collection("DbHelper.DbInfo")]
    public class DataSourceTests
    {
        [Fact]
        public void DataSource_AddedEditedDeleted_ThroughTheDataSourcePages()
        {
            // The page checks the path it builds and loads it through a URI; off Windows (without IO mapping)
            // these are two files.
            var configs = new List<string>();
            // On Windows both spellings name the same file, so the second one is found to exist
            // and skipped.
            foreach (var config in new[] { "Configs\\DataSourceCollection.xml", Path.Combine("Configs", "DataSourceCollection.xml") })
            {
                var path = Path.Combine(PathHelper.GetCurrentRootPath(), config);
                // An existing file is neither copied nor recorded, so the finally block deletes
                // only the copies this test made.
                if (File.Exists(path))
                    continue;
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.Copy(BusinessDb.RepoFile("WelleNo.Shell", "Configs", "DataSourceCollection.xml"), path);
                configs.Add(path);
            }
            try
            {
                using (var db = new BusinessDb())
                {
                    var add = new AddDataSourceViewModel();
                    // The add page offers groups of database types, and this picks the first group
                    // that offers SQLite.
                    add.CurrentIndex = add.DataSource.IndexOf(add.DataSource.First(g => g.Types.Contains("SQLite")));
                    var group = add.DataSource[add.CurrentIndex];
                    group.CurrentType = group.Types.IndexOf("SQLite");
                    group.Name = "本地库";
                    DataSourceModel added = null;
                    // The event hands back the model the save built, which is how the test learns
                    // its name.
                    add.UpdateDataSource += (s, e) => added = e;
                    add.SaveConnectionCommand.Execute(new SQLiteModel { Path = db.DbFile });
                    Assert.Equal("本地库", added.DatasourceInfo.Datasourcename);

                    // RegisterDataSource lists the rows and saves what the edit page hands back.
                    var register = new RegisterDataSourceViewModel();
                    BusinessDb.WaitFor(() => register.DataSourceModels.Count == 1);
                    // Its filter searches every source again, so a shorter filter brings a hidden one back.
                    register.Filter = "本地库2";
                    register.SearchCommand.Execute(null);
                    // No source name contains the longer filter, so the list empties.
                    BusinessDb.WaitFor(() => register.DataSourceModels.Count == 0);
                    register.Filter = "本地库";
                    register.SearchCommand.Execute(null);
                    BusinessDb.WaitFor(() => register.DataSourceModels.Count == 1);
                    var model = register.DataSourceModels[0];
                    var edit = new AddDataSourceViewModel(model, model.DatasourceInfo);
                    // The register page's handler is private, so it is bound by reflection to the
                    // edit page's event, and the edit's save then reaches the register page as the
                    // page wiring would.
                    edit.UpdateEditSource += (EventHandler<DataSourceModel>)Delegate.CreateDelegate(typeof(EventHandler<DataSourceModel>), register,
                        typeof(RegisterDataSourceViewModel).GetMethod("RegisterDataSourceViewModel_UpdateEditSource", BindingFlags.Instance | BindingFlags.NonPublic));
                    edit.DataSource[edit.CurrentIndex].Name = "样品库";
                    // Saving with IsDefault set stores the default flag as 1.
                    edit.SaveConnectionCommand.Execute(new SQLiteModel { Path = db.DbFile, IsDefault = true });
                    var saved = DataSourceService.GetInfoAsync().Result.Single();
                    Assert.Equal("样品库", saved.Datasourcename);
                    Assert.Equal(1, saved.Isdefault);

                    // The row goes as DeleteEvent deletes it once the user confirms (the confirmation is a WPF dialog).
                    DbHelper.Delete(saved);
                    Assert.Empty(DataSourceService.GetInfoAsync().Result);
                }
            }
            finally
            {
                // Only the configuration copies made above are removed.
                configs.ForEach(File.Delete);
            }
        }

        /// <summary>
        /// Any exception from building or opening the connection counts as failure.
        /// </summary>
        private static bool Opens(DbConnectInfo info)
        {
            // As the data-source pages test a database type: the ADO helper's connection opens.
            try
            {
                using (var connection = DbHelper.GetAdoHelper(info).GetDbConnection())
                {
                    connection.Open();
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        [Fact]
        public void Connection_SQLitePostgreSqlMariaDbAndSharedFolder()
        {
            using (var db = new BusinessDb())
            {
                Assert.True(Opens(new DbConnectInfo { DbType = DBMSType.SQLite, DbPath = db.DbFile }));
                var pg = new DbConnectInfo { DbType = DBMSType.PostgreSQL, DbServer = "127.0.0.1", DbPort = "5432", DbName = "welleno", DbUser = "welleno", DbPwd = "welleno" };
                Assert.True(Opens(pg));
                // With the wrong password Open throws, so Opens returns false.
                pg.DbPwd = "wrong";
                Assert.False(Opens(pg));
                Assert.True(Opens(new DbConnectInfo { DbType = DBMSType.MySql, DbServer = "127.0.0.1", DbPort = "3306", DbName = "welleno", DbUser = "welleno", DbPwd = "welleno" }));
                // PostGIS sources are tested through Npgsql from their connection text.
                Assert.True(new PgsqlConnectionHelper().ConnectPostgre("HOST=127.0.0.1;PORT=5432;DATABASE=welleno;USER=welleno;PASSWORD=welleno;"));

                // An existing folder connects with no credentials, while a missing subfolder fails
                // even with a user and password given.
                Assert.True(ShareFoldersConnectionHelper.connectState(db.Folder, null, null));
                Assert.False(ShareFoldersConnectionHelper.connectState(Path.Combine(db.Folder, "missing"), "user", "pwd"));
            }
        }
    }
}

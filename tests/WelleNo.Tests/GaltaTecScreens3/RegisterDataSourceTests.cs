/*
 * The data-source registry view model is checked against rows inserted straight into a
 * GaltaTecHost database. The view model loads asynchronously, so each list check waits for the
 * expected count first. The add and edit saves are simulated by inserting or changing a row and
 * then calling the matching private handler by reflection, as the add window's event would.
 * Afterwards the stored rows are read back to check how many default flags remain.
 */
using System;
using System.Linq;
using System.Reflection;
using WelleNo.Business.Model;
using WelleNo.Business.Service;
using WelleNo.DbModels;
using WelleNo.GaltaTec.Lib.ViewModels;
using WelleNo.Tests.Business;
using WelleNo.Tests.GaltaTec;
using WelleNo.Utility.Db;
using Xunit;

namespace WelleNo.Tests.GaltaTecScreens3
{
    [Collection("DbHelper.DbInfo")]
    public class RegisterDataSourceTests
    {
        /// <summary>
        /// Each row gets a fresh id; sort and isDefault set its place in the list and whether it is
        /// the default.
        /// </summary>
        private static SysDatasource Source(string name, string type, long sort, short isDefault)
        {
            return new SysDatasource { Id = Guid.NewGuid().ToString(), Datasourcename = name, Dbtype = type, Sortvalue = sort, Isdefault = isDefault, Regusterationdate = DateTime.Now };
        }

        /// <summary>
        /// The data-source registry lists the sources newest first, narrows the list by name, and keeps a
        /// single default when the add window hands back a new default source.
        /// </summary>
        [Fact]
        public void SourcesListedAndFilteredByName_ANewDefaultClearsTheOldOne()
        {
            using (var host = new GaltaTecHost())
            {
                DbHelper.Insert(Source("Field Postgres", "PostgreSql", 0, 1));
                DbHelper.Insert(Source("Office MariaDB", "MySql", 1, 0));

                var vm = new RegisterDataSourceViewModel();
                BusinessDb.WaitFor(() => vm.DataSourceModels.Count == 2);
                // The later-added source, Office with sort value 1, comes first.
                Assert.Equal(new[] { "Office MariaDB", "Field Postgres" }, vm.DataSourceModels.Select(p => p.DatasourceInfo.Datasourcename));
                Assert.Same(vm.DataSourceModels[0], vm.SelectedModel);

                // "fiE" matches "Field" regardless of case, but not "Office", whose "fi" is
                // followed by "c".
                vm.Filter = "fiE";
                vm.SearchCommand.Execute(null);
                BusinessDb.WaitFor(() => vm.DataSourceModels.Count == 1);
                Assert.Equal(new[] { "Field Postgres" }, vm.DataSourceModels.Select(p => p.DatasourceInfo.Datasourcename));
                // A shorter filter searches every source again: "fi" is in "Office" too.
                vm.Filter = "fi";
                // Shortening the filter re-searches all sources, so both come back.
                vm.FilterChangedCommand.Execute(null);
                BusinessDb.WaitFor(() => vm.DataSourceModels.Count == 2);
                var shown = vm.DataSourceModels[0];
                // Clearing the filter reloads the list as new model objects, which is why the
                // earlier instance is expected to be gone.
                vm.Filter = "";
                vm.FilterChangedCommand.Execute(null);
                BusinessDb.WaitFor(() => vm.DataSourceModels.Count == 2 && !vm.DataSourceModels.Contains(shown));

                // What AddDataSource's save raises once it has inserted the row.
                var added = Source("Local SQLite", "SQLite", 2, 1);
                DbHelper.Insert(added);
                // The row is passed as a DataSourceModel through a cast, the form the add window's
                // event carries.
                typeof(RegisterDataSourceViewModel).GetMethod("RegisterDataSourceViewModel_UpdateDataSource", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(vm, new object[] { null, (DataSourceModel)added });
                // The new source, with sort value 2, is listed first.
                Assert.Equal(new[] { "Local SQLite", "Office MariaDB", "Field Postgres" }, vm.DataSourceModels.Select(p => p.DatasourceInfo.Datasourcename));
                var stored = DataSourceService.GetInfoAsync().Result;
                // Only the new default keeps Isdefault = 1; Field Postgres's flag has been
                // cleared.
                Assert.Equal(new[] { "Local SQLite" }, stored.Where(p => p.Isdefault == 1).Select(p => p.Datasourcename));
            }
        }

        /// <summary>
        /// Editing a source that is not the default leaves the default source as it is.
        /// </summary>
        [Fact]
        public void EditingANonDefaultSourceKeepsTheDefault()
        {
            using (var host = new GaltaTecHost())
            {
                DbHelper.Insert(Source("Field Postgres", "PostgreSql", 0, 1));
                var office = Source("Office MariaDB", "MySql", 1, 0);
                DbHelper.Insert(office);

                var vm = new RegisterDataSourceViewModel();
                BusinessDb.WaitFor(() => vm.DataSourceModels.Count == 2);

                // What AddDataSource's save raises after an edit.
                office.Remarks = "edited";
                typeof(RegisterDataSourceViewModel).GetMethod("RegisterDataSourceViewModel_UpdateEditSource", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(vm, new object[] { null, (DataSourceModel)office });
                var stored = DataSourceService.GetInfoAsync().Result;
                Assert.Equal(new[] { "Field Postgres" }, stored.Where(p => p.Isdefault == 1).Select(p => p.Datasourcename));
            }
        }
    }
}

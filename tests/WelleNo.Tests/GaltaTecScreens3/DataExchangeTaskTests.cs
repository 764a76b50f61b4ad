using WelleNo.DbModels;
using WelleNo.GaltaTec.Lib.Api;
using WelleNo.GaltaTec.Lib.Utility;
using WelleNo.Tests.GaltaTec;
using WelleNo.Utility.Db;
using Xunit;

namespace WelleNo.Tests.GaltaTecScreens3
{
    [Collection("DbHelper.DbInfo")]
    public class DataExchangeTaskTests
    {
        /// <summary>
        /// Data exchange uploads to the first SqlServer source of the registry, whatever comes before it,
        /// on SQL Server's port. (The upload itself needs a SQL Server, which does not run here, and the
        /// task window holds WPF Visibility properties.)
        /// </summary>
        [Fact]
        public void RemoteIsTheRegistrysSqlServerSource()
        {
            using (var host = new GaltaTecHost())
            {
                var sources = host.Get<IService<SysDatasource>>();
                sources.Add(new SysDatasource { Id = "pg", Datasourcename = "pg", Dbtype = "PostgreSql", Dbserver = "127.0.0.1", Dbname = "welleno" });
                sources.Add(new SysDatasource { Id = "ms", Datasourcename = "ms", Dbtype = "SqlServer", Dbserver = "127.0.0.1", Dbname = "geo", Dbuser = "sa", Dbpwd = "pw" });

                Assert.True(DataExchangeHelper.SetRemoteDatabaseDefault(sources));
                var remote = DbHelper.DbInfo;
                Assert.Equal(new[] { "SqlServer", "127.0.0.1", "1433", "geo", "sa", "pw" }, new[] { remote.DbType.ToString(), remote.DbServer, remote.DbPort, remote.DbName, remote.DbUser, remote.DbPwd });
            }
        }
    }
}

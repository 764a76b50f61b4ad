/*
 * Exercises DbHelper through its static DbInfo and DefaultDb and through its overloads that take
 * an explicit helper, with the table and shared round trip from DbTestSupport. The collection
 * attribute keeps these tests serial because each one rewrites the static DbInfo.
 */
using PWMIS.Common;
using WelleNo.Utility.Db;
using Xunit;

namespace WelleNo.Tests.Utility
{
    [Collection("DbHelper.DbInfo")]
    public class DbHelperTests
    {
        [Fact]
        public void RoundTripOnSqliteThroughDbInfo()
        {
            // Setting DbInfo alone must be enough for DefaultDb to point at the new file. The
            // round trip then gets a null helper, so every call goes through the DefaultDb
            // overloads.
            DbHelper.DbInfo = DbTestSupport.TempSqlite();
            DbHelper.DefaultDb.ExecuteNonQuery(DbTestSupport.CreateLogTable);
            DbTestSupport.RoundTrip(null);
        }

        [Fact]
        public void ChangingDbInfoRebuildsDefaultDb()
        {
            var first = DbTestSupport.TempSqlite();
            var second = DbTestSupport.TempSqlite();
            DbHelper.DbInfo = first;
            Assert.Contains(first.DbPath, DbHelper.DefaultDb.ConnectionString);
            DbHelper.DbInfo = second;
            Assert.Contains(second.DbPath, DbHelper.DefaultDb.ConnectionString);
            Assert.Equal(DBMSType.SQLite, DbHelper.DefaultDb.CurrentDBMSType);
        }

        [Fact]
        public void UnknownDbTypeGivesNoHelper()
        {
            Assert.Null(DbHelper.GetAdoHelper(new DbConnectInfo { DbType = DBMSType.UNKNOWN }));
            Assert.Null(DbHelper.GetAdoHelper(null));
        }

        [Fact]
        public void RoundTripOnPostgreSql()
        {
            // This test and the MariaDB one need servers on the local default ports with the
            // account that Server builds; without them they fail.
            DbTestSupport.RoundTrip(DbTestSupport.WithLogTable(DbTestSupport.Server(DBMSType.PostgreSQL, "5432")));
        }

        [Fact]
        public void RoundTripOnMariaDb()
        {
            DbTestSupport.RoundTrip(DbTestSupport.WithLogTable(DbTestSupport.Server(DBMSType.MySql, "3306")));
        }
    }
}

/*
 * Builds connection info for throwaway SQLite files or local servers, creates the sys_loginfo
 * table and runs one insert, query, update and delete sequence through DbHelper. RoundTrip and
 * FindById choose between DbHelper's DefaultDb overloads and its explicit-helper ones depending on
 * whether the helper passed is null, so one set of checks covers both paths. Temp file paths are
 * recorded so the files can be removed when the app domain unloads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PWMIS.Common;
using PWMIS.DataMap.Entity;
using PWMIS.DataProvider.Data;
using WelleNo.DbModels;
using WelleNo.Utility.Db;
using Xunit;

namespace WelleNo.Tests.Utility
{
    /// <summary>
    /// Tests that set the static DbHelper.DbInfo run one after another.
    /// </summary>
    [CollectionDefinition("DbHelper.DbInfo")]
    public class DbInfoCollection { }

    /// <summary>
    /// The sys_loginfo table (006 SysLoginfo) on a given database, and the DbHelper round trip on it.
    /// </summary>
    internal static class DbTestSupport
    {
        public const string CreateLogTable = "CREATE TABLE sys_loginfo(id varchar(36) PRIMARY KEY, username varchar(50), userid varchar(36), ip varchar(50), operationdate varchar(50), operationtype varchar(50), operationinfo varchar(500), systemname varchar(50), sortvalue int)";

        private static readonly List<string> TempFiles = new List<string>();

        static DbTestSupport()
        {
            // Every recorded temp database is deleted at once when the app domain unloads, not
            // after each test.
            AppDomain.CurrentDomain.DomainUnload += (s, e) => TempFiles.ForEach(File.Delete);
        }

        public static DbConnectInfo TempSqlite()
        {
            var path = Path.Combine(Path.GetTempPath(), "welleno-" + Guid.NewGuid().ToString("N") + ".db");
            // The list is static and shared by every test class that asks for a file, so additions
            // are locked.
            lock (TempFiles)
                TempFiles.Add(path);
            return new DbConnectInfo { DbType = DBMSType.SQLite, DbPath = path };
        }

        public static DbConnectInfo Server(DBMSType type, string port)
        {
            return new DbConnectInfo { DbType = type, DbServer = "127.0.0.1", DbPort = port, DbUser = "welleno", DbPwd = "welleno", DbName = "welleno" };
        }

        public static AdoHelper WithLogTable(DbConnectInfo info)
        {
            var db = DbHelper.GetAdoHelper(info);
            // Dropping first lets a server database left over from an earlier run start with an
            // empty table. On a fresh SQLite file the drop finds nothing.
            db.ExecuteNonQuery("DROP TABLE IF EXISTS sys_loginfo");
            db.ExecuteNonQuery(CreateLogTable);
            return db;
        }

        public static SysLoginfo Log(string id, string user, string type, int sort)
        {
            return new SysLoginfo { Id = id, Username = user, Operationtype = type, Sortvalue = sort };
        }

        /// <summary>
        /// Insert, list with an OQL condition and order, object, update and delete; db null uses DbHelper.DefaultDb.
        /// </summary>
        public static void RoundTrip(AdoHelper db)
        {
            Func<SysLoginfo, bool> insert = e => db == null ? DbHelper.Insert(e) : DbHelper.Insert(e, db);
            Assert.True(insert(Log("a", "ann", "login", 1)));
            Assert.True(insert(Log("b", "bob", "login", 2)));
            Assert.True(insert(Log("c", "cid", "export", 3)));

            var q = new SysLoginfo();
            // With rows a (1, login), b (2, login) and c (3, export), the filter drops c and the
            // descending sort on Sortvalue gives b, then a.
            var oql = OQL.From(q).Select().Where(p => p.Property(q.Operationtype) == "login").OrderBy(q.Sortvalue, "DESC").END;
            var list = db == null ? DbHelper.QueryList<SysLoginfo>(oql) : DbHelper.QueryList<SysLoginfo>(oql, db);
            Assert.Equal(new[] { "b", "a" }, list.Select(e => e.Id));
            Assert.Equal(2, list[0].Sortvalue);

            var b = FindById("b", db);
            Assert.Equal("bob", b.Username);
            b.Username = "bobby";
            Assert.True(db == null ? DbHelper.Update(b) : DbHelper.Update(b, db));
            Assert.Equal("bobby", FindById("b", db).Username);

            // The first delete removes b and returns true. The second finds no row and must return
            // false.
            Assert.True(db == null ? DbHelper.Delete(b) : DbHelper.Delete(b, db));
            Assert.Null(FindById("b", db));
            Assert.False(db == null ? DbHelper.Delete(b) : DbHelper.Delete(b, db));
        }

        private static SysLoginfo FindById(string id, AdoHelper db)
        {
            var q = new SysLoginfo();
            // When no row matches, QueryObject's result is expected to be null, which the check
            // after the delete relies on.
            var oql = OQL.From(q).Select().Where(p => p.Property(q.Id) == id).END;
            return db == null ? DbHelper.QueryObject<SysLoginfo>(oql) : DbHelper.QueryObject<SysLoginfo>(oql, db);
        }
    }
}

/*
 * Pins down the ORM behaviour the jobs depend on: row counts from list operations, null
 * comparisons, conditions taken from entity values, paging and counting. Every call passes the
 * helper explicitly, so these tests never touch DbHelper.DbInfo.
 */
using System.Collections.Generic;
using System.Linq;
using PWMIS.DataMap.Entity;
using WelleNo.DbModels;
using WelleNo.Utility.Db;
using Xunit;

namespace WelleNo.Tests.Utility
{
    /// <summary>
    /// The ORM rules the jobs rest on, on a temporary SQLite file.
    /// </summary>
    public class OrmRulesTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets its own SQLite file with
        /// an empty table.
        /// </summary>
        private readonly PWMIS.DataProvider.Data.AdoHelper db = DbTestSupport.WithLogTable(DbTestSupport.TempSqlite());

        private List<SysLoginfo> Query(System.Func<SysLoginfo, OQL> build)
        {
            return DbHelper.QueryList<SysLoginfo>(build(new SysLoginfo()), db);
        }

        [Fact]
        public void ListsAndOqlDeletesReportTheirRowCount()
        {
            var logs = Enumerable.Range(1, 3).Select(i => DbTestSupport.Log("id" + i, "u" + i, "t", i)).ToList();
            Assert.Equal(3, DbHelper.Insert(logs, db));
            logs.ForEach(l => l.Operationtype = "changed");
            Assert.Equal(3, DbHelper.Update(logs, db));
            Assert.Equal(3, Query(q => OQL.From(q).Select().Where(p => p.Property(q.Operationtype) == "changed").END).Count);
            var d = new SysLoginfo();
            Assert.True(DbHelper.ExecuteOql<SysLoginfo>(new OQL(d).Delete().Where(p => p.Property(d.Id) == "id1").END, db));
            // The OQL delete has already removed id1, so only two of the three rows in the list
            // are deleted.
            Assert.Equal(2, DbHelper.Delete(logs, db));
            Assert.Equal(0, DbHelper.Insert(new List<SysLoginfo>(), db));
        }

        [Fact]
        public void NullComparisonsBecomeIsNull()
        {
            DbHelper.Insert(new List<SysLoginfo> { DbTestSupport.Log("a", "ann", null, 1), DbTestSupport.Log("b", "bob", "login", 2) }, db);
            Assert.Equal("a", Query(q => OQL.From(q).Select().Where(p => p.Property(q.Operationtype) == null).END).Single().Id);
            Assert.Equal("b", Query(q => OQL.From(q).Select().Where(cmp => cmp.Comparer(q.Operationtype, OQLCompare.CompareType.IsNot, (string)null)).END).Single().Id);
            var byValue = new SysLoginfo { Username = "bob" };
            // Where with a property reads the value set on the entity, here Username "bob", as an
            // equality condition.
            Assert.Equal("b", DbHelper.QueryList<SysLoginfo>(OQL.From(byValue).Select().Where(byValue.Username).END, db).Single().Id);
        }

        [Fact]
        public void PagesAndCountsFollowTheOrder()
        {
            DbHelper.Insert(Enumerable.Range(1, 5).Select(i => DbTestSupport.Log("id" + i, "u" + i, "t", i)).ToList(), db);
            var page = Query(q =>
            {
                var oql = OQL.From(q).Select().OrderBy(q.Sortvalue, "DESC").END;
                // Sorted in descending order the rows run id5 to id1. With two rows per page, the
                // second page holds id3 and id2.
                oql.Limit(2, 2);
                return oql;
            });
            Assert.Equal(new[] { "id3", "id2" }, page.Select(e => e.Id));
            var log = new SysLoginfo();
            // The count comes back mapped onto the Sortvalue of the returned object, so five rows
            // give 5.
            Assert.Equal(5, DbHelper.QueryObject<SysLoginfo>(OQL.From(log).Select().Count(log.Sortvalue, "").END, db).Sortvalue);
        }
    }
}

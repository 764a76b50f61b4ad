/*
 * Checks IDatabaseTable for CheckGroup: whether the table exists, its map of column names to
 * types, a comparison of its structure across two database files, and adding a column. A second
 * test points DbHelper at a file without the table.
 */
using System.IO;
using PWMIS.Common;
using WelleNo.GaltaTec.Lib.Api;
using WelleNo.GaltaTec.Lib.DbModels;
using WelleNo.Utility.Db;
using Xunit;

namespace WelleNo.Tests.GaltaTec
{
    [Collection("DbHelper.DbInfo")]
    public class TableStructureTests
    {
        [Fact]
        public void StructuresParsed_ComparedAcrossDatabases_ColumnAdded()
        {
            using (var host = new GaltaTecHost())
            {
                // A table binds to the database DbHelper points at when it is made.
                var local = host.Get<IDatabaseTable<CheckGroup>>();
                Assert.True(local.Exists());
                var columns = local.GetStructures();
                Assert.Equal("VARCHAR(36)", columns["id"]);
                Assert.Equal("INTEGER", columns["rolecode"]);
                Assert.Equal(6, columns.Count);

                var copy = Path.Combine(host.Folder, "copy.db");
                // The copy starts with the same structure, so the two tables compare equal until a
                // column is added to the copy alone.
                File.Copy(host.DbFile, copy);
                DbHelper.DbInfo = new DbConnectInfo { DbType = DBMSType.SQLite, DbPath = copy };
                var other = host.Get<IDatabaseTable<CheckGroup>>();
                Assert.True(local.Equals(local, other));

                Assert.True(other.AddColumn("note", "varchar(20)"));
                // The type was given in lower case and is read back in upper case.
                Assert.Equal("VARCHAR(20)", other.GetStructures()["note"]);
                // local has no note column, so the two structures now differ.
                Assert.False(local.Equals(local, other));
                // Adding a column that is already there counts as done.
                Assert.True(other.AddColumn("note", "varchar(20)"));
            }
        }

        [Fact]
        public void MissingTable_NotThere_NoColumns()
        {
            using (var host = new GaltaTecHost())
            {
                // This file does not hold the CheckGroup table.
                DbHelper.DbInfo = new DbConnectInfo { DbType = DBMSType.SQLite, DbPath = Path.Combine(host.Folder, "empty.db") };
                var table = host.Get<IDatabaseTable<CheckGroup>>();
                Assert.False(table.Exists());
                // A missing table gives an empty map, not null.
                Assert.Empty(table.GetStructures());
            }
        }
    }
}

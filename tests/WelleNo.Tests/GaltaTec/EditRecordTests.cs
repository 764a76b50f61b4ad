/*
 * Checks, against a fresh host database, that an edit record added for a soil card takes the
 * entity's log name as its table name and a GUID as its id, and that edit rights depend on the
 * role string.
 */
using System;
using System.Linq;
using WelleNo.GaltaTec.Lib.Api;
using WelleNo.GaltaTec.Lib.DbModels;
using WelleNo.GaltaTec.Lib.Extensions;
using Xunit;

namespace WelleNo.Tests.GaltaTec
{
    [Collection("DbHelper.DbInfo")]
    public class EditRecordTests
    {
        [Fact]
        public void EditWrittenWithTheEntitysLogName_RightsByRole()
        {
            using (var host = new GaltaTecHost())
            {
                var records = host.Get<IEditRecordService>();
                // The fourth argument is stored as the old value and the null fifth argument as
                // the new value.
                Assert.True(records.Add(typeof(CardGeochesoilmeas), "s-1", "color", "red", null, "ann"));
                var record = records.GetAll().Single();
                Assert.Equal("土壤测量采样记录卡", record.Tablename);
                Assert.Equal("s-1", record.Tabledataid);
                Assert.Equal("red", record.Oldvalue);
                Assert.Null(record.Newvalue);
                Assert.Equal("ann", record.Modifier);
                Assert.True(Guid.TryParse(record.Id, out _));

                // The first two role strings may edit and the last two may not, and a
                // whitespace-only role counts as none.
                Assert.True(records.CanEdit("项目负责人/技术负责人"));
                Assert.True(records.CanEdit("Senior technical director"));
                Assert.False(records.CanEdit("采样员"));
                Assert.False(records.CanEdit(" "));
            }
        }
    }
}

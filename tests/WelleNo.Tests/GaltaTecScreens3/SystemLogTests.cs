using System;
using System.Linq;
using WelleNo.DbModels;
using WelleNo.GaltaTec.Lib.Api;
using WelleNo.GaltaTec.Lib.DbModels;
using WelleNo.GaltaTec.Lib.Extensions;
using WelleNo.GaltaTec.Lib.ViewModels;
using WelleNo.Tests.Business;
using WelleNo.Tests.GaltaTec;
using WelleNo.Utility.Db;
using Xunit;

namespace WelleNo.Tests.GaltaTecScreens3
{
    [Collection("DbHelper.DbInfo")]
    public class SystemLogTests
    {
        /// <summary>
        /// The log window (its XAML makes the view model) pages sys_loginfo with the card edits merged in
        /// as "更新数据" entries, and filters the log by a field's values.
        /// </summary>
        [Fact]
        public void LogPagedWithCardEditsMerged_FilteredByAFieldsValues()
        {
            using (var host = new GaltaTecHost())
            {
                for (int i = 0; i < 27; i++)
                    DbHelper.Insert(new SysLoginfo { Id = "log" + i, Username = "ann", Ip = "10.0.0.7", Operationdate = $"2026-01-01 10:00:{i:00}", Operationtype = i % 2 == 0 ? "登录" : "退出", Sortvalue = i });
                host.Get<IEditRecordService>().Add(typeof(CardGeochesoilmeas), "s-1", "color", "red", "blue", "bob");

                var vm = new SystemLogViewModel();
                BusinessDb.WaitFor(() => vm.CurrentPage == 1);
                Assert.Equal(28, vm.AllRecords);
                Assert.Equal(2, vm.AllPages);
                Assert.Equal(25, vm.TempInfos.Count);
                // The edit is the newest entry; its IP is the first log's, as no log shares its day.
                var edit = vm.TempInfos[0].Loginfo;
                Assert.Equal("更新数据", edit.Operationtype);
                Assert.Equal("bob", edit.Username);
                Assert.Equal("土壤测量采样记录卡：color：red->blue", edit.Operationinfo);
                Assert.Equal("10.0.0.7", edit.Ip);
                Assert.Equal(27, edit.Sortvalue);

                vm.NextPageEvent();
                Assert.Equal(2, vm.CurrentPage);
                Assert.Equal(new[] { "log2", "log1", "log0" }, vm.TempInfos.Select(p => p.Loginfo.Id));
                vm.NextPageEvent();
                Assert.Equal(2, vm.CurrentPage);
                vm.PreviousPageEvent();
                Assert.Equal(25, vm.TempInfos.Count);
                vm.DisplayNumber = 50;
                vm.DisplayNumberChangedEvent();
                Assert.Equal(1, vm.AllPages);
                Assert.Equal(28, vm.TempInfos.Count);

                // Every listed value counts, not only the first; "and" inside a value joins no clauses.
                vm.FilterText = "[Loginfo].[Operationtype] in ('更新数据','退出','Standby')";
                vm.GetFilterDataEvent();
                BusinessDb.WaitFor(() => vm.AllRecords == 13);
                Assert.All(vm.LogInfos, p => Assert.Equal("退出", p.Loginfo.Operationtype));
                Assert.Equal(13, vm.TempInfos.Count);
            }
        }
    }
}

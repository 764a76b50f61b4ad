/*
 * Three log entries are written as the test user, and the service, the log page and the export are
 * checked against them. The page loads asynchronously and then pages in memory, so each filter or
 * reload is awaited before its results are read. The export is driven through its two private
 * steps: the rows become a DataTable, then a workbook is written. The workbook is read back with
 * DevExpress to compare cells.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using WelleNo.Business;
using WelleNo.Business.Model;
using WelleNo.Business.Service;
using WelleNo.Business.ViewModel;
using WelleNo.Utility.Common;
using Xunit;

namespace WelleNo.Tests.Business
{
    [Collection("DbHelper.DbInfo")]
    public class SystemLogTests
    {
        [Fact]
        public void Log_WrittenNewestFirst_Filtered_Paged_ExportedToXlsx()
        {
            using (var db = new BusinessDb())
            {
                // SaveLog takes the user from SystemLoader.CurrentUser, which is cleared again
                // before the reads.
                SystemLoader.CurrentUser = LoginValidation.FindUser("user", SecurityHelper.SEncryptString("123456"));
                SystemLogService.SaveLog("用户登录", "登录");
                SystemLogService.SaveLog("导出日志", "导出");
                SystemLogService.SaveLog("删除用户", "删除");
                SystemLoader.CurrentUser = null;

                var logs = SystemLogService.GetLogInfoAsync().Result;
                // Entries come newest first, and Sortvalue numbers them in the order they were
                // written.
                Assert.Equal(new[] { "删除", "导出", "登录" }, logs.Select(l => l.Operationtype));
                Assert.Equal(new[] { 3, 2, 1 }, logs.Select(l => l.Sortvalue));
                Assert.All(logs, l => Assert.Equal("普通用户", l.Username));

                // The log page loads on its synchronization context and pages in memory.
                var page = new SystemLogViewModel();
                BusinessDb.WaitFor(() => page.AllRecords == 3);
                // Three records at 2 per page give 2 pages, and the second page holds only the
                // oldest entry.
                page.DisplayNumber = 2;
                page.DisplayNumberChangedEvent();
                Assert.Equal(2, page.AllPages);
                page.NextPageEvent();
                Assert.Equal("登录", page.TempInfos.Single().Loginfo.Operationtype);

                // A value holding the letters "and" inside a word is no clause joiner.
                page.FilterText = "[x].[Operationtype] IN ('登录','删除','Standby')";
                page.GetFilterDataEvent();
                BusinessDb.WaitFor(() => page.AllRecords == 2);
                Assert.Equal(new[] { "删除", "登录" }, page.LogInfos.Select(l => l.Loginfo.Operationtype).OrderBy(t => t, StringComparer.Ordinal));

                // ExportCommand asks for a file name, then converts the chosen rows and writes the workbook.
                var export = new ExportLogViewModel(page.LogInfos, page.TempInfos, new ObservableCollection<LogInfoModel>());
                var flags = BindingFlags.Instance | BindingFlags.NonPublic;
                // Calling the private steps directly skips the file dialog that ExportCommand
                // shows.
                var table = (DataTable)typeof(ExportLogViewModel).GetMethod("obeCollectionToDt", flags).Invoke(export, new object[] { page.LogInfos });
                var xlsx = Path.Combine(db.Folder, "log.xlsx");
                Assert.True((bool)typeof(ExportLogViewModel).GetMethod("DatatableToExcel", flags).Invoke(export, new object[] { xlsx, table }));

                var workbook = new DevExpress.Spreadsheet.Workbook();
                workbook.LoadDocument(xlsx);
                var sheet = workbook.Worksheets[0];
                // The column is found by its header text rather than by position.
                var type = table.Columns.IndexOf("操作类型");
                Assert.Equal("操作类型", sheet.Cells[0, type].Value.ToString());
                // Row 0 is the header, and rows 1 and 2 hold the two filtered entries in LogInfos
                // order.
                Assert.Equal(page.LogInfos.Select(l => l.Loginfo.Operationtype), new[] { 1, 2 }.Select(r => sheet.Cells[r, type].Value.ToString()));
            }
        }
    }
}

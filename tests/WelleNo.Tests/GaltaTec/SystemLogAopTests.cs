/*
 * Checks that calls through services obtained from the host leave operation-log rows, read
 * straight from the SysLoginfo table, and that a data-dictionary read leaves none.
 */
using System.Linq;
using WelleNo.DbModels;
using WelleNo.GaltaTec.Lib.Api;
using WelleNo.GaltaTec.Lib.DbModels;
using WelleNo.Utility.Db;
using Xunit;

namespace WelleNo.Tests.GaltaTec
{
    [Collection("DbHelper.DbInfo")]
    public class SystemLogAopTests
    {
        private static string[] Logs()
        {
            var log = new SysLoginfo();
            // Returns every log row, in Sortvalue order, as "type:info".
            return DbHelper.QueryList<SysLoginfo>(PWMIS.DataMap.Entity.OQL.From(log).Select().END)
                .OrderBy(l => l.Sortvalue).Select(l => l.Operationtype + ":" + l.Operationinfo).ToArray();
        }

        [Fact]
        public void ServiceCallsWriteTheOperationLog_DictionaryReadsDoNot()
        {
            using (var host = new GaltaTecHost())
            {
                // ServiceBase carries [SystemLog]; the provider hands out proxies that run it after each
                // call, for the generic service and for the part's internal services alike.
                var groups = host.Get<IService<SampleGroup>>();
                groups.Add(new SampleGroup { GroupId = 4, GroupName = "D" });
                // ISampleTeam's GetAll is logged as a read of the group table, counting the one
                // row present.
                host.Get<ISampleTeam>().GetAll();
                // The delete is by key alone, with only GroupId set.
                groups.Delete(new[] { new SampleGroup { GroupId = 4 } });
                // This read must add no entry.
                host.Get<IService<DataDictionaryOther>>().GetAll();

                Assert.Equal(new[] { "插入数据:采样小组管理表1条", "获取数据:采样小组管理表1条", "删除数据:采样小组管理表1条" }, Logs());
            }
        }
    }
}

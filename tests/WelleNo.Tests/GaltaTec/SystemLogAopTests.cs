using System.Linq;
using WelleNo.DbModels;
using WelleNo.GaltaTec.Lib.Api;
using WelleNo.GaltaTec.Lib.DbModels;
using WelleNo.GaltaTec.Lib.Services;
using WelleNo.Plugin.Aspect;
using WelleNo.Utility.Db;
using Xunit;

namespace WelleNo.Tests.GaltaTec
{
    [Collection("DbHelper")]
    public class SystemLogAopTests
    {
        private static string[] Logs()
        {
            var log = new SysLoginfo();
            return DbHelper.QueryList<SysLoginfo>(PWMIS.DataMap.Entity.OQL.From(log).Select().END)
                .OrderBy(l => l.Sortvalue).Select(l => l.Operationtype + ":" + l.Operationinfo).ToArray();
        }

        [Fact]
        public void ServiceCallsWriteTheOperationLog_DictionaryReadsDoNot()
        {
            using (var host = new GaltaTecHost())
            {
                // ServiceBase carries [SystemLog]; the host's proxy runs it after each call.
                var groups = (IService<SampleGroup>)AopProxy.Of(typeof(ServiceBase<SampleGroup>));
                groups.Add(new SampleGroup { GroupId = 4, GroupName = "D" });
                groups.GetAll();
                groups.Delete(new[] { new SampleGroup { GroupId = 4 } });
                ((IService<DataDictionaryOther>)AopProxy.Of(typeof(ServiceBase<DataDictionaryOther>))).GetAll();

                Assert.Equal(new[] { "插入数据:采样小组管理表1条", "获取数据:采样小组管理表1条", "删除数据:采样小组管理表1条" }, Logs());
            }
        }
    }
}

using System;
using System.Threading.Tasks;
using WelleNo.GaltaTec.Lib.Api;
using WelleNo.GaltaTec.Lib.DbModels;
using WelleNo.Plugin;
using WelleNo.Plugin.Aspect.Attributes;
using WelleNo.Tests.GaltaTec;
using Xunit;

namespace WelleNo.Tests.Plugin
{
    /// <summary>A save marked as the data queries mark theirs: a write, then a fault (public: the proxy subclasses it).</summary>
    public class FailingGroupSave
    {
        private readonly IService<SampleGroup> groups;
        public FailingGroupSave(IService<SampleGroup> groups) { this.groups = groups; }

        [DbTransaction]
        public virtual void Save(SampleGroup group)
        {
            groups.Add(group);
            throw new InvalidOperationException("save failed");
        }

        [DbTransaction]
        public virtual async Task SaveLater(SampleGroup group)
        {
            groups.Add(group);
            await Task.Delay(50);
            throw new InvalidOperationException("save failed");
        }
    }

    [Collection("DbHelper.DbInfo")]
    public class DbTransactionTests
    {
        [Fact]
        public void AFailedSaveIsRolledBack()
        {
            using (var host = new GaltaTecHost())
            {
                host.Provider.PluginDescriptors.AddTransient<FailingGroupSave>();
                var groups = host.Get<IService<SampleGroup>>();

                Assert.Throws<InvalidOperationException>(() => host.Get<FailingGroupSave>().Save(new SampleGroup { GroupId = 7, GroupName = "G" }));
                Assert.Empty(groups.GetAll());

                // The default database's helper has left the transaction: a plain write goes on.
                Assert.True(groups.Add(new SampleGroup { GroupId = 8, GroupName = "H" }));
            }
        }

        [Fact]
        public async Task AFailedAsyncSaveIsRolledBack()
        {
            using (var host = new GaltaTecHost())
            {
                host.Provider.PluginDescriptors.AddTransient<FailingGroupSave>();
                var groups = host.Get<IService<SampleGroup>>();

                await Assert.ThrowsAsync<InvalidOperationException>(() => host.Get<FailingGroupSave>().SaveLater(new SampleGroup { GroupId = 7, GroupName = "G" }));
                // The transaction ends in the task's continuation, on another thread: the table is
                // read once that has run, not while it may be running on the same connection.
                await Task.Delay(1000);
                Assert.Empty(groups.GetAll());
            }
        }
    }
}

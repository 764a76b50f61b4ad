/*
 * Drives the sample-processing management view model against a fresh database: it sets how many
 * samples to report, generates the report, then stores it. It then checks the ynprocess values of
 * the sample rows and the processing records written. SystemLoader.CurrentUser is a static that
 * supplies the acceptor, so each test sets it and clears it in a finally block.
 */
using System.Linq;
using WelleNo.Business.Service;
using WelleNo.DbModels;
using WelleNo.GaltaTec.Lib.Api;
using WelleNo.GaltaTec.Lib.DbModels;
using WelleNo.GaltaTec.Lib.ViewModels;
using Xunit;

namespace WelleNo.Tests.GaltaTec
{
    [Collection("DbHelper.DbInfo")]
    public class SampleStorageTests
    {
        /// <summary>
        /// Sample-processing management's store command marks the reported samples processed in the sample
        /// table (an update by its id) and records their processing under the last project's work area.
        /// </summary>
#pragma warning disable CS0618 // the screen is marked obsolete (moved to the web side) but still opens
        [Fact]
        public void StoringReportedSamplesMarksThemProcessed()
        {
            using (var host = new GaltaTecHost())
            {
                var samples = host.Get<IService<SampleAll>>();
                // Both samples start with ynprocess "0", and only the first will be reported.
                samples.Add(new[] { new SampleAll { id = 1, sample_id = "S1", ynprocess = "0" }, new SampleAll { id = 2, sample_id = "S2", ynprocess = "0" } });
                host.Get<IProjectManagement>().Add(new ItemInfo { ItemId = "p1", Workarea_name = "Wadi" });
                SystemLoader.CurrentUser = new SysUserinfo { Realname = "Ann" };
                try
                {
                    // NumberOfPreprocessedSamples = 1 limits the report to one sample; the last
                    // constructor argument is left null.
                    var vm = new SampleProcessingManagementViewModel(host.Get<ISampleProcessing>(), samples, host.Get<IUserManagement>(), null) { NumberOfPreprocessedSamples = 1 };
                    vm.ReportGeneratorCommand.Execute(null);
                    // Storing comes after the report, since it acts on the reported samples.
                    vm.InStorageCommand.Execute(null);

                    // S1, the reported sample, becomes "2", while S2 stays "0".
                    Assert.Equal(new[] { "2", "0" }, samples.GetAll().OrderBy(s => s.id).Select(s => s.ynprocess));
                    // The processing record takes the sample id, the project's work area name as
                    // quadrangle_name, and the current user's real name as acceptor.
                    Assert.Equal("S1:Wadi:Ann", host.Get<ISampleProcessing>().GetAll().Select(p => p.SampleId + ":" + p.quadrangle_name + ":" + p.acceptor).Single());
                }
                finally
                {
                    SystemLoader.CurrentUser = null;
                }
            }
        }

        /// <summary>
        /// With no project yet, storing still marks the samples processed and records them.
        /// </summary>
        [Fact]
        public void StoringWithoutAProjectStillStores()
        {
            using (var host = new GaltaTecHost())
            {
                var samples = host.Get<IService<SampleAll>>();
                samples.Add(new[] { new SampleAll { id = 1, sample_id = "S1", ynprocess = "0" } });
                SystemLoader.CurrentUser = new SysUserinfo { Realname = "Ann" };
                try
                {
                    var vm = new SampleProcessingManagementViewModel(host.Get<ISampleProcessing>(), samples, host.Get<IUserManagement>(), null) { NumberOfPreprocessedSamples = 1 };
                    vm.ReportGeneratorCommand.Execute(null);
                    vm.InStorageCommand.Execute(null);

                    // No project was added in this test, yet the sample is still marked and its
                    // record written.
                    Assert.Equal("2", samples.GetAll().Single().ynprocess);
                    Assert.Equal("S1", host.Get<ISampleProcessing>().GetAll().Single().SampleId);
                }
                finally
                {
                    SystemLoader.CurrentUser = null;
                }
            }
        }
#pragma warning restore CS0618
    }
}

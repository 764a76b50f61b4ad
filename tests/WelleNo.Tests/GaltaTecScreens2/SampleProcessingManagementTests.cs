using System.Linq;
using WelleNo.GaltaTec.Lib.Api;
using WelleNo.GaltaTec.Lib.DbModels;
using WelleNo.GaltaTec.Lib.ViewModels;
using WelleNo.Tests.GaltaTec;
using Xunit;

namespace WelleNo.Tests.GaltaTecScreens2
{
    [Collection("DbHelper.DbInfo")]
    public class SampleProcessingManagementTests
    {
        /// <summary>
        /// The view model with the services the program injects; its Word builder is left out, since
        /// only the save to Word (a window command) uses it and Mono cannot build the document processor.
        /// </summary>
#pragma warning disable CS0618 // the screen is marked obsolete (moved to the web side) but still opens
        [Fact]
        public void CountsFromTheSampleTable_ReportListsTheFirstNUnprocessed()
        {
            using (var host = new GaltaTecHost())
            {
                var samples = host.Get<IService<SampleAll>>();
                samples.Add(new[]
                {
                    new SampleAll { id = 1, sample_id = "S1", ynprocess = "0" },
                    new SampleAll { id = 2, sample_id = "S2", ynprocess = "0" },
                    new SampleAll { id = 3, sample_id = "S3", ynprocess = "2" },
                });
                var vm = new SampleProcessingManagementViewModel(host.Get<ISampleProcessing>(), samples, host.Get<IUserManagement>(), null);

                Assert.Equal(3, vm.CountOfSampleAll);
                Assert.Equal(1, vm.CountOfProcessedSamples);
                Assert.Equal("33%", vm.RatioOfProcessedSamples);
                Assert.Equal(new[] { "S1", "S2" }, vm.UnSamples.Select(p => p.Content));

                // Only the first N unprocessed samples are offered, checked, and only checked ones are reported.
                vm.NumberOfPreprocessedSamples = 1;
                Assert.Equal("S1", vm.UnSamples.Single(p => p.IsChecked).Content);
                vm.ReportGeneratorCommand.Execute(null);
                Assert.Equal("S1", vm.CheckGeocheprocesses.Single().SampleId);
                Assert.Equal(1, vm.CheckGeocheprocesses.Single().LdNo);
            }
        }
#pragma warning restore CS0618
    }
}

using System.Linq;
using WelleNo.GaltaTec.Lib.Api;
using WelleNo.GaltaTec.Lib.DbModels;
using WelleNo.GaltaTec.Lib.ViewModels;
using WelleNo.Tests.GaltaTec;
using Xunit;

namespace WelleNo.Tests.GaltaTecScreens2
{
    [Collection("DbHelper.DbInfo")]
    public class SampleProcessingCheckTests
    {
        /// <summary>
        /// The check screen's view model as its page creates it: the first load counts every sample by
        /// processing code, a status filters by that code, and a sample-ID range or a count checks samples for the check.
        /// </summary>
        [Fact]
        public void CountsAllSamples_FiltersByStatus_AndChecksAnIdRange()
        {
            using (var host = new GaltaTecHost())
            {
                var samples = host.Get<IService<SampleAll>>();
                samples.Add(new[]
                {
                    new SampleAll { id = 1, sample_id = "S1", ynprocess = "0" },
                    new SampleAll { id = 2, sample_id = "S2", ynprocess = "1" },
                    new SampleAll { id = 3, sample_id = "S3", ynprocess = "1" },
                    new SampleAll { id = 4, sample_id = "S4", ynprocess = "2" },
                });
                var vm = new SampleProcessingCheckViewModel(samples, new KeyLocalization());

                Assert.Equal(new[] { "4", "2", "1", "25.00" }, new[] { vm.SumOfSamles, vm.CountOfProcessingSamples, vm.CountOfProcessedSamples, vm.RatioOfProcessedSample });
                Assert.Equal("UnProcessedString", vm.AllSamples.First().Status);

                vm.SelectedStatus = "ProcessingString";
                Assert.Equal(new[] { "S2", "S3" }, vm.AllSamples.Select(s => s.SampleId));
                vm.SelectedStatus = "ProcessedString";
                Assert.Equal("S4", vm.AllSamples.Single().SampleId);

                vm.SelectedStatus = "AllString";
                vm.StartSampleId = "s2";
                vm.EndSampleId = "S3";
                vm.SelectCommand.Execute(null);
                Assert.Equal(new[] { "S2", "S3" }, vm.AllSamples.Where(s => s.IsChecked).Select(s => s.SampleId));
                Assert.Equal("2", vm.CountOfCheck);
                Assert.Equal("50.00", vm.RatioOfCheck);
                Assert.Equal("4", vm.SumOfSamles);

                // The page's count box checks the first N samples instead.
                vm.ChangeChecked(1);
                Assert.Equal("S1", vm.AllSamples.Single(s => s.IsChecked).SampleId);
            }
        }
    }
}

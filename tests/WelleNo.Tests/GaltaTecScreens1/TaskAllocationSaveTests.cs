using System;
using System.Linq;
using WelleNo.GaltaTec.Lib.Api;
using WelleNo.GaltaTec.Lib.DbModels;
using WelleNo.Tests.GaltaTec;
using Xunit;

namespace WelleNo.Tests.GaltaTecScreens1
{
    [Collection("DbHelper.DbInfo")]
    public class TaskAllocationSaveTests
    {
        /// <summary>
        /// Task allocation's save (a window command: it reads the page's buttons and the map layer) writes
        /// the assigned points to Deployment_Sample: ids not yet stored are added, stored ids updated with
        /// the new team, status and date, leaving what the point already holds (its storage state).
        /// </summary>
        [Fact]
        public void NewPointsAdded_StoredPointsGetTheirNewAssignment()
        {
            using (var host = new GaltaTecHost())
            {
                var samples = host.Get<IService<DeploymentSample>>();
                Assert.True(samples.Add(new DeploymentSample { Sample_id = "S1", Sampling_status = "unassigned", Storage_status = 2 }));

                // As the save builds them from the layer's features.
                var assigned = new DeploymentSample { Sample_id = "S1", Sample_team = 3, Sampling_status = "uncompleted", Assign_date = new DateTime(2024, 3, 1, 8, 0, 0), Abscissa = 46.25, Ordinate = 24.5 };
                var added = new DeploymentSample { Sample_id = "S2", Sample_team = 4, Sampling_status = "uncompleted", WorkareaName = "Wadi" };
                var stored = samples.GetAll().Select(p => p.Sample_id).ToList();
                Assert.Equal(1, samples.Add(new[] { added }.Where(p => !stored.Contains(p.Sample_id))));
                Assert.Equal(1, samples.Update(new[] { assigned }.Where(p => stored.Contains(p.Sample_id))));

                var s1 = samples.Get(p => p.Sample_id == "S1").Single();
                Assert.Equal(3, s1.Sample_team);
                Assert.Equal("uncompleted", s1.Sampling_status);
                Assert.Equal(new DateTime(2024, 3, 1, 8, 0, 0), s1.Assign_date);
                Assert.Equal(46.25, s1.Abscissa);
                Assert.Equal(2, s1.Storage_status);
                Assert.Equal("Wadi", samples.Get(p => p.Sample_id == "S2").Single().WorkareaName);
            }
        }
    }
}

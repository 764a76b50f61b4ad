using System.Data;
using WelleNo.GaltaTec.Lib.Api;
using WelleNo.GaltaTec.Lib.DbModels;
using WelleNo.GaltaTec.Lib.ViewModels;
using WelleNo.Tests.GaltaTec;
using Xunit;

namespace WelleNo.Tests.GaltaTecScreens2
{
    [Collection("DbHelper.DbInfo")]
    public class StorageManagementTests
    {
        /// <summary>
        /// Storage scans the folder of the last project; when that project has no folder the screen
        /// offers no file types and no commands, so nothing can be stored. (The paths past this one
        /// name the file types through ILocalization and confirm through the password window, WPF.)
        /// </summary>
        [Fact]
        public void NoProjectFolder_NothingToStore()
        {
            using (var host = new GaltaTecHost())
            {
                var projects = host.Get<IProjectManagement>();
                projects.Add(new ItemInfo { ItemId = "p1", Workarea_name = "Wadi", Folder = host.Folder });
                projects.Add(new ItemInfo { ItemId = "p2", Workarea_name = "Wadi" });

                var vm = new StorageManagementViewModel(null, null, null, projects,
                    host.Get<IService<CheckGeochegrse>>(), host.Get<IService<Check3Geochewildsamp>>(), host.Get<IService<Check2Geochewildsamp>>(),
                    host.Get<IService<DeliverySample>>(), host.Get<IService<CheckGPS>>(), host.Get<IUserManagement>(), host.Get<IService<DeploymentSample>>());

                Assert.Null(vm.Types);
                Assert.Null(vm.StorageCommand);
                Assert.Null(vm.ResetCommand);
            }
        }
    }
}

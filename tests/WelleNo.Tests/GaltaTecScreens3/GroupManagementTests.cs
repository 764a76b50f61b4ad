using System.Linq;
using WelleNo.GaltaTec.Lib.Api;
using WelleNo.GaltaTec.Lib.DbModels;
using WelleNo.GaltaTec.Lib.ViewModels;
using WelleNo.Tests.GaltaTec;
using Xunit;

namespace WelleNo.Tests.GaltaTecScreens3
{
    [Collection("DbHelper.DbInfo")]
    public class GroupManagementTests
    {
        /// <summary>
        /// The teams window lists the teams with their members and the users in no team; a new team takes
        /// the lowest free number, and closing the window deletes the teams left without members. (Its
        /// ILocalization, a WPF resource service, does not load under Mono and is not used on these paths.)
        /// </summary>
        [Fact]
        public void NewTeamTakesTheLowestFreeNumber_EmptyTeamsDeletedOnClose()
        {
            using (var host = new GaltaTecHost())
            {
                var users = host.Get<IUserManagement>();
                users.Add(new[]
                {
                    new UserInfo { UserId = "u1", UserName = "ann", Team = "1" },
                    new UserInfo { UserId = "u2", UserName = "bob", Team = "0" },
                    new UserInfo { UserId = "u3", UserName = "cid" },
                });
                var teams = host.Get<ISampleTeam>();
                teams.Add(new[] { new SampleGroup { GroupId = 1, GroupName = "1" }, new SampleGroup { GroupId = 3, GroupName = "3" } });

                var vm = new GroupManagementViewModel(null, teams, users, host.Get<IService<DeploymentSample>>());
                Assert.Equal(new[] { 1, 3 }, vm.Groups.Select(g => g.Key.GroupId));
                Assert.Equal(1, vm.SelectedPage.Value.Key.GroupId);
                Assert.Equal(new[] { "bob", "cid", "普通用户" }, vm.UnallocatedUsers.Select(u => u.UserName).OrderBy(n => n));
                Assert.Equal(new[] { "ann", "cid", "普通用户" }, vm.UnallocatedQualityUsers.Select(u => u.UserName).OrderBy(n => n));
                Assert.Equal(new[] { "bob" }, vm.QualityUsers.Select(u => u.UserName));

                vm.AddNewTeamCommand.Execute(null);
                Assert.Equal(2, vm.SelectedPage.Value.Key.GroupId);
                vm.AddNewTeamCommand.Execute(null);
                Assert.Equal(4, vm.SelectedPage.Value.Key.GroupId);
                Assert.Equal(new[] { 1, 2, 3, 4 }, teams.GetAll().Select(g => g.GroupId).OrderBy(i => i));

                vm.ClearInValidGroup();
                Assert.Equal(new[] { 1 }, teams.GetAll().Select(g => g.GroupId));
            }
        }
    }
}

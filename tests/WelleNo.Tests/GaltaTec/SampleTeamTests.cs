/*
 * Fills the user and sample-group tables and checks how ISampleTeam groups users by the
 * semicolon-separated group ids in their Team field. It also checks which users form the quality
 * team, which is team 0.
 */
using System.Linq;
using WelleNo.GaltaTec.Lib.Api;
using WelleNo.GaltaTec.Lib.DbModels;
using Xunit;

namespace WelleNo.Tests.GaltaTec
{
    [Collection("DbHelper.DbInfo")]
    public class SampleTeamTests
    {
        [Fact]
        public void GroupsWithTheirUsers_QualityTeamIsTeamZero_HiddenUserLeftOut()
        {
            using (var host = new GaltaTecHost())
            {
                var users = host.Get<IUserManagement>();
                // User "0" lists groups 0 and 1 but appears in neither result, and u4 has no Team
                // and so belongs to no group.
                users.Add(new[]
                {
                    new UserInfo { UserId = "0", UserName = "system", Team = "0;1" },
                    new UserInfo { UserId = "u1", UserName = "ann", Team = "1" },
                    new UserInfo { UserId = "u2", UserName = "bob", Team = "0;2" },
                    new UserInfo { UserId = "u3", UserName = "cid", Team = "1;2" },
                    new UserInfo { UserId = "u4", UserName = "dan" },
                });
                var teams = host.Get<ISampleTeam>();
                teams.Add(new[] { new SampleGroup { GroupId = 2, GroupName = "B" }, new SampleGroup { GroupId = 1, GroupName = "A" }, new SampleGroup { GroupId = 3, GroupName = "C" } });

                var byGroup = teams.GetSampleTeamWithUser();
                // The groups were added as 2, 1, 3 and come back ordered by GroupId.
                Assert.Equal(new[] { 1, 2, 3 }, byGroup.Keys.Select(g => g.GroupId));
                Assert.Equal(new[] { "ann", "cid" }, byGroup.First(g => g.Key.GroupId == 1).Value.Select(u => u.UserName).OrderBy(n => n));
                Assert.Equal(new[] { "bob", "cid" }, byGroup.First(g => g.Key.GroupId == 2).Value.Select(u => u.UserName).OrderBy(n => n));
                // A group with no users is still a key, with an empty list.
                Assert.Empty(byGroup.First(g => g.Key.GroupId == 3).Value);

                // Of the users listed in group 0, only bob remains.
                Assert.Equal(new[] { "bob" }, teams.GetQualityTeams().Select(u => u.UserName));
            }
        }
    }
}

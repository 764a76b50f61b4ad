/*
 * Checks the user data path against a real database, writing rows the way the user pages write
 * them. It inserts a user and its main-organisation link, reads the user back through the
 * organisation, user and organisation queries, renames it, then soft-deletes it. The test asserts
 * each UserManagement read after each DbHelper write, so the steps must run in this order.
 */
using System;
using System.Linq;
using WelleNo.Business.Service;
using WelleNo.DbModels;
using WelleNo.Utility.Common;
using WelleNo.Utility.Db;
using Xunit;

namespace WelleNo.Tests.Business
{
    /// <summary>
    /// xUnit runs the classes that share this collection name one after another, so they never use
    /// DbHelper's shared database state at the same time.
    /// </summary>
    [Collection("DbHelper.DbInfo")]
    public class UserManagementTests
    {
        [Fact]
        public void Users_AddedUpdatedAndSoftDeleted_AsTheUserPagesWriteThem()
        {
            // Every write and read below happens inside this BusinessDb scope, which is disposed
            // when the block ends.
            using (new BusinessDb())
            {
                // Written as AddUserViewModel saves a new user: the row, then its main organisation.
                var user = new SysUserinfo
                {
                    Id = Guid.NewGuid().ToString(),
                    Loginname = "lisi",
                    Realname = "李四",
                    Userpassword = SecurityHelper.SEncryptString("pw"),
                    Status = 1
                };
                Assert.True(DbHelper.Insert(user));
                // Type 1 marks the main organisation, the same type that GetUserOrganinfoAsync is
                // asked for further down.
                DbHelper.Insert(new RelOrganUser { Id = Guid.NewGuid().ToString(), Organid = "0001", Userid = user.Id, Type = 1 });

                var users = UserManagement.GetOrganUsersAsync("#").Result;
                // With "#" the query returns exactly two users: the new one and one user the
                // database already holds.
                Assert.Equal(2, users.Count);
                Assert.Contains(users, u => u.Realname == "李四");
                // Organisation "0001" resolves to the name 默认机构 through the link row inserted
                // above.
                Assert.Equal("默认机构", (UserManagement.GetUserOrganinfoAsync(user.Id, 1).Result).Single().Organname);

                user.Realname = "李四四";
                Assert.True(DbHelper.Update(user));
                Assert.Equal("李四四", (UserManagement.GetUserInfoAsync(user.Id).Result).Realname);

                // UserManagementViewModel deletes by setting status 4.
                user.Status = 4;
                // After status 4 is saved, neither the organisation listing nor the unfiltered
                // user listing returns the user.
                DbHelper.Update(user);
                Assert.DoesNotContain(UserManagement.GetOrganUsersAsync("0001").Result, u => u.Id == user.Id);
                Assert.DoesNotContain(UserManagement.GetUserInfoAsync().Result, u => u.Id == user.Id);
            }
        }
    }
}

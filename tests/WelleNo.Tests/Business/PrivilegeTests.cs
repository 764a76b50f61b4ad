/*
 * Role and permission rows are inserted straight into the test database, and the
 * PrivilegeManagement lookups and the role window are checked against them. Add gives each row a
 * fresh GUID id, and Relate links a role to a user, an inherited role or an authorisation by a
 * type code: 5, 3 or 6. Each test loads the system first, because Relate and the effect range read
 * SystemLoader.CurrentSystem.Rid. A role whose status is 4 drops out of user lookups and
 * inheritance.
 */
using System;
using System.Linq;
using WelleNo.Business;
using WelleNo.Business.Service;
using WelleNo.Business.ViewModel;
using WelleNo.DbModels;
using WelleNo.Utility.Common;
using WelleNo.Utility.Db;
using Xunit;

namespace WelleNo.Tests.Business
{
    // The roles and authorisations that AddUserIdentity's middleware reads, checked through the services it
    // calls (PrivilegeKeyTests runs the middleware itself).
    [Collection("DbHelper.DbInfo")]
    public class PrivilegeTests
    {
        /// <summary>
        /// The fresh GUID is set through setId before the insert and returned, so the test can link
        /// later rows to it.
        /// </summary>
        private static string Add<T>(T entity, Action<T, string> setId) where T : PWMIS.DataMap.Entity.EntityBase, new()
        {
            var id = Guid.NewGuid().ToString();
            setId(entity, id);
            DbHelper.Insert(entity);
            return id;
        }

        private static void Relate(string roleId, string optId, short type) =>
            Add(new RelRoleOpt { Roleid = roleId, Optid = optId, Type = type, Systemid = SystemLoader.CurrentSystem.Rid }, (e, id) => e.Id = id);

        [Fact]
        public void Roles_AssignedAndInherited_CarryTheirConfiguredPermissions()
        {
            using (new BusinessDb())
            {
                // This must run before any Relate call, which reads the loaded system's Rid.
                SystemLoader.LoadAsync("地球化学采样", "GeoChem").Wait();
                var user = LoginValidation.FindUser("user", SecurityHelper.SEncryptString("123456"));
                var admin = Add(new SysRoleinfo { Rolename = "行政", Type = "行政类角色", Status = 1 }, (e, id) => e.Id = id);
                var func = Add(new SysRoleinfo { Rolename = "功能", Type = "功能角色", Status = 1 }, (e, id) => e.Id = id);
                // This third role is linked to nothing; it is what keeps the all-roles count at 2
                // once the inherited role is deleted.
                Add(new SysRoleinfo { Rolename = "其他", Type = "功能角色", Status = 1 }, (e, id) => e.Id = id);

                // As AddRoleViewModel saves a role: its users (type 5) and the roles it inherits (type 3).
                Relate(admin, user.Id, 5);
                Relate(admin, func, 3);
                // As the permission configuration saves: the checked authorisations and their type 6 links.
                var auth = Add(new SysAuthorizeinfo { Authcode = "4", Authname = "操作", Authtype = "2", Authrelid = "0101#导出" }, (e, id) => e.Id = id);
                Relate(func, auth, 6);
                Add(new SysEffectRange { Roleid = admin, Type = "0", Onelevel = "0001", Systemid = SystemLoader.CurrentSystem.Rid }, (e, id) => e.Id = id);

                // The user holds admin directly (type 5) and func through admin's inheritance link
                // (type 3).
                Assert.Equal(new[] { admin, func }.OrderBy(i => i), PrivilegeManagement.GetRoleInfoByUserIdAsync(user.Id).Result.Select(r => r.Id).OrderBy(i => i));
                Assert.Equal(user.Id, PrivilegeManagement.GetRoleIcludeUsersAsync(admin).Result.Single().Id);
                Assert.Equal("0101#导出", PrivilegeManagement.GetAuthorizeInfoByRoleIdsync(func).Result.Single().Authrelid);
                // The type 6 link is on func only, so admin has no authorisations of its own.
                Assert.Empty(PrivilegeManagement.GetAuthorizeInfoByRoleIdsync(admin).Result);
                Assert.Equal("0001", PrivilegeManagement.GetRoleEffectRangeAsync(admin).Result.Single().Onelevel);

                // A deleted role (status 4) is no longer inherited.
                var inherited = PrivilegeManagement.GetRoleInfoAsync(func).Result;
                inherited.Status = 4;
                DbHelper.Update(inherited);
                Assert.Equal(new[] { admin }, PrivilegeManagement.GetRoleInfoByUserIdAsync(user.Id).Result.Select(r => r.Id));
                // Three roles were added and one now has status 4, leaving 3 − 1 = 2.
                Assert.Equal(2, PrivilegeManagement.GetRoleInfoAsync().Result.Count);
            }
        }

        [Fact]
        public void AUserLinkedToADeletedRole_KeepsTheOtherRoles()
        {
            using (new BusinessDb())
            {
                SystemLoader.LoadAsync("地球化学采样", "GeoChem").Wait();
                var kept = Add(new SysRoleinfo { Rolename = "行政", Type = "行政类角色", Status = 1 }, (e, id) => e.Id = id);
                var deleted = Add(new SysRoleinfo { Rolename = "功能", Type = "功能角色", Status = 4 }, (e, id) => e.Id = id);
                // The deleted role is linked first, so its link coming earlier does not hide the
                // kept role.
                Relate(deleted, "u1", 5);
                Relate(kept, "u1", 5);
                Assert.Equal(new[] { kept }, PrivilegeManagement.GetRoleInfoByUserIdAsync("u1").Result.Select(r => r.Id));
            }
        }

        [Fact]
        public void TheRoleWindowsSearch_IsWhatItsPagesWalk()
        {
            using (new BusinessDb())
            {
                SystemLoader.LoadAsync("地球化学采样", "GeoChem").Wait();
                // A search matches 27 roles, which is 25 on page one and 2 on page two. The extra
                // role does not match the search.
                for (int i = 0; i < 27; i++)
                    Add(new SysRoleinfo { Rolename = "巡检" + i, Type = "功能角色", Status = 1 }, (e, id) => e.Id = id);
                Add(new SysRoleinfo { Rolename = "行政", Type = "行政类角色", Status = 1 }, (e, id) => e.Id = id);
                var vm = new PrivilegeManagementViewModel();
                // The window loads asynchronously, so the test waits for page one and every role's
                // effect range.
                BusinessDb.WaitFor(() => vm.CurrentPage == 1 && vm.AllRoles.All(r => r.EffectRange != null));

                vm.SearchCommand.Execute("巡检");
                Assert.Equal(25, vm.Roles.Count);
                Assert.Equal(2, vm.AllPages);
                vm.NextPageCommand.Execute();
                Assert.Equal(2, vm.Roles.Count);
                Assert.All(vm.Roles, r => Assert.StartsWith("巡检", r.RoleName));
            }
        }
    }
}

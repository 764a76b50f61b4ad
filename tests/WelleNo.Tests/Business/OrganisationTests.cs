/*
 * Builds an organisation tree in a temp database the way the add-organisation page does. It then
 * checks the ids, the listing order, member lookup through a moved child, and deletion.
 */
using System;
using System.Linq;
using WelleNo.Business.Service;
using WelleNo.DbModels;
using WelleNo.Utility.Db;
using Xunit;

namespace WelleNo.Tests.Business
{
    [Collection("DbHelper.DbInfo")]
    public class OrganisationTests
    {
        private static SysOrganinfo AddOrgan(string parentId, string name)
        {
            // As AddOrganViewModel adds one: the id is made from the parent, then the row is inserted.
            var organ = new SysOrganinfo { Parentid = parentId, Organname = name, Organcode = name, Status = 0, Organtype = 4 };
            // The id is taken from the parent before the insert, so it follows the existing
            // siblings.
            organ.Id = UserManagement.CreateOrganIdAsync(parentId).Result;
            DbHelper.Insert(organ);
            return organ;
        }

        [Fact]
        public void OrganTree_AddMoveDelete()
        {
            using (new BusinessDb())
            {
                var second = AddOrgan("#", "二队");
                var child = AddOrgan("0001", "一组");
                var child2 = AddOrgan("0001", "二组");
                // Top-level ids take the next four-digit code after the existing "0001". Children
                // append a four-digit sequence to the parent's id, so the first two under "0001"
                // are "00010001" and "00010002".
                Assert.Equal(new[] { "0002", "00010001", "00010002" }, new[] { second.Id, child.Id, child2.Id });

                var all = UserManagement.GetOrganinfoAsync().Result;
                // Organisations come back in id order, with the root "#" first.
                Assert.Equal(new[] { "#", "0001", "0002", "00010001", "00010002" }, all.Select(o => o.Id));

                var member = new SysUserinfo { Id = Guid.NewGuid().ToString(), Realname = "王五", Status = 2 };
                DbHelper.Insert(member);
                DbHelper.Insert(new RelOrganUser { Id = Guid.NewGuid().ToString(), Organid = child.Id, Userid = member.Id, Type = 1 });
                // The parent's user lookup includes the members of its child organisations.
                Assert.Contains(UserManagement.GetOrganUsersAsync("0001").Result, u => u.Id == member.Id);

                // Moving an organisation gives it another parent; its users go with it.
                child.Parentid = second.Id;
                DbHelper.Update(child);
                // The child keeps id "00010001" after the move, yet its member now shows only
                // under "0002", so the lookup follows parent links rather than id prefixes.
                Assert.DoesNotContain(UserManagement.GetOrganUsersAsync("0001").Result, u => u.Id == member.Id);
                Assert.Contains(UserManagement.GetOrganUsersAsync("0002").Result, u => u.Id == member.Id);

                Assert.True(DbHelper.Delete(child2));
                Assert.DoesNotContain(UserManagement.GetOrganinfoAsync().Result, o => o.Id == child2.Id);
                // Looking up a deleted id returns null.
                Assert.Null(UserManagement.GetOrganinfoAsync(child2.Id).Result);
            }
        }
    }
}

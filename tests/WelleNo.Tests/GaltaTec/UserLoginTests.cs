/*
 * Stores a user whose password is the MD5 sum of the plain text, and checks that logging in with
 * the plain text returns a user built from that row. A null name or a null password returns null.
 */
using WelleNo.GaltaTec.Lib.Api;
using WelleNo.GaltaTec.Lib.DbModels;
using WelleNo.Utility.Common;
using Xunit;

namespace WelleNo.Tests.GaltaTec
{
    [Collection("DbHelper.DbInfo")]
    public class UserLoginTests
    {
        [Fact]
        public void RightNameAndPasswordGiveTheUser_EmptyGivesNone()
        {
            using (var host = new GaltaTecHost())
            {
                host.Get<IUserManagement>().Add(new UserInfo { UserId = "u1", UserName = "Ann Lee", LoginName = "ann", Password = SecurityHelper.Md5Sum("secret"), Team = "0;2", PhoneNumber = "555" });
                var login = host.Get<IUserLogin>();

                var user = login.LoginValidation("ann", "secret");
                // The login user is filled from the stored row: Id from UserId, Realname from
                // UserName, and Higherup from Team.
                Assert.Equal("u1", user.Id);
                Assert.Equal("Ann Lee", user.Realname);
                Assert.Equal("0;2", user.Higherup);
                Assert.Equal(99, user.Qua);

                Assert.Null(login.LoginValidation(null, "secret"));
                Assert.Null(login.LoginValidation("ann", null));
            }
        }
    }
}

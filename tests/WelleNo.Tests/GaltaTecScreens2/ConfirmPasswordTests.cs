using System.Linq;
using WelleNo.GaltaTec.Lib.Api;
using WelleNo.GaltaTec.Lib.DbModels;
using WelleNo.Tests.GaltaTec;
using WelleNo.Utility.Common;
using Xunit;

namespace WelleNo.Tests.GaltaTecScreens2
{
    [Collection("DbHelper.DbInfo")]
    public class ConfirmPasswordTests
    {
        /// <summary>
        /// The password window that every store and approval opens (a ThemedWindow, so its Sure_Click
        /// can't run under Mono) finds the confirming user by the chosen name and the MD5 of the typed
        /// password: among the field users, or among the check-group inspectors from mode 3 on. A
        /// wrong password finds nobody, which keeps the window open and stores nothing.
        /// </summary>
        [Fact]
        public void WrongPasswordFindsNoUser_RightOneFindsTheUser()
        {
            using (var host = new GaltaTecHost())
            {
                var users = host.Get<IUserManagement>();
                users.Add(new UserInfo { UserId = "u1", UserName = "ann", Password = SecurityHelper.Md5Sum("secret") });
                var inspectors = host.Get<IService<CheckGroup>>();
                inspectors.Add(new CheckGroup { Id = "c1", Name = "bob", Rolecode = 3, Password = SecurityHelper.Md5Sum("check") });

                UserInfo User(string name, string typed)
                {
                    var passwd = SecurityHelper.Md5Sum(typed);
                    return users.Get(p => name == p.UserName && p.Password == passwd).LastOrDefault();
                }
                CheckGroup Inspector(string name, string typed)
                {
                    var passwd = SecurityHelper.Md5Sum(typed);
                    return inspectors.Get(p => name == p.Name && p.Password == passwd).LastOrDefault();
                }

                Assert.Null(User("ann", "wrong"));
                Assert.Null(User("ann", "check"));
                Assert.Equal("u1", User("ann", "secret").UserId);
                Assert.Null(Inspector("bob", "secret"));
                Assert.Equal("c1", Inspector("bob", "check").Id);
            }
        }
    }
}

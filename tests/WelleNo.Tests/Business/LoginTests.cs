/*
 * Checks the stored-user lookup against the shipped user. Also checks the login history the login
 * page starts from: the last saved name, the order of names, and whether a password is filled in.
 */
using WelleNo.Business;
using WelleNo.Business.ViewModel;
using WelleNo.Utility.Common;
using Xunit;

namespace WelleNo.Tests.Business
{
    [Collection("DbHelper.DbInfo")]
    public class LoginTests
    {
        // The login options hold a WPF bitmap and cannot load under Mono, so the stored-user check is
        // called with the default encryption (SecurityHelper.SEncryptString) that the options apply.
        [Fact]
        public void Login_ShippedUser_RightPasswordFound_WrongPasswordAndEmptyNameRefused()
        {
            using (new BusinessDb())
            {
                var user = LoginValidation.FindUser("user", SecurityHelper.SEncryptString("123456"));
                Assert.Equal("普通用户", user?.Realname);
                Assert.Equal(2, user.Status);
                // A wrong password or an empty name finds no user, and the lookup returns null
                // rather than throwing.
                Assert.Null(LoginValidation.FindUser("user", SecurityHelper.SEncryptString("12345")));
                Assert.Null(LoginValidation.FindUser("", SecurityHelper.SEncryptString("123456")));
            }
        }

        [Fact]
        public void LoginHistory_NextLoginPageStartsWithTheLastUser_PasswordOnlyWhenRemembered()
        {
            using (new BusinessDb())
            {
                LoginValidation.SaveCurrentLoginName("user", "123456", true);
                // The page opens with the last saved name; that name was saved without remember,
                // so its password stays empty.
                LoginValidation.SaveCurrentLoginName("lisi", "pw", false);
                var page = new UserloginPageViewModel();
                Assert.Equal("lisi", page.UserName);
                Assert.Equal("", page.Password);
                Assert.False(page.IsRemeber);

                LoginValidation.SaveCurrentLoginName("user", "123456", true);
                page = new UserloginPageViewModel();
                // Saving a name again leaves one entry per name, with the latest last, and brings
                // back its remembered password.
                Assert.Equal(new[] { "lisi", "user" }, page.NameList);
                Assert.Equal("123456", page.Password);
                Assert.True(page.IsRemeber);
            }
        }

        [Fact]
        public void LoginPage_ANameNotInTheHistory_GetsNoPassword()
        {
            using (new BusinessDb())
            {
                LoginValidation.SaveCurrentLoginName("user", "123456", true);
                var page = new UserloginPageViewModel { UserName = "zhangsan" };
                // UserChangedEvent looks up the typed name in the history; a name never saved gets
                // an empty password and no remember flag.
                page.UserChangedEvent();
                Assert.Equal("", page.Password);
                Assert.False(page.IsRemeber);
            }
        }
    }
}

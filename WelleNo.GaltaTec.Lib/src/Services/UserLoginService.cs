/*
 * Checks a login name and password against the user table. On a match, it returns a SysUserinfo
 * built from the stored user.
 */
using PWMIS.DataMap.Entity;
using WelleNo.DbModels;
using WelleNo.Plugin;
using WelleNo.Plugin.Extension;
using WelleNo.GaltaTec.Lib.Api;
using WelleNo.GaltaTec.Lib.DbModels;
using WelleNo.Utility.Common;
using WelleNo.Utility.Db;
using System.Linq.Expressions;

namespace WelleNo.GaltaTec.Lib.Services
{
    /// <summary>
    /// 系统用户登录验证服务
    /// </summary>
     class UserLoginService : IUserLogin
    {
        public SysUserinfo LoginValidation(string name, string passwd)
        {
            // A null name or password returns null without a query or a message.
            if (name == null || passwd == null)
            {
                return null;
            }

            string md5sum = SecurityHelper.Md5Sum(passwd);

            UserInfo loginInfo = new UserInfo {
                LoginName = name,
                Password = md5sum,
            };

            // The password is compared as its MD5 sum against the stored Password column, and both
            // fields must match in one query.
            loginInfo = DbHelper.QueryObject<UserInfo>(OQL.From(loginInfo).Select().Where(p => p.Property(loginInfo.LoginName) == loginInfo.LoginName & p.Property(loginInfo.Password) == loginInfo.Password).END);

            // When nothing matches, the user sees a localized error and null is returned.
            if (loginInfo == null)
            {
                MessageService.ShowError(AppHost.Current.PluginProvider.Get<ILocalization>().GetString("ConfirmErrorInfoString"));
                return null;
            }

            // Usercode repeats the login name and Userpassword receives the stored hash. Qua and
            // Status are fixed at 99 and 2 for every login.
            return new SysUserinfo
            {
                Realname = loginInfo.UserName,
                Phone = loginInfo.PhoneNumber,
                Qua = 99,
                Loginname = loginInfo.LoginName,
                Userpassword = loginInfo.Password,
                Usercode = loginInfo.LoginName,
                Id = loginInfo.UserId,
                Email = loginInfo.Email,
                Status = 2,
                Usersex = loginInfo.Gender,
                Higherup = loginInfo.Team
            };
        }
    }
}

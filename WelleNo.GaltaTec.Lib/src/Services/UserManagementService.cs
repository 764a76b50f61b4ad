/*
 * Lists users from the user table and finds the one logged in, both through the same filtered
 * query.
 */
using PWMIS.DataMap.Entity;
using WelleNo.Business;
using WelleNo.GaltaTec.Lib.Api;
using WelleNo.GaltaTec.Lib.DbModels;
using WelleNo.Utility.Db;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace WelleNo.GaltaTec.Lib.Services
{
    class UserManagementService : ServiceBase<UserInfo>, IUserManagement
    {
        /// <summary>
        /// Filters the full list in memory by the current user's Id, and returns null when no row
        /// matches.
        /// </summary>
        public UserInfo GetCurrentUser()
        {
            return GetAll().FirstOrDefault(p => p.UserId == Business.Service.SystemLoader.CurrentUser.Id);
        }

        public override IReadOnlyList<UserInfo> GetAll()
        {
            var item = new UserInfo();
            // Rows with UserId "0" are excluded, so neither method returns them.
            return DbHelper.QueryList<UserInfo>(OQL.From(item).Select().Where(p => p.Property(item.UserId) != "0").END);
        }
    }
}

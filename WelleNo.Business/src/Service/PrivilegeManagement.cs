/*
 * Reads role-based access data from the database: roles, links between roles and other records,
 * users, modules, authorization rules and effect ranges. Every method runs its OQL queries through
 * DbHelper inside Task.Run, so callers await work done on a pool thread. Roles and users with
 * Status 4 are left out. A RelRoleOpt row ties a role (Roleid) to another record (Optid), and its
 * Type decides what Optid points at: a user Id with Type 5, an authorization rule Id with Type 6,
 * and another role Id with the default Type 3 used for inheritance. GetRoleInfoByUserIdAsync
 * builds on the single-role and inheritance lookups to resolve a user's full role set.
 */
using PWMIS.DataMap.Entity;
using PWMIS.DataProvider.Adapter;
using WelleNo.Controls;
using WelleNo.DbModels;
using WelleNo.Plugin.Extension;
using WelleNo.Utility.Db;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace WelleNo.Business.Service
{
    public static class PrivilegeManagement
    {
        /// <summary>
        /// 获取所有角色
        /// </summary>
        public static async Task<IReadOnlyList<SysRoleinfo>> GetRoleInfoAsync()
        {
            return await Task.Run(() =>
            {
                var model = new SysRoleinfo();

                var oql = OQL.From(model).Select().END;
                // Loads every role and drops Status 4 in memory after the query, whereas the by-Id
                // overload filters inside the query itself.
                return DbHelper.QueryList<SysRoleinfo>(oql).Where(p => p.Status != 4).ToList();
            });
        }
        /// <summary>
        /// 获取角色
        /// </summary>
        public static async Task<SysRoleinfo> GetRoleInfoAsync(string roleId)
        {
            return await Task.Run(() =>
            {
                var info = new SysRoleinfo();

                // The & joins both conditions, so a role with Status 4 is not found even when its
                // Id matches.
                var oql = OQL.From(info)
                    .Select()
                    .Where(p => p.Property(info.Status) != 4 &
                    p.Property(info.Id) == roleId
                    ).END;
                return DbHelper.QueryObject<SysRoleinfo>(oql);
            });
        }
        public static async Task<IReadOnlyList<SysRoleinfo>> GetRoleInfoByUserIdAsync(string userId)
        {
            // Task.Run takes an async lambda here so the nested lookups can be awaited; the outer
            // await unwraps the inner task.
            return await Task.Run(async () =>
            {
                var roles = new List<SysRoleinfo>();
                var role = new SysRoleinfo();
                var opt = new RelRoleOpt();
                // Type 5 rows carry the user's Id in Optid, so this finds the roles linked
                // straight to the user.
                var oql = OQL.From(opt)
                    .Select()
                    .Where(p => p.Property(opt.Optid) == userId & p.Property(opt.Type) == 5).END;
                var opts = DbHelper.QueryList<RelRoleOpt>(oql);
                foreach (var item in opts)
                {
                    // A directly assigned role whose Id has no row, or whose Status is 4, comes
                    // back null and is skipped.
                    var roleItem = await GetRoleInfoAsync(item.Roleid);
                    if (roleItem != null)
                        roles.Add(roleItem);
                }

                // Iterates over a copy because AddRange grows roles inside the loop, and changing
                // the list while enumerating it would throw. Only the direct roles are expanded,
                // one level deep: if A inherits B and B inherits D, a user given A ends with A and
                // B but not D.
                foreach (var item in roles.ToList())
                {
                    var roleId = await GetRoleInheritAsync(item.Id);
                    roles.AddRange(roleId);
                }

                // An inherited role can also be a direct role, or be inherited through two roles,
                // so duplicates are removed by Id.
                return roles.Distinct(p => p.Id).ToList();
            });
        }
        /// <summary>
        /// 获取角色关系
        /// </summary>
        public static async Task<IReadOnlyList<RelRoleOpt>> GetRoleRelationshipAsync(string roleId, int relationshipType = 3)
        {
            // The default Type 3 is what GetRoleInheritAsync uses, with Optid holding the related
            // role's Id.
            return await Task.Run(() =>
             {
                 var info = new RelRoleOpt();
                 var oql = OQL.From(info)
                 .Select()
                 .Where(p => p.Property(info.Roleid) == roleId & p.Property(info.Type) == relationshipType)
                 .END;
                 return DbHelper.QueryList<RelRoleOpt>(oql);
             });
        }
        /// <summary>
        /// 获取继承的角色
        /// </summary>
        public static async Task<IReadOnlyList<SysRoleinfo>> GetRoleInheritAsync(string roleId)
        {
            return await Task.Run(async () =>
             {
                 var role = new SysRoleinfo();
                 var opts = await GetRoleRelationshipAsync(roleId);

                 var roles = new List<SysRoleinfo>();
                
                 foreach (var item in opts)
                 {
                     // Runs one query per relationship row. A target role that has no row or has
                     // Status 4 yields null and is skipped.
                     var roleItem = DbHelper.QueryObject<SysRoleinfo>(OQL.From(role)
                         .Select()
                         .Where(p =>
                             p.Property(role.Id) == item.Optid &
                             p.Property(role.Status) != 4)
                         .END);
                     if (roleItem != null)
                         roles.Add(roleItem);
                 }

                 return roles;
             });

        }
        /// <summary>
        /// 获取角色下包含的用户
        /// </summary>
        public static async Task<IReadOnlyList<SysUserinfo>> GetRoleIcludeUsersAsync(string roleId)
        {
            return await Task.Run(() =>
             {
                 var userinfo=new SysUserinfo();
                 var info = new RelRoleOpt();
                 var oql = OQL.From(info)
                 .Select()
                 .Where(p => p.Property(info.Roleid) == roleId & p.Property(info.Type)==5)
                 .END;
                 var opts= DbHelper.QueryList<RelRoleOpt>(oql);
                 var users = new List<SysUserinfo>();
                 foreach (var item in opts)
                 {
                     // Each Type 5 row names a user in Optid; a user with no row or with Status 4
                     // is left out.
                     var user=DbHelper.QueryObject<SysUserinfo>(OQL.From(userinfo)
                         .Select()
                         .Where(p => 
                         p.Property(userinfo.Id)==item.Optid&
                         p.Property(userinfo.Status)!=4)
                         .END);

                     if (user != null)
                     {
                         users.Add(user);
                     }
                 }
                 return users;
             });
           
        }
        /// <summary>
        /// 获取模块信息
        /// </summary>
        public static async Task<IReadOnlyList<Moduleinfo>> GetModulesInfoAsync()
        {
            return await Task.Run(() =>
              {
                  var model = new Moduleinfo();
                  // Returns only modules of the system currently loaded by SystemLoader, so the
                  // result depends on CurrentSystem.
                  var oql = OQL.From(model)
                  .Select()
                  .Where(p => p.Property(model.Systemid) == SystemLoader.CurrentSystem.Rid)
                  .END;
                  var list=DbHelper.QueryList<Moduleinfo>(oql);
                  return list;
              });
        }

        /// <summary>
        /// 获取授权规则
        /// </summary>
        public static async Task<IReadOnlyList<SysAuthorizeinfo>> GetAuthorizeInfoByRoleIdsync(string roleId)
        {
            return await Task.Run(() =>
             {
                 var role = new RelRoleOpt();
                 // Type 6 rows link the role to authorization rules through the rule Id in Optid.
                 var oql = OQL.From(role)
                 .Select()
                 .Where(p => p.Property(role.Roleid) == roleId & p.Property(role.Type) == 6)
                 .END;
                 var opts = DbHelper.QueryList<RelRoleOpt>(oql);

                 var au = new SysAuthorizeinfo();
                 var auths = new List<SysAuthorizeinfo>();
                 foreach (var item in opts)
                 {
                     var list= DbHelper.QueryList<SysAuthorizeinfo>(OQL.From(au)
                         .Select()
                         .Where(p=>p.Property(au.Id)==item.Optid)
                         .END);
                     // The results of every link are appended in link order, with no removal of
                     // duplicates.
                     if(list != null)
                     auths.AddRange(list);
                 }
                 return auths;
             });
        }
        /// <summary>
        /// 获取角色的影响域
        /// </summary>
        public static async Task<IReadOnlyList<SysEffectRange>> GetRoleEffectRangeAsync(string roleId)
        {
            return await Task.Run(() =>
            {
                var effect = new SysEffectRange();
                // Both the role and the current system must match, so ranges stored for other
                // systems are not returned.
                var oql = OQL.From(effect)
                    .Select()
                    .Where(p=>
                    p.Property(effect.Roleid)==roleId&
                    p.Property(effect.Systemid)==SystemLoader.CurrentSystem.Rid)
                    .END;
                return DbHelper.QueryList<SysEffectRange>(oql);
            });
        }
    }
}

/*
 * Loads or registers the running system's record and trims a plugin UI configuration to what the
 * given user's roles allow, sharing results through static properties. LoadAsync looks up the
 * system by name and code, inserts it if absent, and stores it in CurrentSystem.
 * EditConfigByUserAuthAsync gathers the authorization entries of the user's enabled roles,
 * filtered by each role's data ranges, and stores them in CurrentUserAuthorizeinfo. It then walks
 * every control list in the config through EditControlItem, which reads that list. CurrentUser
 * must be set before filtering, because the creator and specified-user range checks compare
 * against CurrentUser rather than the passed user.
 */
using PWMIS.DataMap.Entity;
using WelleNo.DbModels;
using WelleNo.Plugin.Models;
using WelleNo.Utility.Db;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace WelleNo.Business.Service
{
    /// <summary>
    /// 对加载程序做的处理
    /// </summary>
    public static class SystemLoader
    {
        /// <summary>
        /// Assigned only by LoadAsync, either to the row found in the database or to the row it
        /// just inserted.
        /// </summary>
        public static Systeminfo CurrentSystem { get; private set; }

        /// <summary>
        /// Publicly settable; range types "1" and "2" in EditConfigByUserAuthAsync read its Id, so
        /// it must be non-null by then.
        /// </summary>
        public static SysUserinfo CurrentUser { get; set; }

        /// <summary>
        /// Replaced on each filtering run whose user's Qua is not 99, and read by EditControlItem
        /// to match controls to authorizations.
        /// </summary>
        public static IReadOnlyList<SysAuthorizeinfo> CurrentUserAuthorizeinfo { get; private set; }

        public static Task LoadAsync(string name, string code)
        {
            return Task.Run(() =>
            {
                try
                {
                    var sysInfo = new Systeminfo()
                    {
                        Systype = (short)1,
                        Sysname = name,
                        Syscode = code
                    };
                    // The query filters only on Sysname and Syscode, with both required to match,
                    // so Systype does not take part in the lookup.
                    var singleP = DbHelper.QueryObject<Systeminfo>(new OQL(sysInfo).Select()
                        .Where(p => p.Property(sysInfo.Sysname) == sysInfo.Sysname
                                             & p.Property(sysInfo.Syscode) == sysInfo.Syscode).END);
                    if (singleP != null)
                    {
                        CurrentSystem = singleP;
                    }
                    else
                    {
                        // A new row gets a fresh GUID string as Rid before insertion, and the
                        // in-memory object becomes CurrentSystem.
                        sysInfo.Rid = Guid.NewGuid().ToString();
                        DbHelper.Insert(sysInfo);
                        CurrentSystem = sysInfo;
                    }
                }
                catch (Exception)
                {
                }
            });
        }

        public static Task<PluginConfig> EditConfigByUserAuthAsync(PluginConfig config, SysUserinfo userinfo)
        {
            // This check runs before Task.Run, so a null user throws directly to the caller
            // instead of faulting the returned task.
            if (userinfo == null)
            {
                throw new ArgumentNullException(nameof(userinfo));
            }

            return Task.Run(async () =>
            {
                // A user with Qua 99 skips all filtering: the config comes back unchanged and
                // CurrentUserAuthorizeinfo keeps its previous value.
                if (userinfo.Qua != 99)
                {
                    var result = new List<SysAuthorizeinfo>();
                    //当前用户绑定角色的权限列表
                    foreach (var role in await PrivilegeManagement.GetRoleInfoByUserIdAsync(userinfo.Id))
                    {
                        // Roles with Status 0 add nothing, whatever their ranges.
                        if (role.Status == 0)
                        {
                            continue;
                        }
                        var effectRange = await PrivilegeManagement.GetRoleEffectRangeAsync(role.Id);
                        // Each range is judged on its own, so a role with several passing ranges
                        // adds its authorizations several times and result can hold duplicates.
                        if (effectRange != null && effectRange.Count > 0)
                        {
                            //若存在作用的数据范围
                            foreach (var range in effectRange)
                            switch (range.Type)
                            {
                                // Type "0" matches the passed user's type-1 organizations against
                                // range.Onelevel by prefix in either direction, e.g. org Id "0102"
                                // passes for Onelevel "01" because "0102" starts with "01".
                                case "0":
                                {
                                    short type = 1;
                                    var par = await UserManagement.GetUserOrganinfoAsync(userinfo.Id, type);
                                    if (par != null &&
                                        par.FirstOrDefault(p => p.Id.StartsWith(range.Onelevel) || range.Onelevel.StartsWith(p.Id)) != null)
                                    {
                                        result.AddRange(await PrivilegeManagement.GetAuthorizeInfoByRoleIdsync(role.Id));
                                    }
                                    break;
                                }
                                case "1":
                                    // Type "1" grants the role when its Creator is empty, when no
                                    // creator user is found, or when the creator's Qua is 99;
                                    // otherwise creator and current user must share an
                                    // organization by prefix.
                                    if (string.IsNullOrEmpty(role.Creator))
                                    {
                                        result.AddRange(await PrivilegeManagement.GetAuthorizeInfoByRoleIdsync(role.Id));
                                    }
                                    else
                                    {
                                        var crea = await UserManagement.GetUserInfoAsync(role.Creator);
                                        if (crea != null)
                                        {
                                            if (range.Onelevel == "首要部门数据")
                                            {
                                                if (crea.Qua == 99)
                                                {
                                                    result.AddRange(await PrivilegeManagement.GetAuthorizeInfoByRoleIdsync(role.Id));
                                                    // This break leaves the switch for this range,
                                                    // skipping the organization comparison.
                                                    break;
                                                }
                                                // "首要部门数据" compares organizations of type 1,
                                                // "兼岗部门数据" type 2, and any other Onelevel type 0.
                                                short type = 1;
                                                var crp = await UserManagement.GetUserOrganinfoAsync(crea.Id, type);
                                                var slp = await UserManagement.GetUserOrganinfoAsync(SystemLoader.CurrentUser.Id, type);
                                                // Passes when any creator organization Id and any
                                                // current-user organization Id are prefixes of one
                                                // another, e.g. "01" and "0105".
                                                if (crp.FirstOrDefault(cu => slp.FirstOrDefault(cu2 => cu2.Id.StartsWith(cu.Id) || cu.Id.StartsWith(cu2.Id)) != null) != null)
                                                {
                                                    result.AddRange(await PrivilegeManagement.GetAuthorizeInfoByRoleIdsync(role.Id));
                                                }
                                            }
                                            else if(range.Onelevel== "兼岗部门数据")
                                            {
                                                if (crea.Qua == 99)
                                                {
                                                    result.AddRange(await PrivilegeManagement.GetAuthorizeInfoByRoleIdsync(role.Id));
                                                    break;
                                                }
                                                short type = 2;
                                                var crp = await UserManagement.GetUserOrganinfoAsync(crea.Id, type);
                                                var slp = await UserManagement.GetUserOrganinfoAsync(SystemLoader.CurrentUser.Id, type);
                                                if (crp.FirstOrDefault(cu => slp.FirstOrDefault(cu2 => cu2.Id.StartsWith(cu.Id) || cu.Id.StartsWith(cu2.Id)) != null) != null)
                                                {
                                                    result.AddRange(await PrivilegeManagement.GetAuthorizeInfoByRoleIdsync(role.Id));
                                                }
                                            }
                                            else
                                            {
                                                if (crea.Qua == 99)
                                                {
                                                    result.AddRange(await PrivilegeManagement.GetAuthorizeInfoByRoleIdsync(role.Id));
                                                    break;
                                                }
                                                short type = 0;
                                                var crp = await UserManagement.GetUserOrganinfoAsync(crea.Id, type);
                                                var slp = await UserManagement.GetUserOrganinfoAsync(SystemLoader.CurrentUser.Id, type);
                                                if (crp.FirstOrDefault(cu => slp.FirstOrDefault(cu2 => cu2.Id.StartsWith(cu.Id) || cu.Id.StartsWith(cu2.Id)) != null) != null)
                                                {
                                                    result.AddRange(await PrivilegeManagement.GetAuthorizeInfoByRoleIdsync(role.Id));
                                                }
                                            }
                                        }
                                        else
                                        {
                                            result.AddRange(await PrivilegeManagement.GetAuthorizeInfoByRoleIdsync(role.Id));
                                        }
                                    }
                                    break;
                                case "2":
                                    // Type "2" treats Onelevel as a user Id: it grants when that
                                    // is the current user, or when that user exists with Qua 99.
                                    if (range.Onelevel == SystemLoader.CurrentUser.Id)
                                    {
                                        result.AddRange(await PrivilegeManagement.GetAuthorizeInfoByRoleIdsync(role.Id));
                                    }
                                    else
                                    {
                                        var specified = await UserManagement.GetUserInfoAsync(range.Onelevel);
                                        if (specified != null && specified.Qua == 99)
                                        {
                                            result.AddRange(await PrivilegeManagement.GetAuthorizeInfoByRoleIdsync(role.Id));
                                        }
                                    }
                                    break;
                                // Range types other than "0", "1" and "2" grant the role's
                                // authorizations unconditionally.
                                default:
                                    result.AddRange(await PrivilegeManagement.GetAuthorizeInfoByRoleIdsync(role.Id));
                                    break;
                            }
                        }
                        else//默认情况
                        {
                            // A role with no data ranges always contributes its authorizations.
                            result.AddRange(await PrivilegeManagement.GetAuthorizeInfoByRoleIdsync(role.Id));
                        }
                    }

                    // This must be assigned before the EditControlItem calls below, which look
                    // controls up in it; config and its StatusBar must be non-null here.
                    CurrentUserAuthorizeinfo = result;
                    EditControlItem(config.DockPanels);
                    EditControlItem(config.MenuFlyouts);
                    EditControlItem(config.QuickToolBar);
                    EditControlItem(config.RibbonMenus);
                    EditControlItem(config.StartMenu);
                    EditControlItem(config.StatusBar.LeftItems);
                    EditControlItem(config.StatusBar.RightItems);
                }

                return config;
            });
        }

        /// <summary>
        /// Walks controls depth-first, enabling or hiding each one according to
        /// CurrentUserAuthorizeinfo.
        /// </summary>
        private static void EditControlItem(IEnumerable<ControlItem> controls)
        {
            foreach (var control in controls)
            {
                // The lookup key is Id, "#" and Description, with a null description giving e.g.
                // "Save#".
                var authId = control.Id + "#" + (control.Description ?? string.Empty);
                var len = 0;
                var limpos = -1;
                for (var i = 0; i < authId.Length; ++i)
                {
                    // Code units up to 128 count as 1 and others as 3, and the key is cut at the
                    // first character that brings the count to 36 or more, leaving that character
                    // out. With 30 ASCII characters followed by Chinese ones, the count goes 30,
                    // 33, 36, so limpos is 31 and 31 characters remain. An all-ASCII key keeps 35
                    // characters.
                    len = len + (authId[i] <= 128 ? 1 : 3);
                    if (len >= 36)
                    {
                        limpos = i;
                        break;
                    }
                }

                if (limpos != -1)
                {
                    authId = authId.Substring(0, limpos);
                }
                // The first matching Authrelid wins, so duplicate entries make no difference.
                var authInfo = CurrentUserAuthorizeinfo.FirstOrDefault(prop => prop.Authrelid == authId);
                if (authInfo != null)
                {
                    // A matched control is disabled only when Authname is "只读"; its visibility is
                    // left as it was.
                    control.IsEnabled = authInfo.Authname != "只读";
                }
                else
                {
                    // An unmatched control keeps its IsEnabled value and is hidden only when the
                    // current identity option asks to hide unauthorized elements.
                    control.IsVisible = !Model.UserIdentityOption.Current.HideElementIfNotAuthorized;
                }

                // Sub-controls are checked independently, so a child can stay visible under a
                // hidden parent; SubControls must be non-null.
                if (control.SubControls.Count > 0)
                {
                    EditControlItem(control.SubControls);
                }
            }
        }
    }
}

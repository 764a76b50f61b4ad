/*
 * Backs a dialog that creates a new role or edits an existing one. In edit mode the constructor
 * copies the given role into a working RoleModel and starts four asynchronous loads: inherited
 * roles, member users, function permissions and effect ranges. Their results fill the summary
 * texts and the original-state fields. The inheritance, member and permission commands open
 * sub-dialogs whose events record the user's picks in public fields and change flags. SaveCommand
 * validates the form, updates the in-memory role, closes the window and writes the role row, the
 * relationship rows of type 3, 5 and 6, and the effect-range rows on a background task.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using DevExpress.Mvvm;
using PWMIS.DataMap.Entity;
using WelleNo.Plugin;
using WelleNo.Business.Model;
using WelleNo.Business.Service;
using WelleNo.Business.View;
using WelleNo.DbModels;
using WelleNo.Plugin.Extension;
using WelleNo.Utility;
using WelleNo.Utility.Db;

namespace WelleNo.Business.ViewModel
{
    /// <summary>
    /// The Role property is the working copy bound to the form, so cancelling through ExitCommand
    /// leaves the caller's role untouched.
    /// </summary>
    internal class AddRoleViewModel : ViewModelBase
    {
        /// <summary>
        /// The role passed in for editing. When it is null, SaveCommand inserts a new role;
        /// otherwise it updates the role and copies the edited values back onto this same object.
        /// </summary>
        private readonly RoleModel originalRole;
        /// <summary>
        /// Semicolon-joined organ names. Save stores this text as Role.EffectRange when the first
        /// AffectRange entry is chosen.
        /// </summary>
        private string effectRangeOrgans = string.Empty;

        /// <summary>
        /// 新增包含用户
        /// </summary>
        public List<UserModel> addedIncludeUsers;

        /// <summary>
        /// Replacement permission set from the permission dialog. While it is null,
        /// setRolePermission neither deletes nor inserts anything.
        /// </summary>
        public IReadOnlyList<SysAuthorizeinfo> addRoleAuthorizeinfo;

        /// <summary>
        /// 新增的继承角色
        /// </summary>
        public IReadOnlyList<RoleModel> addRoleInherits;

        /// <summary>
        /// Selected label from AffectRange. Save matches it by text and by index to choose how the
        /// effect range is stored.
        /// </summary>
        private string effectRange;
        /// <summary>
        /// Organs shown as already checked, rebuilt from the loaded type "0" effect-range rows.
        /// </summary>
        private ObservableCollection<OrganModel> effectRangeCheckOragns;

        /// <summary>
        /// Set by the member picker. On an edit save, only when it is true are the existing type 5
        /// rows deleted and rewritten from newlncludeUsers.
        /// </summary>
        private bool includeUserChanged;
        private string includeUserText;

        /// <summary>
        /// 新包含用户
        /// </summary>
        public List<UserModel> newlncludeUsers = new List<UserModel>();

        /// <summary>
        /// Selected organs for the "specified organs" range. When non-empty, they take priority in
        /// setEffectRange.
        /// </summary>
        private IReadOnlyList<OrganModel> organs;
        /// <summary>
        /// Holds the OrganTypes choice. For the second AffectRange entry it is stored as Onelevel
        /// of a type "1" row.
        /// </summary>
        private string organType;
        /// <summary>
        /// Permission rows loaded for the edited role. They seed the permission dialog and are
        /// deleted before a new set is inserted.
        /// </summary>
        public IReadOnlyList<SysAuthorizeinfo> originalroleAuthorizeinfo;

        /// <summary>
        /// 初始角色继承
        /// </summary>
        public IReadOnlyList<RoleModel> originalroleInherits;

        /// <summary>
        /// Working role bound to the form. Its Roleinfo is the row written to the database.
        /// </summary>
        private RoleModel role;
        /// <summary>
        /// Effect-range rows loaded for the edited role. setEffectRange deletes them before
        /// inserting the replacement rows.
        /// </summary>
        private IReadOnlyList<SysEffectRange> roleEffectRanges;

        /// <summary>
        /// Set by the inheritance dialog. It allows the old type 3 rows to be deleted on an edit
        /// save.
        /// </summary>
        private bool roleInheritsChanged;
        private string roleInheritText;

        /// <summary>
        /// Create mode: with no source role, originalRole stays null and nothing is loaded.
        /// </summary>
        public AddRoleViewModel() : this(null)
        {
        }

        public AddRoleViewModel(RoleModel model)
        {
            Role = new RoleModel();
            // Set on the row itself: RoleStatus ignores "0" while the unset status already reads 0.
            Role.Roleinfo.Status = 0;
            // Defaults to the first RoleTypes entry for a new role.
            Role.RoleType = "管理员角色";
            if (model != null)
            {
                // Keeping the caller's instance lets an edit save update the object the caller
                // already displays.
                originalRole = model;
                Role.RoleType = model.RoleType;
                Role.RoleStatus = model.RoleStatus;
                Role.RoleName = model.RoleName;
                Role.RoleDescription = model.RoleDescription;
                Role.RoleCode = model.RoleCode;
                // Id, creator and create time are copied so that DbHelper.Update targets the same
                // row and keeps its creation data.
                Role.Roleinfo.Id = model.Roleinfo.Id;
                Role.Roleinfo.Creator = model.Roleinfo.Creator;
                Role.Roleinfo.Createtime = model.Roleinfo.Createtime;

                /**继承角色**/
                PrivilegeManagement.GetRoleInheritAsync(model.Roleinfo.Id).ContinueWith(p =>
                {
                    // The continuation runs on the UI synchronization context, so RoleInheritText
                    // raises its change there. For example, inherited roles A and B give the text
                    // "A;B;".
                    originalroleInherits =
                        p.Result.Select(r => new RoleModel {Roleinfo = r}).ToList();
                    var strbuilder = new StringBuilder();
                    p.Result.ForEach(r => { strbuilder.Append(r.Rolename + ";"); });
                    RoleInheritText = strbuilder.ToString();
                }, TaskScheduler.FromCurrentSynchronizationContext());


                /**包含用户**/
                PrivilegeManagement.GetRoleIcludeUsersAsync(model.Roleinfo.Id).ContinueWith(r =>
                {
                    // newlncludeUsers starts with the same member objects, so the picker and the
                    // save work from the current membership.
                    addedIncludeUsers =
                        r.Result.Select(p => new UserModel {UserInfo = p}).ToList();
                    newlncludeUsers.AddRange(addedIncludeUsers);
                    var strBuilder = new StringBuilder();
                    addedIncludeUsers.ForEach(p => { strBuilder.Append(p.UserName + ";"); });
                    IncludeUserText = strBuilder.ToString();
                }, TaskScheduler.FromCurrentSynchronizationContext());

                /**功能权限**/
                PrivilegeManagement.GetAuthorizeInfoByRoleIdsync(Role.Roleinfo.Id)
                    .ContinueWith(r => { originalroleAuthorizeinfo = r.Result; });

                /**授权范围**/
                PrivilegeManagement.GetRoleEffectRangeAsync(Role.Id).ContinueWith(r =>
                {
                    // Stored even when empty. An empty result returns early and leaves EffectRange
                    // unset.
                    roleEffectRanges = r.Result;
                    if (r.Result.Count == 0) return;
                    // A single type "0" row is enough to treat every loaded row as an organ row
                    // whose Onelevel holds an organ id.
                    if (r.Result.FirstOrDefault(rp => rp.Type == "0") != null)
                    {
                        EffectRange = "指定组织";
                        var builder = new StringBuilder();
                        var Organs = new ObservableCollection<OrganModel>();
                        SysOrganinfo organinfo = null;
                        foreach (var item in roleEffectRanges)
                        {
                            var organ = new SysOrganinfo();
                            // "#" stands for all organs. An in-memory organ entry is built for it
                            // instead of querying the table.
                            if (item.Onelevel == "#")
                            {
                                organinfo = new SysOrganinfo
                                {Id = "#", Organname = "所有机构", Sortvalue = 0, Organtype = 9999, Status = 1};
                                Organs.Add((OrganModel) organinfo);
                                builder.Append(organinfo.Organname + ";");
                            }
                            else
                            {
                                // Looks up the organ whose Id equals the row's Onelevel. The query
                                // runs synchronously inside the UI continuation, once per row.
                                var sql = new OQL(organ).Select().Where(o =>
                                    o.Property(organ.Id) == item.Onelevel);
                                organinfo = DbHelper.QueryObject<SysOrganinfo>(sql.END);
                                Organs.Add((OrganModel) organinfo);
                                builder.Append(organinfo.Organname + ";");
                            }
                        }

                        EffectRangeCheckOragns = Organs;
                        EffectRangeOrgans = builder.ToString();
                    }
                    else if (r.Result.FirstOrDefault(rp => rp.Type == "1") != null)
                    {
                        // A type "1" row keeps the chosen organ type in Onelevel, which is
                        // restored into OrganType.
                        EffectRange = "创建者部门";
                        OrganType = r.Result.FirstOrDefault(rp => rp.Type == "1").Onelevel;
                    }
                    else
                    {
                        // Other type codes are used as indexes into AffectRange. For example, Type
                        // "3" selects AffectRange[3], the fourth label, which matches the codes
                        // setEffectRange writes.
                        EffectRange = AffectRange[int.Parse(r.Result[0].Type)];
                    }
                }, TaskScheduler.FromCurrentSynchronizationContext());
            }

            RoleTypes = new[] {"管理员角色", "行政类角色", "功能角色"};
            RoleStatus = new[] {"启用", "禁用"};
            // The order matters: each entry's index equals the Type code stored for it, and Save
            // tests indexes 0 and 1.
            AffectRange = new[] {"指定组织", "创建者部门", "创建人", "行政区划", "代码字典"};
            OrganTypes = new[] {"首要部门数据", "兼岗部门数据", "全部数据"};
            // Closes without saving, so only the working copy has changed.
            ExitCommand = new DelegateCommand<Window>(p => p.Close());
            SaveCommand = new DelegateCommand<Window>(p =>
            {
                // Role name and role type are the only required fields checked.
                if (string.IsNullOrEmpty(Role.RoleName) ||
                    string.IsNullOrEmpty(Role.RoleType))
                {
                    MessageService.ShowMessage("请补充必填参数");
                    return;
                }

                // Writes one type 3 row per selected inherited role, with Optid set to that role's
                // id. It only inserts; the edit path removes the old rows first.
                Action insertRoleInherit = () =>
                {
                    if (addRoleInherits != null)
                        DbHelper.Insert(addRoleInherits
                            .Select(r => new RelRoleOpt
                            {
                                Id = Guid.NewGuid().ToString(),
                                Roleid = Role.Roleinfo.Id,
                                Optid = r.Roleinfo.Id,
                                Type = 3,
                                Systemid = SystemLoader.CurrentSystem.Rid
                            }).ToList());
                };
                // Writes one type 5 row per member in newlncludeUsers, with Optid set to the user
                // id.
                Action insertIncludeUsers = () =>
                {
                    if (newlncludeUsers.Count > 0)
                        DbHelper.Insert(newlncludeUsers
                            .Select(r => new RelRoleOpt
                            {
                                Id = Guid.NewGuid().ToString(),
                                Roleid = Role.Roleinfo.Id,
                                Optid = r.UserInfo.Id,
                                Type = 5,
                                Systemid = SystemLoader.CurrentSystem.Rid
                            }).ToList());
                };
                // Replaces the whole permission set: it deletes the loaded rows, inserts the new
                // authorization rows, then links each of them to the role with a type 6 row.
                Action setRolePermission = () =>
                {
                    if (addRoleAuthorizeinfo != null)
                    {
                        if (originalroleAuthorizeinfo != null && originalroleAuthorizeinfo.Count > 0)
                            DbHelper.Delete(originalroleAuthorizeinfo.ToList());
                        DbHelper.Insert(addRoleAuthorizeinfo.ToList());
                        DbHelper.Insert(addRoleAuthorizeinfo.Select(a => new RelRoleOpt
                        {
                            Id = Guid.NewGuid().ToString(),
                            Optid = a.Id,
                            Roleid = Role.Roleinfo.Id,
                            Systemid = SystemLoader.CurrentSystem.Rid,
                            Type = 6
                        }).ToList());
                    }
                };
                Action setEffectRange = () =>
                {
                    // A non-empty Organs selection takes priority whatever EffectRange says. Its
                    // rows are stored with type code "0". If no branch matches, the existing ranges
                    // are left as they are.
                    if (Organs != null && Organs.Count > 0)
                    {
                        if (roleEffectRanges != null && roleEffectRanges.Count > 0)
                            DbHelper.Delete(roleEffectRanges.ToList());
                        DbHelper.Insert(Organs.Select(o => new SysEffectRange
                            {
                                Id = Guid.NewGuid().ToString(),
                                Roleid = Role.Id,
                                Type = "0",
                                Haschildren = 1,
                                Onelevel = o.Id,
                                Systemid = SystemLoader.CurrentSystem.Rid
                            }).ToList()
                        );
                    }
                    else if (EffectRange == "创建者部门")
                    {
                        // Type "1" stores the chosen organ type as Onelevel.
                        if (roleEffectRanges != null)
                        {
                            DbHelper.Delete(roleEffectRanges.ToList());
                        }

                        DbHelper.Insert(new SysEffectRange
                            {
                                Id = Guid.NewGuid().ToString(),
                                Roleid = Role.Id,
                                Type = "1",
                                Haschildren = 1,
                                Onelevel = OrganType,
                                Systemid = SystemLoader.CurrentSystem.Rid
                            }
                        );
                    }
                    else if (EffectRange == "创建人")
                    {
                        // Type "2" records the saving user's id as Onelevel.
                        if (roleEffectRanges != null)
                        {
                            DbHelper.Delete(roleEffectRanges.ToList());
                        }

                        DbHelper.Insert(new SysEffectRange
                            {
                                Id = Guid.NewGuid().ToString(),
                                Roleid = Role.Id,
                                Type = "2",
                                Haschildren = 1,
                                Onelevel = SystemLoader.CurrentUser.Id,
                                Systemid = SystemLoader.CurrentSystem.Rid
                            }
                        );
                    }
                    else if (EffectRange == "行政区划" || EffectRange == "代码字典")
                    {
                        // Types "3" and "4" store the label text itself as Onelevel.
                        if (roleEffectRanges != null)
                        {
                            DbHelper.Delete(roleEffectRanges.ToList());
                        }

                        DbHelper.Insert(new SysEffectRange
                            {
                                Id = Guid.NewGuid().ToString(),
                                Roleid = Role.Id,
                                Type = EffectRange == "行政区划" ? "3" : "4",
                                Haschildren = 1,
                                Onelevel = EffectRange,
                                Systemid = SystemLoader.CurrentSystem.Rid
                            }
                        );
                    }
                };
                // No original role means create mode.
                if (originalRole == null)
                {
                    // Position of the chosen label in AffectRange. It picks the summary stored in
                    // Role.EffectRange.
                    var index = AffectRange.IndexOf(r => r == EffectRange);

                    Role.Roleinfo.Creator = SystemLoader.CurrentUser.Id;
                    Role.Roleinfo.Createtime = DateTime.Now;
                    // A new role gets fresh GUIDs for both its Id and its Rolecode.
                    Role.Roleinfo.Id = Guid.NewGuid().ToString();
                    Role.Roleinfo.Rolecode = Guid.NewGuid().ToString();

                    // Index 0 stores the organ-name text, index 1 stores OrganType, and any other
                    // index stores the label. For example, choosing the third label stores that
                    // label itself.
                    Role.EffectRange = index == 0
                        ? EffectRangeOrgans
                        : index == 1
                            ? OrganType
                            : EffectRange;

                    // Raised with the window as sender before the database writes start, so
                    // listeners receive the in-memory role.
                    RoleAdded?.Invoke(p, Role);
                    // The role row is inserted before its relationship and range rows, all on a
                    // background thread.
                    Task.Run(() =>
                    {
                        DbHelper.Insert(Role.Roleinfo);
                        insertRoleInherit();
                        insertIncludeUsers();
                        setRolePermission();
                        setEffectRange();
                    });
                }
                else
                {
                    var index = AffectRange.IndexOf(r => r == EffectRange);
                    // A missing creator is filled with the current user.
                    if (originalRole.Roleinfo.Creator == null)
                    {
                        Role.Roleinfo.Creator = SystemLoader.CurrentUser.Id;
                    }

                    // Copies the edits back onto the caller's object, including the Roleinfo
                    // reference, so the caller's view shows the saved values.
                    originalRole.RoleCode = Role.RoleCode;
                    originalRole.RoleDescription = Role.RoleDescription;
                    originalRole.RoleName = Role.RoleName;
                    originalRole.RoleStatus = Role.RoleStatus;
                    originalRole.RoleType = Role.RoleType;
                    originalRole.Roleinfo = Role.Roleinfo;

                    originalRole.EffectRange = index == 0
                        ? EffectRangeOrgans
                        : index == 1
                            ? OrganType
                            : EffectRange;
                    // Runs as an async lambda so the relationship lookups can be awaited before
                    // their deletes.
                    Task.Run(async () =>
                    {
                        DbHelper.Update(Role.Roleinfo);
                        // Old type 3 rows are deleted only when the selection changed and the role
                        // had inherited roles. insertRoleInherit then adds whatever
                        // addRoleInherits holds.
                        if (roleInheritsChanged && originalroleInherits.Count > 0)
                        {
                            var list =
                                await PrivilegeManagement.GetRoleRelationshipAsync(Role.Roleinfo.Id,
                                    3);
                            DbHelper.Delete(list.ToList());
                        }

                        // Members are rewritten only when the picker changed something. Otherwise
                        // the existing type 5 rows stay as they are.
                        if (includeUserChanged)
                        {
                            var list =
                                await PrivilegeManagement.GetRoleRelationshipAsync(Role.Roleinfo.Id, 5);
                            DbHelper.Delete(list.ToList());
                            insertIncludeUsers();
                        }

                        insertRoleInherit();
                        setRolePermission();
                        setEffectRange();
                    });
                }

                // The window closes right after the background save is started, without waiting
                // for it.
                p.Close();
            });
            // The dialog is seeded with the loaded inherited roles. Each SelectionChanged replaces
            // addRoleInherits with the full selection and rebuilds the text.
            ShowRoleInheritWindowCommand = new DelegateCommand(() =>
            {
                var page = new RoleInheritPage
                {
                    DataContext = new RoleInheritViewModel(originalroleInherits, Role)
                };
                (page.DataContext as RoleInheritViewModel).SelectionChanged += (s, e) =>
                {
                    roleInheritsChanged = true;
                    addRoleInherits = e;
                    var strBuilder = new StringBuilder();
                    addRoleInherits.ForEach(p => { strBuilder.Append(p.RoleName + ";"); });
                    RoleInheritText = strBuilder.ToString();
                };
                page.ShowDialog();
            });
            // The picker opens read-only and reports each check or uncheck through
            // ItemSelectionStatusChanged.
            IncludeUserCommand = new DelegateCommand(() =>
            {
                var page = new UserManagementPage {Title = "包含用户", CanEdit = false};
                var viewmodle = page.DataContext as UserManagementViewModel;
                // The picker receives the current working list of members, deduplicated by user
                // id.
                viewmodle.Checked = newlncludeUsers.Distinct(p => p.UserInfo.Id).ToList();
                (page.DataContext as UserManagementViewModel).ItemSelectionStatusChanged += (s, e) =>
                {
                    // Keeps newlncludeUsers in sync by user id. Checking a listed user marks it,
                    // checking a new user appends it, and unchecking removes the listed entry or
                    // the event's item.
                    includeUserChanged = true;
                    var item = (UserModel) e;
                    var user = newlncludeUsers.FirstOrDefault(p => p.UserInfo.Id == item.UserInfo.Id);
                    if (item.IsChecked)
                    {
                        if (user != null) user.IsChecked = true;
                        else newlncludeUsers.Add(item);
                    }
                    else
                    {
                        newlncludeUsers.Remove(user ?? item);
                    }

                    // For example, members Li and Wang give the text "Li;Wang;".
                    var strBuilder = new StringBuilder();
                    newlncludeUsers.ForEach(p => { strBuilder.Append(p.UserName + ";"); });
                    IncludeUserText = strBuilder.ToString();
                };
                page.ShowDialog();
            });
            // The dialog starts from the loaded permissions. PermissionCheCked supplies the
            // replacement set that Save writes.
            RolePermissionConfigCommand = new DelegateCommand(() =>
            {
                var page = new RolePermissionConfigurationPage
                {
                    DataContext = new RolePermissionConfigurationViewModel(originalroleAuthorizeinfo)
                };
                (page.DataContext as RolePermissionConfigurationViewModel).PermissionCheCked += (s, e) =>
                {
                    addRoleAuthorizeinfo = e;
                };
                page.ShowDialog();
            });
        }

        public DelegateCommand ShowRoleInheritWindowCommand { get; }

        public DelegateCommand<Window> ExitCommand { get; }

        public DelegateCommand<Window> SaveCommand { get; }

        public DelegateCommand IncludeUserCommand { get; }

        public DelegateCommand RolePermissionConfigCommand { get; }

        public ObservableCollection<OrganModel> EffectRangeCheckOragns
        {
            get => effectRangeCheckOragns;
            set => SetProperty(ref effectRangeCheckOragns, value, nameof(EffectRangeCheckOragns),
                () => RaisePropertiesChanged(nameof(EffectRangeCheckOragns)));
        }

        /// <summary>
        /// The setter raises no change notification itself. A non-null value rebuilds
        /// EffectRangeOrgans, while null leaves the previous text.
        /// </summary>
        public IReadOnlyList<OrganModel> Organs
        {
            get => organs;
            set
            {
                organs = value;
                if (value != null)
                {
                    var strBuilder = new StringBuilder();
                    value.ForEach(p => { strBuilder.Append(p.OrganName + ";"); });
                    EffectRangeOrgans = strBuilder.ToString();
                }
            }
        }

        public string EffectRangeOrgans
        {
            get => effectRangeOrgans;
            set => SetProperty(ref effectRangeOrgans, value, nameof(EffectRangeOrgans),
                () => RaisePropertiesChanged(nameof(EffectRangeOrgans)));
        }

        public string EffectRange
        {
            get => effectRange;
            set => SetProperty(ref effectRange, value, nameof(EffectRange), () => RaisePropertiesChanged(nameof(EffectRange)));
        }

        public string OrganType
        {
            get => organType;
            set => SetProperty(ref organType, value, nameof(OrganType), () => RaisePropertiesChanged(nameof(OrganType)));
        }

        public string RoleInheritText
        {
            get => roleInheritText;
            set => SetProperty(ref roleInheritText, value, nameof(RoleInheritText),
                () => RaisePropertiesChanged(nameof(RoleInheritText)));
        }

        public string IncludeUserText
        {
            get => includeUserText;
            set => SetProperty(ref includeUserText, value, nameof(IncludeUserText),
                () => RaisePropertiesChanged(nameof(IncludeUserText)));
        }

        /// <summary>
        /// Fixed option lists, filled once in the constructor.
        /// </summary>
        public string[] RoleTypes { get; }
        public string[] RoleStatus { get; }
        public string[] AffectRange { get; }
        public string[] OrganTypes { get; }

        public RoleModel Role
        {
            get => role;
            set => SetProperty(ref role, value, nameof(Role), () => RaisePropertiesChanged(nameof(Role)));
        }

        /// <summary>
        /// Raised only when a new role is saved, not when an existing role is edited.
        /// </summary>
        public event EventHandler<RoleModel> RoleAdded;
    }
}

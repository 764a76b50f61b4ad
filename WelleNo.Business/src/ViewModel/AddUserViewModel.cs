/*
 * Backs a dialog that creates a new user or edits an existing one, together with the user's main
 * organisation, other organisations, superior and roles. The constructor picks the mode from
 * whether a model is passed. In edit mode it loads organisations, the superior and roles
 * asynchronously into the bound collections. Every command is wired up in the constructor as a
 * lambda over the view model's fields. Organisation and superior choices stay in memory until
 * FinishCommand writes the user row and rebuilds its organisation links, but role additions, role
 * removals and permission edits go to the database as soon as they happen.
 */
using DevExpress.Mvvm;
using PWMIS.DataMap.Entity;
using WelleNo.Business.Model;
using WelleNo.Business.Service;
using WelleNo.Business.View;
using WelleNo.DbModels;
using WelleNo.Plugin;
using WelleNo.Plugin.Extension;
using WelleNo.Utility.Common;
using WelleNo.Utility.Db;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace WelleNo.Business.ViewModel
{
    internal class AddUserViewModel : ViewModelBase
    {
        /// <summary>
        /// True only when the constructor received no model; FinishCommand then inserts instead of
        /// updating and assigns new ids.
        /// </summary>
        private readonly bool isAddMode;
        /// <summary>
        /// Password as loaded; FinishCommand runs the encryption only when the current password
        /// differs from this, so an untouched value is not encrypted a second time.
        /// </summary>
        private readonly string oldPassword;
        private string confirmUserPassword;
        private string mainOrganText;
        private UserModel user;
        /// <summary>
        /// Roles from the latest picker report that were not already in Roles; rebuilt on each
        /// report.
        /// </summary>
        public IReadOnlyList<RoleModel> addRoleInherits;
        /// <summary>
        /// One shared relation row: AddRoleCommand overwrites and inserts it once per added role
        /// with a new Id, and the delete commands use it as the query entity.
        /// </summary>
        public RelRoleOpt relRoleTab = new RelRoleOpt();
        private string includeUserText;
        private string roleInheritText;
        /// <summary>
        /// Its RelOrganUserInfo is filled at save time as the type 1 (main organisation) link and
        /// inserted.
        /// </summary>
        private RelOrganUserModel relOrganUser = new RelOrganUserModel();
        private OrganModel selectedOrgan = new OrganModel();
        /// <summary>
        /// Holds the chosen superior; the picker clears it before adding, and FinishCommand stores
        /// the first entry's Id as Higherup, or null when empty.
        /// </summary>
        public List<UserModel> newlncludeUsers = new List<UserModel>();
        private RoleModel role = new RoleModel();
        private OrganModel organ = new OrganModel();


        public AddUserViewModel() : this(null)
        {

        }

        /// <summary>
        /// Collections are created before the loads below because their continuations add to them.
        /// TaskScheduler.FromCurrentSynchronizationContext throws when the calling thread has no
        /// synchronization context, so this must be constructed on the UI thread.
        /// </summary>
        public AddUserViewModel(UserModel model)
        {
            Roles = new ObservableCollection<RoleModel>();
            OtherOrgans = new ObservableCollection<OrganModel>();
            MainOrgans = new ObservableCollection<OrganModel>();
            if (model == null)
            {
                user = new UserModel();
                User.UserInfo.Status = 1;
                isAddMode = true;
            }
            else
            {
                user = model;
                // Type 1 is the main organisation. Each row is added to MainOrgans and also made
                // SelectedOrgan, so with several rows the last one stays selected. The
                // continuation runs on the UI context, so the bound collection changes on its own
                // thread.
                UserManagement.GetUserOrganinfoAsync(user.UserInfo.Id, 1).ContinueWith(r =>
                   {
                       r.Result.ForEach(p =>
                       {
                           MainOrgans.Add(p);
                           SelectedOrgan = p;
                       });
                   }, TaskScheduler.FromCurrentSynchronizationContext()).ContinueWith(async r =>
                   {
                       // Runs only after the main-organisation load; the stored superior id is
                       // looked up, and when found that user becomes the initial superior entry
                       // and its Realname is shown.
                       if (!string.IsNullOrEmpty(user.UserInfo.Higherup))
                       {

                           var tab = await UserManagement.GetUserInfoAsync(user.UserInfo.Higherup);

                           if (tab != null)
                           {

                               newlncludeUsers.Add(tab);
                               IncludeUserText = tab.Realname;
                           }
                       }
                   });
                // Type 2 links are the additional organisations.
                UserManagement.GetUserOrganinfoAsync(user.UserInfo.Id, 2).ContinueWith(r =>
                   {
                       r.Result.ForEach(p => OtherOrgans.Add(p));
                   }, TaskScheduler.FromCurrentSynchronizationContext());
                PrivilegeManagement.GetRoleInfoByUserIdAsync(user.UserInfo.Id).ContinueWith(r =>
                  {
                      r.Result.ForEach(p => Roles.Add(p));
                  }, TaskScheduler.FromCurrentSynchronizationContext());

            }
            // Taken after the branch, so it holds the loaded password in edit mode and the blank
            // model's password in add mode.
            oldPassword = user.UserPassword;
            UserStatus = new string[] { "可用（首次登陆需要修改密码）", "可用", "禁用" };
            Districts = new string[] { };
            // Matches the relation types FinishCommand writes: 1 for the main organisation, 2 for
            // each other one.
            RelType = new short[] { 1, 2 };
            // Closing here saves nothing new, but role links and permission changes made in this
            // dialog are already in the database.
            CancelCommand = new DelegateCommand<Window>(p => p.Close());
            FinishCommand = new DelegateCommand<Window>(async p =>
            {
                // Any empty required field stops the save with a message; the selected
                // organisation's id is among them, so a main organisation must be chosen.
                if (string.IsNullOrEmpty(User.UserName) || string.IsNullOrEmpty(User.LoginName) || string.IsNullOrEmpty(User.UserPassword) || string.IsNullOrEmpty(ConfirmUserPassword) || string.IsNullOrEmpty(User.UserStatus) || string.IsNullOrEmpty(SelectedOrgan.OrganInfo.Id))
                {

                    MessageService.ShowMessage("请补充必填参数");
                    return;
                }
                if (!ConfirmUserPassword.Equals(User.UserPassword))
                {
                    MessageService.ShowMessage("密码不一致，请重新输入！"); return;
                }
                if (!string.IsNullOrEmpty(User.TelNumber))
                {
                    // The regex finds eleven consecutive digits anywhere, so comparing the match
                    // length with the full length rejects any non-digit: "1234567890x" has length
                    // 11, finds no match, and 0 ≠ 11.
                    if (User.TelNumber.Length != 11 || !(Regex.Match(User.TelNumber, "[0-9]{11}").Value.Length == User.TelNumber.Length))
                    {
                        MessageService.ShowMessage("手机号码只能为11位数字"); return;
                    }
                }
                // In add mode any entered password differs from the blank original and is
                // encrypted.
                if (oldPassword != User.UserPassword)
                    User.UserPassword = UserLoginWindowOption.Current.PasswordEncryption.Invoke(User.UserPassword);
                user.UserInfo.Higherup = newlncludeUsers?.FirstOrDefault()?.Id;
                user.Department = SelectedOrgan?.OrganName;
                if (isAddMode)
                {
                    // The Id may already be set, because AddRoleCommand assigns one when a role is
                    // added before the first save and its link rows point at it.
                    if (User.UserInfo.Id == null)
                        User.UserInfo.Id = Guid.NewGuid().ToString();
                    user.UserInfo.Usercode = Guid.NewGuid().ToString();
                    DbHelper.Insert<SysUserinfo>(User.UserInfo);
                    // Raised only for inserts, with the dialog window as sender, before the
                    // organisation links are written.
                    UserAdded?.Invoke(p, User);
                }
                else
                {
                    DbHelper.Update<SysUserinfo>(User.UserInfo);
                }
                // The user row is already saved before this block, so a failure here is only
                // logged, the row stays, and the window still closes.
                try
                {
                    //主机构
                    var main = (await UserManagement.GetUserOrganinfoAsync(user.UserInfo.Id, 1)).FirstOrDefault();
                    // Existing links are read back from the database and deleted by user,
                    // organisation and type before the in-memory choices are inserted; without the
                    // deletes each save would add another set of rows.
                    if (main != null)
                    {

                        var info = new RelOrganUser();
                        DbHelper.ExecuteOql<RelOrganUser>(new OQL(info).Delete().Where(o => o.Property(info.Userid) == User.Id & o.Property(info.Organid) == main.Id & o.Property(info.Type) == 1).END);
                    }

                    var other = await UserManagement.GetUserOrganinfoAsync(user.UserInfo.Id, 2);
                    foreach (var item in other)
                    {
                        var info = new RelOrganUser();
                        DbHelper.ExecuteOql<RelOrganUser>(new OQL(info).Delete().Where(o => o.Property(info.Userid) == User.Id & o.Property(info.Organid) == item.Id & o.Property(info.Type) == 2).END);
                    }
                    // Every entry in OtherOrgans gets a new type 2 row with a fresh GUID.
                    DbHelper.Insert(OtherOrgans.Select(o => new RelOrganUser { Id = Guid.NewGuid().ToString(), Organid = o.Id, Type = 2, Userid = User.UserInfo.Id }).ToList());
                    // The main link reuses the same instance and gets a new Id on each save.
                    RelOrganUser.RelOrganUserInfo.Type = 1;
                    RelOrganUser.RelOrganUserInfo.Id = System.Guid.NewGuid().ToString();
                    RelOrganUser.RelOrganUserInfo.Organid = SelectedOrgan.OrganInfo.Id;
                    RelOrganUser.RelOrganUserInfo.Userid = User.UserInfo.Id;
                    DbHelper.Insert<RelOrganUser>(RelOrganUser.RelOrganUserInfo);

                }
                catch (Exception exp)
                {
                    LogHelper.Debug(exp.Message, exp);
                }
                p.Close();
            });

            //新增角色
            AddRoleCommand = new DelegateCommand(() =>
            {
                // The picker receives the Role field. Each report is filtered against Roles by Id,
                // so roles already listed are skipped.
                var ui = new RoleInheritPage
                {
                    DataContext = new RoleInheritViewModel(null, Role)
                };
                (ui.DataContext as RoleInheritViewModel).SelectionChanged += (s, e) =>
                 {
                     addRoleInherits = e.Where(p => Roles.FirstOrDefault(r => r.Id == p.Id) == null).ToList();
                     StringBuilder strBuilder = new StringBuilder();
                     // The text includes every new role, a null name showing as just ";", but only
                     // named roles are added and linked.
                     addRoleInherits.ForEach(p => strBuilder.Append(p.RoleName + ";"));
                     addRoleInherits.ForEach(p =>
                     {
                         if (p.RoleName != null)
                         {
                             Roles.Add(p);
                             // Type 5 marks a user-role link, the same type the delete commands
                             // filter on; the row is inserted immediately, not at save time.
                             relRoleTab.Type = 5;
                             relRoleTab.Id = Guid.NewGuid().ToString();
                             relRoleTab.Roleid = p.Id;
                             if (User.Id != null)
                             {
                                 relRoleTab.Optid = User.Id;
                             }
                             else
                             {
                                 // A user not yet saved has no Id, so one is assigned for the link
                                 // to point at; FinishCommand keeps it since it only generates an
                                 // Id when none is set.
                                 User.UserInfo.Id = Guid.NewGuid().ToString();
                                 relRoleTab.Optid = User.Id;
                             }
                             DbHelper.Insert<RelRoleOpt>(relRoleTab);
                         }
                     });

                     // Shows only this report's new roles, not the whole Roles list.
                     RoleInheritText = strBuilder.ToString();
                 };
                ui.ShowDialog();
            });
            //选中改变
            RoleSelectionChangeCommand = new DelegateCommand<object>(p =>
            {
                ((dynamic)p).IsChecked = !((dynamic)p).IsChecked;

            });
            //移除角色
            DeleteRoleCommand = new DelegateCommand<RoleModel>(p =>
            {
                // The query selects links by role id only; owner and type 5 are then filtered in
                // memory, and the matching rows are deleted at once.
                if (MessageService.ShowQueryMessage("是否删除" + p.RoleName + "？") == MessageBoxResult.Yes)
                {
                    OQL oQL = OQL.From(relRoleTab).Select().Where(cmp => cmp.Comparer(relRoleTab.Roleid, OQLCompare.CompareType.Equal, p.Id)).END;
                    List<RelRoleOpt> list = DbHelper.QueryList<RelRoleOpt>(oQL).Where(r => r.Optid == User.Id && r.Type == 5).ToList();
                    DbHelper.Delete(list);
                    Roles.Remove(p);
                }
            });
            //批量删除
            BatchDeleteRolessCommand = new DelegateCommand(() =>
            {
                // ToList copies the checked roles first, so removing them from Roles inside the
                // loop does not disturb an enumeration of Roles. With none checked, nothing is
                // asked or deleted.
                var checkedRoles = Roles.Where(i => i.IsChecked).ToList();
                if (checkedRoles.Count > 0)
                {
                    StringBuilder strBuilder = new StringBuilder();
                    // All names go into one prompt, and each role is then deleted as in
                    // DeleteRoleCommand.
                    checkedRoles.Select(p => p.RoleName).ForEach(p => strBuilder.Append(" " + p + " "));
                    if (MessageService.ShowQueryMessage($"是否删除{strBuilder}？") == MessageBoxResult.Yes)
                        checkedRoles.ForEach(p =>
                    {
                        OQL oQL = OQL.From(relRoleTab).Select().Where(cmp => cmp.Comparer(relRoleTab.Roleid, OQLCompare.CompareType.Equal, p.Id)).END;
                        List<RelRoleOpt> list = DbHelper.QueryList<RelRoleOpt>(oQL).Where(r => r.Optid == User.Id && r.Type == 5).ToList();
                        DbHelper.Delete(list);
                        Roles.Remove(p);
                    });
                }

            });

            //添加上级
            SearchSuperiorCommand = new DelegateCommand(() =>
            {
                // The user list opens read-only with the current superior pre-checked.
                var ui = new UserManagementPage
                {
                    CanEdit = false
                };
                (ui.DataContext as UserManagementViewModel).Checked = newlncludeUsers.Distinct(p => p.UserInfo.Id).ToList();
                (ui.DataContext as UserManagementViewModel).ItemSelectionStatusChanged += (s, e) =>
                {
                    UserModel model = (UserModel)e;
                    // Choosing the user being edited is refused and the item is unchecked.
                    if (model.Id == User.Id)
                    {
                        MessageService.ShowMessage("不能选择自己");
                        model.IsChecked = false;
                    }
                    else if (model.IsChecked)
                    {
                        // Clearing first keeps a single superior, and the picker closes once one
                        // is chosen. UserName is shown here, while the edit-mode load shows
                        // Realname.
                        newlncludeUsers.Clear();
                        newlncludeUsers.Add(model);
                        IncludeUserText = model.UserName;
                        ((UserManagementViewModel)s).Window?.Close();
                    }
                    else
                    {
                        // Unchecking removes the superior and clears the text.
                        newlncludeUsers.Remove(model);
                        IncludeUserText = "";
                    }
                };
                ui.ShowDialog();
            });
            AddOtherOrganCommand = new DelegateCommand(() =>
            {
                // Picked organisations are merged into OtherOrgans, skipping ids already present;
                // nothing is saved until FinishCommand.
                var ui = new AddOtherOrganPage
                {
                    DataContext = new AddOtherOrganViewModel(null, User)
                };
                (ui.DataContext as AddOtherOrganViewModel).SelectionChanged += (s, e) =>
                  e.Where(p => OtherOrgans.FirstOrDefault(o => o.Id == p.Id) == null).ForEach(p => OtherOrgans.Add(p));
                ui.ShowDialog();
            }); ;
            BatchDeleteOrganCommand = new DelegateCommand(() =>
            {
                // Only the in-memory list changes; at save time all old type 2 links are deleted
                // and the remaining entries are inserted. ToList copies first, so removal does not
                // disturb enumeration.
                OtherOrgans.Where(p => p.IsChecked).ToList().ForEach(p =>
                {
                    OtherOrgans.Remove(p);
                });
            });
            //查看权限
            ViewPrivilegeCommand = new DelegateCommand<RoleModel>(async p =>
            {
                // Permissions here are keyed by role id only, so a change applies to the role
                // itself and not just to this user.
                var results = await PrivilegeManagement.GetAuthorizeInfoByRoleIdsync(p.Roleinfo.Id);
                var originalroleAuthorizeinfo = results;
                var rolePermission = new Business.View.RolePermissionConfigurationPage
                {
                    DataContext = new RolePermissionConfigurationViewModel(originalroleAuthorizeinfo)
                };
                (rolePermission.DataContext as RolePermissionConfigurationViewModel).PermissionCheCked += (s, e) =>
                   {
                       if (e != null)
                       {
                           // On a non-null result, the authorisation rows loaded when the page
                           // opened are replaced by the new set. The role's type 6 links are then
                           // replaced by one row per new item, tagged with the current system id.
                           // A null result changes nothing.
                           if (originalroleAuthorizeinfo != null && originalroleAuthorizeinfo.Count > 0) DbHelper.Delete(originalroleAuthorizeinfo.ToList());
                           DbHelper.Insert(e.ToList());
                           RelRoleOpt role = new RelRoleOpt();
                           OQL oql = new OQL(role).Select().Where(r => r.Property(role.Roleid) == p.Roleinfo.Id & r.Property(role.Type) == 6).END;
                           List<RelRoleOpt> relRoles = DbHelper.QueryList<RelRoleOpt>(oql);
                           DbHelper.Delete(relRoles);
                           DbHelper.Insert(e.Select(a => new RelRoleOpt
                           {
                               Id = Guid.NewGuid().ToString(),
                               Optid = a.Id,
                               Roleid = p.Roleinfo.Id,
                               Systemid = SystemLoader.CurrentSystem.Rid,
                               Type = 6
                           }).ToList());

                       }
                   };
                rolePermission.ShowDialog();
            });

        }

        public event EventHandler<UserModel> UserAdded;
        public string[] UserStatus { get; }
        public string[] Districts { get; }
        public OrganModel SelectedOrgan
        {
            // Also sets MainOrganText from the organisation name, so a null value throws there;
            // only MainOrganText raises a change notification.
            get => selectedOrgan; set
            {
                selectedOrgan = value;
                MainOrganText = value.OrganName;
            }
        }
        public short[] RelType { get; }
        public RelOrganUserModel RelOrganUser
        {
            get => relOrganUser;
            // SetProperty notifies for the name, and when the value changed its callback raises
            // the same name again; the setters below follow this pattern.
            set => SetProperty(ref relOrganUser, value, nameof(RelOrganUser), () => RaisePropertiesChanged(nameof(RelOrganUser)));
        }
        public UserModel User
        {
            get => user;
            set => SetProperty(ref user, value, nameof(User), () => RaisePropertiesChanged(nameof(User)));
        }
        public string ConfirmUserPassword
        {
            get => confirmUserPassword;
            set => SetProperty(ref confirmUserPassword, value, nameof(ConfirmUserPassword), () => RaisePropertiesChanged(nameof(ConfirmUserPassword)));
        }
        public string MainOrganText
        {
            get => mainOrganText;
            set => SetProperty(ref mainOrganText, value, nameof(MainOrganText), () => RaisePropertiesChanged(nameof(MainOrganText)));
        }

        public DelegateCommand SearchSuperiorCommand { get; }
        public DelegateCommand AddOtherOrganCommand { get; }
        public DelegateCommand BatchDeleteOrganCommand { get; }
        public ObservableCollection<OrganModel> OtherOrgans { get; }
        public ObservableCollection<OrganModel> MainOrgans { get; }
        public DelegateCommand AddRoleCommand { get; }
        public DelegateCommand BatchDeleteRolessCommand { get; }
        public DelegateCommand<object> RoleSelectionChangeCommand { get; }
        public DelegateCommand<RoleModel> DeleteRoleCommand { get; }
        public DelegateCommand<RoleModel> ViewPrivilegeCommand { get; }
        public ObservableCollection<RoleModel> Roles { get; }
        public string IncludeUserText
        {
            get => includeUserText;
            set => SetProperty(ref includeUserText, value, nameof(IncludeUserText), () => RaisePropertiesChanged(nameof(IncludeUserText)));
        }

        public RoleModel Role
        {
            get => role;
            set => SetProperty(ref role, value, nameof(Role), () => RaisePropertiesChanged(nameof(Role)));
        }

        public OrganModel Organ
        {
            get => organ;
            set => SetProperty(ref organ, value, nameof(Organ), () => RaisePropertiesChanged(nameof(Organ)));
        }

        public string RoleInheritText
        {
            get => roleInheritText;
            set => SetProperty(ref roleInheritText, value, nameof(RoleInheritText), () => RaisePropertiesChanged(nameof(RoleInheritText)));
        }

        public DelegateCommand<Window> FinishCommand { get; }
        public DelegateCommand<Window> CancelCommand { get; }
    }
}

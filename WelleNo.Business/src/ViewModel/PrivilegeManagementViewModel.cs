/*
 * Backs a role list screen. It loads every role once into AllRoles and shows one page of them in
 * Roles, and it lets the user search, page, add, edit, delete, toggle the status of and set
 * permissions for roles. Search and paging read SearchedRoles, the roles matching SearchText, and
 * copy the slice for CurrentPage into Roles, with DisplayNumber as the page size. AllPages is
 * recomputed as a rounded-up page count where the filter or page size changes. Deletes and status
 * toggles write through DbHelper at once, and the permission dialog replaces a role's authorize
 * rows and its Type 6 RelRoleOpt rows when it reports a selection.
 */
using DevExpress.Mvvm;
using PWMIS.DataMap.Entity;
using WelleNo.Business.Model;
using WelleNo.Business.Service;
using WelleNo.Business.View;
using WelleNo.DbModels;
using WelleNo.Plugin;
using WelleNo.Plugin.Extension;
using WelleNo.Utility.Db;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using static WelleNo.Business.Properties.Resources;

namespace WelleNo.Business.ViewModel
{
    /// <summary>
    /// Roles holds only the visible page, so selection counts and bulk deletes act on that page
    /// alone, while AllRoles keeps every loaded role.
    /// </summary>
    class PrivilegeManagementViewModel : ViewModelBase
    {
        private int selectedCount;
        public int SelectedCount
        {
            get => selectedCount;
            set => SetProperty(ref selectedCount, value, nameof(SelectedCount), () => RaisePropertyChanged(nameof(SelectedCount)));
        }

        /// <summary>
        /// Page count for the current filter, 1 or more once loaded; the load, search and page-size
        /// commands set it, and the paging commands read it to stop at the last page.
        /// </summary>
        private int _allPages;
        public int AllPages
        {
            get => _allPages;
            set
            {
                // Raises the change notice on every set, even when the value is unchanged.
                _allPages = value;
                RaisePropertyChanged(nameof(AllPages));
            }
        }
        /// <summary>
        /// 1-based page number; the paging commands set it, then start their slice at DisplayNumber
        /// * (CurrentPage - 1).
        /// </summary>
        private int _currentPage;
        public int CurrentPage
        {
            get => _currentPage;
            set
            {
                _currentPage = value;
                RaisePropertyChanged(nameof(CurrentPage));
            }
        }

        /// <summary>
        /// Page size, set to 25 by the first load and otherwise taken from DisplayNumberList;
        /// search and page-count math divide by it, so it must not be 0 when those commands run.
        /// </summary>
        private int _displayNumber;
        public int DisplayNumber
        {
            get => _displayNumber;
            set
            {
                _displayNumber = value;
                RaisePropertyChanged(nameof(DisplayNumber));
            }
        }
        /// <summary>
        /// Builds a new list on each read; these are the page sizes offered.
        /// </summary>
        public List<int> DisplayNumberList => new List<int>(){25,50,100,200};
        /// <summary>
        /// Number of roles returned by the first load; only the constructor sets it.
        /// </summary>
        private int _allRecords;
        public int AllRecords
        {
            get => _allRecords;
            set
            {
                _allRecords = value;
                RaisePropertyChanged(nameof(AllRecords));
            }
        }

        /// <summary>
        /// Null or empty means no filter.
        /// </summary>
        private string searchText;
        public string SearchText
        {
            get => searchText;
            set => SetProperty(ref searchText, value, nameof(SearchText), () => RaisePropertyChanged(nameof(SearchText)));
        }

        private string currentPage = "1";

        /// <summary>
        /// Every loaded role, plus roles added later; deletes remove from here as well as from
        /// Roles.
        /// </summary>
        public ObservableCollection<RoleModel> AllRoles { get; }
        /// <summary>
        /// The roles that paging walks: those whose name contains the search text, or all of them.
        /// </summary>
        private List<RoleModel> SearchedRoles => AllRoles.Where(p => string.IsNullOrEmpty(SearchText) || p.RoleName.Contains(SearchText)).ToList();
        /// <summary>
        /// The visible page, which each paging command clears and refills.
        /// </summary>
        public ObservableCollection<RoleModel> Roles { get; }
        /// <summary>
        /// Page numbers as strings; it starts as "1", is emptied after the load and is refilled
        /// only by SearchCommand.
        /// </summary>
        public ObservableCollection<string> Pages { get; }

        public DelegateCommand<RoleModel> DeleteRoleCommand { get; }
        public DelegateCommand DeleteRolesCommand { get; }
        public DelegateCommand AddNewRoleCommand { get; }
        public DelegateCommand<string> SearchCommand { get; }
        public DelegateCommand<RoleModel> EditRoleCommand { get; }
        public DelegateCommand<RoleModel> RoleSelectionChangeCommand { get; }
        public DelegateCommand<RoleModel> RoleStatusChangeCommand { get; }
        public AsyncCommand<RoleModel> RolePermissionConfigCommand { get; }
        public DelegateCommand GotoNextPageCommand { get; }
        public DelegateCommand GotoPrevPageCommand { get; }
        public DelegateCommand FirstPageCommand { get; }
        public DelegateCommand LastPageCommand { get; }
        public DelegateCommand PreviousPageCommand { get; }
        public DelegateCommand NextPageCommand { get; }
        public DelegateCommand CurrentPageChangedCommand { get; }
        public DelegateCommand DisplayNumberChangedCommand { get; }
        /// <summary>
        /// When DbHelper.DbInfo is set, this must run on a thread with a synchronization context,
        /// because TaskScheduler.FromCurrentSynchronizationContext throws without one.
        /// </summary>
        public PrivilegeManagementViewModel()
        {
            AllRoles = new ObservableCollection<RoleModel>();
            Roles = new ObservableCollection<RoleModel>();
            Pages = new ObservableCollection<string>() { "1" };
            if (DbHelper.DbInfo != null)
            {
                // The continuation runs on the captured context, so the collections change on that
                // thread; reading r.Result rethrows a failed load inside the continuation.
                PrivilegeManagement.GetRoleInfoAsync().ContinueWith(r =>
                {
                    // The page size is set before the first slice is taken from AllRoles.
                    DisplayNumber = 25;
                    r.Result.ForEach(p => AllRoles.Add(p));
                    AllRoles.Take(DisplayNumber).ForEach(p => Roles.Add(p));
                    Pages.Clear();
                    // Every role gets its scope text here, the first page's roles first, so roles
                    // shown later by paging have it too.
                    SetEffectRange(AllRoles);
                    // Rounds up: 60 roles at 25 per page give 2 with remainder 10, so 3 pages; 50
                    // give exactly 2; fewer than 25, none included, give 1.
                    if (AllRoles.Count < DisplayNumber)
                        AllPages = 1;
                    else
                        AllPages = AllRoles.Count % DisplayNumber == 0 ? AllRoles.Count / DisplayNumber : AllRoles.Count / DisplayNumber + 1;
                    CurrentPage = 1;
                    AllRecords = r.Result.Count;

                },TaskScheduler.FromCurrentSynchronizationContext());
            }

            // Changes only CurrentPage; Roles is not refilled here.
            GotoNextPageCommand = new DelegateCommand(() =>
            {
                // Moves one page on, up to the last entry in Pages. An empty
                // Pages counts as page 1.
                if (CurrentPage < int.Parse(Pages.LastOrDefault() ?? "1"))
                    CurrentPage += 1;
            });
            // Also changes only CurrentPage, stopping at page 1.
            GotoPrevPageCommand = new DelegateCommand(() =>
            {
                var pageNo = CurrentPage;
                if (pageNo > 1)
                    CurrentPage -= 1;
            });

            DeleteRoleCommand = new DelegateCommand<RoleModel>(p =>
            {
                if (MessageService.ShowQueryMessage($"是否删除{p.RoleName}？") == MessageBoxResult.Yes)
                {
                    // The row stays in the database with Status set to 4 and is dropped from both
                    // in-memory lists, but only after the user confirms.
                    p.Roleinfo.Status = 4;
                    DbHelper.Update<SysRoleinfo>(p.Roleinfo);
                    Roles.Remove(p);
                    AllRoles.Remove(p);
                }
            });
            // Deletes only the checked roles on the visible page, after one confirmation for all
            // of them; with none checked, no prompt is shown.
            DeleteRolesCommand = new DelegateCommand(() =>
            {
                // ToList copies the selection first, since removing from Roles while enumerating
                // the Where query would throw.
                var selectedRoles = Roles.Where(i => i.IsChecked).ToList();
                if (selectedRoles.Count > 0)
                    if (MessageService.ShowQueryMessage("删除后不可恢复，是否删除所选用户？", "删除提示") == MessageBoxResult.Yes)
                        selectedRoles.ForEach(p =>
                        {
                            p.Roleinfo.Status = 4;
                            DbHelper.Update(p.Roleinfo);
                            Roles.Remove(p);
                            AllRoles.Remove(p);
                        });
            });
            AddNewRoleCommand = new DelegateCommand(() =>
            {
                // The handler is attached before the modal dialog opens, so each role the dialog
                // reports is appended to the visible page and to AllRoles.
                var page = new AddRolePage();
                (page.DataContext as AddRoleViewModel).RoleAdded += (s, e) =>
                {
                    Roles.Add(e);
                    AllRoles.Add(e);
                };
                page.ShowDialog();
            });
            SearchCommand = new DelegateCommand<string>(text =>
           {
               Pages.Clear();
               Roles.Clear();
               CurrentPage = 1;
               // The text is kept, so the paging commands below walk only the matches.
               SearchText = text;
               var filtered = SearchedRoles;
               // Search pages by DisplayNumber, as the paging commands do. For example 120 matches
               // at 50 per page give pages 1 to 3, and 0 matches still give page 1. Matching is by
               // RoleName with ordinal, case-sensitive Contains.
               Enumerable.Range(1, filtered.Count / DisplayNumber + 1).ForEach(p => Pages.Add(p.ToString()));
               filtered.Take(DisplayNumber).ForEach(p => Roles.Add(p));
               if (filtered.Count < DisplayNumber)
                   AllPages = 1;
               else
                   AllPages = filtered.Count % DisplayNumber == 0 ? filtered.Count / DisplayNumber : filtered.Count / DisplayNumber + 1;
           });

            // Opens the same page non-modally with a view model built from the chosen role;
            // nothing here refreshes the list afterwards.
            EditRoleCommand = new DelegateCommand<RoleModel>(p => new AddRolePage()
            {
                Title = "编辑角色",
                DataContext = new AddRoleViewModel(p)
            }.Show());

            // Counts checked roles on the visible page only; a null parameter leaves the count as
            // it is.
            RoleSelectionChangeCommand = new DelegateCommand<RoleModel>(p =>
            {
                if (p is null) return;
                SelectedCount = Roles.Where(i => i.IsChecked).Count();

            });
            RoleStatusChangeCommand = new DelegateCommand<RoleModel>(p =>
           {
               if (p is null) return;
               // Flips "1" to "0" and any other value to "1", then saves the role's Roleinfo.
               p.RoleStatus = p.RoleStatus == "1" ? "0" : "1";
               DbHelper.Update(p.Roleinfo);
           });
            RolePermissionConfigCommand = new AsyncCommand<RoleModel>(async p =>
            {
                // The role's existing authorize rows are loaded first and passed to the dialog,
                // and this same list is what the handler later deletes.
                var originalroleAuthorizeinfo = await PrivilegeManagement.GetAuthorizeInfoByRoleIdsync(p.Roleinfo.Id); //获取所有已配置
                var rolePermission = new RolePermissionConfigurationPage() { 
                    DataContext = new RolePermissionConfigurationViewModel(originalroleAuthorizeinfo)
                };
                (rolePermission.DataContext as RolePermissionConfigurationViewModel).PermissionCheCked += (s, e) =>
                {
                    // A null selection leaves stored permissions untouched; otherwise the old rows
                    // are deleted and the new set is inserted in their place.
                    if (e is not null)
                    {
                        //删除所有
                        if (originalroleAuthorizeinfo != null && originalroleAuthorizeinfo.Count > 0)
                            DbHelper.Delete(originalroleAuthorizeinfo.ToList());
                        DbHelper.Insert(e.ToList());

                        //确保菜单配置和角色功能配置中的数据同步
                        RelRoleOpt role = new();
                        // Selects this role's RelRoleOpt rows with Type 6; the & operator joins
                        // both conditions in the OQL query.
                        var oql = OQL.From(role).Select().Where(r => r.Property(role.Roleid) == p.Roleinfo.Id & r.Property(role.Type) == 6).END;
                        var getMenu = DbHelper.QueryList<RelRoleOpt>(oql);

                        DbHelper.Delete(getMenu);

                        // One new RelRoleOpt per selected permission, with a fresh Guid as Id, the
                        // permission's Id as Optid and the current system's Rid, so these rows
                        // mirror the inserted set.
                        DbHelper.Insert(e.Select(a => 
                        new RelRoleOpt()
                        {
                            Id = Guid.NewGuid().ToString(),
                            Optid = a.Id, Roleid = p.Roleinfo.Id,
                            Systemid = SystemLoader.CurrentSystem.Rid,
                            Type = 6
                        })
                        .ToList());
                    }
                };
                // Modal, so the handler above runs while the dialog is open.
                rolePermission.ShowDialog();
            });

            FirstPageCommand = new DelegateCommand(() =>
            {
                var roles = SearchedRoles;
                // Does nothing when already on page 1 or when there is only one page.
                if (CurrentPage == 1 || AllPages == 1)
                    return;
                CurrentPage = 1;
                Roles.Clear();
                // Takes up to DisplayNumber items from the start, stopping at the end of
                // the searched roles.
                for (int i = 0; i < DisplayNumber && i < roles.Count; i++)
                    Roles.Add(roles[i]);
            });
            LastPageCommand = new DelegateCommand(() =>
            {
                var roles = SearchedRoles;
                if (CurrentPage == AllPages)
                    return;
                CurrentPage = AllPages;
                // Start of the last page: with AllPages 3 and 25 per page, roles 50 to the end are
                // shown.
                int index = DisplayNumber * (AllPages - 1);
                Roles.Clear();
                for (int i = index; i < roles.Count; i++)
                    Roles.Add(roles[i]);
            });
            PreviousPageCommand = new DelegateCommand(() =>
            {
                var roles = SearchedRoles;
                if (CurrentPage == 1)
                    return;
                // Moves back before the start is computed, so going back from page 3 at 25 per
                // page shows roles 25 to 49.
                CurrentPage -= 1;
                // Fills up to a full page from the start index, stopping at the end of
                // the searched roles.
                int index = DisplayNumber * (CurrentPage - 1);
                Roles.Clear();
                for (int i = index; i < index + DisplayNumber && i < roles.Count; i++)
                    Roles.Add(roles[i]);
            });
            NextPageCommand = new DelegateCommand(() =>
            {
                var roles = SearchedRoles;
                // Stops at AllPages, which SearchCommand and DisplayNumberChangedCommand keep in
                // step with the filter and page size.
                if (CurrentPage == AllPages)
                    return;
                CurrentPage += 1;
                // Going from page 1 at 50 per page moves to page 2 and shows roles 50 to 99.
                int index = DisplayNumber * (CurrentPage - 1);
                Roles.Clear();
                for (int i = index; i < index + DisplayNumber; i++)
                {
                    // Stops at the end of the searched roles so a short last page fills only
                    // part of the list.
                    if (i > roles.Count - 1)
                        return;
                    Roles.Add(roles[i]);
                }
            });
            // Rebuilds the visible page for whatever CurrentPage now holds, with no check against
            // AllPages; a page past the end leaves Roles empty.
            CurrentPageChangedCommand = new DelegateCommand(() =>
            {
                var roles = SearchedRoles;
                int index = DisplayNumber * (CurrentPage - 1);
                Roles.Clear();
                for (int i = index; i < index + DisplayNumber; i++)
                {
                    if (i > roles.Count - 1)
                        return;
                    Roles.Add(roles[i]);
                }
            });
            // Resets to page 1 and recomputes AllPages from the filtered count, so 120 roles at 50
            // per page give 3 pages; Pages is left unchanged.
            DisplayNumberChangedCommand = new DelegateCommand(() =>
            {
                var roles = SearchedRoles;
                Roles.Clear();
                roles.Take(DisplayNumber).ForEach(p => Roles.Add(p));
                CurrentPage = 1;
                if (roles.Count < DisplayNumber)
                    AllPages = 1;
                else
                    AllPages = roles.Count % DisplayNumber == 0 ? roles.Count / DisplayNumber : roles.Count / DisplayNumber + 1;
            });
        }

        /// <summary>
        /// Turns each scope entry into text by its Type: "0" looks up an organisation by Onelevel,
        /// "2" looks up a user, and any other Type uses Onelevel as it is. The lookups run one
        /// after another, and entries whose lookup returns null are left out.
        /// </summary>
        private async Task<string> FormatRoleEffectRangeTextAsync(IEnumerable<SysEffectRange> sysEffects)
        {
            StringBuilder sb = new StringBuilder();
            foreach (var item in sysEffects)
            {
                switch (item.Type)
                {
                    case "0":
                        var organ = await UserManagement.GetOrganinfoAsync(item.Onelevel);
                        if (organ is null)
                            break;
                        sb.Append(organ.Organname + ";");
                        break;
                    case "2":
                        var user = await UserManagement.GetUserInfoAsync(item.Onelevel);
                        if (user is null)
                            break;
                        sb.Append(user.Realname + ";");
                        break;
                    default:
                        sb.Append(item.Onelevel + ";");
                        break;
                }
            }
            // Drops the trailing separator, so an organisation A and a user B give "A;B", and no
            // entries give an empty string.
            return sb.Length > 0 ? sb.ToString().Remove(sb.Length - 1) : "";
        }

        /// <summary>
        /// As async void it can't be awaited and its caller doesn't see its exceptions; roles get
        /// their text one by one after the constructor's continuation returns.
        /// </summary>
        private async void SetEffectRange(IEnumerable<RoleModel> source)
        {
            // ToList takes a snapshot, so adding or removing roles during the awaits doesn't break
            // the loop.
            foreach (var item in source.ToList())
            {
                // Roles that already have scope text are skipped, so a later call fills in only
                // the new ones.
                if (item.EffectRange is null)
                {
                    var effectrange = await PrivilegeManagement.GetRoleEffectRangeAsync(item.Id);

                    item.EffectRange = await FormatRoleEffectRangeTextAsync(effectrange);

                }

            }

        }


    }
}

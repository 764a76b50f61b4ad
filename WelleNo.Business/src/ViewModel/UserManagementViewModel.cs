/*
 * Runs a user management screen that loads the users of one organization, shows them 50 to a page,
 * and offers commands to add, edit, search, select and delete users and to edit or delete
 * organizations. AllUsers holds every loaded user of the current organization, Users holds only
 * the visible page, and Pages holds the page numbers. Changing SelectedOrgan reloads AllUsers
 * through ShowUsersByOrganId. Changing CurrentPage refills Users from AllUsers, or from the users
 * matching SearchText when it is set. Deletes set a status code and write it back, and the user
 * dialogs report their changes back into both lists.
 */
using DevExpress.Mvvm;
using PWMIS.DataMap.Entity;
using WelleNo.Business.Model;
using WelleNo.Business.Service;
using WelleNo.Business.View;
using WelleNo.Controls;
using WelleNo.Plugin;
using WelleNo.Plugin.Extension;
using WelleNo.Utility.Db;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows;
using WelleNo.DbModels;

namespace WelleNo.Business.ViewModel
{
    internal class UserManagementViewModel : ViewModelBase
    {
        /// <summary>
        /// currentPage is a page number held as text and parsed on every use. organIdCache keeps
        /// the last organization loaded so that selecting it again does not reload.
        /// </summary>
        string currentPage = "1", organIdCache;
        string searchText;
        int selectedCount;
        OrganNode selectedOrgan;
        public RelOrganUser relOrganUserInfo;
        public SysOrganinfo Temporganinfo;
        public OrganModel editorgan = new OrganModel();
        /// <summary>
        /// Deleted users are kept in the database with this status rather than having their rows
        /// removed.
        /// </summary>
        internal const int DELETE_STATUS_CODE = 4;

        public UserManagementViewModel()
        {
            relOrganUserInfo = new RelOrganUser();
            AllUsers = new ObservableCollection<UserModel>();
            Users = new ObservableCollection<UserModel>();
            Temporganinfo = new SysOrganinfo();
            Pages = new ObservableCollection<string>() { "1" };
            // The "#" organization is loaded only when database info is already available.
            if (DbHelper.DbInfo != null) ShowUsersByOrganId("#");
            DeleteUserCommand = new DelegateCommand<UserModel>(p =>
            {
                // After confirmation, the status is saved first, and the user is then dropped from
                // both the visible page and the full list.
                if (MessageService.ShowQueryMessage($"是否删除{p.UserName}？")
                        == MessageBoxResult.Yes)
                {
                    p.UserInfo.Status = DELETE_STATUS_CODE;
                    DbHelper.Update(p.UserInfo);
                    Users.Remove(p);
                    AllUsers.Remove(p);
                }
            });
            GotoNextPageCommand = new DelegateCommand(() =>
            {
                // The last entry of Pages is the highest page, or "1" when Pages is empty. With
                // pages 1 to 3 and page 3 showing, nothing changes.
                if (int.Parse(CurrentPage) < int.Parse(Pages.LastOrDefault() ?? "1")) CurrentPage = (int.Parse(CurrentPage) + 1).ToString();
            });
            GotoPrevPageCommand = new DelegateCommand(() =>
            {
                var page = int.Parse(CurrentPage);
                if (page > 1) CurrentPage = (page - 1).ToString();
            });
            BatchDeleteUsersCommand = new DelegateCommand(() =>
            {
                // Only checked users on the visible page are deleted; checked users on other pages
                // are left alone.
                List<UserModel> ls = Users.Where(i => i.IsChecked).ToList();
                if (ls.Count > 0)
                    if (MessageService.ShowQueryMessage("删除后不可恢复，是否删除所选用户？", "删除提示")
                        == MessageBoxResult.Yes)
                        ls.ForEach(p =>
                        {
                            p.UserInfo.Status = DELETE_STATUS_CODE;
                            DbHelper.Update(p.UserInfo);
                            Users.Remove(p);
                            AllUsers.Remove(p);
                        });
            });
            AddNewUserCommand = new DelegateCommand(() =>
            {
                AddUserPage addUserpage = new AddUserPage();
                // The dialog's own view model is taken from its DataContext, so a newly saved user
                // can be appended to both lists.
                var viewModel = (AddUserViewModel)addUserpage.DataContext;
                viewModel.UserAdded += (s, e) =>
                {
                    Users.Add(e);
                    AllUsers.Add(e);
                };
                addUserpage.ShowDialog();
            });
            AddNewOrganCommand = new DelegateCommand<UserControlTreeView>(async p =>
            {
                AddOrganPage OrganPage = new AddOrganPage();

                // ShowDialog blocks until the dialog closes, so the tree is rebuilt afterwards and
                // assigned to the tree view passed as the parameter.
                OrganPage.ShowDialog();
                var control = new UserControlOrgan();
                ObservableCollection<OrganNode> nodes = await control.GetOrganTreeNodesAsync();
                p.ItemsSource = nodes;
            });
            SearchCommand = new DelegateCommand<string>(text =>
            {
                // The search restarts at page 1 and fills the first 50 matches. With 120 matches,
                // 120/50+1 gives pages 1 to 3.
                Pages.Clear();
                Users.Clear();
                CurrentPage = "1";
                var ls = AllUsers.Where(p => p.UserName.Contains(text)).ToList();
                Enumerable.Range(1, ls.Count / 50 + 1).ForEach(p => Pages.Add(p.ToString()));
                ls.Take(50).ForEach(p => Users.Add(p));
            });
            EditUserCommand = new DelegateCommand<UserModel>(p =>
            {
                AddUserPage addUserpage = new AddUserPage();
                addUserpage.DataContext = new AddUserViewModel(p);//把人员信息传过去
                ((AddUserViewModel)addUserpage.DataContext).ConfirmUserPassword = p.UserPassword;
                // The relOrganUserInfo and Temporganinfo fields act as query templates. The user's
                // first organization link is looked up, then that organization, so at least one
                // link and its organization row must exist.
                OQL oql = OQL.From(relOrganUserInfo)
                                        .Select()//如果不写则是*
                                        .Where(cmp => cmp.Comparer(relOrganUserInfo.Userid, OQLCompare.CompareType.Equal, p.Id)).END;
                System.Collections.Generic.List<RelOrganUser> edituserinfo = DbHelper.QueryList<RelOrganUser>(oql);
                OQL oql2 = OQL.From(Temporganinfo)
                                        .Select()//如果不写则是*
                                        .Where(cmp => cmp.Comparer(Temporganinfo.Id, OQLCompare.CompareType.Equal, edituserinfo[0].Organid)).END;
                System.Collections.Generic.List<SysOrganinfo> edituserorganinfo = DbHelper.QueryList<SysOrganinfo>(oql2);
                ((AddUserViewModel)addUserpage.DataContext).SelectedOrgan = (OrganModel)edituserorganinfo[0];//把组织信息传过去

                addUserpage.ShowDialog();
            });
            UserSelectionChangeCommand = new DelegateCommand<UserModel>(p =>
            {
                // A click toggles the user's check mark, recounts the checked users on the visible
                // page, and notifies listeners with that user.
                if (p == null)
                    return;
                p.IsChecked = !p.IsChecked;
                SelectedCount = Users.Where(i => i.IsChecked).Count();
                ItemSelectionStatusChanged?.Invoke(this, p);
            });
            EditOrganCommand = new DelegateCommand<OrganModel>(p =>
            {
                // The update handler is attached before the dialog opens, so a save made inside
                // the dialog rebuilds the tree, but only when TreeView has been set.
                AddOrganPage OrganPage = new AddOrganPage()
                {
                    DataContext = new AddOrganViewModel(p)
                };

                (OrganPage.DataContext as AddOrganViewModel).OrganUpdated += async (s, e) =>
                {
                    if (TreeView != null)
                    {
                        var control = new UserControlOrgan();
                        ObservableCollection<OrganNode> nodes = await control.GetOrganTreeNodesAsync();
                        TreeView.ItemsSource = nodes;
                    }
                };
                OrganPage.ShowDialog();
            });
            DeleteOrganCommand = new DelegateCommand<OrganNode>(p =>
            {
                if (MessageService.ShowQueryMessage($"是否删除{p.Organ.OrganName}？")
                        == MessageBoxResult.Yes)
                {
                    // The tree is pruned only when its source is an ObservableCollection of nodes,
                    // while the database delete below runs in every confirmed case.
                    if (TreeView?.ItemsSource is ObservableCollection<OrganNode> nodes)
                    {
                        // Walks the whole tree and removes the node from the root list and every
                        // child list, so the node goes away at whatever depth it sits.
                        void remove(ObservableCollection<OrganNode> list)
                        {
                            foreach (var i in list)
                            {
                                i.Nodes.Remove(p);
                                remove(i.Nodes);
                            }
                        };
                        nodes.Remove(p);
                        remove(nodes);
                    }
                    DbHelper.Delete(p.Organ.OrganInfo);
                }
            });
        }

        internal Window Window { get; set; }

        /// <summary>
        /// 取得选中的用户条目数
        /// </summary>
        public int SelectedCount { get => selectedCount; set { SetProperty(ref selectedCount, value, nameof(SelectedCount), () => RaisePropertiesChanged(nameof(SelectedCount))); } }

        /// <summary>
        /// 当前选中的组织对象
        /// </summary>
        public OrganNode SelectedOrgan
        {
            get => selectedOrgan;
            set
            {
                // SetProperty runs the callback only when the value changes, so reselecting the
                // same node does nothing. A real change loads that organization's users.
                SetProperty(ref selectedOrgan, value, nameof(SelectedOrgan),
                    () =>
                    {
                        RaisePropertiesChanged(nameof(SelectedOrgan));
                        ShowUsersByOrganId(value.Organ.Id);
                    });
            }
        }

        public string CurrentPage
        {
            get => currentPage;
            set
            {
                // A null value is ignored, and any other value must parse as an integer.
                if (value == null) return;
                SetProperty(ref currentPage, value, nameof(CurrentPage),
                    () =>
                    {
                        RaisePropertiesChanged(nameof(CurrentPage));
                        // The page replaces the rows shown: page "1" starts at the 1st user, and
                        // "2" at the 51st.
                        Users.Clear();
                        // Page "3" skips (3-1)*50 = 100 users and shows the next 50.
                        if (string.IsNullOrEmpty(SearchText))
                            AllUsers
                                .Skip((int.Parse(value) - 1) * 50)
                                .Take(50).ForEach(p => Users.Add(p));
                        else AllUsers.Where(p => p.UserName.Contains(searchText)).Skip((int.Parse(value) - 1) * 50).Take(50).ForEach(p => Users.Add(p));
                        // Departments are filled in only for the rows now shown.
                        SetUserDepartment(Users);
                    });
            }
        }

        public string SearchText
        {
            get => searchText; set
            {
                SetProperty(ref searchText, value, nameof(SearchText),
                    () => RaisePropertiesChanged(nameof(SearchText)));
            }
        }

        public IList<UserModel> Checked { get; set; }

        /// <summary>
        /// The method is async void, so callers continue before the users arrive. The lists are
        /// cleared at once and filled after the lookup returns.
        /// </summary>
        private async void ShowUsersByOrganId(string organId)
        {
            // 当前AllUsers显示的就是需要展示的组织，因此跳过
            if (organIdCache == organId) return;
            organIdCache = organId;
            AllUsers.Clear();
            Users.Clear();

            var info = await UserManagement.GetOrganUsersAsync(organId);
            // Only the first row for each user Id is kept, so a user returned more than once
            // appears once.
            info.Distinct(p => p.Id).ForEach(p => AllUsers.Add((UserModel)p));
            AllUsers.Take(50).ForEach(p => Users.Add(p));

            Pages.Clear();
            // With 130 users, 130/50+1 gives pages 1 to 3.
            Enumerable.Range(1, AllUsers.Count / 50 + 1).ForEach(p => Pages.Add(p.ToString()));
            // Setting "1" while the page is already "1" does not run the setter's callback; from
            // any other page it shows the first page again.
            CurrentPage = "1";
            // 部分用户可能属于多个组织
            Checked?.ForEach(p =>
            {
                // Matching is by the stored user Id rather than by object, so users that were
                // checked before are checked again in the newly loaded list.
                var f = AllUsers.FirstOrDefault(i => i.UserInfo.Id == p.UserInfo.Id);
                if (f != null) f.IsChecked = true;
            });
            SetUserDepartment(Users);
        }

        /// <summary>
        /// Only users without a department are looked up, one at a time, and each gets the name of
        /// the first organization returned, or null when none is returned.
        /// </summary>
        private async void SetUserDepartment(IEnumerable<UserModel> users)
        {
            // A copy is walked, because the page can change while a lookup is awaited.
            foreach (var item in users.ToList())
                if (item.Department == null)
                {
                    var organ = await UserManagement.GetUserOrganinfoAsync(item.Id);
                    item.Department = organ.FirstOrDefault()?.Organname;
                }
                    
        }

        /// <summary>
        /// Raised with the user whose check mark was just toggled.
        /// </summary>
        public event EventHandler<object> ItemSelectionStatusChanged;
        /// <summary>
        /// AllUsers holds the whole loaded organization, Users holds at most one page of 50, and
        /// Pages holds the page numbers as text.
        /// </summary>
        public ObservableCollection<UserModel> AllUsers { get; }
        public ObservableCollection<UserModel> Users { get; }
        public ObservableCollection<string> Pages { get; }
        public ObservableCollection<OrganModel> AllOrgans { get; }
        public ObservableCollection<OrganModel> Organs { get; }
        /// <summary>
        /// The view has to set this property; editing and deleting organizations update the tree
        /// through it.
        /// </summary>
        public UserControlTreeView TreeView { get; set; }
        public DelegateCommand<UserControlTreeView> AddNewOrganCommand { get; }
        public DelegateCommand AddNewUserCommand { get; }
        public DelegateCommand BatchDeleteUsersCommand { get; }
        public DelegateCommand<string> SearchCommand { get; }
        public DelegateCommand<UserModel> EditUserCommand { get; }
        public DelegateCommand<UserModel> DeleteUserCommand { get; }
        public DelegateCommand<OrganModel> EditOrganCommand { get; }
        public DelegateCommand<OrganNode> DeleteOrganCommand { get; }
        public DelegateCommand<UserModel> UserSelectionChangeCommand { get; }
        public DelegateCommand<string> Department { get; }
        public DelegateCommand<string> Post { get; }
        public DelegateCommand GotoNextPageCommand { get; }
        public DelegateCommand GotoPrevPageCommand { get; }
    }
}

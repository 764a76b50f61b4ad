/*
 * Loads every role asynchronously, sorts the roles into three observable lists by their Type
 * string, pre-checks the ones passed in and drops the role passed as self, then lets the user
 * confirm a selection. OkCommand gathers the checked roles from all three lists and hands them out
 * through SelectionChanged before closing the window. The lists start empty and fill only when the
 * load finishes.
 */
using DevExpress.Mvvm;
using WelleNo.Business.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using WelleNo.Business.Service;
using WelleNo.Plugin.Extension;
using WelleNo.DbModels;

namespace WelleNo.Business.ViewModel
{
    internal class RoleInheritViewModel : ViewModelBase
    {
        public RoleInheritViewModel() : this(null, null) { }

        public RoleInheritViewModel(IReadOnlyList<RoleModel> checkedRoles, RoleModel self)
        {
            this.ManagerRoles = new ObservableCollection<RoleModel>();
            this.AdminRoles = new ObservableCollection<RoleModel>();
            this.FuncRoles = new ObservableCollection<RoleModel>();

            // The continuation runs on the synchronization context captured here, so the
            // observable lists are filled on that thread. Until it runs the lists are empty, and
            // OK would report no roles.
            PrivilegeManagement.GetRoleInfoAsync().ContinueWith(r =>
            {
                r.Result.Where(p => p.Type == "管理员角色").ForEach(p => ManagerRoles.Add((RoleModel)p));
                r.Result.Where(p => p.Type == "行政类角色").ForEach(p => AdminRoles.Add((RoleModel)p));
                r.Result.Where(p => p.Type == "功能角色").ForEach(p => FuncRoles.Add((RoleModel)p));

                // Every loaded role's IsChecked is set by matching Roleinfo.Id against
                // checkedRoles. With null or empty checkedRoles the flags are left as loaded.
                if (checkedRoles != null && checkedRoles.Count > 0)
                    ManagerRoles.Union(AdminRoles).Union(FuncRoles).ForEach(p =>
                    {
                        var c = checkedRoles.FirstOrDefault(i => i.Roleinfo.Id == p.Roleinfo.Id);
                        p.IsChecked = c != null;
                    });

                if (self != null)
                {
                    // Removes only the first role in each list whose Roleinfo.Id equals self's, so
                    // self is not listed.
                    Action<IList<RoleModel>, RoleModel> action = (l, p) =>
                    {
                        var c = l.FirstOrDefault(i => i.Roleinfo.Id == p.Roleinfo.Id);
                        if (c != null)
                            l.Remove(c);
                    };
                    action(ManagerRoles, self);
                    action(AdminRoles, self);
                    action(FuncRoles, self);
                }
            }, TaskScheduler.FromCurrentSynchronizationContext());

            this.ExitCommand = new DelegateCommand<Window>(p => p.Close());
            this.OkCommand = new DelegateCommand<Window>(p =>
            {
                // The window, not this view model, is the event sender.
                SelectionChanged?.Invoke(p
                    , ManagerRoles.Union(AdminRoles).Union(FuncRoles).Where(i => i.IsChecked).ToList());
                p.Close();
            });
        }

        public event EventHandler<IReadOnlyList<RoleModel>> SelectionChanged;

        public ObservableCollection<RoleModel> ManagerRoles { get; }

        public ObservableCollection<RoleModel> AdminRoles { get; }

        public ObservableCollection<RoleModel> FuncRoles { get; }

        public DelegateCommand<Window> ExitCommand { get; }

        public DelegateCommand<Window> OkCommand { get; }
    }
}

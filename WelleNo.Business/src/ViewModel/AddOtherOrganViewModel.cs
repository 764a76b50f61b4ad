/*
 * Backs a dialog that picks additional organizations for a user. The constructor loads every
 * organization into OtherOrgans. When it is given a non-empty list of already checked
 * organizations, it marks the matching ones and inserts one organization-user link row for each
 * loaded organization. OkCommand walks the page's organization tree, collects the checked models,
 * hands them to SelectionChanged and closes the page.
 */
using DevExpress.Mvvm;
using WelleNo.Business.Model;
using WelleNo.Business.Service;
using WelleNo.Business.View;
using WelleNo.DbModels;
using WelleNo.Plugin.Extension;
using WelleNo.Utility.Common;
using WelleNo.Utility.Db;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace WelleNo.Business.ViewModel
{
    class AddOtherOrganViewModel: ViewModelBase
    {
        /// <summary>
        /// Holds the link row most recently built and inserted by the constructor's loop; it is
        /// replaced for each organization.
        /// </summary>
        public RelOrganUser relOrganTab;
        public AddOtherOrganViewModel(): this(null, null)
        {
        }

        public AddOtherOrganViewModel(IReadOnlyList<OrganModel> checkedOrgans, UserModel User)
        {
            OtherOrgans = new ObservableCollection<OrganModel>();
            _ = UserManagement.GetOrganinfoAsync()
                                .ContinueWith(r =>
                                {
                                    r.Result.ForEach(p => OtherOrgans.Add(p));
                                    // With the parameterless constructor or an empty list,
                                    // organizations are only loaded: nothing is marked and no link
                                    // rows are written.
                                    if (checkedOrgans != null && checkedOrgans.Count > 0)
                                        OtherOrgans.ForEach(p =>
                                        {
                                            // Matching is by OrganInfo.Id, so an organization
                                            // counts as checked when any given model has the same
                                            // Id.
                                            var item = checkedOrgans.FirstOrDefault(i => i.OrganInfo.Id == p.OrganInfo.Id);
                                            p.IsChecked = (item != null);
                                            relOrganTab = new RelOrganUser();
                                            relOrganTab.Type = 2;
                                            relOrganTab.Id = Guid.NewGuid().ToString();
                                            relOrganTab.Organid = p.Id;
                                            // User must be non-null here. When it has no Id, a new
                                            // GUID is written to User.UserInfo.Id and User.Id is
                                            // then read back for the link.
                                            if(User.Id!=null)
                                            {
                                                relOrganTab.Userid = User.Id;
                                            }
                                            else
                                            {
                                                User.UserInfo.Id = Guid.NewGuid().ToString();
                                                relOrganTab.Userid = User.Id;
                                            }
                                            DbHelper.Insert(relOrganTab);
                                        }
                                        );
                                }
                                );
            ExitCommand = new DelegateCommand<Window>(p => p.Close());
            OkCommand = new DelegateCommand<AddOtherOrganPage>(p =>
            {
                Func<ObservableCollection<OrganNode>, IReadOnlyList<OrganModel>> find = null;
                // Flattens the tree depth-first in pre-order: a root A with child B and grandchild
                // C yields A, B, C. Every node's Nodes must be enumerable, because the recursion
                // walks it directly.
                find = (s) =>
                {
                    var caches = new List<OrganModel>();
                    foreach (OrganNode item in s)
                    {
                        caches.Add(item.Organ);
                        caches.AddRange(find(item.Nodes));
                    }
                    return caches;
                };
                // The page is the event sender, and only models with IsChecked set are passed on.
                SelectionChanged?.Invoke(p, find(p.Catalog.ItemsSource as ObservableCollection<OrganNode>).Where(o => o.IsChecked).ToList());
                p.Close();
            });
        }

        public DelegateCommand<AddOtherOrganPage> OkCommand { get; private set; }
        public DelegateCommand<Window> ExitCommand { get; private set; }
        public ObservableCollection<OrganModel> OtherOrgans { get; }
        public DelegateCommand<OrganModel> OrganSelectChangeCommand { get; }

        public event EventHandler<IReadOnlyList<OrganModel>> SelectionChanged;
    }
}

/*
 * Manages which users belong to sample groups and to the quality team, keeping several bound lists
 * in step with each user's persisted Team string. Team encodes membership: empty means no
 * membership, "0" means quality team only, a group id such as "3" means that sample group, and
 * "0;3" means both. The constructor loads the groups, the quality members and all users, and
 * splits the users into the unallocated lists. Each command rewrites Team, saves it through
 * userManagement.Update and moves the user between lists. Group members and quality members come
 * from separate calls and may be distinct objects, so commands find the other list's entry by
 * UserId and copy Team onto it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using DevExpress.Mvvm;
using DevExpress.Xpf.Grid;
using WelleNo.Plugin;
using WelleNo.Plugin.Extension;
using WelleNo.GaltaTec.Lib.Api;
using WelleNo.GaltaTec.Lib.DbModels;

namespace WelleNo.GaltaTec.Lib.ViewModels
{
    public class GroupManagementViewModel : ViewModelBase
    {
        /// <summary>
        /// Persists groups; it is used to add and delete SampleGroup records.
        /// </summary>
        private readonly ISampleTeam sampleGroup;
        private readonly IUserManagement userManagement;
        private readonly ILocalization localization;
        /// <summary>
        /// Queried only to refuse deleting a group that deployment samples still reference through
        /// Sample_team.
        /// </summary>
        private readonly IService<DeploymentSample> deploymentSample;
        public ObservableCollection<UserInfo> UnallocatedUsers { get; }
        public ObservableCollection<UserInfo> UnallocatedQualityUsers { get; }
        public ObservableCollection<UserInfo> QualityUsers { get; }

        /// <summary>
        /// Each entry pairs a group with its member list; the commands mutate that member list in
        /// place.
        /// </summary>
        public ObservableCollection<KeyValuePair<SampleGroup, ObservableCollection<UserInfo>>> Groups { get; }

        /// <summary>
        /// The setter raises no change notification, so code that changes it from a command must
        /// call RaisePropertyChanged itself.
        /// </summary>
        public KeyValuePair<SampleGroup, ObservableCollection<UserInfo>>? SelectedPage { get; set; }

        public GroupManagementViewModel(ILocalization localization, ISampleTeam sampleGroup, IUserManagement userManagement, IService<DeploymentSample> deploymentSample)
        {
            this.deploymentSample = deploymentSample;
            this.localization = localization;
            this.sampleGroup = sampleGroup;
            this.userManagement = userManagement;
            Groups = sampleGroup.GetSampleTeamWithUser().ToObservableCollection();
            QualityUsers = sampleGroup.GetQualityTeams().ToObservableCollection();
            var allUsers = userManagement.GetAll();
            // Users not in any sample group, so Team is empty or exactly "0" (quality only).
            UnallocatedUsers = allUsers
                    .Where(p => string.IsNullOrEmpty(p.Team) || p.Team == "0")
                    .ToObservableCollection();
            // Users not yet in the quality team: Team is empty or has no "0" segment, so "3"
            // qualifies but "0;3" does not.
            UnallocatedQualityUsers = allUsers
                .Where(p => string.IsNullOrEmpty(p.Team) || !p.Team.Split(';').Contains("0"))
                .ToObservableCollection();
            if (Groups.Count > 0)
            {
                SelectedPage = Groups[0];
            }
        }

        /// <summary>
        /// 添加新小组
        /// </summary>
        public DelegateCommand AddNewTeamCommand => new DelegateCommand(() =>
        {
            // Picks the lowest unused id from 1 upward. With ids 1,2,4 the loop stops at i=2 (4 !=
            // 3), giving 3. With 1,2,3 it finds no gap, keeps Count=3 and gives 4. With no groups
            // it gives 1.
            var groupId = Groups.Count;
            var group = Groups.OrderBy(p => p.Key.GroupId).ToList();
            for (var i = 0; i < group.Count; i++)
            {
                if (i + 1 != group[i].Key.GroupId)
                {
                    groupId = i;
                    break;
                }
            }

            groupId += 1;
            var sampleGroup = new SampleGroup()
            {
                GroupId = groupId,
                GroupName = groupId.ToString(CultureInfo.InvariantCulture)
            };
            this.sampleGroup.Add(sampleGroup);
            Groups.Add(new KeyValuePair<SampleGroup, ObservableCollection<UserInfo>>(sampleGroup, new ObservableCollection<UserInfo>()));
            SelectedPage = Groups.Last();
            // Needed because SelectedPage does not notify on its own.
            RaisePropertyChanged(nameof(SelectedPage));
        });

        /// <summary>
        /// 删除当前选中的小组
        /// </summary>
        public DelegateCommand DeleteTeamCommand => new DelegateCommand(() =>
        {
            if (!SelectedPage.HasValue)
            {
                return;
            }

            var kv = SelectedPage.Value;
            // Refuses deletion while any deployment sample is assigned to this group id.
            if (deploymentSample.Get(p => p.Sample_team == kv.Key.GroupId).FirstOrDefault() != null)
            {
                MessageService.ShowError(AppHost.Current.PluginProvider.Get<ILocalization>().GetString("TheTeamCannotBeDeletedBecauseTtHasBeenAssignedTaskString"));
                return;
            }
            if (MessageService.ShowQueryMessage(AppHost.Current.PluginProvider.Get<ILocalization>().GetString("ConfirmDeleteString") + " " + kv.Key.GroupName + " ?") != System.Windows.MessageBoxResult.Yes)
                return;
            sampleGroup.Delete(kv.Key);
            if (kv.Value.Count > 0)
            {
                kv.Value.ForEach(p =>
                {
                    // Drops the group part but keeps quality membership: "3" becomes null and
                    // "0;3" becomes "0".
                    p.Team = p.Team.Split(';').Length == 1 ? null : "0";
                    userManagement.Update(p);
                    UnallocatedUsers.Add(p);

                    // Only users left with no membership at all become eligible for the quality
                    // team again; the UserId check avoids listing them twice.
                    if (p.Team == null && UnallocatedQualityUsers.FirstOrDefault(u => u.UserId == p.UserId) == null)
                    {
                        UnallocatedQualityUsers.Add(p);
                    }
                });
            }
            // Locates the entry by GroupId rather than by the pair value, then removes it from the
            // bound list.
            var i = Groups.IndexOf(p => p.Key.GroupId == kv.Key.GroupId);

            Groups.RemoveAt(i);
        });

        /// <summary>
        /// 添加组员
        /// </summary>
        public DelegateCommand<GridControl> AddPersonCommand => new DelegateCommand<GridControl>((c) =>
        {
            if (!SelectedPage.HasValue || c.SelectedItems.Count == 0)
            {
                MessageService.ShowMessage(localization.GetString("PleaseSelectThePersonToBeAddedFirstString"));
                return;
            }
            var kv = SelectedPage.Value;
            foreach (var temp in c.SelectedItems.Cast<UserInfo>().ToList())
            {
                // Keeps an existing quality membership. "0" becomes "0;3" when adding to group 3;
                // any other value is replaced by "3".
                temp.Team = temp.Team == "0" ? $"0;{kv.Key.GroupId.ToString(CultureInfo.InvariantCulture)}" : kv.Key.GroupId.ToString(CultureInfo.InvariantCulture);
                userManagement.Update(temp);
                // The quality list may hold a separate object for the same user, so its Team is
                // updated to match.
                var q = QualityUsers.FirstOrDefault(p => p.UserId == temp.UserId);
                if (q != null)
                {
                    q.Team = temp.Team;
                }
                UserInfo user = temp;
                UnallocatedUsers.Remove(user);
                kv.Value.Add(user);

                // Two segments mean the user is now in both teams, so they leave the
                // unallocated-quality list. A user who was empty and is now "3" stays eligible
                // there.
                if (user.Team?.Split(';').Length == 2)
                {
                    UnallocatedQualityUsers.Remove(user);
                }
            }
        });

        public DelegateCommand<GridControl> AddQualityPersonCommand => new DelegateCommand<GridControl>((c) =>
        {
            if (c.SelectedItems.Count == 0)
            {
                MessageService.ShowMessage(localization.GetString("PleaseSelectThePersonToBeAddedFirstString"));
                return;
            }
            foreach (var temp in c.SelectedItems.Cast<UserInfo>().ToList())
            {
                // Prefixes the quality marker: empty becomes "0" and "3" becomes "0;3".
                temp.Team = string.IsNullOrEmpty(temp.Team) ? $"0" : $"0;{temp.Team}";
                userManagement.Update(temp);
                // Syncs Team onto the group list's object for the same user, if one exists.
                var g = Groups.SelectMany(p => p.Value).FirstOrDefault(p => p.UserId == temp.UserId);
                if (g != null)
                {
                    g.Team = temp.Team;
                }
                UserInfo user = temp;
                UnallocatedQualityUsers.Remove(user);
                QualityUsers.Add(user);

                // After joining both teams the user leaves UnallocatedUsers. A user who is only
                // "0" stays there, because they are still free for a sample group.
                if (user.Team?.Split(';').Length == 2)
                {
                    UnallocatedUsers.Remove(user);
                }
            }
        });

        /// <summary>
        /// 删除组员
        /// </summary>
        public DelegateCommand<TabControl> DeletePersonCommand => new DelegateCommand<TabControl>((c) =>
        {
            // The members grid is looked up inside the tab control rather than passed directly.
            GridControl gridControl = c.GetFirstChildOrDefault<GridControl>();
            if (!SelectedPage.HasValue || gridControl.SelectedItems.Count == 0)
            {
                MessageService.ShowMessage(localization.GetString("PleaseSelectThePersonToBeAddedFirstString"));
                return;
            }
            foreach (var temp in gridControl.SelectedItems.Cast<UserInfo>().ToList())
            {
                // Same rule as group deletion: "3" becomes null and "0;3" becomes "0".
                temp.Team = temp.Team.Split(';').Length == 1 ? null : "0";
                userManagement.Update(temp);
                var kv = SelectedPage.Value;
                kv.Value.Remove(temp);
                UnallocatedUsers.Add(temp);

                // A user with no membership left rejoins the quality candidates unless already
                // listed. Otherwise, for example when they are still "0", the quality list's copy
                // gets the new Team.
                if (temp.Team == null && UnallocatedQualityUsers.FirstOrDefault(p => p.UserId == temp.UserId) == null)
                {
                    UnallocatedQualityUsers.Add(temp);
                }
                else
                {
                    var u = QualityUsers.FirstOrDefault(p => p.UserId == temp.UserId);
                    if (u != null)
                    {
                        u.Team = temp.Team;
                    }
                }
            }
        });

        public DelegateCommand<GridControl> DeleteQualityPersonCommand => new DelegateCommand<GridControl>((c) =>
        {
            if (c.SelectedItems.Count == 0)
            {
                MessageService.ShowMessage(localization.GetString("PleaseSelectThePersonToBeAddedFirstString"));
                return;
            }
            foreach (var user in c.SelectedItems.Cast<UserInfo>().ToList())
            {
                // Strips the quality marker: "0" becomes null and "0;3" becomes "3".
                user.Team = user.Team.Split(';').Length == 1 ? null : user.Team.Replace("0;", "");
                userManagement.Update(user);
                var temp = user;

                QualityUsers.Remove(temp);
                UnallocatedQualityUsers.Add(temp);

                // A user with no membership left becomes available for groups unless already
                // listed. Otherwise the matching group member's copy receives the new Team.
                if (temp.Team == null && UnallocatedUsers.FirstOrDefault(p => p.UserId == temp.UserId) == null)
                {
                    UnallocatedUsers.Add(temp);
                }
                else
                {
                    var u = Groups.SelectMany(p => p.Value).FirstOrDefault(p => p.UserId == temp.UserId);
                    if (u != null)
                    {
                        u.Team = temp.Team;
                    }
                }
            }
        });

        /// <summary>
        /// Deletes every group that has no members from the store only. The entries stay in Groups,
        /// so the bound list is unchanged.
        /// </summary>
        public void ClearInValidGroup()
        {
            foreach (var g in Groups)
            {
                if (g.Value.Count == 0)
                {
                    sampleGroup.Delete(g.Key);
                }
            }
        }
    }
}

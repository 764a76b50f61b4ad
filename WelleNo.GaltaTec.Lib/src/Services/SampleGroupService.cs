/*
 * Assigns users to sampling groups by matching group ids against each user's ';'-separated Team
 * tokens; token 0 marks members of the quality team.
 */
using System.Collections.Generic;
using WelleNo.GaltaTec.Lib.Api;
using WelleNo.GaltaTec.Lib.DbModels;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Linq;
using WelleNo.Plugin.Extension;

namespace WelleNo.GaltaTec.Lib.Services
{
    class SampleGroupService : ServiceBase<SampleGroup>, ISampleTeam
    {
        private IUserManagement UserManagement { get; }
        public SampleGroupService(IUserManagement userManagement)
        {
            UserManagement = userManagement;
        }

        /// <summary>
        /// Every stored group gets an entry, which stays empty if no user lists its GroupId. A user
        /// whose Team lists several ids is added to each matching group, and keys are ordered by
        /// SampleGroup's default comparer.
        /// </summary>
        public IDictionary<SampleGroup, ObservableCollection<UserInfo>> GetSampleTeamWithUser()
        {
            var sampleWithUser = new SortedDictionary<SampleGroup, ObservableCollection<UserInfo>>(
                GetAll().ToDictionary(k => k, v => new ObservableCollection<UserInfo>())
                );
            // Users with a null or empty Team are dropped before matching, so Split never runs on
            // null.
            var allUsers = UserManagement.GetAll().Where(p => !string.IsNullOrEmpty(p.Team)).ToList();
            foreach (var item in sampleWithUser)
            {
                allUsers
                    .Where(p => p.Team.Split(';').Contains(item.Key.GroupId.ToString()))
                    .ForEach(p =>
                    {
                        item.Value.Add(p);
                    });
            }

            return sampleWithUser;
        }

        public IReadOnlyList<UserInfo> GetQualityTeams()
        {
            return UserManagement.GetAll().Where(p => !string.IsNullOrEmpty(p.Team))
                .Where(p => p.Team.Split(';').Contains("0")).ToList();
        }
    }
}

using WelleNo.GaltaTec.Lib.DbModels;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace WelleNo.GaltaTec.Lib.Api
{
    /// <summary>
    /// 采样组
    /// </summary>
    public interface ISampleTeam:IService<SampleGroup>
    {
        /// <summary>
        /// 获取所有质检人员
        /// </summary>
        /// <returns></returns>
        IReadOnlyList<UserInfo> GetQualityTeams();
        /// <summary>
        /// 获取采样组及采样组内用户
        /// <para>key为采样组</para>
        /// <para>value为采样组内的用户</para>
        /// </summary>
        /// <returns></returns>
        IDictionary<SampleGroup, ObservableCollection<UserInfo>> GetSampleTeamWithUser();
    }
}

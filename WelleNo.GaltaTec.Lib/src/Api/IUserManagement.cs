using WelleNo.GaltaTec.Lib.DbModels;

namespace WelleNo.GaltaTec.Lib.Api
{
    /// <summary>
    /// 用户管理服务
    /// </summary>
    public interface IUserManagement : IService<UserInfo>
    {
        /// <summary>
        /// 获取当前用户
        /// </summary>
        /// <returns></returns>
        UserInfo GetCurrentUser();
    }
}

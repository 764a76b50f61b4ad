using WelleNo.GaltaTec.Lib.DbModels;
using System.Threading.Tasks;

namespace WelleNo.GaltaTec.Lib.Api
{
    /// <summary>
    /// 管理项目的服务
    /// </summary>
    public interface IProjectManagement:IService<ItemInfo>
    {
        /// <summary>
        /// 生成项目文件夹
        /// </summary>
        /// <returns></returns>
        string BuildProjectFolder(ItemInfo prj =null);

        /// <summary>
        /// 导出项目信息
        /// </summary>
        /// <param name="isIndependence">是否单独生成数据库文件 </param>
        /// <returns>返回值为返回文件路径</returns>
        Task<string> BuildProjectInfoFileAsync(bool isIndependence);
    }
}

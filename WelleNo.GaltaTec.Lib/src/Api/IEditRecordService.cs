using WelleNo.GaltaTec.Lib.DbModels;

namespace WelleNo.GaltaTec.Lib.Api
{
    /// <summary>
    /// Audit service for edited values; Add here takes loose field details, while IService also
    /// offers Add of a whole Editrecord.
    /// </summary>
    public interface IEditRecordService:IService<Editrecord>
    {
        /// <summary>
        /// 获取对应表数据 
        /// 
        /// </summary>
        /// <param name="tableName">表名</param>
        /// <param name="tableDataId">关联到的表Id</param>
        /// <param name="tableField">对应的修改字段</param>
        /// <param name="oldValue">旧值</param>
        /// <param name="newValue">新值</param>
        /// <param name="changeUserName">名称</param>
        /// <returns></returns>
        bool Add(string tableName,string tableDataId,string tableField, object oldValue, object newValue ,string changeUserName);
        /// <summary>
        /// 判断角色能否修改
        /// </summary>
        /// <param name="roleString">角色</param>
        /// <returns></returns>
        bool CanEdit(string roleString);
        
    }
}

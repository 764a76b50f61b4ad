using PWMIS.DataMap.Entity;
using System.Collections.Generic;

namespace WelleNo.GaltaTec.Lib.Api
{


    /// <summary>
    /// 用于处理自动更新数据表
    /// </summary>
    public interface IDatabaseTable<TDBModel> : IEqualityComparer<IDatabaseTable<TDBModel>>
        where TDBModel : EntityBase
    {
        /// <summary>
        /// 数据表名
        /// </summary>
        string Name { get; }

        /// <summary>
        /// 是否存在
        /// </summary>
        /// <returns></returns>
        bool Exists();

        /// <summary>
        /// 获取列名 - 列类型
        /// </summary>
        /// <returns>参数表</returns>
        IReadOnlyDictionary<string, string> GetStructures(); 

        /// <summary>
        /// 添加列
        /// </summary>
        /// <param name="columnName">添加列名</param>
        /// <param name="columnType">列类型</param>
        ///  <returns></returns>
        bool AddColumn(string columnName, string columnType);
    }
}

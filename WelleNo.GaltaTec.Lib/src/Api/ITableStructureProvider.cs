using PWMIS.Common;
using WelleNo.Utility.Db;
using System.Collections.Generic;

namespace WelleNo.GaltaTec.Lib.Api
{


    /// <summary>
    /// 用于获取不同数据库的表结构
    /// </summary>
    public interface ITableStructureProvider
    {
        /// <summary>
        /// 获取表结构序列
        /// </summary>
        /// <param name="connectInfo">连接信息</param>
        /// <param name="tableName">表名 </param>
        /// <returns></returns>
        IReadOnlyDictionary<string, string> GetStructures(DbConnectInfo connectInfo, string tableName);

        /// <summary>
        /// 用于添加一个表列
        /// </summary>
        /// <param name="connectInfo">连接信息</param>
        /// <param name="tableName">表名</param>
        /// <param name="columnName">列名</param>
        /// <param name="columnType">列类型</param>
        /// <returns>状态</returns>
        bool AddColumn(DbConnectInfo connectInfo, string tableName, string columnName, string columnType );

        /// <summary>
        /// Tells which database kind this provider reads structures for and adds columns to, so a
        /// caller can pick the provider matching its connection.
        /// </summary>
        DBMSType DbType { get; }
    }
}

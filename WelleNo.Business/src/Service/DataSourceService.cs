/*
 * Loads every data source setting row, ordered by its sort value from highest to lowest, and
 * returns the list as an awaitable task.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using PWMIS.DataMap.Entity;
using WelleNo.DbModels;
using WelleNo.Utility.Db;

namespace WelleNo.Business.Service
{
    /// <summary>
    /// 备份目录相关服务
    /// </summary>
    public class DataSourceService
    {
        /// <summary>
        /// 获取备份目录设置
        /// </summary>
        /// <returns></returns>
        public static async Task<IReadOnlyList<SysDatasource>> GetInfoAsync()
        {
            // The database query is blocking, so it runs on a thread-pool thread to keep the
            // caller's thread free while the list is read.
            return await Task.Run(() =>
            {
                var datasource = new SysDatasource();
                var oql = OQL.From(datasource)
                    .Select()
                    .OrderBy(datasource.Sortvalue, "DESC")
                    .END;
                var result = DbHelper.QueryList<SysDatasource>(oql);
                return result;
            });
        }
    }
}

/*
 * Adds two extensions to IAppHostBuilder, and both hook events of the control auto-generator.
 * UsePageSizeChangeMiddleware gives the RegisterDataSource and BaseMapSettingPage windows a fixed
 * size when they are shown. UseDataSourceSqliteSync runs after a RegisterDataSource closes. It
 * reads the SQLite data source records and finds the one marked as default. If that record's path
 * differs from DbHelper.DbInfo, it switches the global connection info to it and saves the new
 * info, encrypted, to Configs/DBConnectInfo.txt. Both extensions return the builder for chaining.
 */
using System;
using System.Linq;
using WelleNo.Plugin;
using WelleNo.GaltaTec.Lib.Views;
using WelleNo.Plugin.Models;
using System.Windows;
using WelleNo.GaltaTec.Lib.Models;
using DevExpress.Mvvm;
using WelleNo.Utility.Db;
using WelleNo.Document.Attributes.Common;
using PWMIS.DataMap.Entity;
using PWMIS.Core;
using WelleNo.DbModels;
using WelleNo.GaltaTec.Lib.Services;
using PWMIS.Common;
using System.Linq.Expressions;
using WelleNo.Utility.Common;
using System.IO;
using Newtonsoft.Json;

namespace WelleNo.GaltaTec.Lib.Extensions
{
    static class DataSourceExtensions
    {
        public static IAppHostBuilder UsePageSizeChangeMiddleware(this IAppHostBuilder app)
        {
            //自动生成控件
            app.UseControlAutoGenerator(p =>
            {
                //控件显示后触发
                p.OnShow += (s, e) =>
                {
                    // The check compares exact runtime types, so a window type derived from either
                    // of these keeps its own size.
                    if (s.GetType() == typeof(RegisterDataSource) || s.GetType() == typeof(BaseMapSettingPage))
                    {
                        (s as Window).Width = 666;
                        (s as Window).Height = 444;
                    }
                };
            });
            return app;
        }


        public static IAppHostBuilder UseDataSourceSqliteSync(this IAppHostBuilder app)
        {
            app.UseControlAutoGenerator(p =>
            {
                //控件关闭后触发
                p.Closed += (s, e) =>
                {
                    // Only the data-source registration dialog starts the sync. Every other closed
                    // control returns here.
                    if (s.GetType() != typeof(RegisterDataSource))
                    {
                        return;
                    }
                    // The match ignores case, so a Dbtype of "SQLite" or "sqlite" both count.
                    var dataSource = new ServiceBase<SysDatasource>().Get(i => i.Dbtype.Equals("sqlite", StringComparison.OrdinalIgnoreCase));//先获取所有能操作的SQlite数据库
                    // With no SQLite records, nothing changes and no message is shown.
                    if (dataSource.Count > 0) //如果存在的话,直接修改
                    {
                        // Only Isdefault == 1 marks the default. If several records are marked,
                        // the first one returned is used.
                        var defaultDB = dataSource.FirstOrDefault(i => i.Isdefault == 1);
                        if (defaultDB == null)
                        {
                            MessageService.ShowError("当前没有设置默认的SQLite数据库，请重新设置");
                            return;
                        }
                        // If the path is unchanged, the connection is not replaced and the config
                        // file is not rewritten.
                        if (DbHelper.DbInfo.DbPath == defaultDB.Dbpath)
                        {
                            return;
                        }
                        // This replaces the whole DbInfo object and sets only the path and the
                        // SQLite type, so any other fields of the old info are not carried over.
                        DbHelper.DbInfo = new DbConnectInfo()
                        {
                            DbPath = defaultDB.Dbpath,
                            DbType = PWMIS.Common.DBMSType.SQLite
                        };

                        // The connection info is serialized to JSON, encrypted, and then written
                        // over the existing file. WriteAllText does not create the Configs
                        // directory, so that directory must already exist.
                        var info = SecurityHelper.SEncryptString(Newtonsoft.Json.JsonConvert.SerializeObject(DbHelper.DbInfo));
                        File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Configs", "DBConnectInfo.txt"), info);

                    }
                };
            });
            return app;
        }
    }
}

/*
 * Holds the data-exchange service types and table names, and points the shared DbHelper.DbInfo at
 * either a local SQLite file or a SQL Server instance. SetRemoteDatabaseDefault reads the server
 * settings from the data-source records. Every later DbHelper user sees whichever connection info
 * was set last, so callers must set it before querying. DataServices and ExchangeTableNames list
 * the same thirteen entity types in the same order, so index i in one matches index i in the
 * other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using WelleNo.DbModels;
using WelleNo.GaltaTec.Lib.Api;
using WelleNo.GaltaTec.Lib.DbModels;

using WelleNo.Utility.Db;

using PWMIS.Common;
using WelleNo.Plugin;
using WelleNo.Plugin.Extension;

namespace WelleNo.GaltaTec.Lib.Utility
{
    class DataExchangeHelper
    {
        /// <summary>
        /// 数据交换服务数组
        /// </summary>
        public Type[] DataServices { get; set; } = new Type[]
        {
            typeof(IService<DeploymentSample>),
            typeof(IService<CardRegionGeoWaSed>),
            typeof(IService<CardGeochesoilmeas>),
            typeof(IService<CardGeocherockmeas>),
            typeof(IService<CardGeocheHMCmeas>),

            typeof(IService<CheckGeochegrse>),
            typeof(IService<CheckGeochegrmu>),
            typeof(IService<DiscripAdddiscard>),
            typeof(IService<Check2Geochewildsamp>),
            typeof(IService<Check2_lndoorgc>),

            typeof(IService<Check3Geochewildsamp>),
            typeof(IService<Check3_lndoorgc>),
            typeof(IService<DeliverySample>),
        };

        /// <summary>
        /// Names come from fresh entity instances, listed in the same order as DataServices; adding
        /// an entity means adding it to both lists at the same position.
        /// </summary>
        public List<string> ExchangeTableNames { get; set; } = new List<string>(13)
            {
                new DeploymentSample().GetTableName(),
                new CardRegionGeoWaSed().GetTableName(),
                new CardGeochesoilmeas().GetTableName(),
                new CardGeocherockmeas().GetTableName(),
                new CardGeocheHMCmeas().GetTableName(),

                new CheckGeochegrse().GetTableName(),
                new CheckGeochegrmu().GetTableName(),
                new DiscripAdddiscard().GetTableName(),
                new Check2Geochewildsamp().GetTableName(),
                new Check2_lndoorgc().GetTableName(),

                new Check3Geochewildsamp().GetTableName(),
                new Check3_lndoorgc().GetTableName(),
                new DeliverySample().GetTableName(),
            };

        /// <summary>
        /// Replaces the static connection info with a SQLite one; no connection is opened here.
        /// </summary>
        public static void SetSqliteDefault(string path)
        {
            DbHelper.DbInfo = new DbConnectInfo
            {
                DbPath = path,
                DbType = DBMSType.SQLite,
            };
        }

        public static bool SetRemoteDatabaseDefault(IService<SysDatasource> DbService)
        {
            // Takes the first record whose Dbtype is exactly "SqlServer", in the order the service
            // returns them.
            var temp = DbService.Get(p => p.Dbtype == "SqlServer").ToList().FirstOrDefault();
            // When no such record exists, a localized error is shown and DbInfo keeps its previous
            // value.
            if (temp == null)
            {
                MessageService.ShowError(AppHost.Current.PluginProvider.Get<ILocalization>().GetString("PleaseConnectSqlserverString"));
                return false;
            }

            // Server, database and credentials come from the record, while the port is always
            // 1433.
            DbHelper.DbInfo = new DbConnectInfo
            {
                DbServer = temp.Dbserver,
                DbName = temp.Dbname,
                DbUser = temp.Dbuser,
                DbPwd = temp.Dbpwd,
                DbPort = "1433",
                DbType = DBMSType.SqlServer,
            };

            return true;
        }
    }
}

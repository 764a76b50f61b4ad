/*
 * Wraps the PWMIS ORM behind static helpers. GetAdoHelper turns the connection description held in
 * DbInfo into a provider-specific AdoHelper, which is cached as DefaultDb. Each entity operation
 * creates a new EntityQuery<T>, EntityContainer or GOQL call against either that default or an
 * AdoHelper the caller passes in. Setting DbInfo drops the cached helper, so DbInfo has to be set
 * before any overload without a db argument runs. Single-entity writes turn the affected row count
 * into a bool, list writes return the count, and DbHelper<TDBModel> derives from this class and
 * forwards to these methods with its entity type fixed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PWMIS.Core.Extensions;
using PWMIS.DataMap.Entity;
using PWMIS.DataProvider.Data;

namespace WelleNo.Utility.Db
{
    /// <summary>
    /// 数据库操作助手 PWMIS框架 ORM映射 默认数据库对象
    /// </summary>
    public class DbHelper
    {
        /// <summary>
        /// 默认数据库操作对象
        /// </summary>
        private static AdoHelper _defaultDb;

        /// <summary>
        /// 默认数据库操作对象
        /// </summary>
        public static AdoHelper DefaultDb
        {
            get
            {
                // The cache is filled on first read. When DbInfo is null, or its DbType has no
                // case in GetAdoHelper, null is stored and the build is tried again on the next
                // read.
                if (_defaultDb == null)
                {
                    _defaultDb = GetAdoHelper(_dbInfo);
                }

                return _defaultDb;
            }
        }

        /// <summary>
        /// Connection settings behind DefaultDb; null until a caller assigns DbInfo.
        /// </summary>
        private static DbConnectInfo _dbInfo;
        public static DbConnectInfo DbInfo
        {
            get => _dbInfo;
            set
            {
                // Clearing the cached helper makes the next DefaultDb read rebuild it from the new
                // settings. This also happens when the same object is assigned again after its
                // properties changed.
                _defaultDb = null;
                _dbInfo = value;
            }
        }
        /// <summary>
        /// 获取db
        /// </summary>
        /// <param name="dataConInfomation"></param>
        /// <returns></returns>
        public static AdoHelper GetAdoHelper(DbConnectInfo dataConInfomation)
        {
            // Null settings give a null helper rather than an exception, which keeps DefaultDb
            // unset.
            if (dataConInfomation == null)
                return null;
            // Each case gives PWMIS a provider as "type, assembly" text plus a connection string
            // built from the fields that kind of database needs. Fields a case does not read are
            // ignored.
            switch (dataConInfomation.DbType)
            {
                case PWMIS.Common.DBMSType.Access:
                    // Access and SQLite add the password clause only for a non-blank DbPwd, so a
                    // blank or whitespace password opens the file without one.
                    if (string.IsNullOrWhiteSpace(dataConInfomation.DbPwd))
                    {
                        return PWMIS.DataProvider.Adapter.MyDB.GetDBHelperByProviderString("PWMIS.DataProvider.Data.Access,PWMIS.Core",
                            $"Provider=Microsoft.ACE.OLEDB.12.0;Data Source={dataConInfomation.DbPath};Persist Security Info=False;");
                    }

                    return PWMIS.DataProvider.Adapter.MyDB.GetDBHelperByProviderString("PWMIS.DataProvider.Data.Access,PWMIS.Core",
                        $"Provider=Microsoft.ACE.OLEDB.12.0;Data Source={dataConInfomation.DbPath};Persist Security Info=False;Jet OLEDB:Database Password={dataConInfomation.DbPwd};");

                // SQL Server reads DbServer, DbName, DbUser and DbPwd; DbPort is not used here.
                case PWMIS.Common.DBMSType.SqlServer:
                    return PWMIS.DataProvider.Adapter.MyDB.GetDBHelperByProviderString("PWMIS.DataProvider.Data.SqlServer,PWMIS.Core",
                    $"Data Source = {dataConInfomation.DbServer};Initial Catalog = {dataConInfomation.DbName};User Id = {dataConInfomation.DbUser};Password = {dataConInfomation.DbPwd};");
                // Oracle builds a full connect descriptor and does not read DbName. For example,
                // server db1, port 1521 and SID orcl give HOST=db1, PORT=1521 and SID=orcl.
                case PWMIS.Common.DBMSType.Oracle:
                    return PWMIS.DataProvider.Adapter.MyDB.GetDBHelperByProviderString("PWMIS.DataProvider.Data.OracleDataAccess.Oracle,PWMIS.OracleClient",
                    $"Data Source=(DESCRIPTION=(ADDRESS=(PROTOCOL=TCP)(HOST={dataConInfomation.DbServer})(PORT={dataConInfomation.DbPort}))(CONNECT_DATA=(SID={dataConInfomation.DbSid})));User Id={dataConInfomation.DbUser};Password={dataConInfomation.DbPwd};");
                // MySQL adds Charset=utf8 to every connection it builds.
                case PWMIS.Common.DBMSType.MySql:
                    return PWMIS.DataProvider.Adapter.MyDB.GetDBHelperByProviderString("PWMIS.DataProvider.Data.MySQL,PWMIS.MySqlClient",
                    $"Server={dataConInfomation.DbServer};Port={dataConInfomation.DbPort};Database={dataConInfomation.DbName};Uid={dataConInfomation.DbUser};Pwd={dataConInfomation.DbPwd};Charset=utf8;");
                // SQLite always sets Version=3, and DbPath names the database file.
                case PWMIS.Common.DBMSType.SQLite:
                    if (string.IsNullOrWhiteSpace(dataConInfomation.DbPwd))
                    {
                        return PWMIS.DataProvider.Adapter.MyDB.GetDBHelperByProviderString("PWMIS.DataProvider.Data.SQLite,PWMIS.SQLiteClient",
                            $"Data Source={dataConInfomation.DbPath};Version=3;");
                    }

                    return PWMIS.DataProvider.Adapter.MyDB.GetDBHelperByProviderString("PWMIS.DataProvider.Data.SQLite,PWMIS.SQLiteClient",
                        $"Data Source={dataConInfomation.DbPath};Version=3;Password={dataConInfomation.DbPwd};");
                // PostgreSQL reads the same five fields as MySQL, written with its own key names.
                case PWMIS.Common.DBMSType.PostgreSQL:
                    return PWMIS.DataProvider.Adapter.MyDB.GetDBHelperByProviderString("PWMIS.DataProvider.Data.PostgreSQL,PWMIS.PostgreSQLClient",
                        $"server={dataConInfomation.DbServer};port={dataConInfomation.DbPort};User Id={dataConInfomation.DbUser};password={dataConInfomation.DbPwd};database={dataConInfomation.DbName};");
                // Any other DBMSType gives null, which leaves DefaultDb unset.
                default:
                    return null;
            }
        }

        /// <summary>
        /// 插入一个实体到数据库. 
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="model"></param>
        /// <returns></returns>
        public static bool Insert<T>(T model) where T : EntityBase, new()
        {
            // Each call builds a new EntityQuery bound to DefaultDb. Without DbInfo set, that
            // query is handed a null helper.
            EntityQuery<T> query = new EntityQuery<T>(DefaultDb);

            // Returns true only when exactly one row was affected; 0 or any other count gives
            // false. InsertOrUpdate in DbHelper<TDBModel> calls Update only when this throws, so a
            // false result is returned without that fallback.
            return query.Insert(model) == 1;
        }

        /// <summary>
        /// 插入一个实体到数据库. 
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="model"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public static bool Insert<T>(T model, AdoHelper db) where T : EntityBase, new()
        {
            // The db overloads use the given helper and never read DefaultDb or DbInfo.
            EntityQuery<T> query = new EntityQuery<T>(db);

            return query.Insert(model) == 1;
        }

        /// <summary>
        /// 执行OQL语句
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="oql"></param>
        /// <returns></returns>
        public static bool ExecuteOql<T>(OQL oql) where T : EntityBase, new()
        {
            EntityQuery<T> query = new EntityQuery<T>(DefaultDb);

            // A statement touching several rows still reports false. An OQL update matching 3 rows
            // returns 3, and 3 == 1 fails.
            return query.ExecuteOql(oql) == 1;
        }

        /// <summary>
        /// 执行OQL语句
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="oql"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public static bool ExecuteOql<T>(OQL oql, AdoHelper db) where T : EntityBase, new()
        {
            EntityQuery<T> query = new EntityQuery<T>(db);

            return query.ExecuteOql(oql) == 1;
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="model"></param>
        /// <returns></returns>
        public static bool Delete<T>(T model) where T : EntityBase, new()
        {
            EntityQuery<T> query = new EntityQuery<T>(DefaultDb);

            // The same exactly-one rule as Insert applies: a delete that matched nothing returns 0
            // and so false.
            return query.Delete(model) == 1;
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="model"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public static bool Delete<T>(T model, AdoHelper db) where T : EntityBase, new()
        {
            EntityQuery<T> query = new EntityQuery<T>(db);

            return query.Delete(model) == 1;
        }

        /// <summary>
        /// 更新
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="model"></param>
        /// <returns></returns>
        public static bool Update<T>(T model) where T : EntityBase, new()
        {
            EntityQuery<T> query = new EntityQuery<T>(DefaultDb);

            // An update that changed no row, count 0, reports false rather than throwing here.
            return query.Update(model) == 1;
        }

        /// <summary>
        /// 更新
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="model"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public static bool Update<T>(T model, AdoHelper db) where T : EntityBase, new()
        {
            EntityQuery<T> query = new EntityQuery<T>(db);

            return query.Update(model) == 1;
        }

        /// <summary>
        /// 数据查询
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static List<T> QueryList<T>() where T : EntityBase, new()
        {
            // Selects every row of T's table with no condition.
            return QueryList<T>(OQL.From<T>().Select().END);
        }

        /// <summary>
        /// 数据查询
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="whereFunc"></param>
        /// <returns></returns>
        public static List<T> QueryList<T>(Func<T, bool> whereFunc) where T : EntityBase, new()
        {
            // The predicate runs in memory after the whole table is loaded. With 10,000 rows and 5
            // matches, all 10,000 are still read from DefaultDb.
            return QueryList<T>().Where(whereFunc).ToList();
        }

        /// <summary>
        /// 数据查询
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="oql"></param>
        /// <returns></returns>
        public static List<T> QueryList<T>(OQL oql) where T : EntityBase, new()
        {
            EntityQuery<T> query = new EntityQuery<T>(DefaultDb);

            // Conditions written into the OQL are part of the query sent to the database, unlike
            // the Func overload, which filters afterwards.
            return query.GetList(oql);
        }

        /// <summary>
        /// 数据查询
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="oql"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public static List<T> QueryList<T>(OQL oql, AdoHelper db) where T : EntityBase, new()
        {
            EntityQuery<T> query = new EntityQuery<T>(db);

            return query.GetList(oql);
        }

        /// <summary>
        /// 数据查询
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="oql"></param>
        /// <returns></returns>
        public static List<T> QueryList<T>(GOQL<T> oql) where T : EntityBase, new()
        {
            // A typed GOQL query runs itself against the helper it is given, here DefaultDb.
            return oql.ToList(DefaultDb);
        }

        /// <summary>
        /// 数据查询
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="oql"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public static List<T> QueryList<T>(GOQL<T> oql, AdoHelper db) where T : EntityBase, new()
        {
            return oql.ToList(db);
        }

        /// <summary>
        /// 数据查询
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="oql"></param>
        /// <returns></returns>
        public static T QueryObject<T>(OQL oql) where T : EntityBase, new()
        {
            // GetObject returns a single entity for the OQL, using the same default connection as
            // QueryList.
            EntityQuery<T> query = new EntityQuery<T>(DefaultDb);

            return query.GetObject(oql);
        }

        /// <summary>
        /// 数据查询
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="oql"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public static T QueryObject<T>(OQL oql, AdoHelper db) where T : EntityBase, new()
        {
            EntityQuery<T> query = new EntityQuery<T>(db);

            return query.GetObject(oql);
        }

        /// <summary>
        /// 数据查询
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="oql"></param>
        /// <returns></returns>
        public static T QueryObject<T>(GOQL<T> oql) where T : EntityBase, new()
        {
            return oql.ToObject(DefaultDb);
        }

        /// <summary>
        /// 数据查询
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="oql"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public static T QueryObject<T>(GOQL<T> oql, AdoHelper db) where T : EntityBase, new()
        {
            return oql.ToObject(db);
        }

        /// <summary>
        /// 数据查询
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="reader"></param>
        /// <returns></returns>
        public static List<T> QueryList<T>(IDataReader reader) where T : EntityBase, new()
        {
            // Maps rows from a reader the caller already opened, so no AdoHelper or DbInfo is
            // involved.
            return EntityQuery<T>.QueryList(reader);
        }

        /// <summary>
        /// 数据查询
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="reader"></param>
        /// <param name="tableName"></param>
        /// <returns></returns>
        public static List<T> QueryList<T>(IDataReader reader, string tableName) where T : EntityBase, new()
        {
            return EntityQuery<T>.QueryList(reader, tableName);
        }

        /// <summary>
        /// 数据查询
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="reader"></param>
        /// <returns></returns>
        public static T QueryObject<T>(IDataReader reader) where T : EntityBase, new()
        {
            return EntityQuery<T>.QueryObject(reader);
        }

        /// <summary>
        /// 数据查询
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="oql"></param>
        /// <returns></returns>
        public static List<T> EntityContainerMap<T>(OQL oql) where T : EntityBase, new()
        {
            // EntityContainer runs the OQL, which may join several entity tables, and Map<T>
            // builds T instances from the result. ToList materializes them before the method
            // returns.
            EntityContainer container = new EntityContainer(oql, DefaultDb);

            return container.Map<T>().ToList();
        }

        /// <summary>
        /// 数据查询
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="oql"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public static List<T> EntityContainerMap<T>(OQL oql, AdoHelper db) where T : EntityBase, new()
        {
            EntityContainer container = new EntityContainer(oql, db);

            return container.Map<T>().ToList();
        }



        /// <summary>
        /// 插入多个实体到数据库
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="entityList"></param>
        /// <returns></returns>
        public static int Insert<T>(List<T> entityList) where T : EntityBase, new()
        {
            EntityQuery<T> query = new EntityQuery<T>(DefaultDb);

            // Returns the count EntityQuery reports for the list rather than a bool. A caller that
            // needs all-or-nothing compares it with entityList.Count.
            return query.Insert(entityList);
        }

        /// <summary>
        /// 插入多个实体到数据库
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="entityList"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public static int Insert<T>(List<T> entityList, AdoHelper db) where T : EntityBase, new()
        {
            EntityQuery<T> query = new EntityQuery<T>(db);

            return query.Insert(entityList);
        }

        /// <summary>
        /// 更新多个实体.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="entityList"></param>
        /// <returns></returns>
        public static int Update<T>(List<T> entityList) where T : EntityBase, new()
        {
            EntityQuery<T> query = new EntityQuery<T>(DefaultDb);

            return query.Update(entityList);
        }

        /// <summary>
        /// 更新多个实体.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="entityList"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public static int Update<T>(List<T> entityList, AdoHelper db) where T : EntityBase, new()
        {
            EntityQuery<T> query = new EntityQuery<T>(db);

            return query.Update(entityList);
        }

        /// <summary>
        /// 删除多个实体
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="entityList"></param>
        /// <returns></returns>
        public static int Delete<T>(List<T> entityList) where T : EntityBase, new()
        {
            EntityQuery<T> query = new EntityQuery<T>(DefaultDb);

            return query.Delete(entityList);
        }

        /// <summary>
        /// 删除多个实体
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="entityList"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public static int Delete<T>(List<T> entityList, AdoHelper db) where T : EntityBase, new()
        {
            EntityQuery<T> query = new EntityQuery<T>(db);

            return query.Delete(entityList);
        }

        /// <summary>
        /// 实体转圜json
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public static string EntityToJson(EntityBase entity)
        {
            return entity.ToJson();
        }

        /// <summary>
        /// 实体转圜json
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="formatting"></param>
        /// <param name="converters"></param>
        /// <returns></returns>
        public static string EntityToJson(EntityBase entity, Formatting formatting, params JsonConverter[] converters)
        {
            // Formatting and converters are passed to ToJson by name, unchanged.
            return entity.ToJson(formatting: formatting, converters: converters);
        }

        /// <summary>
        /// 反序列
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="json"></param>
        /// <returns></returns>
        public static T EntityFromJson<T>(string json) where T : EntityBase, new()
        {
            // The new() constraint allows creating an empty T. FromJson then fills that same
            // instance from the JSON text, and it is returned.
            T t = new T();
            t.FromJson(json);
            return t;
        }

        /// <summary>
        /// 反序列
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="json"></param>
        /// <param name="settings"></param>
        /// <returns></returns>
        public static T EntityFromJson<T>(string json, JsonLoadSettings settings) where T : EntityBase, new()
        {
            T t = new T();
            // The settings travel with the text into FromJson; as Newtonsoft JsonLoadSettings,
            // they control how the JSON is loaded before the entity is filled.
            t.FromJson(json, settings);
            return t;
        }

    }
}

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PWMIS.Core.Extensions;
using PWMIS.DataMap.Entity;
using PWMIS.DataProvider.Data;

namespace WelleNo.Utility.Db
{

    /// <summary>
    /// 泛型数据库操作助手 PWMIS框架 ORM映射
    /// </summary>
    public class DbHelper<TDBModel> : DbHelper where TDBModel : EntityBase, new()
    {
        #region Entity

        #region 增加

        /// <summary>
        /// 插入一个实体到数据库. 
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public virtual bool Insert(TDBModel model)
        {
            // Dispatches to the generic base method explicitly, so it doesn't resolve back to this
            // virtual overload.
            return Insert<TDBModel>(model);
        }
        /// <summary>
        /// 插入一个实体到数据库. 
        /// </summary>
        /// <param name="model"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public virtual bool Insert(TDBModel model, AdoHelper db)
        {
            return Insert<TDBModel>(model, db);
        }

        /// <summary>
        /// 插入或者更新实体
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public virtual bool InsertOrUpdate(TDBModel model)
        {
            // Any exception from Insert, not only a key conflict, falls through to Update. An
            // insert that fails for other reasons is therefore reported as the Update result, and
            // the original exception is lost.
            try
            {
                return Insert(model);
            }
            catch (Exception)
            {
               // If Update also fails, its exception propagates to the caller.
               return Update(model);
            }
        }

        /// <summary>
        /// 插入或者更新实体
        /// </summary>
        /// <param name="model"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public virtual bool InsertOrUpdate(TDBModel model, AdoHelper db)
        {
            try
            {
                return Insert(model,db);
            }
            catch (Exception)
            {
                return Update(model,db);
            }
        }

        #endregion

        #region 删除

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public virtual bool Delete(TDBModel model)
        {
            return Delete<TDBModel>(model);
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="model"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public virtual bool Delete(TDBModel model, AdoHelper db)
        {
            return Delete<TDBModel>(model, db);
        }

        #endregion

        #region 修改

        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public virtual bool Update(TDBModel model)
        {
            return Update<TDBModel>(model);
        }


        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="model"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public virtual bool Update(TDBModel model, AdoHelper db)
        {
            return Update<TDBModel>(model, db);
        }

        #endregion

        #region  查询

        /// <summary>
        /// 数据查询
        /// </summary>
        /// <returns></returns>
        public virtual IReadOnlyList<TDBModel> Query()
        {
            return QueryList<TDBModel>(OQL.From<TDBModel>().Select().END);
        }

        /// <summary>
        /// 数据查询
        /// </summary>
        /// <param name="db"></param>
        /// <returns></returns>
        public virtual IReadOnlyList<TDBModel> Query(AdoHelper db)
        {
            return QueryList<TDBModel>(OQL.From<TDBModel>().Select().END, db);
        }

        /// <summary>
        /// 数据查询
        /// </summary>
        /// <param name="whereFunc"></param>
        /// <returns></returns>
        public virtual IReadOnlyList<TDBModel> Query(Expression<Func<TDBModel, bool>> whereFunc)
        {
            // The expression is compiled and applied in memory. It is not translated to SQL, so
            // the whole table is read first.
            var func = whereFunc.Compile();
            return QueryList<TDBModel>().Where(func).ToList();
        }

        /// <summary>
        /// 数据查询
        /// </summary>
        /// <param name="whereFunc"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public virtual IReadOnlyList<TDBModel> Query(Expression<Func<TDBModel, bool>> whereFunc, AdoHelper db)
        {
            var func = whereFunc.Compile();
            // Same full-table load, but through the given helper instead of DefaultDb.
            return QueryList<TDBModel>(OQL.From<TDBModel>().Select().END, db).Where(func).ToList();
        }

        /// <summary>
        /// 数据查询
        /// </summary>
        /// <param name="oql"></param>
        /// <returns></returns>
        public virtual IReadOnlyList<TDBModel> Query(OQL oql)
        {
            return QueryList<TDBModel>(oql);
        }

        /// <summary>
        /// 数据查询
        /// </summary>
        /// <param name="oql"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public virtual IReadOnlyList<TDBModel> Query(OQL oql, AdoHelper db)
        {
            return QueryList<TDBModel>(oql, db);
        }

        /// <summary>
        /// 数据查询
        /// </summary>
        /// <param name="oql"></param>
        /// <returns></returns>
        public virtual IReadOnlyList<TDBModel> Query(GOQL<TDBModel> oql)
        {
            return QueryList<TDBModel>(oql);
        }

        /// <summary>
        /// 数据查询
        /// </summary>
        /// <param name="oql"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public virtual IReadOnlyList<TDBModel> Query(GOQL<TDBModel> oql, AdoHelper db)
        {
            return QueryList<TDBModel>(oql, db);
        }

        /// <summary>
        /// 多表关系查询
        /// </summary>
        /// <param name="oql"></param>
        /// <returns></returns>
        public virtual IReadOnlyList<TDBModel> EntityContainerMap(OQL oql)
        {
            return EntityContainerMap<TDBModel>(oql);
        }

        /// <summary>
        /// 多表关系查询
        /// </summary>
        /// <param name="oql"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public virtual IReadOnlyList<TDBModel> EntityContainerMap(OQL oql, AdoHelper db)
        {
            return EntityContainerMap<TDBModel>(oql, db);
        }

        #endregion

        #region 批量操作

        /// <summary>
        /// 插入多个实体到数据库
        /// </summary>
        /// <param name="entityList"></param>
        /// <returns></returns>
        public virtual int Insert(IEnumerable<TDBModel> entityList)
        {
            // A List is passed through as is. Any other sequence is enumerated once into a new
            // list. A null sequence throws ArgumentNullException from ToList.
            return Insert<TDBModel>(entityList as List<TDBModel> ?? entityList.ToList());
        }

        /// <summary>
        /// 插入多个实体到数据库
        /// </summary>
        /// <param name="entityList"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public virtual int Insert(IEnumerable<TDBModel> entityList, AdoHelper db)
        {
            return Insert<TDBModel>(entityList as List<TDBModel> ?? entityList.ToList(), db);
        }


        /// <summary>
        /// 更新多个实体.
        /// </summary>
        /// <param name="entityList"></param>
        /// <returns></returns>
        public virtual int Update(IEnumerable<TDBModel> entityList)
        {
            return Update<TDBModel>(entityList as List<TDBModel> ?? entityList.ToList());
        }

        /// <summary>
        /// 更新多个实体.
        /// </summary>
        /// <param name="entityList"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public virtual int Update(IEnumerable<TDBModel> entityList, AdoHelper db)
        {
            return Update<TDBModel>(entityList as List<TDBModel> ?? entityList.ToList(), db);
        }

        /// <summary>
        /// 删除多个实体
        /// </summary>
        /// <param name="entityList"></param>
        /// <returns></returns>
        public virtual int Delete(IEnumerable<TDBModel> entityList)
        {
            return Delete<TDBModel>(entityList as List<TDBModel> ?? entityList.ToList());
        }

        /// <summary>
        /// 删除多个实体
        /// </summary>
        /// <param name="entityList"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public virtual int Delete(IEnumerable<TDBModel> entityList, AdoHelper db)
        {
            return Delete<TDBModel>(entityList as List<TDBModel> ?? entityList.ToList(), db);
        }


        #endregion

        #region Json

        /// <summary>
        /// 实体转关联json
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public virtual string EntityToJson(TDBModel entity)
        {
            // This virtual instance overload sits beside the static base overload. With a TDBModel
            // argument, calls on an instance resolve here.
            return entity.ToJson();
        }

        /// <summary>
        /// 实体转圜json
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="formatting"></param>
        /// <param name="converters"></param>
        /// <returns></returns>
        public static string EntityToJson(TDBModel entity, Formatting formatting, params JsonConverter[] converters)
        {
            // Static, so it cannot be overridden like the other members of this class.
            return entity.ToJson(formatting: formatting, converters: converters);
        }

        /// <summary>
        /// 反序列
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        public static TDBModel EntityFromJson(string json)
        {
            return EntityFromJson<TDBModel>(json);
        }

        /// <summary>
        /// 反序列
        /// </summary>
        /// <param name="json"></param>
        /// <param name="settings"></param>
        /// <returns></returns>
        public static TDBModel EntityFromJson(string json, JsonLoadSettings settings)
        {
            return EntityFromJson<TDBModel>(json, settings);
        }

        #endregion

        #endregion
    }
}

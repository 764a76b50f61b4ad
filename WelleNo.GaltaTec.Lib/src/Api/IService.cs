using PWMIS.DataMap.Entity;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace WelleNo.GaltaTec.Lib.Api
{
    /// <summary>
    /// 基本操作服务
    /// <para>用于增删改查等操作</para>
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public interface IService<T> where T : EntityBase
    {
        /// <summary>
        /// 获取对应的表
        /// </summary>
        IDatabaseTable<T> Table { get; }
        /// <summary>
        /// 条件获取
        /// </summary>
        /// <param name="matchFunc"></param>
        /// <returns></returns>
        IReadOnlyList<T> Get(Expression<Func<T, bool>> matchFunc);
        /// <summary>
        /// 全部获取
        /// </summary>
        /// <returns></returns>
        IReadOnlyList<T> GetAll();
        /// <summary>
        /// 添加
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        bool Add(T item);
        /// <summary>
        /// 批量添加
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        int Add(IEnumerable<T> item);
        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        bool Update(T item);
        /// <summary>
        /// 批量更新
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        int Update(IEnumerable<T> item);
        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        bool Delete(T item);
        /// <summary>
        /// 批量删除
        /// </summary>
        /// <param name="item"></param>
     /// <returns></returns>
        int Delete(IEnumerable<T> item);
    }
}

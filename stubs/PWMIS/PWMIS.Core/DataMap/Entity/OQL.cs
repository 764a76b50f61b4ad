// Stand-in for PWMIS.DataMap.Entity.OQL of the PWMIS (PDF.NET SOD) ORM: an object query over one
// entity (select or delete, where, order, count, paging) turned into parameterised SQL for the
// database it runs on. Fields are named by reading the entity's properties while it is built.
using System;
using System.Collections.Generic;
using System.Linq;
using PWMIS.DataProvider.Data;

namespace PWMIS.DataMap.Entity
{
    /// <summary>
    /// 实体对象查询表达式
    /// </summary>
    public class OQL : IDisposable
    {
        private readonly List<string> fieldStack = new List<string>();
        private readonly List<string> orderBy = new List<string>();
        private string countField;
        private string countAlias;
        private OQLCompare condition;
        private bool isDelete;

        internal EntityBase Entity { get; }

        internal int PageSize { get; private set; }

        internal int PageNumber { get; private set; }

        /// <summary>
        /// 分页时调用方已知的记录总数
        /// </summary>
        public int PageWithAllRecordCount { get; set; }

        public OQL(EntityBase entity)
        {
            Entity = entity;
            entity.Bind(this);
        }

        public static OQL From(EntityBase entity)
        {
            return new OQL(entity);
        }

        public static GOQL<T> From<T>() where T : EntityBase, new()
        {
            return new GOQL<T>(new OQL(new T()));
        }

        public OQL END => this;

        /// <summary>
        /// 选取实体的全部字段
        /// </summary>
        public OQL Select()
        {
            return this;
        }

        public OQL Delete()
        {
            isDelete = true;
            return this;
        }

        public OQL Where(OQLCompare cmp)
        {
            condition = cmp;
            return this;
        }

        public OQL Where(OQLCompareFunc cmpFunc)
        {
            return Where(cmpFunc(new OQLCompare(this)));
        }

        public OQL Where<T>(OQLCompareFunc<T> cmpFunc) where T : EntityBase
        {
            return Where(cmpFunc(new OQLCompare(this), (T)Entity));
        }

        /// <summary>
        /// 以实体上这些字段的当前值作相等条件
        /// </summary>
        public OQL Where(params object[] fields)
        {
            var names = TakeFields(fields.Length);
            OQLCompare result = null;
            foreach (var name in names)
                result &= OQLCompare.ForField(this, name, OQLCompare.CompareType.Equal, Entity.GetValue(name));
            return Where(result);
        }

        public OQL OrderBy(object field, string orderType = "ASC")
        {
            orderBy.Add(TakeField() + (string.Equals(orderType?.Trim(), "DESC", StringComparison.OrdinalIgnoreCase) ? " DESC" : " ASC"));
            return this;
        }

        /// <summary>
        /// 统计字段，结果写回别名（为空时为该字段）
        /// </summary>
        public OQL Count(object field, string asFieldName)
        {
            countField = TakeField();
            countAlias = string.IsNullOrWhiteSpace(asFieldName) ? countField : asFieldName.Trim();
            return this;
        }

        /// <summary>
        /// 分页：每页记录数与页码（从1开始）
        /// </summary>
        public void Limit(int pageSize, int pageNumber)
        {
            PageSize = pageSize;
            PageNumber = pageNumber < 1 ? 1 : pageNumber;
        }

        public void Dispose()
        {
            Entity.Unbind(this);
        }

        internal void PushField(string name)
        {
            fieldStack.Add(name);
            if (fieldStack.Count > 32)
                fieldStack.RemoveAt(0);
        }

        /// <summary>
        /// 取最近读取的实体字段，并清空记录
        /// </summary>
        internal string TakeField()
        {
            return TakeFields(1)[0];
        }

        private List<string> TakeFields(int count)
        {
            if (fieldStack.Count < count)
                throw new InvalidOperationException("OQL 没有取得实体字段：请在构造条件时读取查询实体的属性");
            var names = fieldStack.Skip(fieldStack.Count - count).ToList();
            fieldStack.Clear();
            return names;
        }

        /// <summary>
        /// 生成本查询在指定数据库上的 SQL 与参数；skipInReader 为数据库不支持分页语句时读取需跳过的行数
        /// </summary>
        internal string ToSql(CommonDB db, List<KeyValuePair<string, object>> parameters, out int skipInReader, out int takeInReader)
        {
            skipInReader = 0;
            takeInReader = -1;
            Func<string, string> column = f => db.QuoteName(Entity.ColumnOf(f));
            string sql = isDelete
                ? "DELETE FROM " + db.TableName(Entity)
                : "SELECT " + (countField == null ? "*" : "COUNT(" + column(countField) + ") AS " + db.QuoteName(countAlias)) + " FROM " + db.TableName(Entity);
            if (!ReferenceEquals(condition, null))
                sql += " WHERE " + condition.ToSql(v => db.AddParameter(parameters, v), column);
            if (isDelete)
                return sql;
            if (orderBy.Count > 0)
                sql += " ORDER BY " + string.Join(", ", orderBy.Select(o => column(o.Substring(0, o.LastIndexOf(' '))) + o.Substring(o.LastIndexOf(' '))));
            if (PageSize > 0)
            {
                var skip = (PageNumber - 1) * PageSize;
                var paged = db.PageSql(sql, orderBy.Count > 0, skip, PageSize);
                if (paged != null)
                    return paged;
                skipInReader = skip;
                takeInReader = PageSize;
            }
            return sql;
        }
    }
}

// Stand-in for PWMIS.DataMap.Entity.OQLCompare of the PWMIS (PDF.NET SOD) ORM: a condition tree over
// the fields of an OQL's entity, rendered as a parameterised WHERE clause.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace PWMIS.DataMap.Entity
{
    /// <summary>
    /// 实体对象条件比较类
    /// </summary>
    public class OQLCompare
    {
        public enum CompareType
        {
            Equal,
            NotEqual,
            Greater,
            NoSmaller,
            Less,
            NoGreater,
            Like,
            IS,
            IsNot,
            IN
        }

        private readonly OQL oql;
        private string field;
        private string sqlFunction;
        private CompareType type;
        private object value;
        private bool isLeaf;
        private OQLCompare left;
        private OQLCompare right;
        private string logic;

        public OQLCompare(OQL oql)
        {
            this.oql = oql;
        }

        /// <summary>
        /// 取得刚读取的实体属性对应的字段，用于后续的比较运算符
        /// </summary>
        public OQLCompare Property(object field)
        {
            return new OQLCompare(oql) { field = oql.TakeField() };
        }

        public OQLCompare Comparer<T>(T field, CompareType type, T value)
        {
            return Leaf(oql, oql.TakeField(), type, value, null);
        }

        public OQLCompare Comparer<T>(T field, CompareType type, T[] values)
        {
            return Leaf(oql, oql.TakeField(), type, values, null);
        }

        /// <summary>
        /// 对字段先套用 SQL 函数（如 "length({0})"）再比较
        /// </summary>
        public OQLCompare ComparerSqlFunction<T>(T field, CompareType type, T value, string sqlFunctionFormat)
        {
            return Leaf(oql, oql.TakeField(), type, value, sqlFunctionFormat);
        }

        internal static OQLCompare ForField(OQL oql, string field, CompareType type, object value)
        {
            return Leaf(oql, field, type, value, null);
        }

        private static OQLCompare Leaf(OQL oql, string field, CompareType type, object value, string sqlFunction)
        {
            return new OQLCompare(oql) { field = field, type = type, value = value, sqlFunction = sqlFunction, isLeaf = true };
        }

        private static OQLCompare Join(OQLCompare a, OQLCompare b, string logic)
        {
            if (ReferenceEquals(a, null)) return b;
            if (ReferenceEquals(b, null)) return a;
            return new OQLCompare(a.oql) { left = a, right = b, logic = logic };
        }

        public static OQLCompare operator &(OQLCompare a, OQLCompare b) => Join(a, b, "AND");
        public static OQLCompare operator |(OQLCompare a, OQLCompare b) => Join(a, b, "OR");
        public static OQLCompare operator ==(OQLCompare c, object v) => Leaf(c.oql, c.field, CompareType.Equal, v, null);
        public static OQLCompare operator !=(OQLCompare c, object v) => Leaf(c.oql, c.field, CompareType.NotEqual, v, null);
        public static OQLCompare operator >(OQLCompare c, object v) => Leaf(c.oql, c.field, CompareType.Greater, v, null);
        public static OQLCompare operator >=(OQLCompare c, object v) => Leaf(c.oql, c.field, CompareType.NoSmaller, v, null);
        public static OQLCompare operator <(OQLCompare c, object v) => Leaf(c.oql, c.field, CompareType.Less, v, null);
        public static OQLCompare operator <=(OQLCompare c, object v) => Leaf(c.oql, c.field, CompareType.NoGreater, v, null);

        /// <summary>
        /// 生成条件 SQL；addParam 登记参数值并返回参数名，column 给出引用后的列名
        /// </summary>
        internal string ToSql(Func<object, string> addParam, Func<string, string> column)
        {
            if (!isLeaf)
            {
                if (ReferenceEquals(left, null))
                    throw new InvalidOperationException("OQLCompare 没有比较条件");
                return "(" + left.ToSql(addParam, column) + " " + logic + " " + right.ToSql(addParam, column) + ")";
            }
            var col = column(field);
            if (sqlFunction != null)
                col = string.Format(sqlFunction, col);
            if (value == null || value is DBNull)
            {
                switch (type)
                {
                    case CompareType.Equal:
                    case CompareType.IS:
                        return col + " IS NULL";
                    case CompareType.NotEqual:
                    case CompareType.IsNot:
                        return col + " IS NOT NULL";
                }
            }
            switch (type)
            {
                case CompareType.IN:
                    var items = value is IEnumerable e && !(value is string) ? e.Cast<object>().ToList() : new List<object> { value };
                    return items.Count == 0 ? "1=0" : col + " IN (" + string.Join(",", items.Select(addParam)) + ")";
                case CompareType.NotEqual:
                case CompareType.IsNot:
                    return col + " <> " + addParam(value);
                case CompareType.Greater:
                    return col + " > " + addParam(value);
                case CompareType.NoSmaller:
                    return col + " >= " + addParam(value);
                case CompareType.Less:
                    return col + " < " + addParam(value);
                case CompareType.NoGreater:
                    return col + " <= " + addParam(value);
                case CompareType.Like:
                    return col + " LIKE " + addParam(value);
                default:
                    return col + " = " + addParam(value);
            }
        }
    }
}

/*
 * Provides generic data access for entity type T on top of the static DbHelper. Both Add overloads
 * catch any exception, log it through the ILogger<T> plugin and return false or 0, while Delete
 * and Update let exceptions reach the caller. GetAll loads the whole table with an OQL select, and
 * Get filters that list in memory. The private static helpers turn a predicate lambda into an OQL
 * condition. The entry point hands the lambda body to a recursive walker, which sends method calls
 * to a string-based handler and maps binary operators through the comparer-text helpers.
 */
using PWMIS.DataMap.Entity;
using WelleNo.Plugin;
using WelleNo.Plugin.Extension;
using WelleNo.GaltaTec.Lib.Api;
using WelleNo.Utility.Db;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using WelleNo.GaltaTec.Lib.Aop;

namespace WelleNo.GaltaTec.Lib.Services
{
    [SystemLog]
    public class ServiceBase<T> : IService<T> where T : EntityBase, new()
    {
        /// <summary>
        /// Resolved from the plugin provider each time a service instance is created.
        /// </summary>
        public IDatabaseTable<T> Table { get; } = AppHost.Current.PluginProvider.Get<IDatabaseTable<T>>();

        public virtual bool Add(T item)
        {
            try
            {
                // Returns DbHelper.Insert's result; on failure the error is logged and false is
                // returned instead of throwing.
                return DbHelper.Insert(item);
            }
            catch (Exception e)
            {
                AppHost.Current.PluginProvider.Get<ILogger<T>>().Error(e);
            }

            return false;
        }

        public virtual int Add(IEnumerable<T> item)
        {
            try
            {
                // The sequence is materialized once with ToList before the batch insert; any
                // exception yields 0 after logging.
                return DbHelper.Insert(item.ToList());
            }
            catch (Exception e)
            {
                AppHost.Current.PluginProvider.Get<ILogger<T>>().Error(e);
            }

            return 0;
        }

        /// <summary>
        /// Unlike Add, exceptions from DbHelper propagate here and in both Update overloads.
        /// </summary>
        public virtual int Delete(IEnumerable<T> item)
        {
            return DbHelper.Delete(item.ToList());
        }

        public virtual bool Delete(T item)
        {
            return DbHelper.Delete(item);
        }

        /// <summary>
        /// Compiles the predicate and runs it over GetAll, so every row is loaded before filtering;
        /// a null predicate throws ArgumentNullException.
        /// </summary>
        public virtual IReadOnlyList<T> Get(Expression<Func<T, bool>> matchFunc)
        {
            if (matchFunc == null) throw new ArgumentNullException(nameof(matchFunc));
            var func = matchFunc.Compile();
            return GetAll().Where(func).ToList();
        }

        public virtual IReadOnlyList<T> GetAll()
        {
            // A fresh T serves as the OQL entity for a select of all columns with no condition.
            return DbHelper.QueryList<T>(OQL.From(new T()).Select().END);
        }

        public virtual bool Update(T item)
        {
            return DbHelper.Update(item);
        }

        public virtual int Update(IEnumerable<T> item)
        {
            return DbHelper.Update(item.ToList());
        }

        /// <summary>
        /// Lazily matches from an opening parenthesis to the first closing one; for example, it
        /// finds ("ab") in StartsWith("ab"), which separates a method name from its argument text.
        /// </summary>
        static Regex methodArgsRegex = new Regex(@"[(][\s\S]*?[)]");

        /// <summary>
        /// Returns a select-where OQL for the lambda, or null when no condition can be built or any
        /// exception is thrown while building it.
        /// </summary>
        private static OQL CreateOqlFromLambdaExpression<TEntity>(Expression<Func<TEntity, bool>> exp)
            where TEntity : EntityBase, new()
        {
            try
            {
                var entity = new TEntity();
                OQL query = new OQL(entity);

                var compare = CreateOqlFromExpression(exp.Body, query, entity);
                if (!object.Equals(compare, null))
                {
                    return query.Select().Where(compare).END;
                }
            }
            catch (Exception)
            {
            }

            return null;
        }

        /// <summary>
        /// Handles three shapes: a comparison whose left side is a member of the parameter, a
        /// nested binary node combined with &amp; or |, and a method call. Anything else returns
        /// null.
        /// </summary>
        private static OQLCompare CreateOqlFromExpression(Expression body, OQL parent, object entity)
        {
            var expressionBody = body as BinaryExpression;
            if (expressionBody != null)
            {
                var leftExpression = expressionBody.Left as MemberExpression;
                if (!Equals(leftExpression, null))
                {
                    // The member's text is split on dots, so p.Age gives [p, Age] and index 1 is
                    // the column name; p.Name.Length gives three parts.
                    string exp = leftExpression.ToString();
                    string[] expFileds = exp.Split('.');
                    string filedName = expFileds[1];
                    object value = null;

                    ConstantExpression constantExpression = expressionBody.Right as ConstantExpression;
                    if (Equals(constantExpression, null))
                    {
                        // A non-constant right side is read as a captured variable. It is either a
                        // closure field holding the value directly, or, one level deeper, a
                        // property or field of a captured object, such as x.Age where x is
                        // captured.
                        var rightMemberExpression = expressionBody.Right as MemberExpression;
                        constantExpression = rightMemberExpression.Expression as ConstantExpression;

                        if (!Equals(constantExpression, null))
                        {
                            value = constantExpression.Value.GetType().GetField(rightMemberExpression.Member
                                .Name).GetValue(constantExpression.Value);
                        }
                        else
                        {
                            var mm = rightMemberExpression.Expression as MemberExpression;
                            if (!Equals(mm, null))
                            {
                                constantExpression = mm.Expression as ConstantExpression;
                                if (!Equals(constantExpression, null))
                                {
                                    value = mm.Member.MemberType == System.Reflection.MemberTypes.Property
                                        ? constantExpression.Value.GetType().GetProperty(mm.Member.Name)
                                            .GetValue(constantExpression.Value)
                                        : constantExpression.Value.GetType().GetField(mm.Member.Name)
                                            .GetValue(constantExpression.Value);

                                    // This second step reads the outer member from the captured
                                    // object obtained just above.
                                    value = rightMemberExpression.Member.MemberType == System.Reflection.MemberTypes.Property ? value.GetType().GetProperty(rightMemberExpression.Member
                                            .Name)
                                        .GetValue(value) : value.GetType().GetField(rightMemberExpression.Member
                                        .Name).GetValue(value);
                                }
                            }
                        }
                    }
                    else
                    {
                        if (!Equals(constantExpression, null))
                        {
                            value = constantExpression.Value;
                        }
                    }


                    // Two parts compare the column directly, and a third part of Length compares
                    // length(column) through a SQL function. Any other shape falls through to
                    // null.
                    if (expFileds.Length == 2)
                    {
                        // The property value read from the query's entity is passed as the field
                        // operand.
                        return new OQLCompare(parent).Comparer(
                            entity.GetType().GetProperty(filedName).GetValue(entity),
                            GetCompareTypeFromBinaryExpression(expressionBody, value), value);
                    }
                    else if (expFileds.Length > 2 && expFileds[2] == "Length")
                    {
                        return new OQLCompare(parent).ComparerSqlFunction(
                            entity.GetType().GetProperty(filedName).GetValue(entity),
                            GetCompareTypeFromBinaryExpression(expressionBody, value), value, "length({0})");
                    }
                }
                else
                {
                    if (Equals(expressionBody, null)) return null;
                    // Both sides are converted recursively. And and AndAlso combine with &, OrElse
                    // combines with |, and any other operator or an unconvertible side yields
                    // null.
                    var left = CreateOqlFromExpression(expressionBody.Left, parent, entity);
                    var right = CreateOqlFromExpression(expressionBody.Right, parent, entity);

                    if (!Equals(left, null) && !Equals(right, null))
                    {
                        switch (expressionBody.NodeType)
                        {
                            case ExpressionType.And:
                                return left & right;
                            case ExpressionType.AndAlso:
                                return left & right;
                            case ExpressionType.OrElse:
                                return left | right;
                            default:
                                break;
                        }
                    }
                }
            }
            else
            {
                var methodCallExpression = body as MethodCallExpression;
                if (methodCallExpression != null) return CreateOQLCompareFromMethodCallExpression(methodCallExpression, parent, entity);
            }

            return null;
        }

        private static OQLCompare CreateOQLCompareFromMethodCallExpression(
            MethodCallExpression methodCallExpression, OQL parent, object entity)
        {
            // The call text is split on dots, so p.Name.StartsWith("ab") gives three parts. Any
            // other count, such as an argument containing a dot, ends in the InvalidCastException
            // below.
            string[] expFileds = methodCallExpression.ToString().Split('.');
            if (expFileds.Length == 3)
            {
                string filedName = expFileds[1];
                string method = methodArgsRegex.Replace(expFileds.Last(), "");
                // The argument is the regex match with its parentheses and quotes removed, so
                // ("ab") becomes ab. A comma signals several arguments and is rejected.
                string val = methodArgsRegex.Match(expFileds.Last()).Value.Substring(1).Replace(")", "")
                    .Replace("\"", "");

                if (val.Contains(","))
                    throw new InvalidCastException(
                        $@"暂不支持的方法多个形参表达式：{methodCallExpression}");

                switch (method)
                {
                    // StartsWith, EndsWith and Contains become LIKE patterns; for example, ab
                    // gives ab%, %ab and %ab%. Equals compares the raw text.
                    case "StartsWith":
                        return new OQLCompare(parent).Comparer(entity.GetType().GetProperty(filedName)
                            .GetValue(entity), OQLCompare.CompareType.Like, val + "%");
                    case "EndsWith":
                        return new OQLCompare(parent).Comparer(entity.GetType().GetProperty(filedName)
                            .GetValue(entity), OQLCompare.CompareType.Like, "%" + val);
                    case "Contains":
                        return new OQLCompare(parent).Comparer(entity.GetType().GetProperty(filedName)
                            .GetValue(entity), OQLCompare.CompareType.Like, "%" + val + "%");
                    case "Equals":
                        return new OQLCompare(parent).Comparer(entity.GetType().GetProperty(filedName)
                            .GetValue(entity), OQLCompare.CompareType.Equal, val);
                }
            }

            throw new InvalidCastException(
                $@"暂不支持的表达式：{methodCallExpression}");
        }

        /// <summary>
        /// Returns the text between the first and last space. For example, (p.Age &gt; 5) has
        /// spaces at positions 6 and 8, giving &gt;. A right operand whose text contains spaces
        /// widens this slice.
        /// </summary>
        private static string GetComparerString(string exp)
        {
            int BlankIndex = exp.IndexOf(' ');
            int BlankLastIndex = exp.LastIndexOf(' ');
            exp = exp.Substring(BlankIndex + 1, BlankLastIndex - BlankIndex - 1);
            return exp;
        }

        /// <summary>
        /// Maps the operator text to an OQL compare type. == and != against null become IS and
        /// IsNot, and unrecognized text, including widened slices, defaults to Equal.
        /// </summary>
        private static OQLCompare.CompareType GetCompareTypeFromBinaryExpression(BinaryExpression expression,
            object value)
        {
            string exp = expression.ToString();
            switch (GetComparerString(exp))
            {
                case "==":
                    return value == null
                        ? OQLCompare.CompareType.IS
                        : OQLCompare.CompareType.Equal;
                case ">":
                    return OQLCompare.CompareType.Greater;
                case ">=":
                    return OQLCompare.CompareType.NoSmaller;
                case "<":
                    return OQLCompare.CompareType.Less;
                case "<=":
                    return OQLCompare.CompareType.NoGreater;
                case "!=":
                    return value == null ? OQLCompare.CompareType.IsNot : OQLCompare.CompareType.NotEqual;

                default:
                    return OQLCompare.CompareType.Equal;
            }
        }
    }
}

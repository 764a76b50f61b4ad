/*
 * Represents the table behind an entity type and compares tables by their live column structure.
 * Connection settings are copied from DbHelper.DbInfo when the object is built. Reading columns
 * and adding a column are delegated to the injected ITableStructureProvider whose DbType matches
 * that connection. Two tables are equal when their names match and their column-to-type maps hold
 * the same pairs. Every equality check and hash queries the database. Calls made through dynamic
 * are routed by TryInvokeMember, which also reaches Except.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelleNo.GaltaTec.Lib.Api;
using WelleNo.GaltaTec.Lib.Extensions;
using WelleNo.Utility.Db;
using PWMIS.Common;
using PWMIS.DataMap.Entity;
using PWMIS.DataProvider.Data;
using System.Dynamic;
using System.Reflection;

namespace WelleNo.GaltaTec.Lib.Services
{
    internal class DatabaseTable<TDBModel> : DynamicObject, IDatabaseTable<TDBModel> where TDBModel : EntityBase
    {
        /// <inheritdoc/>
        public string Name => Activator.CreateInstance<TDBModel>().GetTableName();

        private readonly DbConnectInfo connectInfo;

        private readonly IEnumerable<ITableStructureProvider> tableStructureProviders;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="tableStructureProviders">注入的表结构服务集合</param>
        public DatabaseTable(IEnumerable<ITableStructureProvider> tableStructureProviders)
        {
            this.tableStructureProviders = tableStructureProviders;
            // Copied into a separate DbConnectInfo at construction, so replacing DbHelper.DbInfo
            // later does not affect this instance.
            this.connectInfo = new DbConnectInfo
            {
                DbName = DbHelper.DbInfo.DbName,
                DbPath = DbHelper.DbInfo.DbPath,
                DbPort = DbHelper.DbInfo.DbPort,
                DbPwd = DbHelper.DbInfo.DbPwd,
                DbServer = DbHelper.DbInfo.DbServer,
                DbSid = DbHelper.DbInfo.DbSid,
                DbType = DbHelper.DbInfo.DbType,
                DbUser = DbHelper.DbInfo.DbUser
            };
        }

        /// <inheritdoc/>
        public bool Exists()
        {
            try
            {
                // Any exception, such as a missing table or a failed connection, makes Exists
                // return false. The count result itself is discarded.
                DbHelper.GetAdoHelper(this.connectInfo).ExecuteNonQuery($"select count(*) from {this.Name}");
                return true;
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <inheritdoc/>
        public IReadOnlyDictionary<string, string> GetStructures()
        {
            // The first provider with a matching DbType wins. If there is none, the call throws.
            var provider = this.tableStructureProviders.FirstOrDefault(p=>p.DbType == this.connectInfo.DbType);
            if (provider == null)
            {
                throw new InvalidOperationException($"未找到{this.connectInfo.DbType}的表结构解析器");
            }
            return provider.GetStructures(this.connectInfo, this.Name);
        }

        public override bool Equals(object obj)
        {
            // A non-table argument becomes null through the `as` cast, and Equals(this, null)
            // returns false.
            return this.Equals(this, obj as IDatabaseTable<TDBModel>);
        }

        //重写，防止编译器警告
        public override int GetHashCode()
        {
            return this.GetHashCode(this);
        }

        /// <inheritdoc/>
        public bool Equals(IDatabaseTable<TDBModel> x, IDatabaseTable<TDBModel> y)
        {
            // Checks run from cheapest to costliest: nulls, then names, then column counts, then
            // each pair. {A:NUMBER, B:VARCHAR(10)} against {A:NUMBER, B:VARCHAR(20)} fails at B.
            if (x == null && y == null)
            {
                return true;
            }
            if (x == null || y == null)
            {
                return false;
            }
            if (x.Name != y.Name)
            {
                return false;
            }
            var xStructures = x.GetStructures();
            var yStructures = y.GetStructures();
            if (xStructures.Count != yStructures.Count)
            {
                return false;
            }
            foreach (var item in xStructures)
            {
                if (!yStructures.TryGetValue(item.Key, out var ytype) || ytype != item.Value)
                {
                    return false;
                }
            }
            return true;
        }

        /// <inheritdoc/>
        public int GetHashCode(IDatabaseTable<TDBModel> obj)
        {
            // Concatenates name and type in the dictionary's enumeration order, so a stable order
            // is needed for a stable hash. An empty structure makes the seedless Aggregate throw
            // InvalidOperationException.
            return obj.GetStructures().Select(kv=>kv.Key+kv.Value).Aggregate((x,y)=>x+y).GetHashCode();
        }

    /// <inheritdoc/>
    public override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
        {
            // Dynamic calls on public members are served by reflection. For a field or property,
            // the first argument is assigned and also returned as the result. For a method, the
            // call is invoked with all arguments.
            var m = this.GetType().GetMember(binder.Name)?.FirstOrDefault();
            if (m != null)
            {
                switch (m.MemberType)
                {
                    case MemberTypes.Field:
                        result = args.FirstOrDefault();
                        this.GetType().GetField(binder.Name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).SetValue(this, result);
                        return true;
                    case MemberTypes.Property:
                        result = args.FirstOrDefault();
                        this.GetType().GetProperty(binder.Name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).SetValue(this, result);
                        return true;
                    case MemberTypes.Method:
                        result = this.GetType().GetMethod(binder.Name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).Invoke(this, args);
                        return true;
                    default:
                        break;
                }
            }
            else
            {
                // Extension methods are invisible to dynamic binding, so Except is routed here by
                // name.
                if (binder.Name == "Except")
                {
                    result = this.Except(args.FirstOrDefault() as IDatabaseTable<TDBModel>);
                    return true;
                }
            }
            // The base returns false, which makes the dynamic call fail with a binder exception.
            return base.TryInvokeMember(binder, args, out result);
        }

        /// <summary>
        /// 为该数据表增加字段
        /// </summary>
        /// <param name="columnName"></param>
        /// <param name="columnType"></param>
        /// <returns></returns>
        public bool AddColumn(string columnName, string columnType)
        {
            // Uses the same provider lookup as GetStructures, with the same exception when no
            // provider matches.
            var provider = this.tableStructureProviders.FirstOrDefault(p => p.DbType == this.connectInfo.DbType);
            if (provider == null)
            {
                throw new InvalidOperationException($"未找到{this.connectInfo.DbType}的表结构解析器");
            }
            return provider.AddColumn(this.connectInfo, this.Name, columnName, columnType);
        }

        /// <summary>
        /// Both operators call the instance Equals on x, so a null left operand throws. Each
        /// comparison reads both structures from the database.
        /// </summary>
        public static bool operator ==(DatabaseTable<TDBModel> x, DatabaseTable<TDBModel> y)
        {
            return x.Equals(y);
        }

        public static bool operator !=(DatabaseTable<TDBModel> x, DatabaseTable<TDBModel> y)
        {
            return !x.Equals(y);
        }
    }
}

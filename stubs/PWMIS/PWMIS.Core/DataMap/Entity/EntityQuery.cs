// Stand-in for PWMIS.DataMap.Entity.EntityQuery<T> of the PWMIS (PDF.NET SOD) ORM: inserts, updates
// and deletes entities by primary key, runs OQL, and reads rows into entities.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using PWMIS.DataProvider.Data;

namespace PWMIS.DataMap.Entity
{
    /// <summary>
    /// 实体查询与操作
    /// </summary>
    public class EntityQuery<T> where T : EntityBase, new()
    {
        private readonly AdoHelper db;

        public EntityQuery(AdoHelper db)
        {
            this.db = db ?? throw new ArgumentNullException(nameof(db), "没有可用的数据库访问对象");
        }

        /// <summary>
        /// 插入实体已设置的字段，返回受影响的行数
        /// </summary>
        public int Insert(T entity)
        {
            // Unlike the library's Insert, this stub never writes a database-generated identity
            // value back into the inserted entity.
            return Run(new[] { entity }, BuildInsert);
        }

        public int Insert(List<T> entityList)
        {
            return Run(entityList, BuildInsert);
        }

        /// <summary>
        /// 按主键更新实体已设置的其它字段，返回受影响的行数
        /// </summary>
        public int Update(T entity)
        {
            return Run(new[] { entity }, BuildUpdate);
        }

        public int Update(List<T> entityList)
        {
            return Run(entityList, BuildUpdate);
        }

        /// <summary>
        /// 按主键删除实体，返回受影响的行数
        /// </summary>
        public int Delete(T entity)
        {
            return Run(new[] { entity }, BuildDelete);
        }

        public int Delete(List<T> entityList)
        {
            return Run(entityList, BuildDelete);
        }

        public List<T> GetList(OQL oql)
        {
            var parameters = new List<KeyValuePair<string, object>>();
            var sql = oql.ToSql(db, parameters, out var skip, out var take);
            return Read(db.ExecuteReader(sql, parameters), oql.Entity.TableName, skip, take);
        }

        public T GetObject(OQL oql)
        {
            return GetList(oql).FirstOrDefault();
        }

        /// <summary>
        /// 执行 OQL（如删除），返回受影响的行数
        /// </summary>
        public int ExecuteOql(OQL oql)
        {
            var parameters = new List<KeyValuePair<string, object>>();
            return db.ExecuteNonQuery(oql.ToSql(db, parameters, out _, out _), parameters);
        }

        public static List<T> QueryList(IDataReader reader)
        {
            return Read(reader, null, 0, -1);
        }

        public static List<T> QueryList(IDataReader reader, string tableName)
        {
            return Read(reader, tableName, 0, -1);
        }

        public static T QueryObject(IDataReader reader)
        {
            return Read(reader, null, 0, 1).FirstOrDefault();
        }

        private static List<T> Read(IDataReader reader, string tableName, int skip, int take)
        {
            var list = new List<T>();
            using (reader)
            {
                var prototype = new T();
                var columns = Enumerable.Range(0, reader.FieldCount).Select(i => prototype.ColumnOf(reader.GetName(i))).ToArray();
                while ((take < 0 || list.Count < take) && reader.Read())
                {
                    if (skip-- > 0)
                        continue;
                    var entity = new T();
                    if (tableName != null)
                        entity.TableName = tableName;
                    for (int i = 0; i < columns.Length; i++)
                        entity.SetValue(columns[i], reader.IsDBNull(i) ? null : reader.GetValue(i));
                    list.Add(entity);
                }
            }
            return list;
        }

        private int Run(IEnumerable<T> entities, Func<T, List<KeyValuePair<string, object>>, string> build)
        {
            var commands = new List<KeyValuePair<string, List<KeyValuePair<string, object>>>>();
            foreach (var entity in entities)
            {
                var parameters = new List<KeyValuePair<string, object>>();
                var sql = build(entity, parameters);
                if (sql != null)
                    commands.Add(new KeyValuePair<string, List<KeyValuePair<string, object>>>(sql, parameters));
            }
            return db.ExecuteBatch(commands);
        }

        private string BuildInsert(T entity, List<KeyValuePair<string, object>> parameters)
        {
            var columns = entity.PropertyNames.Select(n => n.Trim()).Where(entity.HasValue).ToList();
            if (columns.Count == 0)
                return null;
            return "INSERT INTO " + db.TableName(entity) + " (" + string.Join(",", columns.Select(db.QuoteName)) + ") VALUES ("
                   + string.Join(",", columns.Select(c => db.AddParameter(parameters, entity.GetValue(c)))) + ")";
        }

        private string BuildUpdate(T entity, List<KeyValuePair<string, object>> parameters)
        {
            var keys = KeysOf(entity);
            var columns = entity.PropertyNames.Select(n => n.Trim()).Where(entity.HasValue)
                .Where(c => !keys.Contains(c, StringComparer.OrdinalIgnoreCase)).ToList();
            if (columns.Count == 0)
                return null;
            var set = string.Join(",", columns.Select(c => db.QuoteName(c) + "=" + db.AddParameter(parameters, entity.GetValue(c))));
            return "UPDATE " + db.TableName(entity) + " SET " + set + KeyCondition(entity, keys, parameters);
        }

        private string BuildDelete(T entity, List<KeyValuePair<string, object>> parameters)
        {
            return "DELETE FROM " + db.TableName(entity) + KeyCondition(entity, KeysOf(entity), parameters);
        }

        private static List<string> KeysOf(T entity)
        {
            if (entity.PrimaryKeys.Count == 0)
                throw new InvalidOperationException($"实体 {entity.GetType().Name} 没有主键，不能按主键更新或删除");
            return entity.PrimaryKeys.Select(k => entity.ColumnOf(k)).ToList();
        }

        private string KeyCondition(T entity, List<string> keys, List<KeyValuePair<string, object>> parameters)
        {
            return " WHERE " + string.Join(" AND ", keys.Select(k => db.QuoteName(k) + "=" + db.AddParameter(parameters, entity.GetValue(k))));
        }
    }
}

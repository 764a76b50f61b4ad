// Stand-in for PWMIS.DataProvider.Data.CommonDB of the PWMIS (PDF.NET SOD) ORM: runs SQL on the
// provider's ADO.NET connection (between BeginTransaction and Commit/Rollback, on that transaction's
// one connection); each provider says how it quotes names, names parameters and pages.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using PWMIS.Common;
using PWMIS.DataMap.Entity;

namespace PWMIS.DataProvider.Data
{
    /// <summary>
    /// 公共数据访问基础类
    /// </summary>
    public abstract class CommonDB
    {
        public string ConnectionString { get; set; }

        public abstract DBMSType CurrentDBMSType { get; }

        private DbConnection transactionConnection;
        private DbTransaction transaction;

        protected abstract DbConnection CreateConnection();

        /// <summary>
        /// 获取一个新的（未打开的）数据库连接
        /// </summary>
        public DbConnection GetDbConnection()
        {
            var connection = CreateConnection();
            connection.ConnectionString = ConnectionString;
            return connection;
        }

        /// <summary>
        /// 开启事务：此后本对象的命令都在同一个连接和事务上执行，直到提交或回滚
        /// </summary>
        public void BeginTransaction()
        {
            var connection = GetDbConnection();
            connection.Open();
            transaction = connection.BeginTransaction();
            transactionConnection = connection;
        }

        public void Commit()
        {
            EndTransaction(transaction.Commit);
        }

        public void Rollback()
        {
            EndTransaction(transaction.Rollback);
        }

        private void EndTransaction(Action end)
        {
            try
            {
                end();
            }
            finally
            {
                transactionConnection.Dispose();
                transactionConnection = null;
                transaction = null;
            }
        }

        /// <summary>
        /// 事务中为事务的连接，否则为一个新打开的连接（用后由 Release 关闭）
        /// </summary>
        private DbConnection OpenConnection()
        {
            if (transactionConnection != null)
                return transactionConnection;
            var connection = GetDbConnection();
            try
            {
                connection.Open();
                return connection;
            }
            catch
            {
                connection.Dispose();
                throw;
            }
        }

        private void Release(DbConnection connection)
        {
            if (connection != transactionConnection)
                connection.Dispose();
        }

        public int ExecuteNonQuery(string sql)
        {
            return ExecuteNonQuery(sql, null);
        }

        public DataSet ExecuteDataSet(string sql)
        {
            var connection = OpenConnection();
            try
            {
                using (var command = CreateCommand(connection, sql, null))
                {
                    var ds = new DataSet();
                    using (var reader = command.ExecuteReader())
                    {
                        do
                        {
                            var table = new DataTable();
                            for (int i = 0; i < reader.FieldCount; i++)
                                table.Columns.Add(reader.GetName(i), reader.GetFieldType(i) ?? typeof(object));
                            var row = new object[reader.FieldCount];
                            while (reader.Read())
                            {
                                reader.GetValues(row);
                                table.Rows.Add(row);
                            }
                            ds.Tables.Add(table);
                        } while (reader.NextResult());
                    }
                    return ds;
                }
            }
            finally
            {
                Release(connection);
            }
        }

        /// <summary>
        /// 引用表名或字段名
        /// </summary>
        protected internal virtual string QuoteName(string name)
        {
            return "\"" + name + "\"";
        }

        protected internal virtual string ParameterPrefix => "@";

        /// <summary>
        /// 给查询加分页；返回 null 表示由读取时跳过行来分页
        /// </summary>
        protected internal virtual string PageSql(string sql, bool ordered, int skip, int take)
        {
            return sql + " LIMIT " + take + " OFFSET " + skip;
        }

        internal string TableName(EntityBase entity)
        {
            var table = QuoteName(entity.TableName);
            return string.IsNullOrWhiteSpace(entity.Schema) ? table : QuoteName(entity.Schema) + "." + table;
        }

        internal string AddParameter(List<KeyValuePair<string, object>> parameters, object value)
        {
            var name = ParameterPrefix + "P" + parameters.Count;
            if (value != null && value.GetType().IsEnum)
                value = Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType()));
            parameters.Add(new KeyValuePair<string, object>(name, value));
            return name;
        }

        internal int ExecuteNonQuery(string sql, List<KeyValuePair<string, object>> parameters)
        {
            var connection = OpenConnection();
            try
            {
                using (var command = CreateCommand(connection, sql, parameters))
                    return command.ExecuteNonQuery();
            }
            finally
            {
                Release(connection);
            }
        }

        internal IDataReader ExecuteReader(string sql, List<KeyValuePair<string, object>> parameters)
        {
            var connection = OpenConnection();
            try
            {
                // The transaction's connection stays open for the commands after this reader.
                return CreateCommand(connection, sql, parameters).ExecuteReader(connection == transactionConnection ? CommandBehavior.Default : CommandBehavior.CloseConnection);
            }
            catch
            {
                Release(connection);
                throw;
            }
        }

        /// <summary>
        /// 在一个事务里执行多条语句，返回受影响的总行数；已开启事务时在该事务里执行，由其提交或回滚
        /// </summary>
        internal int ExecuteBatch(List<KeyValuePair<string, List<KeyValuePair<string, object>>>> commands)
        {
            if (commands.Count == 0)
                return 0;
            var connection = OpenConnection();
            var batch = connection == transactionConnection ? null : connection.BeginTransaction();
            try
            {
                int count = 0;
                foreach (var item in commands)
                {
                    using (var command = CreateCommand(connection, item.Key, item.Value))
                    {
                        if (batch != null)
                            command.Transaction = batch;
                        count += command.ExecuteNonQuery();
                    }
                }
                batch?.Commit();
                return count;
            }
            finally
            {
                batch?.Dispose();
                Release(connection);
            }
        }

        private DbCommand CreateCommand(DbConnection connection, string sql, List<KeyValuePair<string, object>> parameters)
        {
            var command = connection.CreateCommand();
            command.CommandText = sql;
            if (connection == transactionConnection)
                command.Transaction = transaction;
            if (parameters != null)
            {
                foreach (var p in parameters)
                {
                    var parameter = command.CreateParameter();
                    parameter.ParameterName = p.Key;
                    parameter.Value = p.Value ?? DBNull.Value;
                    command.Parameters.Add(parameter);
                }
            }
            return command;
        }
    }
}

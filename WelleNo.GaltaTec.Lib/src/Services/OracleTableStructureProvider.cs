/*
 * Reads and alters Oracle table columns for DatabaseTable. Column types are read from
 * user_tab_cols, which covers the current user's schema, into a map sorted by column name. This
 * gives DatabaseTable a stable order for comparing structures and for hashing. String types are
 * rewritten into a common form with their length, so that VARCHAR2 and VARCHAR columns compare as
 * equal.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using PWMIS.Common;
using WelleNo.GaltaTec.Lib.Api;
using WelleNo.Utility.Db;
using System.Data.Common;
using WelleNo.Plugin;

namespace WelleNo.GaltaTec.Lib.Services
{
    /// <summary>
    /// Oracle版的数据库表结构解析程序
    /// </summary>
    internal class OracleTableStructureProvider : ITableStructureProvider
    {
        /// <inheritdoc/>
        public DBMSType DbType => DBMSType.Oracle;

        /// <inheritdoc/>
        public bool AddColumn(DbConnectInfo connectInfo, string tableName, string columnName, string columnType)
        {
            try
            {
                // The table and column names are double-quoted with embedded quotes doubled, so
                // Oracle uses them exactly as given, case included. columnType is inserted as-is.
                DbHelper.GetAdoHelper(connectInfo).ExecuteDataSet($"ALTER TABLE \"{tableName.Replace("\"", "\"\"")}\" ADD \"{columnName.Replace("\"", "\"\"")}\" {columnType}");
            }
            catch (Exception)
            {
                // If the ALTER fails, the method still reports success when the column now exists,
                // for example because it was already there.
                return this.GetStructures(connectInfo, tableName).Keys.Contains(columnName);
            }
            return true;
        }

        /// <inheritdoc/>
        public IReadOnlyDictionary<string, string> GetStructures(DbConnectInfo connectInfo, string tableName)
        {
            var json = new SortedDictionary<string, string>();
            var adohelper = DbHelper.GetAdoHelper(connectInfo);
            // table_name is compared exactly, with single quotes doubled. An unknown table yields
            // no rows and an empty map.
            var ds = adohelper.ExecuteDataSet($"select COLUMN_NAME,DATA_TYPE,DATA_LENGTH from user_tab_cols where table_name='{tableName.Replace("'", "''")}'");
            var table = ds.Tables.Cast<DataTable>().FirstOrDefault();
            if (table == null)
            {
                return json;
            }

            foreach (var row in table.AsEnumerable())
            {
                var field = row["COLUMN_NAME"].ToString();
                var type = row["DATA_TYPE"].ToString().ToUpperInvariant();
                // VARCHAR and CHAR gain their length. VARCHAR2 with length 50 becomes VARCHAR(50),
                // and NUMBER stays NUMBER.
                if (type == "VARCHAR" || type == "CHAR")
                {
                    type = $"{type}({row["DATA_LENGTH"]})";
                }
                if (type == "VARCHAR2")
                {
                    type = $"VARCHAR({row["DATA_LENGTH"]})";
                }
                json[field] =type;
            }
            return json;
        }
    }
}

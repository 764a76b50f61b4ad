/*
 * Adds columns to SQL Server tables and reads their column types through the shared ado helper.
 * When the ALTER in AddColumn fails, AddColumn calls GetStructures to decide whether the column is
 * in place anyway.
 */
using PWMIS.Common;
using PWMIS.DataProvider.Data;
using WelleNo.GaltaTec.Lib.Api;
using WelleNo.Utility.Db;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Sql;
using System.Linq;

namespace WelleNo.GaltaTec.Lib.Services
{
    class SqlServerTableStructureProvider : ITableStructureProvider
    {
        public DBMSType DbType => DBMSType.SqlServer;

        public bool AddColumn(DbConnectInfo connectInfo, string tableName, string columnName, string columnType)
        {
            CommonDB adoHelper = DbHelper.GetAdoHelper(connectInfo);

            try
            {
                // Identifiers are wrapped in double quotes with any embedded quote doubled, e.g.
                // my"t becomes "my""t". columnType goes in unchanged.
                adoHelper.ExecuteDataSet($"ALTER TABLE \"{tableName?.Replace("\"", "\"\"")}\" ADD \"{columnName?.Replace("\"", "\"\"")}\" {columnType}");
            }
            catch (Exception)
            {
                // Any failure, such as the column already existing, still counts as success if the
                // column name now appears among the table's columns.
                return GetStructures(connectInfo, tableName).Keys.Contains(columnName);
            }

            return true;
        }

        public IReadOnlyDictionary<string, string> GetStructures(DbConnectInfo connectInfo, string tableName)
        {
            var structures = new SortedDictionary<string, string>();

            CommonDB adoHelper = DbHelper.GetAdoHelper(connectInfo);
            var dtTables = adoHelper.ExecuteDataSet($"sp_columns N'{tableName?.Replace("'", "''")}'").Tables.Cast<DataTable>().FirstOrDefault();

            if (dtTables == null)
            {
                return structures;
            }

            foreach (var row in dtTables.AsEnumerable())
            {
                string columnName = row["COLUMN_NAME"].ToString();
                // Types are upper-cased, and only VARCHAR and CHAR get their length, e.g.
                // VARCHAR(50). An unknown table yields an empty dictionary.
                string columnType = row["TYPE_NAME"].ToString().ToUpperInvariant();

                if (columnType == "VARCHAR" || columnType == "CHAR")
                {
                    columnType = $"{columnType}({row["LENGTH"]})";
                }

                structures[columnName] = columnType;
            }

            return structures;
        }
    }
}

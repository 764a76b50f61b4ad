/*
 * Adds columns to SQLite tables and recovers column types by parsing the CREATE statement stored
 * in sqlite_master. GetStructures splits that text into column definitions and maps each name to
 * an upper-cased type. After a failed ALTER, AddColumn uses GetStructures to check whether the
 * column exists anyway.
 */
using PWMIS.Common;
using PWMIS.DataProvider.Data;
using WelleNo.Plugin.Extension;
using WelleNo.GaltaTec.Lib.Api;
using WelleNo.Utility.Db;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;

namespace WelleNo.GaltaTec.Lib.Services
{
    class SqliteTableStructureProvider : ITableStructureProvider
    {
        public DBMSType DbType => DBMSType.SQLite;

        public bool AddColumn(DbConnectInfo connectInfo, string tableName, string columnName, string columnType)
        {
            CommonDB adoHelper = DbHelper.GetAdoHelper(connectInfo);

            try
            {
                // Identifiers are double-quoted with embedded quotes doubled. On any failure, the
                // column counts as added only if the stored CREATE text now lists it.
                adoHelper.ExecuteDataSet($"ALTER TABLE \"{tableName?.Replace("\"", "\"\"")}\" ADD COLUMN \"{columnName?.Replace("\"", "\"\"")}\" {columnType}");
            }
            catch (Exception)
            {
                return GetStructures(connectInfo, tableName).Keys.Contains(columnName);
            }

            return true;
        }

        public IReadOnlyDictionary<string, string> GetStructures(DbConnectInfo connectInfo, string tableName)
        {
            var structures = new SortedDictionary<string, string>();

            CommonDB adoHelper = DbHelper.GetAdoHelper(connectInfo);
            var dtTables = adoHelper.ExecuteDataSet($"select * from sqlite_master where type = 'table' and name ='{tableName?.Replace("'", "''")}'").Tables.Cast<DataTable>().FirstOrDefault();

            if (dtTables == null || dtTables.Rows.Count == 0)
            {
                return structures;
            }

            string sql = dtTables.Rows[0]["sql"]?.ToString()?.Trim();

            if (string.IsNullOrEmpty(sql))
            {
                return structures;
            }

            // Text without an opening bracket, or without a closing bracket at the very end, is
            // not parsed and gives an empty result.
            if (!sql.Contains("(") || !sql.EndsWith(")", StringComparison.Ordinal))
            {
                return structures;
            }

            // The closing bracket is dropped first, because ALTER TABLE appends a column as
            // ', "c" type' on the last line, right before it.
            var lines =
                sql.Remove(sql.Length - 1).Replace("\r\n", "\n").Split('\n').Skip(1)
                    .Select(p => p.Trim()).Where(p => p.Length > 0).ToList();

            // A single-line CREATE leaves nothing after its first line is skipped. sql still ends
            // with the bracket, so the text after the first opening bracket is taken and its last
            // character dropped. For example, CREATE TABLE t(a INTEGER, b TEXT) becomes a INTEGER
            // and b TEXT.
            if (lines.Count == 0)
            {
                sql = sql.Substring(sql.IndexOf('(') + 1);
                sql = sql.Remove(sql.Length - 1);

                sql.Split(',').Select(p => p.Trim()).ForEach(p => lines.Add(p));
            }

            var regex = new Regex("[(][0-9]{1,}[)]");

            foreach (var item in lines)
            {
                // Splitting each line again on commas separates columns that ALTER TABLE appended
                // onto one line.
                var columns = item.Split(',').Where(p => !string.IsNullOrWhiteSpace(p)).Select(p => p.Trim());

                foreach (var column in columns)
                {
                    if (column.StartsWith("PRIMARY KEY", StringComparison.CurrentCultureIgnoreCase))
                    {
                        continue;
                    }

                    if (column.StartsWith("UNIQUE (", StringComparison.CurrentCultureIgnoreCase))
                    {
                        continue;
                    }

                    // The name is the text before the first space. An entry with no space, such as
                    // a bare name, is skipped.
                    int position = column.IndexOf(' ');

                    if (position > -1)
                    {
                        string columnDefination = column.Substring(position + 1).Replace(",", "");
                        string columnType = columnDefination.Split(' ').FirstOrDefault();
                        var match = regex.Match(columnDefination);

                        // Quotes are stripped from the name, and a size written apart from the
                        // type is joined back on. For example, "b" VARCHAR (20) gives VARCHAR(20).
                        // A later duplicate name overwrites the earlier entry.
                        structures[column.Substring(0, position).Replace("\"", "").Replace("'", "")] = match.Success && !columnType.Contains("(")
                            ? columnType?.ToUpperInvariant() + match.Value
                            : columnType?.ToUpperInvariant();
                    }
                }
            }

            return structures;
        }
    }
}

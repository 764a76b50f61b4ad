/*
 * Two helpers that test whether a database can be opened. Each returns true on success, and on
 * failure logs the exception and returns false. The PostgreSQL helper parses a semicolon-separated
 * string into its properties, rebuilds an Npgsql connection string from them, then opens and
 * disposes one connection. The SQLite helper opens a connection to a file path.
 */
using DevExpress.Xpf.Editors;
using Npgsql;
using WelleNo.Business.Service;
using WelleNo.Utility.Common;
using System;
using System.Data;
using System.Data.SQLite;
using System.Windows;
using DevExpress.Xpf.Core;
using DevExpress.Mvvm;
using WelleNo.Plugin;

namespace WelleNo.Business.ViewModel
{
    internal class PgsqlConnectionHelper
    {
        public string Host { get; set; }
        public string Port { get; set; }
        public string Database { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        /// <summary>
        /// Parse errors are logged inside ParseConnectionString and do not stop the attempt. The
        /// connection is then built from whatever properties are set, including values left over
        /// from earlier calls.
        /// </summary>
        public bool ConnectPostgre(string strConn)
        {
            try
            {
                ParseConnectionString(strConn);
                string connections = "Host = " + Host + ";Port = " + Port + ";Username = " + UserName + ";Password = " + Password + "; Database =" + Database;
                using (NpgsqlConnection npgsqlConnection = new NpgsqlConnection(connections))
                {
                    npgsqlConnection.Open();
                }
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Error("ConnectPostgre出错：", ex);
                return false;
            }
        }
        private void ParseConnectionString(string strConn)
        {
            try
            {
                // Each segment is matched by a case-sensitive key prefix. "HOST=db;PORT=5432" sets
                // Host to "db" and Port to "5432", while "host=db" is ignored, as is " PORT=5432"
                // with a leading space. A USER prefix also matches USERNAME.
                string[] ary = strConn.Split(';');
                foreach (string item in ary)
                {
                    if (item.StartsWith("HOST"))
                    {
                        // Takes the text after the first '=', so a value may itself contain '='.
                        Host = item.Split(new[] { '=' }, 2).GetValue(1).ToString();
                    }
                    else if (item.StartsWith("PORT"))
                    {
                        Port = item.Split(new[] { '=' }, 2).GetValue(1).ToString();
                    }
                    else if (item.StartsWith("DATABASE"))
                    {
                        Database = item.Split(new[] { '=' }, 2).GetValue(1).ToString();
                    }
                    else if (item.StartsWith("USER"))
                    {
                        UserName = item.Split(new[] { '=' }, 2).GetValue(1).ToString();
                    }
                    else if (item.StartsWith("PASSWORD"))
                        Password = item.Split(new[] { '=' }, 2).GetValue(1).ToString();
                }
            }
            catch (Exception ex)
            {
                // If a matched segment has no '=', GetValue(1) throws, and the segments after it
                // are skipped.
                LogHelper.Debug("ParseConnectionString出错：", ex);
            }

        }
    }
    internal class SpatiaLiteConnectionHelper
    {
        public string Path { get; set; }
        public bool ConnectToSpatiaLite(string path)
        {
            try
            {
                // FailIfMissing=false means a missing file is created rather than reported.
                string connString = "Data Source = " + path + ";Pooling=true;FailIfMissing=false";
                var conn = new SQLiteConnection(connString);
                conn.Open();
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Error("ConnectToSpatiaLite出错", ex);
                return false;
            }
        }

    }
}

/*
 * Tests whether a PostgreSQL server is reachable: ConnectPostgre has ParseConnectionString copy
 * keyed segments into the five properties, rebuilds an Npgsql connection string from them, then
 * opens and disposes a connection. Properties persist between calls, so keys absent from a later
 * string keep earlier values.
 */
using Npgsql;
using WelleNo.Plugin;
using System;

namespace WelleNo.GaltaTec.Lib.ViewModels
{
    /// <summary>
    /// 连接pgsql数据库的工具
    /// </summary>
    class PgsqlConnectionHelper
    {
        public string Host { get; set; }

        public string Port { get; set; }

        public string Database { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        /// <summary>
        ///连接到PostgreSQL数据库
        /// </summary>
        public bool ConnectPostgre(string strConn)
        {
            // Any failure is logged as an error and reported as false; only a successful Open
            // returns true.
            try
            {
                ParseConnectionString(strConn);
                string connString = "Host = " + Host + ";Port = " + Port + ";Username = " + UserName + ";Password = " + Password + "; Database =" + Database;
                NpgsqlConnection npgsqlConn = new NpgsqlConnection(connString);
                npgsqlConn.Open();
                npgsqlConn.Dispose();
                return true;
            }
            catch (Exception ex)
            {
                AppHost.Current.Logger?.Error("ConnectPostgre出错：", ex);
                return false;
            }

        }

        private void ParseConnectionString(string strConn)
        {
            // A keyed segment lacking '=' makes GetValue(1) throw; that is only logged at debug
            // level, later segments are skipped and the caller proceeds with what was already set.
            try
            {
                string[] values = strConn.Split(';');
                foreach (var value in values)
                {
                    // Prefix matching is case-sensitive with no trimming: "HOST=db" sets Host, "
                    // HOST=db" or "host=db" is ignored, and "USERNAME=u" reaches UserName via
                    // "USER".
                    if (value.StartsWith("HOST"))
                    {
                        // Takes the text after the first '=', so a value may itself contain '='.
                        Host = value.Split(new[] { '=' }, 2).GetValue(1).ToString();
                    }
                    else if (value.StartsWith("PORT"))
                    {
                        Port = value.Split(new[] { '=' }, 2).GetValue(1).ToString();
                    }
                    else if (value.StartsWith("DATABASE"))
                    {
                        Database = value.Split(new[] { '=' }, 2).GetValue(1).ToString();
                    }
                    else if (value.StartsWith("USER"))
                    {
                        UserName = value.Split(new[] { '=' }, 2).GetValue(1).ToString();
                    }
                    else if (value.StartsWith("PASSWORD"))
                    {
                        Password = value.Split(new[] { '=' }, 2).GetValue(1).ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                AppHost.Current.Logger?.Debug("ParseConnectionString出错：", ex);
            }
        }
    }
}

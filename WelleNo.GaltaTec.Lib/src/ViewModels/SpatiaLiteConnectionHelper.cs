/*
 * Checks that a SQLite database file can be opened through System.Data.SQLite, returning true on
 * success and logging the error and returning false on any exception.
 */
using Npgsql;
using WelleNo.Plugin;
using System;

namespace WelleNo.GaltaTec.Lib.ViewModels
{
    class SpatiaLiteConnectionHelper
    {
        public string Path { get; set; }
        /// <summary>
        /// 连接到SpatiaLite数据库
        /// </summary>
        /// <param name="path">SpatiaLite数据库文件路径</param>
        public bool ConnectToSpatiaLite(string path)
        {
            try
            {
                // FailIfMissing=false lets Open create a new, empty database file when none exists
                // at path, so a missing file still returns true.
                string connString = "Data Source = " + path + ";Pooling=true;FailIfMissing=false";
                System.Data.SQLite.SQLiteConnection spatJconn = new System.Data.SQLite.SQLiteConnection(connString);
                spatJconn.Open();
                spatJconn.Dispose();
                return true;
            }
            catch(Exception ex)
            {
                AppHost.Current.Logger?.Error("ConnectToSpatiaLite出错", ex);
                return false;
            }

        }
    }
}

/*
 * Works out which SQLite database file the application uses, and keeps watch on it and on newly
 * opened windows. The connection info lives as encrypted JSON in Configs\DBConnectInfo.txt. When
 * that file is absent, or points at a database under 1024 bytes, a template database is copied
 * into a GeoChemMaster folder under the user's personal folder and the config file is rewritten to
 * point there. AddSqliteConfigInDataSourcePage upserts a fixed data source row.
 * AddSqliteHealthChecker and AddWindowOpenMonitor share one 50 ms DispatcherTimer, but only the
 * health checker starts it, so window monitoring fires only after the health checker has been
 * added.
 */
using System.IO;
using Newtonsoft.Json;
using PWMIS.Common;
using WelleNo.Business.Model;
using WelleNo.DbModels;
using WelleNo.Plugin;
using WelleNo.Plugin.Extension;
using WelleNo.Utility.Common;
using WelleNo.Utility.Db;
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

namespace WelleNo.GaltaTec.Lib.Extensions
{
    internal static class DefaultSqliteDbSourceExtension
    {
        /// <summary>
        /// Reads the saved connection info and falls back to BuildDefaultDb when the config file is
        /// missing or its database is missing or too small.
        /// </summary>
        public static DbConnectInfo GetDbConnectionInfo()
        {
            DbConnectInfo dbInfo;
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Configs", "DBConnectInfo.txt");
            if (!File.Exists(path))
            {
                dbInfo = BuildDefaultDb();
            }
            else
            {
                // The config text is decrypted first and then parsed as JSON, the reverse of the
                // order BuildDefaultDb writes it in.
                dbInfo = JsonConvert.DeserializeObject<DbConnectInfo>(
                                   SecurityHelper.SDecryptString(
                                       File.ReadAllText(path)));
                var file = new FileInfo(dbInfo.DbPath!);
                // A file under 1024 bytes counts as unusable. For example, a 0-byte file left by a
                // failed copy is rebuilt rather than opened.
                if (!file.Exists || file.Length < 1024)
                {
                    dbInfo = BuildDefaultDb();
                }
            }

            return dbInfo;
        }

        /// <summary>
        /// Copies the bundled template Configs\GeoChemMaster.db into the per-user folder, then
        /// saves encrypted connection info that points at that copy.
        /// </summary>
        private static DbConnectInfo BuildDefaultDb()
        {
            var rootPath = AppDomain.CurrentDomain.BaseDirectory;
            var sqlitePath = Path.Combine(rootPath, "Configs\\GeoChemMaster.db");
            var programData = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                @"GeoChemMaster");
            var dbPath = Path.Combine(programData, "GeoChemMaster.db");
            if (!Directory.Exists(programData))
            {
                Directory.CreateDirectory(programData);
            }
            // An existing copy is kept; it is deleted and replaced only when it is under 1024
            // bytes and so treated as unusable.
            if (!File.Exists(dbPath))
            {
                File.Copy(sqlitePath, dbPath);
            }
            else if (new FileInfo(dbPath).Length < 1024)
            {
                File.Delete(dbPath);
                File.Copy(sqlitePath, dbPath);
            }
            var dbInfo = new DbConnectInfo
            {
                DbPath = dbPath,
                DbType = DBMSType.SQLite
            };
            // Writing the config here means the next GetDbConnectionInfo call reads the per-user
            // path instead of rebuilding.
            File.WriteAllText(Path.Combine(rootPath, "Configs", "DBConnectInfo.txt"),
                SecurityHelper.SEncryptString(JsonConvert.SerializeObject(dbInfo)));
            return dbInfo;
        }

        /// <summary>
        /// 在数据源选择界面添加一个SQLite配置
        /// </summary>
        /// <param name="sqlitePath"></param>
        /// <returns></returns>
        public static DatabaseOption AddSqliteConfigInDataSourcePage(string sqlitePath)
        {
            // Passes a null option to the extension overload, which returns it unchanged, so this
            // overload returns null after the upsert.
            return AddSqliteConfigInDataSourcePage(null!, sqlitePath);
        }

        public static DatabaseOption AddSqliteConfigInDataSourcePage(this DatabaseOption option, string sqlitePath)
        {
            // The fixed Id "syssqlitedb" makes repeated calls target the same row, which is marked
            // as the default with sort value 0.
            var db = new SysDatasource
            {
                Id = "syssqlitedb",
                Datasourcename = "SQLite",
                Dbpath = sqlitePath,
                Dbtype = "SQLite",
                Regusterationdate = DateTime.Now,
                Isdefault = 1,
                Sortvalue = 0
            };
            // Insert is tried first. Any exception, such as the row already existing, falls back
            // to Update, so the row ends up holding the given path.
            try
            {
                DbHelper.Insert(db);
            }
            catch (Exception)
            {
                DbHelper.Update(db);
            }

            return option;
        }

        /// <summary>
        /// 添加一个检查Sqlite数据库的检查
        /// </summary>
        /// <param name="option"></param>
        /// <param name="sqlitePath"></param>
        /// <returns></returns>
        /// <exception cref="FileNotFoundException"></exception>
        public static DatabaseOption AddSqliteHealthChecker(this DatabaseOption option, string sqlitePath)
        {
            // The exception message is the literal parameter name, not the path.
            if (!File.Exists(sqlitePath)) throw new FileNotFoundException(nameof(sqlitePath));
            // The Tick handler reads this static field, so a later call repoints the check at the
            // newer path.
            currentSqlitePath = sqlitePath;
            CreateTimer();
            // Each call attaches one more handler. Once the file is gone, the handler shows an
            // error and ends the process with exit code 0.
            timer!.Tick += (s, e) =>
            {
                if (!File.Exists(currentSqlitePath))
                {
                    MessageService.ShowError("检测到当前使用的数据库已被移动或删除，系统将会关闭进行还原");
#pragma warning disable CA1416
                    Environment.Exit(0);
#pragma warning restore CA1416
                }
            };
            timer.Start();
            return option;
        }

        /// <summary>
        /// Shared by the health checker and the window monitor. It is created once by CreateTimer
        /// and started only in AddSqliteHealthChecker.
        /// </summary>
        static DispatcherTimer? timer;
        private static string? currentSqlitePath;

        /// <summary>
        /// Creates the timer on first use only; later calls keep the existing instance and its
        /// handlers.
        /// </summary>
        private static void CreateTimer()
        {
            if (timer != null) return;
            timer = new DispatcherTimer(DispatcherPriority.Normal);
            timer.Interval = TimeSpan.FromMilliseconds(50);
        }
        
        public static IPluginCollection AddWindowOpenMonitor(this IPluginCollection plugins,Action<Window> opened)
        {
            // Only the first call sets up monitoring. On later calls globalWindows is already set,
            // so their callbacks are never attached.
            if (globalWindows == null)
            {
#pragma warning disable CA1416
                // Reads the non-public WindowsInternal property of the current WPF Application
                // through reflection, as a WindowCollection.
                globalWindows = (Application.Current.GetType().GetProperty("WindowsInternal",
                                   System.Reflection.BindingFlags.Instance |
#pragma warning disable CA1416
                                   System.Reflection.BindingFlags.NonPublic)
#pragma warning restore CA1416
                               ?.GetValue(Application.Current) as WindowCollection)!;
#pragma warning restore CA1416
                
                // Windows that already exist are recorded up front, so only windows opened
                // afterwards are reported.
                foreach (Window typeName in globalWindows)
                {
                    windowTypeNames.Add(typeName);
                }
                #region 获取新窗口
                
               

                CreateTimer();

                timer!.Tick += (s, e) =>
                {
                    // Each tick copies the live collection into a set, reports the windows not
                    // seen on the previous tick, then keeps this set for the next comparison.
                    HashSet<Window> items = new HashSet<Window>(globalWindows.Count);
                    foreach (Window window in globalWindows)
                    {
                        items.Add(window);
                    }

                    var typeList = items!.Where(p => !windowTypeNames.Contains(p)).ToList();
                    
                    windowTypeNames = items;

                    typeList.ForEach(p => { opened?.Invoke(p); });
                };
                #endregion
            }

            return plugins;
        }

        static WindowCollection? globalWindows;

        /// <summary>
        /// Holds the window instances seen on the last tick.
        /// </summary>
        private static HashSet<Window> windowTypeNames = new HashSet<Window>();
    }
}

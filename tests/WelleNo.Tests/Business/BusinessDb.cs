using System;
using System.Data.SQLite;
using System.IO;
using System.Threading;
using PWMIS.Common;
using WelleNo.Utility.Common;
using WelleNo.Utility.Db;
using Xunit;

namespace WelleNo.Tests.Business
{
    /// <summary>
    /// A temp SQLite database made from the shipped schema file (WelleNo.Shell/Configs/GeoChemMaster.sql),
    /// set as the program's default database. The view models continue on the current synchronization
    /// context, so a plain one (the thread pool) stands in for the UI thread's; the tests wait synchronously.
    /// </summary>
    internal sealed class BusinessDb : IDisposable
    {
        public string Folder { get; } = Path.Combine(Path.GetTempPath(), "welleno004_" + Guid.NewGuid().ToString("N"));

        public string DbFile { get; }

        private readonly SynchronizationContext previousContext = SynchronizationContext.Current;

        public BusinessDb()
        {
            SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
            Directory.CreateDirectory(Folder);
            DbFile = Path.Combine(Folder, "GeoChemMaster.db");
            using (var connection = new SQLiteConnection($"Data Source={DbFile};Version=3;"))
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = File.ReadAllText(RepoFile("WelleNo.Shell", "Configs", "GeoChemMaster.sql"));
                    command.ExecuteNonQuery();
                }
            }
            DbHelper.DbInfo = new DbConnectInfo { DbType = DBMSType.SQLite, DbPath = DbFile };
        }

        /// <summary>
        /// Waits up to 5 s for work the view models continue on the synchronization context.
        /// </summary>
        public static void WaitFor(Func<bool> done)
        {
            for (var i = 0; i < 200 && !done(); i++)
                Thread.Sleep(25);
            Assert.True(done());
        }

        /// <summary>
        /// A file of the repository, found upwards from the test output folder.
        /// </summary>
        public static string RepoFile(params string[] parts)
        {
            for (var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); dir != null; dir = dir.Parent)
            {
                var file = Path.Combine(dir.FullName, Path.Combine(parts));
                if (File.Exists(file))
                    return file;
            }
            throw new FileNotFoundException(Path.Combine(parts));
        }

        /// <summary>
        /// The settings files the program writes under its own folder (the same paths the code builds).
        /// </summary>
        public static readonly string[] ProgramFiles =
        {
            Path.Combine(PathHelper.GetCurrentRootPath(), @"Configs\DBConnectInfo.txt"),
            Path.Combine(PathHelper.GetCurrentRootPath(), "Configs", "LoginHistory.txt"),
            Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Configs\\AppVersion"),
        };

        public void Dispose()
        {
            foreach (var file in ProgramFiles)
                File.Delete(file);
            DbHelper.DbInfo = null;
            SQLiteConnection.ClearAllPools();
            try { Directory.Delete(Folder, true); } catch (IOException) { }
            SynchronizationContext.SetSynchronizationContext(previousContext);
        }
    }
}

/*
 * Registers a project with a folder in a fresh database and checks that BuildProjectFolder creates
 * the numbered folder tree under it and leaves DbHelper's database unchanged. Given an explicit
 * project, it builds under that project's folder instead.
 */
using System.IO;
using WelleNo.GaltaTec.Lib.Api;
using WelleNo.GaltaTec.Lib.DbModels;
using WelleNo.Utility.Db;
using Xunit;

namespace WelleNo.Tests.GaltaTec
{
    [Collection("DbHelper.DbInfo")]
    public class ProjectFolderTests
    {
        /// <summary>BuildProjectFolder names DefaultSqliteDbSourceExtension, whose WPF window fields load through tests/WpfTypes.</summary>
        [Fact]
        public void FolderTreeBuiltUnderTheLastProject_DefaultFolderWithoutOne()
        {
            using (var host = new GaltaTecHost())
            {
                var projects = host.Get<IProjectManagement>();
                var folder = Path.Combine(host.Folder, "prj");
                Assert.True(projects.Add(new ItemInfo { ItemId = "p1", Itemname = "Wadi", Folder = folder }));

                // With no argument, the last added project is used and its folder is returned.
                Assert.Equal(folder, projects.BuildProjectFolder());
                foreach (var sub in new[] { "1Basicmap", "2Deployment", "3GPSVerification", "4Tasks", "5FieldCards", "6Tracks", "7Images", "9SampleDB", "10SampleManage", "11Delivery" })
                    Assert.True(Directory.Exists(Path.Combine(folder, sub)), sub);
                // The quality-check folder gets a nested path rather than a single subfolder.
                Assert.True(Directory.Exists(Path.Combine(folder, "8QualityCheck\\Inspection_L3\\Fd_Insp\\Tasks")));
                // No project database named: the current database stays.
                Assert.Equal(host.DbFile, DbHelper.DbInfo.DbPath);

                var other = Path.Combine(host.Folder, "other");
                // The given project needs only a folder here; its tree is built and its folder is
                // returned.
                Assert.Equal(other, projects.BuildProjectFolder(new ItemInfo { Folder = other }));
                Assert.True(Directory.Exists(Path.Combine(other, "11Delivery")));
            }
        }
    }
}

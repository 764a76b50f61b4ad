/*
 * Saves SQLite settings and then MySQL settings through DatabaseOption. After each save, a newly
 * built connection page must read them back into the form for the matching database type.
 */
using System.IO;
using PWMIS.Common;
using WelleNo.Business.Model;
using WelleNo.Business.ViewModel;
using WelleNo.Utility.Common;
using Xunit;

namespace WelleNo.Tests.Business
{
    [Collection("DbHelper.DbInfo")]
    public class DatabaseConnectionTests
    {
        [Fact]
        public void Settings_SavedEncryptedToDBConnectInfo_ReadBackIntoTheMatchingForm()
        {
            using (var db = new BusinessDb())
            {
                new DatabaseOption().UseSqlite(db.DbFile);
                var file = Path.Combine(PathHelper.GetCurrentRootPath(), @"Configs\DBConnectInfo.txt");
                // The database file name must not appear in the saved text, which shows the
                // settings are stored encrypted.
                Assert.DoesNotContain("GeoChemMaster", File.ReadAllText(file));

                var page = new DatabaseConnectionViewModel();
                Assert.Equal(DBMSType.SQLite, page.ConnectInfo.DbType);
                Assert.Equal(db.DbFile, page.SqliteInfo.DbPath);

                new DatabaseOption().UseMySql("127.0.0.1", 3306, "welleno", "welleno", "secret");
                // A new page is built so that it reads the rewritten file.
                page = new DatabaseConnectionViewModel();
                Assert.Equal(DBMSType.MySql, page.ConnectInfo.DbType);
                Assert.Equal("3306", page.MySqlInfo.DbPort);
                Assert.Equal("secret", page.MySqlInfo.DbPwd);
            }
        }
    }
}

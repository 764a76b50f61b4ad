/*
 * Works against the shipped data dictionary tables through GaltaTecHost's services. It checks
 * known shipped entries, runs an insert, update and delete round trip on one row, and flips the
 * IsMain flag on a survey-method entry, reading it back each time.
 */
using System.Linq;
using WelleNo.GaltaTec.Lib.Api;
using WelleNo.GaltaTec.Lib.DbModels;
using Xunit;

namespace WelleNo.Tests.GaltaTec
{
    [Collection("DbHelper.DbInfo")]
    public class DataDictionaryTests
    {
        [Fact]
        public void ShippedEntries_InsertUpdateDelete_MainMediumStoredAsText()
        {
            // The host is disposed when the block ends, after every service call.
            using (var host = new GaltaTecHost())
            {
                var other = host.Get<IDataDictionaryOther>();
                var roles = other.GetDataDictionarys().Where(p => p.DDTableName == "人员身份").ToList();
                Assert.Contains(roles, p => p.Field == "项目负责人/技术负责人" && p.EN_Field.StartsWith("Project leader"));
                Assert.Contains(other.GetDataDictionarys(), p => p.DDTableName == "调查方法" && p.DDTableName_EN == "Survey method");

                // Oid "100" is the key that each later Get and the delete use.
                var row = new DataDictionaryOther { Oid = "100", DDTableName = "人员身份", DDTableName_EN = "Personnel identity", Field = "司机", EN_Field = "Driver", SortValue = 100 };
                Assert.True(other.InserttDataDictionary(row));
                row.EN_Field = "Car driver";
                Assert.True(other.UpdatetDataDictionary(row));
                Assert.Equal("Car driver", other.Get(p => p.Oid == "100").Single().EN_Field);
                // After the delete, a lookup by the same Oid returns nothing.
                Assert.True(other.DeletetDataDictionary(row));
                Assert.Empty(other.Get(p => p.Oid == "100"));

                var survey = host.Get<IDataDictionarySurveyMethods>();
                var stream = survey.GetDataDictionarys().Where(p => p.DDTableName == "水系沉积物测量").ToList();
                // Among the 水系沉积物测量 entries, exactly one is marked main: 水系沉积物.
                Assert.Equal(new[] { "水系沉积物" }, stream.Where(p => p.IsMain).Select(p => p.Field));
                var medium = stream.First(p => !p.IsMain);
                // Any non-main entry of that group is switched to main, and the update is read
                // back by Oid.
                medium.IsMain = true;
                Assert.True(survey.UpdatetDataDictionary(medium));
                Assert.True(survey.Get(p => p.Oid == medium.Oid).Single().IsMain);
            }
        }
    }
}

using System.Linq;
using WelleNo.GaltaTec.Lib.Api;
using WelleNo.GaltaTec.Lib.DbModels;
using Xunit;

namespace WelleNo.Tests.GaltaTec
{
    [Collection("DbHelper.DbInfo")]
    public class ServiceBaseTests
    {
        [Fact]
        public void AddGetUpdateDelete_TableRowMapAndDefaultEntities()
        {
            using (var host = new GaltaTecHost())
            {
                // Table map, quoted column names (Left, Right, Top, Bottom, Type), seeded rows
                var maps = host.Get<IService<BaseMapInfo>>();
                Assert.Equal(3, maps.GetAll().Count);
                var map = new BaseMapInfo { ID = "m1", Type = "Image", Name = "卫星图", Left = 1.5, Right = 2, Top = 3, Bottom = -4, IfDefaultMap = "×" };
                Assert.True(maps.Add(map));
                // A second row with the same key is refused (logged, not thrown).
                Assert.False(maps.Add(map));
                map.Left = 9.25;
                Assert.True(maps.Update(map));
                Assert.Equal(9.25, maps.Get(p => p.ID == "m1").Single().Left);

                // RowMap with an integer key
                var groups = host.Get<IService<SampleGroup>>();
                Assert.Equal(2, groups.Add(new[] { new SampleGroup { GroupId = 1, GroupName = "A" }, new SampleGroup { GroupId = 2, GroupName = "B" } }));
                Assert.Equal(new[] { "A", "B" }, groups.GetAll().OrderBy(g => g.GroupId).Select(g => g.GroupName));
                Assert.True(groups.Delete(groups.Get(g => g.GroupId == 1).Single()));
                Assert.Equal(2, groups.GetAll().Single().GroupId);

                // Default map, the bag number stored under its column name sampbag_id
                var cards = host.Get<IService<CardRegionGeoWaSed>>();
                Assert.True(cards.Add(new CardRegionGeoWaSed { Id = "c1", Sampbag_id = "BAG-7" }));
                Assert.Equal("BAG-7", cards.GetAll().Single().Sampbag_id);
                Assert.Equal(1, cards.Delete(cards.GetAll()));
                Assert.Empty(cards.GetAll());
            }
        }
    }
}

/*
 * Runs PrjBookmark rows through DbHelper against the database that BusinessDb opens. Two bookmarks
 * are inserted, then listed in CreateTime order, and their decimals, thumbnail bytes, layer list
 * and time are checked to come back unchanged. One bookmark is then renamed, the other deleted,
 * and only the renamed one may remain.
 */
using System;
using System.Linq;
using PWMIS.DataMap.Entity;
using WelleNo.Arcgis.Controls.Model;
using WelleNo.Tests.Business;
using WelleNo.Utility.Db;
using Xunit;

namespace WelleNo.Tests.ArcgisControls
{
    /// <summary>
    /// xUnit does not run tests of the same named collection in parallel, so this test never
    /// overlaps others that also use DbHelper's shared database settings.
    /// </summary>
    [Collection("DbHelper.DbInfo")]
    public class PrjBookmarkTests
    {
        /// <summary>
        /// Bookmarks are saved to the shipped database's prj_bookmark, listed oldest first as the bookmark list loads
        /// them, renamed and deleted.
        /// </summary>
        [Fact]
        public void BookmarksSaveListUpdateAndDelete()
        {
            using (new BusinessDb())
            {
            var now = new DateTime(2024, 1, 2, 3, 4, 5);
            // The later bookmark is inserted first, so the oldest-first order checked below comes
            // from OrderBy on CreateTime and not from insertion order.
            Assert.True(DbHelper.Insert(new PrjBookmark { Id = "b", Name = "later", MinX = 1.5m, MinY = 2m, MaxX = 3m, MaxY = 4.25m, Thumbnail = new byte[] { 1, 2, 3 }, LayerNameList = "roads,rivers", CreateTime = now.AddHours(1) }));
            Assert.True(DbHelper.Insert(new PrjBookmark { Id = "a", Name = "earlier", CreateTime = now }));

            var book = new PrjBookmark();
            // OrderBy with no direction sorts ascending, so "earlier" (now) comes before "later"
            // (now plus one hour).
            var list = DbHelper.QueryList<PrjBookmark>(new OQL(book).Select().OrderBy(book.CreateTime).END);
            Assert.Equal(new[] { "earlier", "later" }, list.Select(p => p.Name));
            var later = list[1];
            Assert.Equal(1.5m, later.MinX);
            Assert.Equal(4.25m, later.MaxY);
            Assert.Equal(new byte[] { 1, 2, 3 }, later.Thumbnail);
            Assert.Equal("roads,rivers", later.LayerNameList);
            Assert.Equal(now.AddHours(1), later.CreateTime);

            later.Name = "renamed";
            Assert.True(DbHelper.Update(later));
            // list[0] is "earlier", so after this delete only the renamed "later" row should be
            // left for Single to find.
            Assert.True(DbHelper.Delete(list[0]));
            var rest = DbHelper.QueryList<PrjBookmark>(new OQL(new PrjBookmark()).Select().END);
            Assert.Equal("renamed", rest.Single().Name);
            }
        }
    }
}

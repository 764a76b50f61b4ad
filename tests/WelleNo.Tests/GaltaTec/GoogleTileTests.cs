/*
 * Tests the conversion from longitude, latitude and zoom to a tile column and row, and from tile
 * numbers back to the tile's corner coordinates.
 */
using WelleNo.GaltaTec.Lib.Utility;
using Xunit;

namespace WelleNo.Tests.GaltaTec
{
    public class GoogleTileTests
    {
        [Fact]
        public void TileNumbersFromDegrees_AndTheTileCornersBack()
        {
            var tile = GoogleTile.XyToTile(46.25, 24.5, 10);
            // 643 agrees with (46.25 + 180) / 360 × 2^10 ≈ 643.6 rounded down, which shows the
            // first argument is the longitude.
            Assert.Equal(643, tile.x);
            Assert.Equal(440, tile.y);
            Assert.Equal(10, tile.z);
            // The tile's north-west corner lies north-west of the point, its south-east corner beyond it.
            Assert.InRange(GoogleTile.XToLon(tile.x, 10), 45.9, 46.25);
            Assert.InRange(GoogleTile.XToLon(tile.x + 1, 10), 46.25, 46.7);
            Assert.InRange(GoogleTile.YToLat(tile.y, 10), 24.5, 24.9);
            Assert.InRange(GoogleTile.YToLat(tile.y + 1, 10), 24.1, 24.5);
            // At zoom 1 the equator is the top edge of row 1.
            Assert.Equal(1, GoogleTile.LatToY(0, 1));
            Assert.Equal(0, GoogleTile.YToLat(1, 1), 9);
            Assert.Equal(-180, GoogleTile.XToLon(0, 5));
        }
    }
}

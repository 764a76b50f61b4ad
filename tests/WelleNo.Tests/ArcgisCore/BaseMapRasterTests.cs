using System.IO;
using BitMiracle.LibTiff.Classic;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.DataSourcesRaster;
using ESRI.ArcGIS.Geodatabase;
using WelleNo.Arcgis.Core.Tool;
using Xunit;

namespace WelleNo.Tests.ArcgisCore
{
    public class BaseMapRasterTests
    {
        /// <summary>
        /// A longitude/latitude GeoTIFF (GeographicTypeGeoKey 4326) starts a map in WGS 84, whose unit
        /// 002's GetMapUnit names as degrees.
        /// </summary>
        [Fact]
        public void GeographicGeoTiff_GivesTheMapItsCoordinateSystem()
        {
            var dir = Plugin.PluginTestHost.TempFolder();
            try
            {
                using (var tif = Tiff.Open(Path.Combine(dir, "base.tif"), "w"))
                {
                    tif.SetField(TiffTag.IMAGEWIDTH, 2);
                    tif.SetField(TiffTag.IMAGELENGTH, 1);
                    tif.SetField(TiffTag.BITSPERSAMPLE, 8);
                    tif.SetField(TiffTag.PHOTOMETRIC, Photometric.MINISBLACK);
                    // LibTiff.NET does not know the GeoKey directory tag: it is declared for writing.
                    tif.MergeFieldInfo(new[] { new TiffFieldInfo(TiffTag.GEOTIFF_GEOKEYDIRECTORYTAG, -1, -1, TiffType.SHORT, FieldBit.Custom, true, true, "GeoKeyDirectory") }, 1);
                    tif.SetField(TiffTag.GEOTIFF_GEOKEYDIRECTORYTAG, 8, new short[] { 1, 1, 0, 1, 2048, 0, 1, 4326 });
                    tif.WriteScanline(new byte[2], 0);
                }
                // Opened and added as MapDataServer.FromPath (009's base-map dialog) opens it; FromPath itself
                // ends in Marshal.FinalReleaseComObject, which throws on a managed stand-in object.
                var raster = ((IRasterWorkspace)new RasterWorkspaceFactoryClass().OpenFromFile(dir, 0)).OpenRasterDataset("base.tif");
                var layer = new RasterLayerClass();
                layer.CreateFromDataset(raster);
                var control = new AxMapControl();
                control.AddLayer(layer);

                Assert.Equal(4326, control.SpatialReference.FactoryCode);
                Assert.Equal("度", control.GetMapUnit());
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}

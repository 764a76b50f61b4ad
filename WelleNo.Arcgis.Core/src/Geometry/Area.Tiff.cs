/*
 * Measures a raster layer's area in squared map units, either from the raster's extent or by
 * counting the cells that hold data.
 */
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.DataSourcesRaster;

namespace WelleNo.Arcgis.Core.Geometry
{
    public static partial class Area
    {
        /// <summary>
        /// 计算栅格面积：默认为栅格范围的面积；精确计算时只统计有值（非NoData）的像元
        /// </summary>
        /// <param name="rasterLayer">栅格图层</param>
        /// <param name="ifMorePrecise">是否精确计算</param>
        /// <returns></returns>
        private static double TiffArea(RasterLayer rasterLayer, bool ifMorePrecise)
        {
            IRasterProps rasterProps = (IRasterProps)rasterLayer.Raster;
            if (!ifMorePrecise)
            {
                // Extent width times height counts NoData cells too, so this is an upper bound.
                return rasterProps.Extent.Width * rasterProps.Extent.Height;
            }
            IRaster2 raster = (IRaster2)rasterLayer.Raster;
            // MeanCellSize gives the average cell width (X) and height (Y) in map units.
            IPnt cellSize = rasterProps.MeanCellSize();
            int count = 0;
            for (int row = 0; row < rasterProps.Height; row++)
            {
                for (int column = 0; column < rasterProps.Width; column++)
                {
                    // Only band 0 is read. ArcObjects returns null from GetPixelValue for a NoData
                    // cell.
                    if (raster.GetPixelValue(0, column, row) != null)
                    {
                        count++;
                    }
                }
            }
            // For example, 1,000 valid cells of 30 by 30 give 1,000 × 30 × 30 = 900,000.
            return count * cellSize.X * cellSize.Y;
        }
    }
}

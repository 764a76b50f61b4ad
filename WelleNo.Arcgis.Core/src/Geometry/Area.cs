/*
 * Computes the area of a raster or a shapefile from its full path on disk. Each entry point splits
 * the path at its last backslash: the folder opens a workspace and the file name opens the dataset
 * inside it. A raster is wrapped in a raster layer and handed to TiffArea. A shapefile is summed
 * polygon by polygon through the ShpArea extension. Failures are caught and logged, and the area
 * gathered so far is returned.
 */
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.DataSourcesFile;
using ESRI.ArcGIS.DataSourcesRaster;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geoprocessing;
using WelleNo.Plugin;
using WelleNo.Utility.Common;
using System;
using System.Runtime.InteropServices;

namespace WelleNo.Arcgis.Core.Geometry
{
    public static partial class Area
    {
        /// <summary>
        /// 计算tiff的面积
        /// </summary>
        /// <param name="fullpath">全路径</param>
        /// <returns></returns>
        public static double FromTif(string fullpath, bool ifMorePrecise)
        {
            // For D:\data\a.tif this gives folder D:\data\ and name a.tif; with no backslash
            // LastIndexOf is -1, so the folder is empty and the name is the whole string.
            string filepath = fullpath.Substring(0, fullpath.LastIndexOf("\\") + 1);
            string filename = fullpath.Substring(fullpath.LastIndexOf("\\") + 1);
            var area = 0.0;

            try
            {
                IWorkspaceFactory workspaceFactory = new RasterWorkspaceFactoryClass();
                IRasterWorkspace rasterWorkspace = (IRasterWorkspace)workspaceFactory.OpenFromFile(filepath, 0);
                IRasterDataset rasterDataset = rasterWorkspace.OpenRasterDataset(filename);
                RasterLayer rasterLayer = new RasterLayerClass();
                rasterLayer.CreateFromDataset(rasterDataset);
                // ifMorePrecise is only forwarded here, to TiffArea.
                area = TiffArea(rasterLayer, ifMorePrecise);
            }
            catch (Exception ex)
            {
                // Raster failures are both shown to the user and logged; area stays 0.0.
                MessageService.ShowError(ex.Message + "\r\n" + ex.Source + "\r\n" + ex.StackTrace);
                LogHelper.Error(ex.Message, ex);
            }
            return area;
        }

        /// <summary>
        /// 计算shp的面积
        /// </summary>
        /// <param name="fullpath">全路径</param>
        /// <returns></returns>
        public static double FromShp(string fullpath)
        {
            string filepath = fullpath.Substring(0, fullpath.LastIndexOf("\\") + 1);
            string filename = fullpath.Substring(fullpath.LastIndexOf("\\") + 1);
            IWorkspaceFactory workspaceFactory = null;
            var s = 0.0;
            try
            {
                workspaceFactory = new ShapefileWorkspaceFactoryClass();
                // A failed cast to IFeatureWorkspace yields null, so the chained call throws into
                // the catch and s stays 0.0.
                s = (workspaceFactory.OpenFromFile(filepath, 0) as IFeatureWorkspace).OpenFeatureClass(filename).ShpArea();
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex.Message, ex);
            }
            Marshal.ReleaseComObject(workspaceFactory);
            return s;
        }

        public static double ShpArea(this IFeatureClass featureClass)
        {
            var area = 0.0;
            try
            {
                // A null filter selects every feature; with recycling off, each NextFeature
                // returns a distinct object.
                IFeatureCursor featCursor = featureClass.Search(null, false);

                IFeature currentFeature = featCursor.NextFeature();
                while (currentFeature != null)
                {
                    // Only polygons are summed. A feature with a null shape throws here, and the
                    // partial sum is returned.
                    if (currentFeature.Shape.GeometryType == esriGeometryType.esriGeometryPolygon)
                    {
                        IArea pArea = currentFeature.Shape as IArea;
                        area += pArea.Area; //平方米
                    }
                    currentFeature = featCursor.NextFeature();
                }
                Marshal.ReleaseComObject(featCursor);
            }
            catch(Exception ex)
            {
                LogHelper.Error(ex.Message, ex);
            }
            return area;
        }
    }
}

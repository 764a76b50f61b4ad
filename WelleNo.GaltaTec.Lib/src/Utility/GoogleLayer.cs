/*
 * Draws web map tiles as a custom map layer. On each geography-phase draw where the view extent
 * has changed, it picks a zoom level for the current view and walks the tile grid covering it. Any
 * tile not yet cached as a PNG under a folder for the layer type and zoom is downloaded, and each
 * tile is drawn as a raster layer placed on its WGS84 bounds. GoogleTile handles the zoom choice
 * and the tile/degree conversion, RequestHelper does the downloads with a short timeout, and tiles
 * are reprojected and rotated when the map uses another coordinate system. The static iffirst flag
 * makes the first successful draw zoom the map to the tiles drawn.
 */
using System;
using System.Drawing;
using System.IO;
using System.Net;

using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.DataSourcesFile;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

using WelleNo.Plugin;
using WelleNo.Utility.Common;
namespace WelleNo.GaltaTec.Lib.Utility
{
    class GoogleLayer : BaseCustomLayer
    {
        /// <summary>
        /// WGS84 reference assigned to every tile raster; its Name is compared with the map's to
        /// decide whether projection is needed.
        /// </summary>
        private ISpatialReference WgsRefer;
        /// <summary>
        /// Cache folder for this layer's type, ending in a backslash; WriteToFile appends zoom
        /// subfolders to it.
        /// </summary>
        private string Folder;
        /// <summary>
        /// Layer type label, passed to GetTitles to choose the tile URL and matched there the same
        /// way as in the constructor.
        /// </summary>
        private string Type;
        private AxMapControl MapControl;

        public GoogleLayer(AxMapControl map, string type)
        {
            // Resets the shared static flag, so creating any instance makes the next draw of any
            // instance zoom the map to its tiles again.
            iffirst = true;
            this.Type = type;

            // The cache root is BaseMapTemp under the application's root path, created on first
            // use.
            var basemapPath = WelleNo.Utility.Common.PathHelper.GetCurrentRootPath() + "BaseMapTemp\\";
            if (!Directory.Exists(basemapPath))
            {
                Directory.CreateDirectory(basemapPath);
            }

            // Each Chinese label and its English name share a folder; any other type value falls
            // back to the Image folder, matching the default URL in GetTitles.
            switch (type)
            {
                case "地形":
                case "Terrain":
                    Folder = basemapPath + "Terrain\\";
                    break;
                case "高程":
                case "Altitude":
                    Folder = basemapPath + "Altitude\\";
                    break;
                case "影像":
                case "Image":
                    Folder = basemapPath + "Image\\";
                    break;
                default:
                    Folder = basemapPath + "Image\\";
                    break;
            }

            if (!System.IO.Directory.Exists(Folder))
            {
                System.IO.Directory.CreateDirectory(Folder);
            }

            //GCS_WGS_1984
            WgsRefer = WelleNo.Arcgis.Core.Utility.CoorTransformUtility.GetSpatialReferenceByWkid(4326);

            MapControl = map;
        }

        /// <summary>
        /// Extent stored by the last Draw call; a draw whose view extent equals it is skipped.
        /// </summary>
        IEnvelope env;
        public static bool iffirst = true;
        public override void Draw(esriDrawPhase drawPhase, IDisplay display, ESRI.ArcGIS.esriSystem.ITrackCancel trackCancel)
        {
            // == on interface references compares identity, so the skip applies only when the view
            // returns the same extent object the previous call stored.
            if (MapControl.ActiveView.Extent == env)
            {
                return;
            }

            // Tiles are fetched and drawn only in the geography phase and only while the layer is
            // valid and visible; env is still updated for other phases.
            if (drawPhase == esriDrawPhase.esriDPGeography && Valid && Visible)
                WriteToFile(this.Type, display);
            env = MapControl.ActiveView.Extent;
        }

        private void WriteToFile(string type, IDisplay display)
        {
            try
            {
                GoogleTile pmin = null;
                GoogleTile pmax = null;
                // CalculateZ leaves pmin at the view's top-left tile and pmax at its bottom-right
                // tile, both at one zoom level.
                CalculateZ(ref pmin, ref pmax);
                if (pmin == null || pmax == null)
                {
                    return;
                }
                double z = pmin.z;
                GroupLayerClass g = new GroupLayerClass();
                // Tiles go to Folder/zz/x_y.png with the zoom padded to two digits, e.g. zoom 5
                // gives folder 05, and tile x=26, y=12 gives 26_12.png.
                var path = Folder + z.ToString().PadLeft(2, '0') + "\\";
                if (!System.IO.Directory.Exists(path))
                {
                    System.IO.Directory.CreateDirectory(path);
                }

                // Columns run west to east, and rows run from pmax.y (south) up to pmin.y (north),
                // since tile row numbers grow southward.
                for (double x = pmin.x; x <= pmax.x; x++)
                {
                    for (double y = pmax.y; y >= pmin.y; y--)
                    {
                        var xyStr = x.ToString() + "_" + y.ToString();
                        var file = path + xyStr + ".png";

                        // lon/lat is the tile's north-west corner and lon2/lat2 its south-east
                        // corner, taken from the neighbouring indices x+1 and y+1.
                        double lon = GoogleTile.XToLon(x, (int)z);
                        double lat = GoogleTile.YToLat(y, (int)z);
                        double lon2 = GoogleTile.XToLon(x + 1, (int)z);
                        double lat2 = GoogleTile.YToLat(y + 1, (int)z);
                        // Only missing tiles are downloaded, so a cached file is reused on every
                        // later draw at this zoom; a failed download returns null and writes no
                        // file.
                        if (System.IO.File.Exists(file) == false)
                        {
                            var img = GetTitles(type, x.ToString(), y.ToString(), z.ToString());

                            if (img != null)
                            using (FileStream fs = System.IO.File.Open(file, FileMode.Create))
                            {
                                if (img != null)
                                {
                                    fs.Write(img, 0, img.Length);
                                }
                                fs.Flush();
                                fs.Close();
                            }
                        }

                        // When the file is missing or cannot be loaded, DrawRaster returns null
                        // and the tile is skipped; drawn rasters are also collected in g so their
                        // combined extent is known.
                        var r = DrawRaster(file, display, lon, lat, lon2, lat2);
                        if (r != null)
                        {
                            g.Add(r);
                            r.Draw(ESRI.ArcGIS.esriSystem.esriDrawPhase.esriDPGeography, display, null);
                        }
                    }
                }
                // On the first draw the view is zoomed to the extent of all drawn tiles, then the
                // static flag is cleared for all instances.
                if (iffirst)
                {
                    IGeoDataset iGeodataset = g;
                    MapControl.ActiveView.Extent = iGeodataset.Extent;
                    iffirst = false;
                }
            }
            catch (Exception ex)
            {
                // Any failure ends this draw's tile loop and is only logged at debug level.
                AppHost.Current.Logger?.Debug(ex);
            }
        }

        /// <summary>
        /// Picks the highest zoom, counting down from 22, at which the row difference across the
        /// view is below 3, i.e. at most three rows. At zoom 22 a small view may span hundreds of
        /// rows, and each lower level roughly halves that until the difference drops below 3. If no
        /// level qualifies, the zoom 0 result stays in pmin and pmax.
        /// </summary>
        private void CalculateZ(ref GoogleTile pmin, ref GoogleTile pmax)
        {
            var env = MapControl.ActiveView.Extent;
            // Tile math needs degrees, so when the map's reference differs by name from WGS84 the
            // extent is projected to WGS84 first.
            if (MapControl.SpatialReference.Name != WgsRefer.Name)
            {
                var cs = CoorCalculate.GetRefByWkid(4326, true);
                env.Project(cs);
            }
            for (int i = 22; i >= 0; i--)
            {
                // The top-left corner (XMin, YMax) gives the smallest tile indices and the
                // bottom-right corner (XMax, YMin) the largest.
                pmin = GoogleTile.XyToTile(env.XMin, env.YMax, i);
                pmax = GoogleTile.XyToTile(env.XMax, env.YMin, i);
                if ((pmax.y - pmin.y) < 3)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Loads one cached tile file as a raster layer and fits it onto the given bounds in the
        /// map's coordinate system; any exception yields null, so a bad or missing file only drops
        /// that tile.
        /// </summary>
        private RasterLayerClass DrawRaster(string file, IDisplay display, double lon, double lat, double lon2, double lat2)
        {
            try
            {
                string file2 = System.IO.Path.GetFileNameWithoutExtension(file);
                RasterLayerClass r = new RasterLayerClass();
                r.CreateFromFilePath(file);
                using (Bitmap bitmap = new Bitmap(file, true))
                {
                    // 24- and 32-bit tiles get an RGB renderer without stretching so colours show
                    // as stored; other formats keep the renderer the layer created.
                    switch (bitmap.PixelFormat)
                    {
                        case System.Drawing.Imaging.PixelFormat.Format24bppRgb:
                        case System.Drawing.Imaging.PixelFormat.Format32bppArgb:
                        case System.Drawing.Imaging.PixelFormat.Format32bppRgb:
                            RasterRGBRendererClass rasterRGBRender = new RasterRGBRendererClass();
                            rasterRGBRender.StretchType = esriRasterStretchTypesEnum.esriRasterStretch_NONE;
                            r.Renderer = rasterRGBRender;
                            break;
                        default:
                            break;
                    }
                    r.Renderer.ResamplingType = rstResamplingTypes.RSP_BilinearInterpolation;
                    r.SpatialReference = WgsRefer;
                    //如果当前坐标系与图源坐标系不同，进行投影转换
                    if (MapControl.SpatialReference.Name != WgsRefer.Name)
                    {
                        ISpatialReference WGS1984 = CoorCalculate.GetRefByWkid(4326, true);
                        ISpatialReference cs = MapControl.SpatialReference;
                        // pmin and pmax stay in WGS84 as the tile's top edge before projection,
                        // while ppMin and ppMax hold the same points after projection, so
                        // comparing their slopes shows how far projection turns that edge.
                        PointClass pmin = new PointClass();
                        PointClass ppMin = new PointClass();
                        PointClass pmax = new PointClass();
                        PointClass ppMax = new PointClass();
                        PointClass pMax = new PointClass();
                        pmin.PutCoords(lon, lat);
                        pmin.SpatialReference = WGS1984;
                        pmax.PutCoords(lon2, lat);
                        pmax.SpatialReference = WGS1984;
                        ppMin.PutCoords(lon, lat);
                        ppMin.SpatialReference = WGS1984;
                        ppMax.PutCoords(lon2, lat);
                        ppMax.SpatialReference = WGS1984;
                        pMax.PutCoords(lon2, lat2);
                        pMax.SpatialReference = WGS1984;

                        //Project to current coordinate system.
                        ppMin.Project(cs);
                        ppMax.Project(cs);
                        pMax.Project(cs);
                        // The bounds are replaced by the projected north-west and south-east
                        // corners.
                        lon = ppMin.X;
                        lon2 = pMax.X;
                        lat = ppMin.Y;
                        lat2 = pMax.Y;

                        // The rotation is the change in the top edge's angle, Atan of the slope
                        // after projection minus Atan of the slope before; an edge that stays
                        // horizontal gives 0 - 0 = 0.
                        double rotateRadian = 0;
                        try
                        {
                            rotateRadian = Math.Atan((ppMin.Y - ppMax.Y) / (ppMin.X - ppMax.X))
                            - Math.Atan((pmin.Y - pmax.Y) / (pmin.X - pmax.X));
                        }
                        catch { rotateRadian = 0; }
                        r.Rotate(ppMax, rotateRadian);
                    }

                    // The scale factors divide the target longitude and latitude spans by the
                    // raster's current extent height and width respectively.
                    double x_scale = (Math.Abs(lon2 - lon)) / (r.Extent.Height);
                    double y_scale = (Math.Abs(lat2 - lat)) / (r.Extent.Width);
                    r.ReScale(x_scale, y_scale);
                    // The shift moves the raster's upper-left corner (XMin, YMax) onto the tile's
                    // north-west corner.
                    r.Shift(lon - r.Extent.XMin, lat - r.Extent.YMax);
                    r.Name = file2;
                    return r;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }


        /// <summary>
        /// Hiding the layer refreshes the whole view so tiles already drawn are cleared; showing it
        /// relies on the next draw.
        /// </summary>
        public override bool Visible
        {
            get
            {
                return m_visible;
            }
            set
            {
                m_visible = value;
                if (!m_visible)
                {
                    MapControl.ActiveView.PartialRefresh(ESRI.ArcGIS.Carto.esriViewDrawPhase.esriViewAll, null, MapControl.ActiveView.Extent);
                }
            }
        }

        /// <summary>
        /// Builds the tile URL for the type with x, y and zoom as query values and the current
        /// culture name, e.g. zh-CN, as the language parameter; unknown types keep the default
        /// imagery URL. Returns null when the download fails with a WebException.
        /// </summary>
        private byte[] GetTitles(string type, string x, string y, string z)
        {
            var stLanguage = System.Globalization.CultureInfo.CurrentCulture.Name;
            Uri url = new Uri("http://mt3.google.cn/vt/lyrs=y@126&hl=" + stLanguage + "&gl=cn&src=app&s=G&x=" + x + "&y=" + y + "&z=" + z);
            switch (type)
            {
                case "地形":
                case "Terrain":
                    url = new Uri("http://mt3.google.cn/vt/lyrs=t@131,r@227000000&hl=" + stLanguage + "&gl=cn&x=" + x + "&y=" + y + "&z=" + z + "&s=Galile");
                    break;
                case "高程":
                case "Altitude":
                    url = new Uri("http://mt3.google.cn/vt/lyrs=m@207000000&hl=" + stLanguage + "&gl=CN&src=app&x=" + x + "&y=" + y + "&z=" + z + "&s=Galile");
                    break;
                case "影像":
                case "Image":
                    url = new Uri("http://mt3.google.cn/vt/lyrs=y@126&hl=" + stLanguage + "&gl=cn&src=app&s=G&x=" + x + "&y=" + y + "&z=" + z);
                    break;
                default:
                    break;
            }
            return GetBitmap(url);
        }

        private static byte[] GetBitmap(Uri uri)
        {
            byte[] img = null;
            try
            {
                // Sets the shared RequestHelper timeout to 800 ms for this and every later
                // request, replacing the default of 1000 ms.
                RequestHelper.Timeout = 800;
                HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(uri);
                webRequest.UserAgent = "Mozilla/5.0 (Windows NT 6.1; WOW64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/39.0.2171.95 Safari/537.36";
                img = RequestHelper.FetchImage(webRequest);
            }
            catch (WebException webException)
            {
                // Only WebException is caught here, which covers the timeouts and non-image
                // replies that FetchImage reports; other exceptions reach WriteToFile's catch.
                Console.WriteLine("Error loading tile webException: " + webException.Message + ". url: " + uri.AbsoluteUri);
            }
            return img;
        }
    }
}

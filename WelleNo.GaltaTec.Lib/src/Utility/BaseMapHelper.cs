/*
 * Keeps one network tile base map under the layers of the map page's AxMapControl. ChangeBaseMap
 * swaps that GoogleLayer and records it, its type and its service in static fields. ReloadBaseMap
 * clears the tile cache and adds the recorded type again. SaveMxd writes the map document with the
 * tile layer taken out and put back afterwards. ChangeBaseMap and SaveMxd return early when no map
 * page is open.
 */
using System;
using System.IO;
using System.Linq;

using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Controls;

using WelleNo.Plugin;
using WelleNo.GaltaTec.Lib.Api;
using WelleNo.GaltaTec.Lib.DbModels;
using WelleNo.Utility.Common;

namespace WelleNo.GaltaTec.Lib.Utility
{
    /// <summary>
    /// 底图帮助类
    /// <para>在地图页中切换网络底图（GoogleLayer瓦片），切换底图语言，并保存地图文档</para>
    /// </summary>
    static class BaseMapHelper
    {
        /// <summary>
        /// 当前显示的底图图层，未加载底图时为null
        /// </summary>
        public static ILayer baseMapLayer;

        /// <summary>
        /// 当前底图类型（底图按钮上的文字）
        /// </summary>
        private static string baseMapType;

        /// <summary>
        /// Keeps the service from the last ChangeBaseMap call, so ReloadBaseMap names the layer it
        /// adds again by the same lookup.
        /// </summary>
        private static IService<BaseMapInfo> baseMapService;

        /// <summary>
        /// 地图页保存与加载的地图文档
        /// </summary>
        public static string MxdFile => $"{PathHelper.GetCurrentRootPath()}SaudiArabia\\SaudiArabia.mxd";

        /// <summary>
        /// Null when no map page is shown.
        /// </summary>
        private static AxMapControl MapControl => GlobalUI.MapControlPage?.MapControl;

        /// <summary>
        /// 切换底图：先移除当前底图，不移除时再加载该类型的底图，放在所有图层之下
        /// </summary>
        /// <param name="type">底图类型，即影像/地形/矢量按钮上的文字（中文或英文）</param>
        /// <param name="remove">为true时只移除底图（按钮被取消选中）</param>
        /// <param name="service">底图信息服务，用其中同类型的底图名称命名图层</param>
        public static void ChangeBaseMap(string type, bool remove, IService<BaseMapInfo> service)
        {
            var mapControl = MapControl;
            if (mapControl == null)
            {
                return;
            }
            // Stored even on removal, so a later reload still has the service.
            baseMapService = service;
            // Any current base map is removed first, so switching type never stacks two tile
            // layers.
            if (baseMapLayer != null)
            {
                mapControl.Map.DeleteLayer(baseMapLayer);
                baseMapLayer = null;
                baseMapType = null;
            }
            if (!remove)
            {
                var layer = new GoogleLayer(mapControl, ToTileType(type));
                // Takes the Name of the first BaseMapInfo whose Type equals the button text; with
                // no service or no match the text itself is used, e.g. "Vector" stays "Vector".
                layer.Name = service?.GetAll().FirstOrDefault(p => p.Type == type)?.Name ?? type;
                // Index LayerCount places the layer after every other one, which puts it beneath
                // them.
                mapControl.AddLayer(layer, mapControl.LayerCount);
                baseMapLayer = layer;
                baseMapType = type;
            }
            // Runs after both branches so that a removal is also redrawn.
            mapControl.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewAll, null, null);
        }

        /// <summary>
        /// 底图切换为中文注记
        /// </summary>
        public static void ConvertMapToChinese()
        {
            // Takes the same steps as ConvertMapToEnglish; nothing here chooses the language.
            ReloadBaseMap();
        }

        /// <summary>
        /// 底图切换为英文注记
        /// </summary>
        public static void ConvertMapToEnglish()
        {
            ReloadBaseMap();
        }

        /// <summary>
        /// 保存地图文档；网络底图不保存在文档中，保存后重新加上
        /// </summary>
        public static void SaveMxd()
        {
            var mapControl = MapControl;
            if (mapControl == null)
            {
                return;
            }
            var layer = baseMapLayer;
            if (layer != null)
            {
                // Taken out so the network tiles are not written into the document; the finally
                // block adds it back even if saving throws.
                mapControl.Map.DeleteLayer(layer);
            }
            try
            {
                IMapDocument mapDoc = new MapDocumentClass();
                // An existing document is opened and its contents replaced; otherwise its folder
                // is created before New makes the file.
                if (File.Exists(MxdFile))
                {
                    mapDoc.Open(MxdFile, string.Empty);
                }
                else
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(MxdFile));
                    mapDoc.New(MxdFile);
                }
                mapDoc.ReplaceContents((IMxdContents)mapControl.Map);
                // Keeps the document's own relative-path setting when saving.
                mapDoc.Save(mapDoc.UsesRelativePaths, false);
                mapDoc.Close();
            }
            finally
            {
                if (layer != null)
                {
                    // Added back at the bottom, as in ChangeBaseMap.
                    mapControl.AddLayer(layer, mapControl.LayerCount);
                }
            }
        }

        /// <summary>
        /// 瓦片的注记语言随当前区域设置，缓存的瓦片是旧语言的，清除后重新加载当前底图
        /// </summary>
        private static void ReloadBaseMap()
        {
            // Null when no base map is shown; then only the cache is cleared and nothing is added.
            var type = baseMapType;
            var cache = $"{PathHelper.GetCurrentRootPath()}BaseMapTemp\\";
            if (Directory.Exists(cache))
            {
                // The recursive delete removes every cached tile, so the reload fetches fresh
                // ones.
                Directory.Delete(cache, true);
            }
            if (type != null)
            {
                ChangeBaseMap(type, false, baseMapService);
            }
        }

        /// <summary>
        /// 按钮文字转为GoogleLayer的瓦片类型：矢量图取GoogleLayer的"高程"瓦片（lyrs=m，矢量道路图）
        /// </summary>
        private static string ToTileType(string type)
        {
            // Example: "矢量" or "Vector" becomes "Altitude"; any other text, such as "影像", passes
            // through unchanged.
            switch (type)
            {
                case "矢量":
                case "Vector":
                    return "Altitude";
                default:
                    return type;
            }
        }
    }
}

/*
 * Turns items chosen in a StorageItemPicker into ArcGIS layers and can add them straight to a map
 * control. OpenLayer shows the picker and branches on the runtime type name of each item's Source.
 * File and directory paths are opened through MapDataServer.FromPath, and COM datasets are opened
 * through their workspace and the item name. Strings are parsed by SourceType, either as SDE
 * connection text or as web service descriptions, and any other source is cast to ILayer. A
 * failing item shows a message and is skipped, so the other picks still load. MidStrEx cuts a
 * value out of the newline-separated text that describes connections and services.
 */
using WelleNo.Arcgis.Controls.Model;
using WelleNo.Arcgis.Core.DataServer;
using WelleNo.Arcgis.Core.Model;
using WelleNo.Arcgis.Core.Utility;
using WelleNo.Controls;
using WelleNo.Plugin;
using WelleNo.Utility.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using Microsoft.Win32;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;

namespace WelleNo.Arcgis.Controls
{
    /// <summary>
    /// 本地文件选择器的扩展类
    /// </summary>
    public static class StorageItemPickerExtensions
    {
        /// <summary>
        /// 将选择返回的图层，直接添加到<see cref="ESRI.ArcGIS.Controls.AxMapControl" />
        /// </summary>
        /// <param name="picker"></param>
        /// <param name="MapControl"></param>
        public static void AddLayerToMap(this StorageItemPicker picker, ESRI.ArcGIS.Controls.AxMapControl MapControl)
        {
            // OpenLayer always returns a list, which is empty when nothing was picked or every
            // pick failed.
            var layers = OpenLayer(picker);
            var mapRefresh = MapControl.Map as IViewRefresh;
            // Progressive drawing is switched on before any layer is added, so each layer can draw
            // incrementally.
            mapRefresh.ProgressiveDrawing = true;
            if (layers != null)
            {
                foreach (var layer in layers)
                {
                    MapControl.AddLayer(layer);
                    // RefreshItem redraws just the layer that was added instead of the whole map.
                    mapRefresh.RefreshItem(layer);
                }
            }
        }

        /// <summary>
        /// 打开选择器，选择图层路径并返回图层
        /// </summary>
        /// <param name="picker"></param>
        /// <returns></returns>
        public static List<ILayer> OpenLayer(this StorageItemPicker picker)
        {
            List<ILayer> layers = new List<ILayer>();
            var itemLists = picker.PickItems();
            // A null or empty pick returns the empty list straight away, without showing the wait
            // indicator.
            if (itemLists != null && itemLists.Count > 0)
            {
                // The wait indicator is opened once for the whole batch and closed after the loop.
                WaitHelper.StartWaiting();
                foreach (StorageItem item in itemLists)
                {
                    ILayer destLayer = null;
                    string layerPath = null;
                    // The branch keys on the full type name; COM objects report System.__ComObject
                    // whatever interface they expose, which is why that case casts to IDataset.
                    string typeName = item.Source.GetType().FullName;
                    switch (typeName)
                    {
                        // File and directory cases only record the path; the layer is built after
                        // the switch by MapDataServer.FromPath.
                        case "System.IO.FileInfo":
                            layerPath = (item.Source as FileInfo).FullName;
                            break;
                        case "System.IO.DirectoryInfo":
                            layerPath = (item.Source as DirectoryInfo).FullName;
                            break;
                        case "System.__ComObject":
                            // The dataset's workspace and the item's name together identify the
                            // feature class to load from the geodatabase.
                            IWorkspace ws = (item.Source as IDataset).Workspace;
                            string fcName = item.Name;
                            var dbResult = MapDataServer.GetTargetLayersFromDb(ws, fcName);
                            // There are three outcomes: a null result means the type is
                            // unsupported, a result with a Layer is used, and any other result
                            // shows its ExcuteMeassage. The two failure cases skip the item with
                            // continue.
                            if (dbResult == null)
                            {
                                MessageService.ShowMessage("暂不支持该类型！");
                                continue;
                            }
                            else if (dbResult?.Layer != null)
                            {
                                destLayer = dbResult?.Layer;
                            }
                            else
                            {
                                MessageService.ShowError(dbResult.ExcuteMeassage);
                                continue;
                            }
                            break;
                        case "System.String":
                            // For string sources, SourceType chooses the format: the three SDE
                            // kinds are connection descriptions, and everything else is a web
                            // service.
                            var text = item.SourceType;
                            switch (text)
                            {
                                case "OracleSde":
                                    {
                                        SdeType connectType = SdeType.OracleSde;

                                        // The source text is read as lines of the form "key
                                        // value". Each MidStrEx call takes the text after a key up
                                        // to the next newline, and Trim removes the leftover
                                        // space. For example, in "ip host1\nport 5151\n", the key
                                        // "ip" leaves " host1", which trims to "host1". Every
                                        // value, including the last, must be followed by a
                                        // newline, or MidStrEx returns an empty string. IndexOf
                                        // matches the first occurrence of the key anywhere in the
                                        // text.
                                        string ipAddress = StorageItemPickerExtensions.MidStrEx(item.Source.ToString(), "ip", "\n").Trim();
                                        string port = StorageItemPickerExtensions.MidStrEx(item.Source.ToString(), "port ", "\n").Trim();
                                        string instance = StorageItemPickerExtensions.MidStrEx(item.Source.ToString(), "ins ", "\n").Trim();
                                        string user = StorageItemPickerExtensions.MidStrEx(item.Source.ToString(), "user ", "\n").Trim();
                                        string passwold = StorageItemPickerExtensions.MidStrEx(item.Source.ToString(), "password ", "\n").Trim();
                                        string userDB = StorageItemPickerExtensions.MidStrEx(item.Source.ToString(), "database ", "\n").Trim();
                                        string versionName = StorageItemPickerExtensions.MidStrEx(item.Source.ToString(), "version ", "\n").Trim();
                                        // FromSde returns a result carrying either a connected
                                        // Workspace or an ExcuteMeassage explaining the failure.
                                        var sdeResult = SdeUtility.FromSde(
                                         connectType,
                                         ipAddress,
                                         port,
                                          instance,
                                         user,
                                         passwold,
                                         userDB,
                                         versionName);
                                        if (sdeResult.Workspace != null)
                                        {
                                            // Every layer of the SDE workspace is gathered into a
                                            // single layer, which is named after the connecting
                                            // user.
                                            var layerResult = SdeUtility.GetAllLayers(sdeResult.Workspace);
                                            layerResult.Name = user;
                                            destLayer = layerResult;
                                        }
                                        else
                                        {
                                            MessageService.ShowError(sdeResult.ExcuteMeassage);
                                            continue;
                                        }
                                        break;
                                    }
                                case "PostgreSqlSde":
                                    {
                                        // Identical to the Oracle branch except for the SdeType
                                        // passed to FromSde.
                                        SdeType connectType = SdeType.PostgreSqlSde;
                                        string ipAddress = StorageItemPickerExtensions.MidStrEx(item.Source.ToString(), "ip", "\n").Trim();
                                        string port = StorageItemPickerExtensions.MidStrEx(item.Source.ToString(), "port ", "\n").Trim();
                                        string instance = StorageItemPickerExtensions.MidStrEx(item.Source.ToString(), "ins ", "\n").Trim();
                                        string user = StorageItemPickerExtensions.MidStrEx(item.Source.ToString(), "user ", "\n").Trim();
                                        string passwold = StorageItemPickerExtensions.MidStrEx(item.Source.ToString(), "password ", "\n").Trim();
                                        string userDB = StorageItemPickerExtensions.MidStrEx(item.Source.ToString(), "database ", "\n").Trim();
                                        string versionName = StorageItemPickerExtensions.MidStrEx(item.Source.ToString(), "version ", "\n").Trim();
                                        var sdeResult = SdeUtility.FromSde(
                                         connectType,
                                         ipAddress,
                                         port,
                                        instance,
                                         user,
                                         passwold,
                                         userDB,
                                         versionName);
                                        if (sdeResult.Workspace != null)
                                        {
                                            var layerResult = SdeUtility.GetAllLayers(sdeResult.Workspace);
                                            layerResult.Name = user;
                                            destLayer = layerResult;
                                        }
                                        else
                                        {
                                            MessageService.ShowError(sdeResult.ExcuteMeassage);
                                            continue;
                                        }
                                        break;
                                    }
                                case "SqlServerSde":
                                    {
                                        // Identical to the Oracle branch except for the SdeType
                                        // passed to FromSde.
                                        SdeType connectType = SdeType.SqlServerSde;
                                        string ipAddress = StorageItemPickerExtensions.MidStrEx(item.Source.ToString(), "ip", "\n").Trim();
                                        string port = StorageItemPickerExtensions.MidStrEx(item.Source.ToString(), "port ", "\n").Trim();
                                        string instance = StorageItemPickerExtensions.MidStrEx(item.Source.ToString(), "ins ", "\n").Trim();
                                        string user = StorageItemPickerExtensions.MidStrEx(item.Source.ToString(), "user ", "\n").Trim();
                                        string passwold = StorageItemPickerExtensions.MidStrEx(item.Source.ToString(), "password ", "\n").Trim();
                                        string userDB = StorageItemPickerExtensions.MidStrEx(item.Source.ToString(), "database ", "\n").Trim();
                                        string versionName = StorageItemPickerExtensions.MidStrEx(item.Source.ToString(), "version ", "\n").Trim();
                                        var sdeResult = SdeUtility.FromSde(
                                         connectType,
                                         ipAddress,
                                         port,
                                        instance,
                                         user,
                                         passwold,
                                         userDB,
                                         versionName);
                                        if (sdeResult.Workspace != null)
                                        {
                                            var layerResult = SdeUtility.GetAllLayers(sdeResult.Workspace);
                                            layerResult.Name = user;
                                            destLayer = layerResult;
                                        }
                                        else
                                        {
                                            MessageService.ShowError(sdeResult.ExcuteMeassage);
                                            continue;
                                        }
                                        break;
                                    }
                                default:
                                    {
                                        ILayerModel layerModel = null;
                                        string name = item.Name;
                                        // Replace removes every occurrence of "layer ", not only a
                                        // leading one.
                                        string serverUrl = item.Source.ToString().Replace("layer ", "");
                                        switch (item.SourceType)
                                        {
                                            case "WMTS":
                                                layerModel = MapServer.ReadWmtsServer(name, serverUrl);
                                                break;
                                            case "MapServer":
                                                {
                                                    // For MapServer, the first line is the service URL,
                                                    // and later lines carry "serviceName" and "isLan".
                                                    // The text must contain a newline, because Substring
                                                    // with a length of -1 throws
                                                    // ArgumentOutOfRangeException, which is not caught
                                                    // here.
                                                    string mapServerUrl = serverUrl.Substring(0, serverUrl.IndexOf("\n"));
                                                    string serviceName = StorageItemPickerExtensions.MidStrEx(serverUrl, "serviceName ", "\n").Trim();
                                                    // The flag is compared case-insensitively, so "isLan
                                                    // True\n" yields true, while a missing key or any
                                                    // other value leaves it false.
                                                    string isLan = StorageItemPickerExtensions.MidStrEx(serverUrl, "isLan", "\n").Trim().ToLower();
                                                    bool isLanServer = false;
                                                    if (isLan == "true")
                                                    {
                                                        isLanServer = true;
                                                    }
                                                    layerModel = MapServer.ReadMapServer(name, serviceName, isLanServer, mapServerUrl);
                                                    break;
                                                }
                                            case "ImageServer":
                                                layerModel = MapServer.ReadImageServer(name, serverUrl);
                                                break;
                                            case "WMS":
                                                layerModel = MapServer.ReadWmsServer(name, serverUrl);
                                                break;
                                            case "WCS":
                                                layerModel = MapServer.ReadWcsServer(name, serverUrl);
                                                break;
                                        }
                                        if (layerModel.Layer != null)
                                        {
                                            destLayer = layerModel.Layer;
                                        }
                                        else
                                        {
                                            MessageService.ShowError(layerModel.ExcuteMeassage);
                                            continue;
                                        }
                                        break;
                                    }
                            }

                            break;
                        default:
                            try
                            {
                                // The as-cast yields null instead of throwing when Source is not
                                // an ILayer.
                                destLayer = item.Source as ILayer;
                            }
                            catch
                            {
                                MessageService.ShowMessage("暂不支持该类型！");
                                continue;
                            }
                            break;
                    }
                    // Only the file and directory branches set layerPath, so the other branches
                    // skip this step.
                    if (layerPath != null)
                    {
                        // FromPath decides the layer type from the path; a result without a Layer
                        // shows its message and skips the item.
                        var ssLayerResult = MapDataServer.FromPath(layerPath);
                        if (ssLayerResult.Layer != null)
                        {
                            destLayer = ssLayerResult.Layer;
                        }
                        else
                        {
                            MessageService.ShowError(ssLayerResult.ExcuteMeassage);
                            continue;
                        }
                    }

                    // Layers are collected in pick order, which AddLayerToMap keeps when adding
                    // them.
                    layers.Add(destLayer);
                }
                WaitHelper.CloseWaiting();
            }
            return layers;
        }

        /// <summary>
        /// 截取固定的字符之间的字符串
        /// </summary>
        /// <param name="sourse"></param>
        /// <param name="startstr"></param>
        /// <param name="endstr"></param>
        /// <returns></returns>
        public static string MidStrEx(string sourse, string startstr, string endstr)
        {
            // An empty string is returned when the start marker is missing, when the end marker is
            // missing after it, or when an exception occurs, for example a null source; exceptions
            // are only logged at debug level.
            string result = string.Empty;
            try
            {
                int startindex, endindex;
                startindex = sourse.IndexOf(startstr);
                if (startindex == -1)
                {
                    return result;
                }
                // The search for the end marker starts after the start marker. For example,
                // MidStrEx("port 5151\nins x\n", "port ", "\n") finds the start at 0, leaving
                // "5151\nins x\n", and finds the end at 4.
                string tmpstr = sourse.Substring(startindex + startstr.Length);
                endindex = tmpstr.IndexOf(endstr);
                if (endindex == -1)
                {
                    return result;
                }
                // Remove keeps only the text before the end marker, so the example above returns
                // "5151".
                result = tmpstr.Remove(endindex);
            }
            catch (Exception e)
            {
                LogHelper.Debug("文件选择器，MidStrEx Error:" + e.Message);
            }
            return result;
        }
    }
}

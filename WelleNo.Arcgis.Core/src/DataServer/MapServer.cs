/*
 * Connects to WMTS, WMS and WCS services and to ArcGIS Server map and image services, and wraps
 * the resulting layer in an ILayerModel. Each public reader opens a connection from a property set
 * holding the address, then builds or picks a layer. It reports success or the caught exception's
 * message in ExcuteMeassage instead of throwing. The WMS and WCS readers let a layer factory
 * create every layer the service offers and keep the one whose name matches. The MapServer reader
 * first finds the named service through GetMapServer, then connects a map server layer to that
 * service's default map.
 */
namespace WelleNo.Arcgis.Core.DataServer
{
    using ESRI.ArcGIS.Carto;
    using ESRI.ArcGIS.esriSystem;
    using ESRI.ArcGIS.GISClient;
    using WelleNo.Arcgis.Core.Model;
    using System;

    public static partial class MapServer
    {
        #region  读取WMTS服务

        /// <summary>
        /// 读取WMTS服务
        /// </summary>
        /// <param name="url"></param>
        public static ILayerModel ReadWmtsServer(string url, string layerName)
        {
            ILayerModel layerModel = new ILayerModel();
            try
            {
                #region 方式1读取WMTS服务

                //1、读取wmts服务
                IPropertySet propertySet = new PropertySetClass();
                propertySet.SetProperty("url", url);
                // An empty layerName is not passed to the connection; any other value is.
                if (layerName != "")
                {
                    propertySet.SetProperty("layerName", layerName);
                }
                IWMTSConnectionFactory wmtsConnectionFactory = new WMTSConnectionFactoryClass();
                IWMTSConnection wmtsConnection = wmtsConnectionFactory.Open(propertySet, 0, null);

                // Create the WMTS layer.
                WMTSLayerClass wmtsLayer = new WMTSLayerClass();
                // The layer connects through the connection's full name rather than through the
                // connection object itself.
                IName wmtsName = wmtsConnection.FullName;
                IWMTSLayer pWMTSLayer = (IWMTSLayer)wmtsLayer;
                pWMTSLayer.Connect(wmtsName);

                ILayer pLayer = wmtsLayer as ILayer;
                // Cached makes the layer draw into its own display cache. The name is layerName as
                // given, so an empty string gives an unnamed layer.
                pLayer.Cached = true;
                pLayer.Name = layerName;

                layerModel.Layer = pLayer;
                layerModel.ExcuteMeassage = "读取成功";

                #endregion 方式1读取WMTS服务
            }
            catch (Exception ex)
            {
                layerModel.Layer = null;
                layerModel.ExcuteMeassage = ex.Message;
            }

            return layerModel;
        }

        #endregion  读取WMTS服务

        #region  读取WMS服务

        /// <summary>
        /// 读取WMS服务
        /// </summary>
        /// <param name="url"></param>
        public static ILayerModel ReadWmsServer(string url,string layerName)
        {
            ILayerModel layerModel = new ILayerModel();
            try
            {
                #region 方式2利用URL连接WMS服务

                //1、连接wms服务
                IPropertySet pPropSet = new PropertySetClass();
                pPropSet.SetProperty("url", url);

                IWMSConnectionFactory pWMSConnectionFactory = new WMSConnectionFactoryClass();
                IWMSConnection pWMSConnection = pWMSConnectionFactory.Open(pPropSet, 0, null);

                //2、获取WMS图层名字,只保留最后地图数据图层名称
                IWMSConnectionName pWMSConnectionName = pWMSConnection.FullName as IWMSConnectionName;
                ILayerFactory pLayerFactory = new EngineWMSMapLayerFactoryClass();
                // If the factory cannot create layers from this connection, the loop is skipped
                // and the not-found message is reported.
                if (pLayerFactory.get_CanCreate(pWMSConnectionName))
                {
                    IEnumLayer pEnumLayer = pLayerFactory.Create(pWMSConnectionName);
                    pEnumLayer.Reset();
                    ILayer pLayer = pEnumLayer.Next();

                    // The loop runs to the end, so if several map layers share the name, the last
                    // one wins. Layers that are not WMS map layers are ignored.
                    while (pLayer != null)
                    {
                        //筛选地图图层
                        if (pLayer is IWMSMapLayer)
                        {
                            if (pLayer.Name == layerName)
                            {
                                layerModel.Layer = pLayer;
                            }
                        }
                        pLayer = pEnumLayer.Next();
                    }
                }
               

                // Name matching above is exact and case-sensitive; for example, layerName roads
                // does not match a layer named Roads.
                if (layerModel.Layer == null)
                {
                    layerModel.ExcuteMeassage = "未找到" + layerName + "图层";
                }
                else
                {
                    layerModel.ExcuteMeassage = "读取成功！";
                }

                #endregion 方式2利用URL连接WMS服务
            }
            catch (Exception ex)
            { 
                layerModel.Layer = null;
                layerModel.ExcuteMeassage = ex.Message;
            }

            return layerModel;
        }

        #endregion  读取WMS服务

        #region 读取WCS服务

        /// <summary>
        /// 读取WCS服务
        /// </summary>
        /// <param name="url"></param>
        public static ILayerModel ReadWcsServer(string url, string layerName)
        {
            ILayerModel layerModel = new ILayerModel();
            try
            {   //1、连接wcs服务
                IPropertySet pPropSet = new PropertySetClass();
                pPropSet.SetProperty("url", url);

                IWCSConnectionFactory pWCSConnectionFactory = new WCSConnectionFactoryClass();
                IWCSConnection pWCSConnection = pWCSConnectionFactory.Open(pPropSet, 0, null);

                //2、获取WCS图层名字
                IWCSConnectionName pWCSConnectionName = pWCSConnection.FullName as IWCSConnectionName;
                // Same flow as the WMS reader, using the WCS layer factory and keeping only
                // IWCSLayer entries with the matching name.
                WCSLayerFactory pLayerFactory = new WCSLayerFactoryClass();
                if (pLayerFactory.get_CanCreate(pWCSConnectionName))
                {
                    IEnumLayer pEnumLayer = pLayerFactory.Create(pWCSConnectionName);
                    pEnumLayer.Reset();
                    ILayer pLayer = pEnumLayer.Next();

                    while (pLayer != null)
                    {
                        //筛选地图图层
                        if (pLayer is IWCSLayer)
                        {
                            if (pLayer.Name == layerName)
                            {
                                layerModel.Layer = pLayer;
                            }
                        }
                        pLayer = pEnumLayer.Next();
                    }
                }

                if (layerModel.Layer == null)
                {
                    layerModel.ExcuteMeassage = "未找到" + layerName + "图层";
                }
                else
                {
                    layerModel.ExcuteMeassage = "读取成功！";
                }
            }
            catch (Exception ex)
            {
                layerModel.Layer = null;
                layerModel.ExcuteMeassage = ex.Message;
            }

            return layerModel;
        }

        #endregion 读取WCS服务

        #region MapServer

        /// <summary>
        /// 读取MapServer服务并绘制出矢量数据
        /// </summary>
        /// <param name="hostOrUrl"></param>
        /// <param name="serviceName"></param>
        /// <param name="isLAN"></param>
        public static ILayerModel ReadMapServer(string hostOrUrl, string serviceName, bool isLAN)
        {
            // Passes a null layerName, so the layer takes the service name.
            return ReadMapServer(hostOrUrl, serviceName, isLAN, null);
        }

        /// <summary>
        /// 读取MapServer服务，图层名为空时以服务名命名
        /// </summary>
        /// <param name="hostOrUrl"></param>
        /// <param name="serviceName"></param>
        /// <param name="isLAN"></param>
        /// <param name="layerName"></param>
        public static ILayerModel ReadMapServer(string hostOrUrl, string serviceName, bool isLAN, string layerName)
        {
            ILayerModel layerModel = new ILayerModel();
            try
            {
                IAGSServerObjectName serverObjectName = GetMapServer(hostOrUrl, serviceName, isLAN);
                // GetMapServer returns null both when no service matches and when the connection
                // itself fails, so either case produces the not-found message.
                if (serverObjectName == null)
                {
                    layerModel.ExcuteMeassage = "未找到" + serviceName + "服务";
                    return layerModel;
                }
                // Opening the name yields the map server, whose default map name is needed to
                // connect the layer.
                IMapServer mapServer = (IMapServer)((IName)serverObjectName).Open();
                IMapServerLayer mapServerLayer = new MapServerLayerClass();
                mapServerLayer.ServerConnect(serverObjectName, mapServer.DefaultMapName);
                ILayer layer = (ILayer)mapServerLayer;
                // For example, serviceName World with a null or empty layerName gives a layer
                // named World.
                layer.Name = string.IsNullOrEmpty(layerName) ? serviceName : layerName;
                layerModel.Layer = layer;
                layerModel.ExcuteMeassage = "读取成功！";
            }
            catch (Exception ex)
            {
                layerModel.Layer = null;
                layerModel.ExcuteMeassage = ex.Message;
            }
            return layerModel;
        }

        #endregion MapServer

        #region ImageServer

        /// <summary>
        /// 读取ImageServer服务并绘制出栅格数据
        /// </summary>
        /// <param name="url"></param>
        public static ILayerModel ReadImageServer(string url, string layerName)
        {
            ILayerModel layerModel = new ILayerModel();
            try
            {
                ImageServerLayerClass imageServerLayer = new ImageServerLayerClass();
                // The image service is read by URL, and its raster is rewrapped in a plain raster
                // layer named layerName.
                imageServerLayer.Initialize(url);
                ESRI.ArcGIS.Geodatabase.IRaster iRaster = imageServerLayer.Raster;
                IRasterLayer rasterLayer = new RasterLayerClass();
                rasterLayer.CreateFromRaster(iRaster);
                rasterLayer.Name = layerName;

                layerModel.Layer = rasterLayer;
                layerModel.ExcuteMeassage = "读取成功";
            }
            catch (Exception ex)
            {
                layerModel.Layer = null;
                layerModel.ExcuteMeassage = ex.Message;
            }

            return layerModel;
        }

        #endregion ImageServer

        #region 读取ags在线url服务

        /// <summary>
        /// 获取地图服务
        /// </summary>
        /// <param name="pHostOrUrl"></param>
        /// <param name="pServiceName"></param>
        /// <param name="pIsLAN"></param>
        /// <returns></returns>
        private static IAGSServerObjectName GetMapServer(string pHostOrUrl, string pServiceName, bool pIsLAN)
        {
            {
                try
                {
                    IPropertySet pName = new PropertySetClass();
                    // A LAN connection addresses the server by machine name; otherwise the value
                    // is passed as the server URL.
                    if (pIsLAN)
                    {
                        pName.SetProperty("machine", pHostOrUrl);
                    }
                    else
                    {
                        pName.SetProperty("url", pHostOrUrl);
                    }
                    IAGSServerConnection conn = new AGSServerConnectionFactoryClass().Open(pName, 0);
                    IAGSEnumServerObjectName serverObejectName = conn.ServerObjectNames;

                    serverObejectName.Reset();
                    IAGSServerObjectName serviceObjName = serverObejectName.Next();
                    while (serviceObjName != null)
                    {
                        // Service names compare case-insensitively, while the type must be exactly
                        // MapServer, so an image service with the same name is skipped.
                        if (serviceObjName.Name.ToLower() == pServiceName.ToLower() && serviceObjName.Type == "MapServer")
                        {
                            return serviceObjName;
                        }
                        serviceObjName = serverObejectName.Next();
                    }
                    return null;
                }
                catch
                {
                    // Any exception, including a failed connection or a null service name, is
                    // swallowed and reported to the caller as no match.
                    return null;
                }
            }
        }

        #endregion 读取ags在线url服务
    }
}

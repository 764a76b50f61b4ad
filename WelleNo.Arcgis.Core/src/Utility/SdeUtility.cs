/*
 * Thin helpers for an enterprise geodatabase workspace that is already open. Listing and deletion
 * forward to MapDataServer, and dataset creation calls the workspace directly. FromSde passes its
 * connection parameters straight to WorkspaceServer.FromSde. Unlike the gdb and mdb helpers, these
 * take the workspace itself, so opening it and handling open failures is left to the caller or to
 * FromSde.
 */
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using WelleNo.Arcgis.Core.DataServer;
using WelleNo.Arcgis.Core.Model;
using WelleNo.Utility.Common;
using System.Collections.Generic;

namespace WelleNo.Arcgis.Core.Utility
{
    public static class SdeUtility
    {
        /// <summary>
        /// 从sde中获取所有的图层
        /// </summary>
        /// <param name="workspace"></param>
        /// <returns></returns>
        public static ILayer GetAllLayers(IWorkspace workspace)
        {
            // Returns whatever MapDataServer builds; GetLayerList relies on this being a group
            // layer.
            return MapDataServer.GetAllLayersFromDb(workspace);
        }

        /// <summary>
        /// 获取地图图层列表
        /// </summary>
        /// <param name="workspace"></param>
        /// <returns></returns>
        public static List<IFeatureLayer> GetLayerList(IWorkspace workspace)
        {
            // The as cast gives null when the result is not a group layer, and that null is passed
            // on to MapDataServer.
            return MapDataServer.GetLayerListFromGroupLayer(GetAllLayers(workspace) as IGroupLayer);
        }

        /// <summary>
        /// 尝试在sde中创建要素数据集
        /// </summary>
        /// <param name="workspace"></param>
        /// <param name="strDatasetName"></param>
        /// <param name="spatialReference"></param>
        /// <returns></returns>
        public static bool TryCreateFeatureDataset(IWorkspace workspace, string strDatasetName, ISpatialReference spatialReference)
        {
            bool isSuccessful = false;
            // The workspace must implement IFeatureWorkspace. Otherwise the cast gives null, and
            // the call below throws inside the try and is reported as false.
            IFeatureWorkspace featureWorkspace = workspace as IFeatureWorkspace;
            try
            {
                featureWorkspace.CreateFeatureDataset(strDatasetName, spatialReference);
                isSuccessful = true;
            }
            catch (System.Exception e)
            {
                // Only the exception message is logged, and the caller receives just false.
                LogHelper.Debug("sde中创建要素数据集出错：" + e.Message);
            }
            return isSuccessful;
        }

        /// <summary>
        /// 尝试删除db中图层
        /// </summary>
        /// <param name="workspace"></param>
        /// <param name="targetFeatureName"></param>
        /// <returns></returns>
        public static BoolModel TryDeleteLayer(IWorkspace workspace, string targetFeatureName)
        {
            // Success and message come entirely from MapDataServer; nothing is checked here.
            return MapDataServer.TryDeleteLayerFromDb(workspace, targetFeatureName);
        }

        /// <summary>
        /// 尝试删除db中要素数据集
        /// </summary>
        /// <param name="workspace"></param>
        /// <param name="targetDatasetName"></param>
        /// <returns></returns>
        public static BoolModel TryDeleteDataset(IWorkspace workspace, string targetDatasetName)
        {
            return MapDataServer.TryDeleteDatasetFromDb(workspace, targetDatasetName);
        }

        /// <summary>
        /// 通过sde连接数据库
        /// </summary>
        /// <param name="sdeType"></param>
        /// <param name="server"></param>
        /// <param name="port"></param>
        /// <param name="service"></param>
        /// <param name="user"></param>
        /// <param name="password"></param>
        /// <param name="databse"></param>
        /// <param name="version"></param>
        /// <returns></returns>
        public static IWorkspaceModel FromSde(SdeType sdeType, string server, string port, string service, string user, string password, string databse = null, string version = "sde.DEFAULT")
        {
            // version defaults to sde.DEFAULT and databse defaults to null; every argument is
            // passed through unchanged.
            return WorkspaceServer.FromSde(sdeType, server, port, service, user, password, databse, version);
        }

    }
}

/*
 * Helpers for personal geodatabases (mdb) that open a workspace by path through
 * WorkspaceServer.FromMdb and pass it to MapDataServer to list or delete layers and feature
 * datasets. A workspace that cannot be opened yields a model carrying the open call's message
 * rather than an exception. Creation uses the Access workspace factory and returns a BoolModel,
 * whose message holds the exception text on failure.
 */
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.Geodatabase;
using WelleNo.Arcgis.Core.DataServer;
using WelleNo.Arcgis.Core.Model;
using WelleNo.Plugin;
using WelleNo.Utility.Common;
using System;
using System.Collections.Generic;
using System.IO;

namespace WelleNo.Arcgis.Core.Utility
{
    public static class MdbUtility
    {
        /// <summary>
        /// 从mdb中获取所有的图层
        /// </summary>
        /// <param name="fullPath"></param>
        /// <returns></returns>
        public static ILayerModel GetAllLayers(string fullPath)
        {
            // When opening fails, the returned model has a null Layer and the reason in
            // ExcuteMeassage, so callers must check Layer first.
            IWorkspaceModel workspaceModel = WorkspaceServer.FromMdb(fullPath);
            if (workspaceModel.Workspace is not null)
            {
                return new ILayerModel() { Layer = MapDataServer.GetAllLayersFromDb(workspaceModel.Workspace) };
            }
            else
            {
                return new ILayerModel() { ExcuteMeassage = workspaceModel.ExcuteMeassage, Layer = null };
            }
        }

        /// <summary>
        /// 获取图层列表
        /// </summary>
        /// <param name="fullpath"></param>
        /// <returns></returns>
        public static List<IFeatureLayer> GetLayerList(string fullpath)
        {
            // The model's Layer is cast to IGroupLayer and can be null.
            return MapDataServer.GetLayerListFromGroupLayer(GetAllLayers(fullpath).Layer as IGroupLayer);
        }

        /// <summary>
        /// 尝试创建mdb
        /// </summary>
        /// <param name="fullpath"></param>
        /// <returns></returns>
        public static BoolModel TryCreate(string fullpath)
        {
            BoolModel boolModel = new BoolModel();
            // The path is split at its last backslash. For example, D:\data\a.mdb gives folder
            // D:\data and name a.mdb. Without a backslash, Substring throws before the try is
            // entered.
            string fileDir = fullpath.Substring(0, fullpath.LastIndexOf("\\"));
            string fileName = fullpath.Substring(fullpath.LastIndexOf("\\") + 1);
            try
            {
                // For an existing file, the user sees an error, and the model is returned with
                // IfSuccess left unset and no message.
                if (File.Exists(fullpath))
                {
                    MessageService.ShowError("该mdb已存在，请重新命名！");
                }
                else
                {
                    IWorkspaceFactory workspaceFactory = new AccessWorkspaceFactoryClass();
                    workspaceFactory.Create(fileDir, fileName, null, 0);
                    boolModel.IfSuccess = true;
                }
            }
            catch (Exception e)
            {
                LogHelper.Debug("创建mdb", e);
                boolModel.IfSuccess = false;
                // The exception text is returned to the caller as well as logged.
                boolModel.ExcuteMessage = e.Message;
            }
            return boolModel;
        }

        /// <summary>
        /// 尝试删除database中的图层
        /// </summary>
        /// <param name="fullpath"></param>
        /// <param name="targetFeatureName"></param>
        /// <returns></returns>
        public static BoolModel TryDeleteLayer(string fullpath,string targetFeatureName)
        {
            // When the workspace opens, the result comes from MapDataServer; otherwise it carries
            // the open call's message with IfSuccess false.
            IWorkspaceModel workspaceModel = WorkspaceServer.FromMdb(fullpath);
            if (workspaceModel.Workspace is not null)
            {
                return MapDataServer.TryDeleteLayerFromDb(workspaceModel.Workspace, targetFeatureName);
            }
            else
            {
                return new BoolModel() { ExcuteMessage=workspaceModel.ExcuteMeassage,IfSuccess=false};
            }
        }

        /// <summary>
        /// 尝试删除db中要素数据集
        /// </summary>
        /// <param name="fullpath"></param>
        /// <param name="targetDatasetName"></param>
        /// <returns></returns>
        public static BoolModel TryDeleteDataset(string fullpath, string targetDatasetName)
        {
            // This mirrors TryDeleteLayer, but the name given is that of a feature dataset.
            IWorkspaceModel workspaceModel = WorkspaceServer.FromMdb(fullpath);
            if (workspaceModel.Workspace is not null)
            {
                return MapDataServer.TryDeleteDatasetFromDb(workspaceModel.Workspace, targetDatasetName);
            }
            else
            {
                return new BoolModel() { IfSuccess = false, ExcuteMessage = workspaceModel.ExcuteMeassage };
            }
        }
    }
}

/*
 * Helpers for file geodatabases that open a workspace by path through WorkspaceServer.FromGdb and
 * hand it to MapDataServer to list or delete layers and feature datasets. When the workspace
 * cannot be opened, these helpers do not throw; they copy the open call's message into the
 * returned model. Creation goes through the file-geodatabase workspace factory and reports failure
 * as false, with the exception logged.
 */
using System;
using System.IO;
using System.Collections.Generic;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.Geodatabase;
using WelleNo.Arcgis.Core.Model;
using WelleNo.Arcgis.Core.DataServer;
using ESRI.ArcGIS.Carto;
using WelleNo.Utility.Common;
using WelleNo.Plugin;

namespace WelleNo.Arcgis.Core.Utility
{
    public static class GdbUtility
    {
        /// <summary>
        /// 从gdb中获取所有的图层
        /// </summary>
        /// <param name="fullPath"></param>
        /// <returns></returns>
        public static ILayerModel GetAllLayers(string fullPath)
        {
            // On failure Layer stays null, so callers must check it and read ExcuteMeassage for
            // the reason.
            ILayerModel layerModel = new ILayerModel();
            IWorkspaceModel workspaceModel = WorkspaceServer.FromGdb(fullPath);
            if (workspaceModel.Workspace is not null)
            {
                layerModel.Layer = MapDataServer.GetAllLayersFromDb(workspaceModel.Workspace);
            }
            else
            {
                layerModel.ExcuteMeassage = workspaceModel.ExcuteMeassage;
                layerModel.Layer = null;
            }
            return layerModel;
        }

        /// <summary>
        /// 获取gdb中的图层列表
        /// </summary>
        /// <param name="fullpath"></param>
        /// <returns></returns>
        public static List<IFeatureLayer> GetLayerList(string fullpath)
        {
            // The result of GetAllLayers is an ILayerModel; its Layer holds the group layer.
            return MapDataServer.GetLayerListFromGroupLayer(GetAllLayers(fullpath).Layer as IGroupLayer);
        }

        /// <summary>
        /// 尝试创建gdb
        /// </summary>
        /// <param name="fullpath"></param>
        /// <returns></returns>
        public static bool TryCreate(string fullpath)
        {
            bool isSuccessful = false;
            // The path is split at its last backslash. For example, D:\data\a.gdb gives folder
            // D:\data and name a.gdb. A path without a backslash makes LastIndexOf return -1, and
            // Substring then throws before the try.
            string fileDir = fullpath.Substring(0, fullpath.LastIndexOf("\\"));
            string fileName = fullpath.Substring(fullpath.LastIndexOf("\\") + 1);
            try
            {
                // When the path already exists, the user is shown an error and false is returned
                // without creating anything.
                if (File.Exists(fullpath))
                {
                    MessageService.ShowError("该gdb已存在，请重新命名！");
                }
                else
                {
                    IWorkspaceFactory workspaceFactory = new FileGDBWorkspaceFactoryClass();
                    workspaceFactory.Create(fileDir, fileName, null, 0);
                    isSuccessful = true;
                }
            }
            catch (Exception e)
            {
                LogHelper.Debug("创建gdb", e);
                isSuccessful = false;
            }
            return isSuccessful;
        }

        /// <summary>
        /// 尝试删除数据库中图层
        /// </summary>
        /// <param name="fullpath"></param>
        /// <param name="targetFeatureName"></param>
        /// <returns></returns>
        public static BoolModel TryDeleteLayer(string fullpath, string targetFeatureName)
        {
            // When the workspace opens, success and message come from MapDataServer; otherwise the
            // BoolModel carries the open call's message.
            IWorkspaceModel workspaceModel = WorkspaceServer.FromGdb(fullpath);
            if (workspaceModel.Workspace is not null)
            {
                return MapDataServer.TryDeleteLayerFromDb(workspaceModel.Workspace, targetFeatureName);
            }
            else
            {
                return new BoolModel() { IfSuccess = false, ExcuteMessage = workspaceModel.ExcuteMeassage };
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
            // This follows the same pattern as TryDeleteLayer, but for a feature dataset name.
            IWorkspaceModel workspaceModel = WorkspaceServer.FromGdb(fullpath);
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

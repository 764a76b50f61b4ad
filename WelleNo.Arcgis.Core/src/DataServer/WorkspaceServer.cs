/*
 * Static helpers open an ArcGIS workspace from a shapefile, raster, personal geodatabase, file
 * geodatabase, CAD file or SDE connection. They also find the workspace holding a named feature
 * dataset or layer inside an open database. Each helper wraps its result in an IWorkspaceModel
 * whose ExcuteMeassage is a success text, an exception message or a not-found text, with Workspace
 * null in the last two cases. FromSde builds a KEY=value string and hands it to
 * GeoDbConnectionHelper. Some openers give their factory COM object back through
 * ReleaseWorkSpaceFactory.
 */
using System;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.DataSourcesGDB;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.DataSourcesRaster;
using ESRI.ArcGIS.DataSourcesFile;
using ESRI.ArcGIS.GISClient;
using WelleNo.Utility.Common;
using ESRI.ArcGIS.Geometry;
using WelleNo.Arcgis.Core.Model;

namespace WelleNo.Arcgis.Core.DataServer
{
    /// <summary>
    /// 工作空间管理类
    /// </summary>
    public static class WorkspaceServer
    {
        /// <summary>
        /// 根据Shp文件获取工作空间
        /// </summary>
        /// <param name="lFullPath">Shp文件全路径，包括文件名</param>
        /// <returns></returns>
        public static IWorkspaceModel FromShp(string lFullPath)
        {
            IWorkspaceModel lModel = new IWorkspaceModel();
            // The workspace is the folder above the file: "D:\data\roads.shp" gives "D:\data". A
            // path without a backslash makes Substring throw here, outside the try, so the
            // exception reaches the caller.
            string workspacePath = lFullPath.Substring(0, lFullPath.LastIndexOf("\\"));
            ESRI.ArcGIS.Geodatabase.IWorkspace lWorkspace = null;
            ESRI.ArcGIS.Geodatabase.IWorkspaceFactory lWorkspaceFactory = new ESRI.ArcGIS.DataSourcesFile.ShapefileWorkspaceFactoryClass();
            try
            {
                //借助IPropertySet接口传递一些参数
                IPropertySet lPropertySet = new PropertySetClass();
                lPropertySet.SetProperty("DATABASE", workspacePath);
                lWorkspace = lWorkspaceFactory.Open(lPropertySet, 0);
                lModel.Workspace = lWorkspace;
                lModel.ExcuteMeassage = "读取成功！";
            }
            catch (Exception ex)
            {
                lModel.Workspace = null;
                lModel.ExcuteMeassage = ex.Message;
                LogHelper.Error("获取shp工作空间出错：" + ex.Message);
            }
            // The factory is released whether the open succeeded or failed, after any workspace
            // has already been taken from it.
            ReleaseWorkSpaceFactory(lWorkspaceFactory);
            return lModel;
        }
        /// <summary>
        /// 根据栅格文件获取工作空间
        /// </summary>
        /// <param name="lFullPath">栅格文件全路径，包括文件名</param>
        /// <returns></returns>
        public static IWorkspaceModel FromRaster(string lFullPath)
        {
            IWorkspaceModel lModel = new IWorkspaceModel();
            IWorkspace lWorkspace = null;
            try
            {
                // This split sits inside the try, so a path with no backslash comes back as a
                // failure model instead of throwing.
                string workspacePath = lFullPath.Substring(0, lFullPath.LastIndexOf("\\"));
                string rasterName = lFullPath.Substring(lFullPath.LastIndexOf("\\") + 1, lFullPath.Length - (lFullPath.LastIndexOf("\\") + 1));
                IWorkspaceFactory lWorkspaceFactory = new ESRI.ArcGIS.DataSourcesRaster.RasterWorkspaceFactoryClass();
                // OpenFromFile receives the containing folder, so the workspace is that folder
                // rather than the raster file itself.
                lWorkspace = lWorkspaceFactory.OpenFromFile(workspacePath, 0);
                lModel.Workspace = lWorkspace;
                lModel.ExcuteMeassage = "读取成功！";
            }
            catch (Exception ex)
            {
                lModel.Workspace = null;
                lModel.ExcuteMeassage = ex.Message;
                LogHelper.Error("获取栅格数据工作空间出错：" + ex.Message);
            }
            return lModel;
        }

        /// <summary>
        /// 根据Mdb文件获取工作空间
        /// </summary>
        /// <param name="lFullPath">Mdb文件全路径，包括文件名</param>
        /// <returns></returns>
        public static IWorkspaceModel FromMdb(string lFullPath)
        {
            IWorkspaceModel lModel = new IWorkspaceModel();
            IWorkspace lWorkspace = null;
            // The factory is created before the try so that the finally block can release it on
            // both outcomes.
            IWorkspaceFactory lWorkspaceFactory = new AccessWorkspaceFactoryClass();
            try
            {
                // The full .mdb path is passed unchanged, since a personal geodatabase is a single
                // file.
                lWorkspace = lWorkspaceFactory.OpenFromFile(lFullPath, 0);
                lModel.Workspace = lWorkspace;
                lModel.ExcuteMeassage = "读取成功！";
            }
            catch (Exception ex)
            {
                lModel.Workspace = null;
                lModel.ExcuteMeassage = ex.Message;
                LogHelper.Error("获取mdb工作空间出错:" + ex.Message);
            }
            finally
            {
                ReleaseWorkSpaceFactory(lWorkspaceFactory);
            }
            return lModel;
        }
        /// <summary>
        /// 根据Gdb数据库源获取工作空间
        /// </summary>
        /// <param name="lFullPath">gdb数据库源全路径，包括文件名</param>
        /// <returns></returns>
        public static IWorkspaceModel FromGdb(string lFullPath)
        {
            IWorkspaceModel lModel = new IWorkspaceModel();
            IWorkspace lWorkspace = null;
            try
            {
                ESRI.ArcGIS.DataSourcesGDB.FileGDBWorkspaceFactoryClass pWorkSpaceFactoryClass = new ESRI.ArcGIS.DataSourcesGDB.FileGDBWorkspaceFactoryClass();
                IWorkspaceFactory vWorkspaceFactory = pWorkSpaceFactoryClass as IWorkspaceFactory;
                // lFullPath is the .gdb folder itself and is opened as given.
                lWorkspace = vWorkspaceFactory.OpenFromFile(lFullPath, 0);
                lModel.Workspace = lWorkspace;
                lModel.ExcuteMeassage = "读取成功！";
                // Release sits inside the try, so it runs only after OpenFromFile has returned.
                ReleaseWorkSpaceFactory(pWorkSpaceFactoryClass as IWorkspaceFactory);
            }
            catch (Exception ex)
            {
                lModel.Workspace = null;
                lModel.ExcuteMeassage = ex.Message;
                LogHelper.Error("获取gdb工作空间出错：" + ex.Message);
            }
            return lModel;
        }
        /// <summary>
        /// 根据cad数据库源获取工作空间
        /// </summary>
        /// <param name="lFullPath">cad数据库源全路径，包括文件名</param>
        /// <returns></returns>
        public static IWorkspaceModel FromCad(string lFullPath)
        {
            IWorkspaceModel lModel = new IWorkspaceModel();
            IWorkspace lWorkspace = null;
            try
            {
                // As with shapefiles, the CAD workspace is the drawing's folder; a path without a
                // backslash is caught below.
                string cadWorkspacePath = lFullPath.Substring(0, lFullPath.LastIndexOf("\\"));
                IWorkspaceFactory pWorkspaceFactory = new ESRI.ArcGIS.DataSourcesFile.CadWorkspaceFactoryClass();
                lWorkspace = pWorkspaceFactory.OpenFromFile(cadWorkspacePath, 0);
                lModel.Workspace = lWorkspace;
                lModel.ExcuteMeassage = "读取成功！";
            }
            catch (Exception ex)
            {
                lModel.Workspace = null;
                lModel.ExcuteMeassage = ex.Message;
                LogHelper.Error("获取cad工作空间出错：" + ex.Message);
            }
            return lModel;
        }

        /// <summary>
        /// 根据sde数据库源获取工作空间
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
            IWorkspaceModel lModel = new IWorkspaceModel();
            // Empty arguments become the literal text "null" so every key appears in the string.
            // For example, server "gis01" with no port gives "SERVER=gis01;PORT=null;...". A null
            // version yields "VERSION=", and ConnectToRemoteSde then falls back to sde.DEFAULT.
            try
            {
                //拼接连接字符串
                string connectionString = "SERVER=" + (string.IsNullOrEmpty(server) ? "null" : server)
                                  + ";PORT=" + (string.IsNullOrEmpty(port) ? "null" : port)
                                  + ";SERVICE=" + (string.IsNullOrEmpty(service) ? "null" : service)
                                  + ";DATABASE=" + (string.IsNullOrEmpty(databse) ? "null" : databse)
                                  + ";USER=" + (string.IsNullOrEmpty(user) ? "null" : user)
                                  + ";PASSWORD=" + (string.IsNullOrEmpty(password) ? "null" : password)
                                  + ";VERSION=" + version + ";";
                GeoDbConnectionHelper helper = new GeoDbConnectionHelper();
                helper.ParseConnectionString(connectionString);
                // sdeType.ToString() gives the member name that ConnectToRemoteSde switches on,
                // and SdeType.Null matches none of its cases. The helper is local, so its
                // CurrentWorkspace goes out of scope with it.
                lModel = helper.ConnectToRemoteSde(sdeType.ToString());
            }
            catch (Exception ex)
            {
                lModel.Workspace = null;
                lModel.ExcuteMeassage = ex.Message;
                LogHelper.Error("获取sde工作空间出错", ex);
            }
            return lModel;
        }

        /// <summary>
        /// 释放工作空间工厂
        /// </summary>
        /// <param name="pWSF"></param>
        public static void ReleaseWorkSpaceFactory(IWorkspaceFactory pWSF)
        {
            // The factory must implement IWorkspaceFactoryLockControl; otherwise the as-cast gives
            // null and reading SchemaLockingEnabled throws.
            IWorkspaceFactoryLockControl pWSFL = pWSF as IWorkspaceFactoryLockControl;
            if (pWSFL.SchemaLockingEnabled)
            {
                pWSFL.DisableSchemaLocking();
            }
            // ReleaseComObject drops the runtime wrapper's reference, so the factory variable must
            // not be used after this call.
            System.Runtime.InteropServices.Marshal.ReleaseComObject(pWSF);
        }
        /// <summary>
        /// 从数据库中获取指定数据集的工作空间
        /// </summary>
        /// <param name="dbWorkspace">数据库工作空间</param>
        /// <param name="datasetName">数据层名</param>
        /// <returns></returns>
        public static IWorkspaceModel GetDatasetWorkspaceFromDb(IWorkspace dbWorkspace, string datasetName)
        {
            IWorkspaceModel lModel = new IWorkspaceModel();
            IWorkspace lWorkspace = null;
            IEnumDataset enumDataset;
            // Only feature datasets are listed, and the first whose name equals datasetName
            // exactly is returned.
            enumDataset = dbWorkspace.get_Datasets(
            ESRI.ArcGIS.Geodatabase.esriDatasetType.esriDTFeatureDataset);
            enumDataset.Reset();
            IDataset dataset = enumDataset.Next();
            while (dataset != null)
            {
                if (dataset.Type == esriDatasetType.esriDTFeatureDataset)
                {
                    // Each feature dataset is opened before its name is compared. One that fails
                    // to open throws out of the method even when it is not the one sought, since
                    // nothing here catches.
                    IFeatureDataset featurelayer = (dbWorkspace as IFeatureWorkspace).OpenFeatureDataset(dataset.Name);
                    if (dataset.Name == datasetName)
                    {
                        lWorkspace = featurelayer.Workspace;
                        lModel.Workspace = lWorkspace;
                        lModel.ExcuteMeassage = "读取成功！";
                        return lModel;
                    }
                }
                dataset = enumDataset.Next();
            }
            // Every match returns inside the loop, so Workspace is null here and the message
            // becomes the not-found text.
            if (lModel.Workspace == null)
            {
                lModel.ExcuteMeassage = "未找到";
            }
            return lModel;
        }

        /// <summary>
        /// 从数据库中获取指定图层的workspace
        /// </summary>
        /// <param name="dbWorkspace">数据库Workspace</param>
        /// <param name="layerName">图层名称</param>
        /// <returns></returns>
        public static IWorkspaceModel GetLayerWorkspaceFromDb(IWorkspace dbWorkspace, string layerName)
        {
            IWorkspaceModel lModel = new IWorkspaceModel();
            IWorkspace lWorkspace = null;
            IEnumDataset enumDataset;
            // esriDTAny lists both feature datasets, whose member classes are searched, and
            // standalone feature classes at the top level.
            enumDataset = dbWorkspace.get_Datasets(
            ESRI.ArcGIS.Geodatabase.esriDatasetType.esriDTAny);
            enumDataset.Reset();
            IDataset dataset = enumDataset.Next();
            while (dataset != null)
            {
                if (dataset is IFeatureDataset)
                {
                    IFeatureWorkspace workspace = dbWorkspace as IFeatureWorkspace;
                    // The subsets of each feature dataset are walked. An error inside one dataset
                    // is logged by the catch below, and the search moves on to the next top-level
                    // dataset.
                    IEnumDataset enumDataset1 = workspace.OpenFeatureDataset(dataset.Name).Subsets;
                    enumDataset1.Reset();
                    try
                    {
                        IDataset temp1;
                        while ((temp1 = enumDataset1.Next()) != null)
                        {
                            if (temp1 is IFeatureClass)
                            {
                                // A class matches when its alias or its name equals layerName. The
                                // alias test opens the class by name first, so that open runs for
                                // every candidate.
                                if (workspace.OpenFeatureClass(temp1.Name).AliasName == layerName || temp1.Name == layerName)
                                {
                                    lWorkspace = temp1.Workspace;
                                    lModel.Workspace = lWorkspace;
                                    lModel.ExcuteMeassage = "读取成功！";
                                    return lModel;
                                }

                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Debug("读取sde数据出错：" + ex.Message);
                    }
                }
                else if (dataset is IFeatureClass)
                {
                    // Top-level feature classes use the same alias-or-name test but sit outside
                    // any try, so an error opening one propagates to the caller.
                    IFeatureWorkspace workspace = dbWorkspace as IFeatureWorkspace;
                    if (workspace.OpenFeatureClass(dataset.Name).AliasName == layerName || dataset.Name == layerName)
                    {
                        lWorkspace = dataset.Workspace;
                        lModel.Workspace = lWorkspace;
                        lModel.ExcuteMeassage = "读取成功！";
                        return lModel;
                    }
                }
                dataset = enumDataset.Next();
            }
            // Reached only without a match, so the not-found text is set and Workspace stays null.
            if (lModel.Workspace == null)
            {
                lModel.ExcuteMeassage = "未找到";
            }
            return lModel;
        }
    }
}

/*
 * Builds ArcGIS Engine layers from local files and geodatabase workspaces, and deletes feature
 * classes or feature datasets from a workspace. FromPath picks a reader by the lowercased path
 * suffix. Shapefiles go to ShpUtility, and rasters and CAD drawings are opened through their
 * folder workspace factories. Personal and file geodatabases are opened through WorkspaceServer
 * and expanded by GetAllLayersFromDb, and map documents are copied layer by layer.
 * GetAllLayersFromDb and GetTargetLayersFromDb walk the same dataset tree: the first collects
 * everything into group layers, the second returns the first dataset or feature class whose name
 * matches. Results come back in ILayerModel or BoolModel, with a message beside the layer or flag.
 */
namespace WelleNo.Arcgis.Core.DataServer
{
    using ESRI.ArcGIS.Carto;
    using ESRI.ArcGIS.DataSourcesFile;
    using ESRI.ArcGIS.DataSourcesGDB;
    using ESRI.ArcGIS.DataSourcesRaster;
    using ESRI.ArcGIS.Geodatabase;
    using WelleNo.Arcgis.Core.Model;
    using WelleNo.Arcgis.Core.Utility;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Holds no fields, so its methods share no state and can be called in any order.
    /// </summary>
    public static class MapDataServer
    {
        #region 导入图层

        /// <summary>
        /// 文件路径
        /// </summary>
        /// <param name="fullPath"></param>
        /// <returns></returns>
        public static ILayerModel FromPath(string fullPath)
        {
            ILayerModel layerModel = new ILayerModel();
            // Splits on the last backslash: for C:\data\roads.dwg the folder is C:\data\ with the
            // trailing slash kept, and the name with extension is roads.dwg. A path with no
            // backslash gives an empty folder and the whole string as the name, since LastIndexOf
            // returns -1.
            string filePath = fullPath.Substring(0, fullPath.LastIndexOf(@"\") + 1);
            string fileName = Path.GetFileNameWithoutExtension(fullPath);
            string filefullName = fullPath.Substring(fullPath.LastIndexOf(@"\") + 1); //带后缀

            // Suffix tests run on a lowercased copy, so .SHP and .shp match alike. The first
            // matching branch wins, and a path that matches none leaves Layer null for the check
            // at the end.
            if (fullPath.ToLower().EndsWith(".shp"))//读取shp格式文件
            {
                // Shapefiles return ShpUtility's model directly and skip the unsupported-type
                // check below.
                return ShpUtility.TryReadShp(fullPath);
            }
            else if (fullPath.ToLower().EndsWith("tif") || fullPath.ToLower().EndsWith("tiff") || fullPath.ToLower().EndsWith("grd"))//读取tif格式文件
            {
                RasterWorkspaceFactoryClass tifWorkspaceFactory = new RasterWorkspaceFactoryClass();
                // The raster workspace is the containing folder, and the dataset inside it is
                // opened by file name including the extension.
                IRasterDataset rasterDataset = (tifWorkspaceFactory.OpenFromFile(filePath, 0) as IRasterWorkspace).OpenRasterDataset(filefullName);
                IRasterLayer tifRasterLayer = new RasterLayerClass();
                tifRasterLayer.CreateFromDataset(rasterDataset);
                layerModel.Layer = tifRasterLayer;

                // Only the factory is released; the raster dataset is not, since the returned
                // layer is built from it.
                Marshal.FinalReleaseComObject(tifWorkspaceFactory);
            }
            else if (fullPath.ToLower().EndsWith(".dwg"))//读取dwg格式文件
            {
                IWorkspaceFactory cadWorkspaceFactory = new CadWorkspaceFactoryClass();
                IFeatureWorkspace cadWorkspace = (IFeatureWorkspace)cadWorkspaceFactory.OpenFromFile(filePath, 0);
           
                // All of the drawing's feature classes go under one group layer named after the
                // file, for example roads.dwg.
                IGroupLayer featureLayers = new GroupLayerClass();
                featureLayers.Name = filefullName;
                // The CAD workspace is the folder, and the drawing itself is opened as a feature
                // dataset whose classes are enumerated below.
                IFeatureDataset cadDataset = cadWorkspace.OpenFeatureDataset(filefullName);
                IFeatureClassContainer cadPolyClass = (IFeatureClassContainer)cadDataset;
                for (int cadPolyClassIndex = 0; cadPolyClassIndex < cadPolyClass.ClassCount; ++cadPolyClassIndex)
                {
                    IFeatureClass cadPolyLineFeatureClass = cadPolyClass.get_Class(cadPolyClassIndex);
                    IFeatureLayer cadPolyLineFeatureLayer;
                    // Annotation classes get a CAD annotation layer; every other feature type gets
                    // a plain feature layer.
                    if (cadPolyLineFeatureClass.FeatureType == esriFeatureType.esriFTAnnotation)
                    {
                        cadPolyLineFeatureLayer = new CadAnnotationLayerClass();
                    }
                    else
                    {
                        cadPolyLineFeatureLayer = new FeatureLayerClass();
                    }
                    cadPolyLineFeatureLayer.Name = cadPolyLineFeatureClass.AliasName;
                    cadPolyLineFeatureLayer.FeatureClass = cadPolyLineFeatureClass;
                    featureLayers.Add(cadPolyLineFeatureLayer);
                }
                // The factory, workspace and dataset wrappers are released only after every layer
                // has been given its feature class.
                Marshal.FinalReleaseComObject(cadWorkspaceFactory);
                Marshal.FinalReleaseComObject(cadWorkspace);
                Marshal.FinalReleaseComObject(cadDataset);
                Marshal.FinalReleaseComObject(cadPolyClass);

                layerModel.Layer = featureLayers;
            }
            else if (fullPath.ToLower().EndsWith("mdb"))//读取mdb格式文件
            {
                // WorkspaceServer opens the .mdb. A null result returns here with Layer null and a
                // null message, before the unsupported-type message is ever set.
                IWorkspaceModel workspaceModel = WorkspaceServer.FromMdb(fullPath);

                if (workspaceModel == null)
                {
                    layerModel.ExcuteMeassage = workspaceModel != null ? workspaceModel.ExcuteMeassage : null;
                    layerModel.Layer = null;
                    return layerModel;
                }

                // The whole geodatabase becomes one group layer, renamed after the file so it
                // appears as, for example, parcels.mdb.
                IGroupLayer mdbLayers = GetAllLayersFromDb(workspaceModel.Workspace);
                mdbLayers.Name = filefullName;

                layerModel.Layer = mdbLayers;
              
            }
            else if (fullPath.ToLower().EndsWith("gdb"))//读取gdb格式文件
            {
                // Same flow as the .mdb branch, but the file geodatabase is opened through
                // WorkspaceServer.FromGdb.
                IWorkspaceModel workspaceModel = WorkspaceServer.FromGdb(fullPath);

                if (workspaceModel == null)
                {
                    layerModel.ExcuteMeassage = workspaceModel != null ? workspaceModel.ExcuteMeassage : null;
                    layerModel.Layer = null;
                    return layerModel;
                }

                IGroupLayer gdbLayers = GetAllLayersFromDb(workspaceModel.Workspace);
                gdbLayers.Name = filefullName;

                layerModel.Layer = gdbLayers;
            }
            else if (fullPath.ToLower().EndsWith("mxd"))
            {
                // Opens the map document with an empty password and reads only its first map; any
                // further data frames are ignored.
                MapDocumentClass mapDoc = new MapDocumentClass();
                mapDoc.Open(fullPath, "");
                IMap map = mapDoc.get_Map(0);

                IGroupLayer groupLayer = new GroupLayerClass();

                // Layers are added in the map's index order. A map with no layers still yields a
                // non-null empty group layer, so it counts as supported.
                for (int i = 0; i < map.LayerCount; i++)
                {
                    groupLayer.Add(map.get_Layer(i));
                }
                groupLayer.Name = filefullName;
                layerModel.Layer = groupLayer;
            }

            // Reached by unrecognised suffixes and by any branch that left Layer null.
            if (layerModel.Layer == null)
            {
                layerModel.ExcuteMeassage = "暂不支持该类型数据";
                return layerModel;
            }

            return layerModel;
        }

        /// <summary>
        /// 从SDE数据库中导入图层
        /// </summary>
        /// <param name="address"></param>
        public static ILayer FromSde(string server, string port, string service, string user, string password, string databse = null, SdeType sdeType = SdeType.OracleSde, string version = "sde.DEFAULT")
        {
            // The Workspace property is read straight off WorkspaceServer's result. If that
            // workspace is null, the method returns null instead of a group layer.
            IWorkspace workspace = WorkspaceServer.FromSde(sdeType, server, port, service, user, password, databse, version).Workspace;

            if (workspace != null)
            {
                return GetAllLayersFromDb(workspace);
            }

            return null;
        }

        /// <summary>
        /// 数据库中提取数据
        /// </summary>
        /// <param name="pWorkspace"></param>
        public static IGroupLayer GetAllLayersFromDb(IWorkspace pWorkspace)
        {
            // Callers get an empty group layer rather than null when pWorkspace is null or holds
            // nothing usable.
            IGroupLayer groupLayer = new GroupLayerClass();
            if (pWorkspace != null)
            {
                // Only top-level datasets are enumerated, and feature datasets are opened to reach
                // their classes. Types other than feature dataset, feature class and raster are
                // skipped.
                IEnumDataset pEnumDataset = pWorkspace.get_Datasets(esriDatasetType.esriDTAny);
                pEnumDataset.Reset();
                IDataset pDataset = pEnumDataset.Next();
                while (pDataset != null)
                {
                    if (pDataset.Type == esriDatasetType.esriDTFeatureDataset)
                    {
                        IFeatureWorkspace pFW = pWorkspace as IFeatureWorkspace;
                        // The feature dataset is opened before the try, so a failure here
                        // propagates to the caller instead of being logged.
                        IEnumDataset pDatasetSet = pFW.OpenFeatureDataset(pDataset.Name).Subsets;
                        pDatasetSet.Reset();
                        try
                        {
                            IDataset Subdataset;
                            IGroupLayer subGroupLayer = new GroupLayerClass();
                            subGroupLayer.Name = pDataset.Name;
                            // Each feature class in the dataset becomes a layer inside a subgroup
                            // named after the dataset; subsets that are not feature classes are
                            // skipped.
                            while ((Subdataset = pDatasetSet.Next()) != null)
                            {
                                if (Subdataset is IFeatureClass)
                                {
                                    IFeatureClass pFeatureClass = pFW.OpenFeatureClass(Subdataset.Name);
                                    IFeatureLayer featureLayer = new FeatureLayerClass();
                                    featureLayer.FeatureClass = pFeatureClass;
                                    try
                                    {
                                        // Drops everything up to the first dot of the alias, so
                                        // SDE.ROADS becomes ROADS. With no dot, IndexOf gives -1
                                        // and Substring(0) keeps the whole alias.
                                        string aliasName = pFeatureClass.AliasName.Substring(pFeatureClass.AliasName.IndexOf(".") + 1);
                                        featureLayer.Name = aliasName;
                                    }
                                    catch
                                    {
                                        // Falls back to the untrimmed alias if trimming throws.
                                        featureLayer.Name = pFeatureClass.AliasName;
                                    }
                                    subGroupLayer.Add(featureLayer);
                                }
                            }
                            // The subgroup is added only after all its classes load. An exception
                            // inside the try drops the whole subgroup and is logged, and the walk
                            // moves on to the next dataset.
                            groupLayer.Add(subGroupLayer);
                        }
                        catch (Exception ex)
                        {
                            WelleNo.Utility.Common.LogHelper.Debug("读取sde数据出错：" + ex.Message);
                        }
                    }
                    else if (pDataset.Type == esriDatasetType.esriDTFeatureClass)
                    {
                        IFeatureWorkspace pFWorkspace = pWorkspace as IFeatureWorkspace;
                        // Standalone feature classes are added directly to the top-level group,
                        // with the same alias trimming.
                        IFeatureClass pFeatureClass = pFWorkspace.OpenFeatureClass(pDataset.Name);
                        IFeatureLayer featureLayer = new FeatureLayerClass();
                        featureLayer.FeatureClass = pFeatureClass;
                        try
                        {
                            string aliasName = pFeatureClass.AliasName.Substring(pFeatureClass.AliasName.IndexOf(".") + 1);
                            featureLayer.Name = aliasName;
                        }
                        catch
                        {
                            featureLayer.Name = pFeatureClass.AliasName;
                        }
                        groupLayer.Add(featureLayer);
                    }
                    else if (pDataset.Type == esriDatasetType.esriDTRasterDataset)
                    {
                        IRasterWorkspace pRasterWorkSpace = pWorkspace as IRasterWorkspace;
                        // Raster datasets are opened through the workspace's raster interface and
                        // added as raster layers beside the feature layers.
                        IRasterDataset raserDataSet = pRasterWorkSpace.OpenRasterDataset(pDataset.Name);
                        IRasterLayer rasterLayer = new RasterLayerClass();
                        rasterLayer.CreateFromDataset(raserDataSet);
                        groupLayer.Add(rasterLayer);
                    }
                    pDataset = pEnumDataset.Next();
                }
            }
            return groupLayer;
        }

        #endregion 导入图层

        #region 删除数据

        /// <summary>
        /// 从关系型数据库指定要素层
        /// </summary>
        /// <param name="workspace"></param>
        /// <param name="targetFeatureName"></param>
        public static BoolModel TryDeleteLayerFromDb(IWorkspace workspace, string targetFeatureName)
        {
            BoolModel boolModel = new BoolModel();
            try
            {
                // Walks every dataset name, checking standalone feature classes and one level into
                // feature datasets. The match is an exact, case-sensitive string comparison.
                IEnumDatasetName enumDatasetName = workspace.get_DatasetNames(esriDatasetType.esriDTAny);
                IDatasetName datasetName = enumDatasetName.Next();

                while (datasetName != null)
                {
                    if (datasetName.Type == esriDatasetType.esriDTFeatureClass)
                    {
                        // Every feature class with that name is deleted, not only the first, and
                        // the scan continues afterwards.
                        if (datasetName.Name == targetFeatureName)
                        {
                            IFeatureWorkspaceManage workspaceManage = workspace as IFeatureWorkspaceManage;
                            workspaceManage.DeleteByName(datasetName);
                            // Only a deletion sets IfSuccess. With no match it keeps BoolModel's
                            // initial value and no message is set.
                            boolModel.IfSuccess = true;
                        }
                    }
                    else if (datasetName.Type == esriDatasetType.esriDTFeatureDataset)
                    {
                        // Feature classes inside a feature dataset are found through its subset
                        // names, for example a target ROADS inside dataset TRANSPORT.
                        IEnumDatasetName subDatasetNameList = datasetName.SubsetNames;
                        IDatasetName subDatasetName = subDatasetNameList.Next();
                        while (subDatasetName != null)
                        {
                            if (subDatasetName.Type == esriDatasetType.esriDTFeatureClass)
                            {
                                if (subDatasetName.Name == targetFeatureName)
                                {
                                    IFeatureWorkspaceManage workspaceManage = workspace as IFeatureWorkspaceManage;
                                    workspaceManage.DeleteByName(subDatasetName);
                                    boolModel.IfSuccess = true;
                                }
                            }
                            subDatasetName = subDatasetNameList.Next();
                        }
                    }

                    datasetName = enumDatasetName.Next();
                }
            }
            catch (Exception ex)
            {
                // Any failure lands here with IfSuccess false and the exception message. This
                // includes a null workspace, or one that is not a feature workspace manager, where
                // the as-cast gives null.
                boolModel.IfSuccess = false;
                boolModel.ExcuteMessage = ex.Message;
                WelleNo.Utility.Common.LogHelper.Debug("删除数据库指定图层出错：" + ex.Message);
            }

            return boolModel;
        }

        /// <summary>
        /// 从关系型数据库删除指定数据集
        /// </summary>
        /// <param name="workspace"></param>
        /// <param name="targetDatasetName"></param>
        public static BoolModel TryDeleteDatasetFromDb(IWorkspace workspace, string targetDatasetName)
        {
            BoolModel boolModel = new BoolModel();
            try
            {
                IFeatureWorkspace pWorkspace1 = workspace as IFeatureWorkspace;

                // Only feature dataset names are enumerated, so a standalone feature class with
                // the target name is never deleted here.
                IEnumDatasetName enumDatasetName = workspace.get_DatasetNames(esriDatasetType.esriDTFeatureDataset);
                IDatasetName datasetName = enumDatasetName.Next();

                while (datasetName != null)
                {
                    // The direct cast to IFeatureWorkspaceManage throws if the workspace lacks it,
                    // and the catch turns that into IfSuccess false.
                    if (datasetName.Name == targetDatasetName)
                    {
                        ((IFeatureWorkspaceManage)pWorkspace1).DeleteByName(datasetName);
                        boolModel.IfSuccess = true;
                    }

                    datasetName = enumDatasetName.Next();
                }
            }
            catch (Exception ex)
            {
                boolModel.IfSuccess = false;
                boolModel.ExcuteMessage = ex.Message;
                WelleNo.Utility.Common.LogHelper.Debug("删除数据库指定数据集出错：" + ex.Message);
            }
            return boolModel;
        }

        #endregion 删除数据

        /// <summary>
        /// 从组图层获取链表
        /// </summary>
        /// <param name="groupLayer"></param>
        /// <returns></returns>
        public static List<IFeatureLayer> GetLayerListFromGroupLayer(IGroupLayer groupLayer)
        {
            // Flattens at most two levels: feature layers directly in the group, and feature
            // layers inside its immediate child groups. Deeper groups and non-feature layers such
            // as rasters are left out.
            List<IFeatureLayer> DataNameList = new List<IFeatureLayer>();
            ICompositeLayer pcl = groupLayer as ICompositeLayer;
            for (int i = 0; i < pcl.Count; i++)
            {
                ILayer pLayer = pcl.get_Layer(i);
                if (!(pLayer is IGroupLayer) && pLayer is IFeatureLayer)
                {
                    IFeatureLayer pFlayer1 = pLayer as IFeatureLayer;
                    if (pFlayer1 != null)
                        DataNameList.Add(pFlayer1);
                }
                else if (pLayer is IGroupLayer)
                {
                    ICompositeLayer pcl2 = pLayer as ICompositeLayer;
                    for (int j = 0; j < pcl2.Count; j++)
                    {
                        ILayer ppLayer = pcl2.get_Layer(j);
                        if (!(ppLayer is IGroupLayer) && ppLayer is IFeatureLayer)
                        {
                            IFeatureLayer ppFlayer = ppLayer as IFeatureLayer;
                            if (ppFlayer != null)
                                DataNameList.Add(ppFlayer);
                        }
                    }
                }
            }
            return DataNameList;
        }

        /// <summary>
        /// 从数据库中读取指定要素层
        /// </summary>
        /// <param name="pWorkspace">数据库</param>
        /// <param name="dataname">指定的数据</param>
        public static ILayerModel GetTargetLayersFromDb(IWorkspace pWorkspace, string dataname)
        {
            // Returns at the first match in enumeration order. A matching feature dataset comes
            // back as a group of its feature classes, a matching feature class (inside another
            // feature dataset or at top level) as one feature layer, and a matching raster dataset
            // as a raster layer.
            ILayerModel layerModel = new ILayerModel();
            try
            {
                // With a null workspace, or when nothing matches, the model comes back with Layer
                // untouched and no message.
                if (pWorkspace != null)
                {
                    IEnumDataset pEnumDataset = pWorkspace.get_Datasets(esriDatasetType.esriDTAny);
                    pEnumDataset.Reset();
                    IDataset pDataset = pEnumDataset.Next();
                    while (pDataset != null)
                    {
                        if (pDataset.Type == esriDatasetType.esriDTFeatureDataset)
                        {
                            if (pDataset.Name == dataname)
                            {
                                IFeatureWorkspace pFW = pWorkspace as IFeatureWorkspace;
                                IEnumDataset pDatasetSet = pFW.OpenFeatureDataset(pDataset.Name).Subsets;
                                pDatasetSet.Reset();
                                try
                                {
                                    IDataset Subdataset;
                                    IGroupLayer subGroupLayer = new GroupLayerClass();
                                    subGroupLayer.Name = pDataset.Name;
                                    while ((Subdataset = pDatasetSet.Next()) != null)
                                    {
                                        if (Subdataset is IFeatureClass)
                                        {
                                            IFeatureClass pFeatureClass = pFW.OpenFeatureClass(Subdataset.Name);
                                            IFeatureLayer featureLayer = new FeatureLayerClass();
                                            featureLayer.FeatureClass = pFeatureClass;
                                            try
                                            {
                                                string aliasName = pFeatureClass.AliasName.Substring(pFeatureClass.AliasName.IndexOf(".") + 1);
                                                featureLayer.Name = aliasName;
                                            }
                                            catch
                                            {
                                                featureLayer.Name = pFeatureClass.AliasName;
                                            }
                                            subGroupLayer.Add(featureLayer);
                                        }
                                    }

                                    // The group is named after the dataset and returned as soon as
                                    // all its feature classes are wrapped.
                                    layerModel.Layer = subGroupLayer;

                                    return layerModel;
                                }
                                catch (Exception ex)
                                {
                                    // An error inside a matched dataset records the message and
                                    // keeps walking the remaining datasets, so a later match can
                                    // still set Layer and return.
                                    layerModel.ExcuteMeassage = ex.Message;
                                    layerModel.Layer = null;
                                    WelleNo.Utility.Common.LogHelper.Debug("读取sde数据出错：" + ex.Message);
                                }
                            }
                            else
                            {
                                // Feature datasets whose own name does not match are still opened,
                                // to look among their subsets for a feature class named dataname.
                                IFeatureWorkspace pFW = pWorkspace as IFeatureWorkspace;
                                IEnumDataset pDatasetSet = pFW.OpenFeatureDataset(pDataset.Name).Subsets;
                                pDatasetSet.Reset();
                                try
                                {
                                    IDataset Subdataset;
                                    while ((Subdataset = pDatasetSet.Next()) != null)
                                    {
                                        if (Subdataset is IFeatureClass && Subdataset.Name == dataname)
                                        {
                                            IFeatureClass pFeatureClass = pFW.OpenFeatureClass(Subdataset.Name);
                                            IFeatureLayer featureLayer = new FeatureLayerClass();
                                            featureLayer.FeatureClass = pFeatureClass;
                                            try
                                            {
                                                string aliasName = pFeatureClass.AliasName.Substring(pFeatureClass.AliasName.IndexOf(".") + 1);
                                                featureLayer.Name = aliasName;
                                            }
                                            catch
                                            {
                                                featureLayer.Name = pFeatureClass.AliasName;
                                            }

                                            layerModel.Layer = featureLayer;

                                            return layerModel;
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    layerModel.ExcuteMeassage = ex.Message;
                                    layerModel.Layer = null;
                                    WelleNo.Utility.Common.LogHelper.Debug("读取sde数据出错：" + ex.Message);
                                }
                            }
                        }
                        else if (pDataset.Type == esriDatasetType.esriDTFeatureClass)
                        {
                            if (pDataset.Name == dataname)
                            {
                                IFeatureWorkspace pFWorkspace = pWorkspace as IFeatureWorkspace;
                                IFeatureClass pFeatureClass = pFWorkspace.OpenFeatureClass(pDataset.Name);
                                IFeatureLayer featureLayer = new FeatureLayerClass();
                                featureLayer.FeatureClass = pFeatureClass;
                                try
                                {
                                    string aliasName = pFeatureClass.AliasName.Substring(pFeatureClass.AliasName.IndexOf(".") + 1);
                                    featureLayer.Name = aliasName;
                                }
                                catch (Exception ex)
                                {
                                    // The message is recorded, but Layer is then set to the layer
                                    // with the untrimmed alias below, so the caller gets both a
                                    // layer and an error message.
                                    layerModel.ExcuteMeassage = ex.Message;
                                    layerModel.Layer = null;
                                    featureLayer.Name = pFeatureClass.AliasName;
                                }

                                layerModel.Layer = featureLayer;

                                return layerModel;
                            }
                        }
                        else if (pDataset.Type == esriDatasetType.esriDTRasterDataset)
                        {
                            if (pDataset.Name == dataname)
                            {
                                IRasterWorkspace pRasterWorkSpace = pWorkspace as IRasterWorkspace;
                                IRasterDataset raserDataSet = pRasterWorkSpace.OpenRasterDataset(pDataset.Name);
                                IRasterLayer rasterLayer = new RasterLayerClass();
                                rasterLayer.CreateFromDataset(raserDataSet);

                                layerModel.Layer = rasterLayer;

                                return layerModel;
                            }
                        }
                        pDataset = pEnumDataset.Next();
                    }
                }

                return layerModel;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}

/*
 * Opens and creates shapefiles through the shapefile workspace factory. TryReadShp opens the
 * file's folder as a workspace and wraps the named shapefile in a feature layer named after the
 * class alias. It returns the layer in a model with a status message, and the factory is released
 * whether or not reading succeeds. TryCreateFeatureLayer builds an empty shapefile with an object
 * ID and a Z-enabled SHAPE field of the requested geometry type. It reports failure through its
 * out message and a false result.
 */
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.DataSourcesFile;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using WelleNo.Arcgis.Core.DataServer;
using WelleNo.Arcgis.Core.Model;
using WelleNo.Utility.Common;
using System;
using System.IO;

namespace WelleNo.Arcgis.Core.Utility
{
    public static class ShpUtility
    {
        /// <summary>
        /// 尝试读取shp文件为图层
        /// </summary>
        /// <param name="fullPath"></param>
        public static ILayerModel TryReadShp(string fullPath)
        {
            ILayerModel layerModel = new ILayerModel();
            // The folder keeps its trailing backslash. For example, D:\shp\roads.shp gives D:\shp\
            // and the class name roads. A path with no backslash gives an empty folder string.
            string shpDir = fullPath.Substring(0, fullPath.LastIndexOf("\\") + 1);
            string shpFileName = Path.GetFileNameWithoutExtension(fullPath);
            IWorkspaceFactory workspaceFactory = new ShapefileWorkspaceFactoryClass();
            IPropertySet propertySet = new PropertySetClass();
            // DATABASE is the property the shapefile factory reads as the folder to open.
            propertySet.SetProperty("DATABASE", shpDir);
            try
            {
                IFeatureWorkspace workspace = (workspaceFactory.Open(propertySet, 0) as IFeatureWorkspace);
                IFeatureClass featureClass = workspace.OpenFeatureClass(shpFileName);//这一步是读取shp文件        
                IFeatureLayer pLayer = new FeatureLayerClass();
                pLayer.FeatureClass = featureClass;
                // The layer takes the class's alias name, not the file name.
                pLayer.Name = featureClass.AliasName;

                layerModel.Layer = pLayer;
                layerModel.ExcuteMeassage = "读取成功";
            }
            catch (Exception e)
            {

                LogHelper.Debug("shp转dwg" + e.Message);
                // On failure Layer is null, and the exception text replaces the success message.
                layerModel.Layer = null;
                layerModel.ExcuteMeassage = e.Message;
            }
            finally
            {
                //no use object release
                WorkspaceServer.ReleaseWorkSpaceFactory(workspaceFactory);
            }
            return layerModel;
        }

        /// <summary>
        /// 尝试创建一个要素图层
        /// </summary>
        /// <param name="shpFullFilePath"></param>
        /// <param name="reference"></param>
        /// <param name="type"></param>
        /// <param name="errMessage"></param>
        /// <returns></returns>
        public static bool TryCreateFeatureLayer(string shpFullFilePath, ISpatialReference reference, esriGeometryType type, out string errMessage)
        {
            // An out parameter must be assigned on every path, so it is cleared first and stays
            // empty on success.
            errMessage = "";
            try
            {

                // The class is created in the shapefile workspace of the file's folder, so the
                // shapefile is written to shpFullFilePath.
                IWorkspaceFactory workspaceFactory = new ShapefileWorkspaceFactoryClass();
                IWorkspace workspace = workspaceFactory.OpenFromFile(Path.GetDirectoryName(shpFullFilePath), 0);

                IFields fs = new Fields();
                IFieldsEdit fse = fs as IFieldsEdit;
                IField idField = new Field();
                IFieldEdit idFieldEdit = idField as IFieldEdit;
                idFieldEdit.Name_2 = "OBJECTID";
                idFieldEdit.Type_2 = esriFieldType.esriFieldTypeOID;
                idFieldEdit.IsNullable_2 = false;
                idFieldEdit.Required_2 = false;

                fse.AddField(idField);

                IFieldEdit geometryFieldEdit = new Field() as IFieldEdit;
                IGeometryDef geometryDef = new GeometryDef();
                IGeometryDefEdit geometryDefEdit = (IGeometryDefEdit)geometryDef;
                // type picks the geometry, for example esriGeometryPolyline for lines, while Z is
                // enabled for every type.
                geometryDefEdit.GeometryType_2 = type;
                geometryDefEdit.GridCount_2 = 1;
                geometryDefEdit.HasM_2 = false;
                geometryDefEdit.HasZ_2 = true;
                // The reference is stored in the geometry definition and so becomes the
                // shapefile's coordinate system.
                geometryDefEdit.SpatialReference_2 = reference;
                geometryFieldEdit.Name_2 = "SHAPE";
                geometryFieldEdit.Type_2 = esriFieldType.esriFieldTypeGeometry;
                geometryFieldEdit.GeometryDef_2 = geometryDef;
                geometryFieldEdit.IsNullable_2 = true;
                geometryFieldEdit.Required_2 = true;

                fse.AddField(geometryFieldEdit);

                IFeatureWorkspace fWorkspace = (IFeatureWorkspace)workspace;
                // The created class is not returned, so success only means that creation did not
                // throw; callers reopen the file to use it.
                IFeatureClass pFeatureClass = fWorkspace.CreateFeatureClass(Path.GetFileNameWithoutExtension(shpFullFilePath), fs, null, null, esriFeatureType.esriFTSimple, "SHAPE", "");
            }
            catch (Exception e)
            {
                // The exception text goes to the caller through errMessage as well as to the log.
                errMessage = e.Message;
                LogHelper.Debug("shp转dwg" + e.Message);
                return false;
            }
            return true;
        }
    }
}

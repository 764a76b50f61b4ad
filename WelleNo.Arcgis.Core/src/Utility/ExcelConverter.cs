/*
 * Turns a spreadsheet of point coordinates into point features, either in an in-memory feature
 * class or in a shapefile on disk. Both converters build the same schema: an object ID, a point
 * SHAPE field that has Z only when a Z column name is given, a text spatialReference field, and
 * double X, Y and Z fields. Each then reads the sheet through ExcelToDataTable and creates and
 * stores one point feature per data row. Coordinates are read from the named columns as text and
 * parsed as doubles, so each named column must exist and hold numbers. ExcelToDataTable reads only
 * the first worksheet and takes column names from its header row.
 */
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Export;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.DataSourcesFile;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using System;
using System.Data;
using System.IO;
using WelleNo.Utility.Common;

namespace WelleNo.Arcgis.Core.Utility
{
    public static class ExcelConverter
    {
        /// <summary>
        /// 把记录有空间信息的excel转为内存要素类
        /// </summary>
        /// <param name="fullPath">excel全路径</param>
        /// <param name="xFiledName">x坐标字段名</param>
        /// <param name="yFieldName">y坐标字段名</param>
        /// <param name="spatialReference">空间参考</param>
        /// <returns></returns>
        public static IFeatureClass ToFeatureClass(
            string fullPath,
            string xFiledName,
            string yFieldName,
            ISpatialReference spatialReference,
            string savePath,
            string zFiledName="")
        {

            // Each call creates a new in-memory workspace, so nothing is written to disk. savePath
            // is used only to name the class.
            IWorkspaceFactory workspaceFactory = new InMemoryWorkspaceFactory();
            IWorkspaceName workspaceName = workspaceFactory.Create("", "Temp", null, 0);
            IName name = (IName)workspaceName;
            IWorkspace workspace = (IWorkspace)name.Open();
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
            geometryDefEdit.GeometryType_2 = esriGeometryType.esriGeometryPoint;
            geometryDefEdit.GridCount_2 = 1;
            geometryDefEdit.HasM_2 = false;
            // Z is enabled only when a Z column name is given. For example, zFiledName "" gives a
            // 2D point class and "H" gives a 3D one; each point below is made Z-aware under the
            // same test, so geometry and class agree.
            geometryDefEdit.HasZ_2 = !string.IsNullOrEmpty(zFiledName);
            // The same reference is put on every point at the end of the row loop, so the stored
            // shapes match the class definition.
            geometryDefEdit.SpatialReference_2 = spatialReference;

            geometryFieldEdit.Name_2 = "SHAPE";
            geometryFieldEdit.Type_2 = esriFieldType.esriFieldTypeGeometry;
            geometryFieldEdit.GeometryDef_2 = geometryDef;
            geometryFieldEdit.IsNullable_2 = true;
            geometryFieldEdit.Required_2 = true;

            fse.AddField(geometryFieldEdit);

            //添加控件信息字段
            IFieldEdit pSpatialRefField = new Field() as IFieldEdit;
            pSpatialRefField.Name_2 = "spatialReference";
            pSpatialRefField.Type_2 = esriFieldType.esriFieldTypeString;
            pSpatialRefField.IsNullable_2 = false;
            pSpatialRefField.Required_2 = false;

            fse.AddField(pSpatialRefField);

            //添加坐标属性列
            IFieldEdit XEidt = new Field() as IFieldEdit;
            XEidt.Name_2 = "X";
            XEidt.Type_2 = esriFieldType.esriFieldTypeDouble;
            XEidt.IsNullable_2 = false;
            XEidt.Required_2 = false;
            fse.AddField(XEidt);
            IFieldEdit YEidt = new Field() as IFieldEdit;
            YEidt.Name_2 = "Y";
            YEidt.Type_2 = esriFieldType.esriFieldTypeDouble;
            YEidt.IsNullable_2 = false;
            YEidt.Required_2 = false;
            fse.AddField(YEidt);

            // The Z attribute field is added even when there is no Z column, so both variants
            // share one attribute schema.
            IFieldEdit ZEidt = new Field() as IFieldEdit;
            ZEidt.Name_2 = "Z";
            ZEidt.Type_2 = esriFieldType.esriFieldTypeDouble;
            ZEidt.IsNullable_2 = false;
            ZEidt.Required_2 = false;
            fse.AddField(ZEidt);


            IFeatureWorkspace fWorkspace = (IFeatureWorkspace)workspace;
            // The class takes its name from the file name of savePath, without folder or
            // extension. For example, C:\out\wells.xlsx gives "wells".
            IFeatureClass pFeatureClass = fWorkspace.CreateFeatureClass(Path.GetFileNameWithoutExtension(savePath), fs, null, null, esriFeatureType.esriFTSimple, "SHAPE", "");


            DataTable dataTable = ExcelToDataTable(fullPath);
            // Row 0 is the first data row, since the header row supplies the column names.
            for (int i = 0; i < dataTable.Rows.Count; i++)
            {
                IFeature feature = pFeatureClass.CreateFeature();
                IPoint point = new ESRI.ArcGIS.Geometry.Point();
                // Field<string> reads the cell as a string, so the column must be string-typed in
                // the exported table. double.Parse uses the current culture, and it throws on a
                // blank or non-numeric value.
                point.X = double.Parse(dataTable.Rows[i].Field<string>(xFiledName));
                point.Y = double.Parse(dataTable.Rows[i].Field<string>(yFieldName));
                if (!string.IsNullOrEmpty(zFiledName))
                {
                    ((IZAware)point).ZAware = true;
                    point.Z = double.Parse(dataTable.Rows[i].Field<string>(zFiledName));
                }
                point.SpatialReference = spatialReference;
                // Indexes are looked up by name for every row; they are the same for each feature
                // of the class.
                int xIndex = feature.Fields.FindField("X");
                feature.Value[xIndex] = point.X;
                int yIndex = feature.Fields.FindField("Y");
                feature.Value[yIndex] = point.Y;
                int zIndex = feature.Fields.FindField("Z");
                feature.Value[zIndex] = point.Z;
                int controlSpatialRegeferenceIndex = feature.Fields.FindField("spatialReference");
                // Stores the reference's name as text; it becomes null when spatialReference is
                // null.
                feature.Value[controlSpatialRegeferenceIndex] = point.SpatialReference?.Name;
                feature.Shape = point;
                // Store writes each feature as soon as it is built, so a parse error on a later
                // row leaves the earlier rows in the class.
                feature.Store();
            }
            return pFeatureClass;
        }

        /// <summary>
        /// 尝试把记录有空间信息的excel转为shp文件
        /// </summary>
        /// <param name="fullPath">excel全路径</param>
        /// <param name="xFiledName">x坐标字段名</param>
        /// <param name="yFieldName">y坐标字段名</param>
        /// <param name="spatialReference">空间参考</param>
        /// <param name="shpSavePath">保存的shp路径</param>
        /// <returns></returns>
        public static bool TryConvertToShp(
           string fullPath,
           string xFiledName,
           string yFieldName,
           ISpatialReference spatialReference,
           string shpSavePath,
           string zFiledName = "")
        {
            // This stays null until CreateFeatureClass returns. True is returned only when a class
            // was created and every row converted without an exception.
            IFeatureClass outPutFeatureClass = null;
            try
            {
                // The folder that holds shpSavePath is opened as the shapefile workspace, and the
                // shapefile's name is its file name without extension.
                string shpDir = Path.GetDirectoryName(shpSavePath);
                IWorkspaceFactory workspaceFactory = new ShapefileWorkspaceFactoryClass();
                IWorkspace workspace = workspaceFactory.OpenFromFile(shpDir, 0);
                IFeatureWorkspace featureWorkspace = workspace as IFeatureWorkspace;
                // An existing shapefile with the same name is deleted first, so the new class can
                // be created under that name.
                if (File.Exists(shpSavePath))
                {
                    var dataset = featureWorkspace.OpenFeatureClass(Path.GetFileNameWithoutExtension(shpSavePath));
                    if (dataset is not null)
                    {
                        (dataset as IDataset).Delete();
                    }
                }
                // The description supplies the instance and class-extension CLSIDs and the shape
                // field name that are passed to CreateFeatureClass.
                IFeatureClassDescription pFeatureClassDesc = new FeatureClassDescription();
                IObjectClassDescription pOCDesc = (IObjectClassDescription)pFeatureClassDesc;
                IFields pFields = new Fields();
                IFieldsEdit pFieldsEdit = pFields as IFieldsEdit;
                IField idField = new Field();
                IFieldEdit idFieldEdit = idField as IFieldEdit;
                idFieldEdit.Name_2 = "OBJECTID";
                idFieldEdit.Type_2 = esriFieldType.esriFieldTypeOID;
                idFieldEdit.IsNullable_2 = false;
                idFieldEdit.Required_2 = false;
                pFieldsEdit.AddField(idField);

                IFieldEdit geometryFieldEdit = new Field() as IFieldEdit;
                IGeometryDef geometryDef = new GeometryDef();
                IGeometryDefEdit geometryDefEdit = (IGeometryDefEdit)geometryDef;
                geometryDefEdit.GeometryType_2 = esriGeometryType.esriGeometryPoint;
                geometryDefEdit.GridCount_2 = 1;
                geometryDefEdit.HasM_2 = false;
                if (string.IsNullOrEmpty(zFiledName))
                {
                    geometryDefEdit.HasZ_2 = false;
                }
                else
                {
                    geometryDefEdit.HasZ_2 = true;
                }
                geometryDefEdit.SpatialReference_2 = spatialReference;
                geometryFieldEdit.Name_2 = "SHAPE";
                geometryFieldEdit.Type_2 = esriFieldType.esriFieldTypeGeometry;
                geometryFieldEdit.GeometryDef_2 = geometryDef;
                geometryFieldEdit.IsNullable_2 = true;
                geometryFieldEdit.Required_2 = true;
                pFieldsEdit.AddField(geometryFieldEdit);

                //添加控件信息字段
                IFieldEdit pSpatialRefField = new Field() as IFieldEdit;
                pSpatialRefField.Name_2 = "spatialReference";
                pSpatialRefField.Type_2 = esriFieldType.esriFieldTypeString;
                pSpatialRefField.IsNullable_2 = false;
                pSpatialRefField.Required_2 = false;
                pFieldsEdit.AddField(pSpatialRefField);

                //添加坐标属性列
                IFieldEdit XEidt = new Field() as IFieldEdit;
                XEidt.Name_2 = "X";
                XEidt.Type_2 = esriFieldType.esriFieldTypeDouble;
                XEidt.IsNullable_2 = false;
                XEidt.Required_2 = false;
                pFieldsEdit.AddField(XEidt);
                IFieldEdit YEidt = new Field() as IFieldEdit;
                YEidt.Name_2 = "Y";
                YEidt.Type_2 = esriFieldType.esriFieldTypeDouble;
                YEidt.IsNullable_2 = false;
                YEidt.Required_2 = false;
                pFieldsEdit.AddField(YEidt);

                IFieldEdit ZEidt = new Field() as IFieldEdit;
                ZEidt.Name_2 = "Z";
                ZEidt.Type_2 = esriFieldType.esriFieldTypeDouble;
                ZEidt.IsNullable_2 = false;
                ZEidt.Required_2 = false;
                pFieldsEdit.AddField(ZEidt);

                // The field checker adapts the field list to the shapefile workspace, and the
                // class is built from validatedFields rather than pFields, so names or types may
                // differ from those set above.
                IFieldChecker fieldChecker = new FieldCheckerClass();
                IEnumFieldError outErrors = null;
                IFields validatedFields = null;
                fieldChecker.ValidateWorkspace = workspace;
                fieldChecker.Validate(pFields, out outErrors, out validatedFields);
                outPutFeatureClass = featureWorkspace?.CreateFeatureClass(Path.GetFileNameWithoutExtension(shpSavePath), validatedFields, pOCDesc.InstanceCLSID, pOCDesc.ClassExtensionCLSID, esriFeatureType.esriFTSimple, pFeatureClassDesc.ShapeFieldName, "");
                DataTable dataTable = ExcelToDataTable(fullPath);
                // As in ToFeatureClass, every row of the table is read and any parse error aborts
                // the loop, leaving the rows already stored in the shapefile.
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {

                    IFeature feature = outPutFeatureClass?.CreateFeature();
                    IPoint point = new ESRI.ArcGIS.Geometry.Point();
                    point.X = double.Parse(dataTable.Rows[i].Field<string>(xFiledName));
                    point.Y = double.Parse(dataTable.Rows[i].Field<string>(yFieldName));
                    if (!string.IsNullOrEmpty(zFiledName))
                    {
                        ((IZAware)point).ZAware = true;
                        point.Z = double.Parse(dataTable.Rows[i].Field<string>(zFiledName));
                    }
                    point.SpatialReference = spatialReference;
                    int xIndex = feature.Fields.FindField("X");
                    feature.Value[xIndex] = point.X;
                    int yIndex = feature.Fields.FindField("Y");
                    feature.Value[yIndex] = point.Y;
                    int zIndex = feature.Fields.FindField("Z");
                    feature.Value[zIndex] = point.Z;
                    int controlSpatialRegeferenceIndex = feature.Fields.FindField("spatialReference");
                    // FindField returns -1 for a name that is missing after validation, so this
                    // field is written only when the validated schema still has it.
                    if (controlSpatialRegeferenceIndex >= 0)
                    {
                        feature.Value[controlSpatialRegeferenceIndex] = point.SpatialReference?.Name;
                    }
                    feature.Shape = point;
                    feature.Store();
                }
            }
            catch (Exception e)
            {
                // Any failure, such as a missing column, a bad cell value or a failed delete, is
                // logged and reported as false instead of being thrown.
                LogHelper.Debug("excel转shp", e);
                return false;
            }
            return outPutFeatureClass is not null;

        }

        /// <summary>
        /// Reads the used range of the first worksheet into a DataTable, with the first row of that
        /// range giving the column names.
        /// </summary>
        public static DataTable ExcelToDataTable(string fileName)
        {
            //new一个Workbook，创建工作簿
            Workbook workbook = new Workbook();
            // The extension test is exact and case-sensitive. Only ".xlsx" loads as OpenXml, so
            // "data.XLSX", ".xls" or any other extension is loaded as the binary Xls format.
            if (Path.GetExtension(fileName) == ".xlsx")
            {
                workbook.LoadDocument(fileName, DocumentFormat.OpenXml);
            }
            else
            {
                workbook.LoadDocument(fileName, DocumentFormat.Xls);
            }
            //获取第1个工作表。
            Worksheet worksheet = workbook.Worksheets[0];
            //获取工作表中已经使用的区域
            CellRange range = worksheet.GetDataRange();
            // Create DataTable from the cell range.
            DataTable dataTable = worksheet.CreateDataTable(range, true, true);
            // The exporter fills the table created above from the same range; with the header flag
            // set, the first row becomes column names instead of data.
            DataTableExporter exporter = worksheet.CreateDataTableExporter(range, dataTable, true);
            // Without Export the table would have its columns but no rows.
            exporter.Export();
            return dataTable;
        }
    }
}

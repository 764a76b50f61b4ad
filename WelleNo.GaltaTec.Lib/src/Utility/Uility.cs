/*
 * Static helpers shared by the GIS tools. They cover JSON file round-trips, null checks that show
 * a message, DataTables built from layer attributes, adding and deleting fields, attribute edits
 * on queried or selected features, edit-session control, shapefile and Excel export, geometry
 * union, color conversion and symbol previews. The edit helpers form one cycle: StartEdit opens a
 * session on a layer's workspace with the "TaskEdit" task, FeatureWhileEdit wraps its callbacks in
 * one edit operation, StopEdit saves and reopens the session, and Undo discards unsaved edits and
 * can reopen the session through StartEdit. GetLayerData relies on getLayerField listing fields in
 * schema order. The JSON, field and union helpers catch exceptions and answer with false, default
 * or null instead of throwing.
 */
using Newtonsoft.Json;
using WelleNo.Document.Abstractions;
using WelleNo.Plugin;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.DataSourcesFile;
using ESRI.ArcGIS.Display;
using esriSystem = ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using MediaDevices;
using Geometry = ESRI.ArcGIS.Geometry;
using Image = System.Drawing.Image;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.CartoUI;
using Encoding = System.Text.Encoding;
using System.Windows.Media;

namespace WelleNo.GaltaTec.Lib.Utility
{
    class Uility
    {

        #region 序列化反序列化

        /// <summary>
        /// Returns true only when the file exists and deserializing its text does not throw. A
        /// missing file, or any read or JSON error, sets Data to default(T) and returns false.
        /// </summary>
        public static bool readJson<T>(string file, out T Data)
        {
            try
            {
                if (File.Exists(file))
                {

                    Data = JsonConvert.DeserializeObject<T>(File.ReadAllText(file));

                    return true;
                }
            }
            catch (Exception e)
            { }

            Data = default(T);

            return false;
        }
        /// <summary>
        /// Same lookup without a success flag, so a missing file, a parse error and content that
        /// deserializes to default(T) all look alike to the caller.
        /// </summary>
        public static T readJson<T>(string file)
        {
            try
            {
                if (File.Exists(file))
                {
                    return JsonConvert.DeserializeObject<T>(File.ReadAllText(file));

                }
            }
            catch (Exception e)
            { }

            return default(T);
        }

        public static bool writeJson<T>(string file, JsonSerializer serializer, T Data)
        {
            try
            {
                // These settings are written onto the caller's serializer and stay on it after the
                // call.
                serializer.MissingMemberHandling = MissingMemberHandling.Ignore;
                serializer.NullValueHandling = NullValueHandling.Ignore;

                // Overwrites any existing file, since append is false. Encoding.UTF8 makes the
                // writer emit a byte order mark at the start of the file. Any exception while
                // opening, serializing or flushing returns false.
                using (StreamWriter sw = new StreamWriter(file, false, Encoding.UTF8, 5030))
                {
                    using (JsonWriter Writer = new JsonTextWriter(sw))
                    {
                        serializer.Serialize(Writer, Data);
                    }
                }
                return true;

            }
            catch (Exception e)
            {
                return false;
            }
        }

        #endregion 序列化反序列化

        /// <summary>
        /// 判断是否有对象为null 偶数位置为需要验证的变量 奇数位置为提示信息
        /// </summary>
        /// <param name="features"></param>
        /// <returns></returns>
        public static bool FeaturesIsNull(params object[] features)
        {
            // Only even indexes are checked, because i % 2 is 0 there. For (editor, "msg", layer,
            // "msg2"), the values at 0 and 2 are tested, and the string at 1 or 3 is read only
            // when the value before it is null.
            for (int i = 0; i < features.Length; i++)
            {
                if (!Convert.ToBoolean(i % 2))
                {
                    if (features[i] == null)
                    {
                        MessageService.ShowError(features[i + 1].ToString());

                        // After the message, a bare Exception stops the caller, so true is the
                        // only value this method ever returns.
                        throw new Exception();
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// 创建一个表
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public static DataTable CreateDataTable(params string[] TableHead)
        {
            // Every column is typed string and named by a header, in argument order. Adding the
            // same header twice throws DuplicateNameException.
            DataTable dataTable = new DataTable();
            foreach (string str in TableHead)
            {
                dataTable.Columns.Add(str, typeof(string));
            }
            return dataTable;
        } 

        /// <summary>
        /// 读取图层所有字段
        /// </summary>
        /// <param name="layer"></param>
        /// <returns></returns>
        public static List<string> getLayerField(IFeatureLayer layer)
        {
            // Collects field Names, not aliases, in schema order, so a position in the list equals
            // the field index in the feature class.
            List<string> fieldNames = new List<string>();
            for (int i = 0; i < layer.FeatureClass.Fields.FieldCount; i++)
            {
                fieldNames.Add(layer.FeatureClass.Fields.Field[i].Name);
            }
            return fieldNames;
        }
        /// <summary>
        /// 需要先更新地图才能返回正确值  MapControl.Refresh(esriViewDrawPhase.esriViewGeography, layer, null);
        /// </summary>
        /// <param name="Obj"></param>
        /// <param name="selectlayerName"></param>
        /// <param name="sql"></param>
        /// <returns></returns>
        public static int countBySql(IFeatureLayer selectLayer, string sql)
        {
            // The layer's current selection is replaced (ResultNew) by the features matching sql,
            // and the count returned is the size of that new selection.
            IFeatureSelection featureSelection = (IFeatureSelection)selectLayer;
            IQueryFilter queryFilter = new QueryFilterClass();
            queryFilter.WhereClause = sql;
            featureSelection.SelectFeatures(queryFilter, esriSelectionResultEnum.esriSelectionResultNew, false);
            return featureSelection.SelectionSet.Count;
        }
        /// <summary>
        ///  当前图层添加字段
        /// </summary>
        /// <param name="fieldName"></param>
        /// <param name="filedType"></param>
        /// <param name="fieldLength"></param>
        /// <returns></returns>
        public static bool AddField(IFeatureLayer layer, string fieldName, esriFieldType filedType, int fieldLength)
        {
            try
            {
                IFields fields = layer.FeatureClass.Fields;
                // The new field uses its name as its alias and is added through the layer cast to
                // ITable; any exception from the schema change returns false.
                IFieldEdit pFieldEdit = new FieldClass();

                pFieldEdit.Name_2 = fieldName;
                pFieldEdit.Type_2 = filedType;
                pFieldEdit.Editable_2 = true;
                pFieldEdit.AliasName_2 = fieldName;
                pFieldEdit.Length_2 = fieldLength;
                ITable table = (ITable)layer;
                table.AddField(pFieldEdit);
                return true;
            }
            catch (Exception e)
            {

                return false;
            }


        }
        /// <summary>
        /// 删除字段 使用前开启编辑  MainMapControl.IfStartEdit();
        /// </summary>
        /// <param name="layer"></param>
        /// <param name="fieldName"></param>
        /// <returns></returns>
        public static bool DeleteField(IFeatureLayer layer, string fieldName)
        {
            try
            {
                ITable table = (ITable)layer;
                IFields fields = table.Fields;
                IField field;
                // FindField gives -1 for an unknown name, get_Field(-1) then throws, and the catch
                // turns that into false.
                var filedIndex = fields.FindField(fieldName);
                field = fields.get_Field(filedIndex);
                table.DeleteField(field);
                return true;
            }
            catch (Exception e)
            {

                return false;
            }


        }
        /// <summary>
        /// 获取图层的所有数据
        /// </summary>
        /// <param name="layer"></param>
        /// <returns></returns>
        public static DataTable GetLayerData(IFeatureLayer layer)
        {
            DataTable pDataTable = new DataTable();
            Dictionary<string, int> fieldNameAndIndex = new Dictionary<string, int>();
            List<string> fieldNames = getLayerField(layer);
            for (int i = 0; i < fieldNames.Count; i++)
            {

                // Only a field named exactly "Shape" is left out; a geometry field under another
                // name also becomes a column.
                if (fieldNames[i] != "Shape")
                {
                    pDataTable.Columns.Add(fieldNames[i]);
                    // Columns skip Shape, so column positions drift away from field indexes, and
                    // this map restores them. With fields OBJECTID(0), Shape(1), NAME(2), the NAME
                    // column reads feature value 2.
                    fieldNameAndIndex.Add(fieldNames[i], i);
                }
            }


            // A non-recycling cursor over every feature of the class, released after the loop.
            IFeatureCursor pFeatureCursor = layer.FeatureClass.Search(null, false);
            IFeature pF = pFeatureCursor.NextFeature();
            while (pF != null)
            {
                DataRow dr = pDataTable.NewRow();
                for (int i = 0; i < (pDataTable.Columns.Count); i++)
                {
                    var indexInFeature = fieldNameAndIndex[pDataTable.Columns[i].ColumnName];
                    dr[i] = pF.Value[indexInFeature];
                }
                pDataTable.Rows.Add(dr);
                pF = pFeatureCursor.NextFeature();
            }
            Marshal.ReleaseComObject(pFeatureCursor);
            return pDataTable;

        }
        /// <summary>
        /// 给多个图形批量赋属性
        /// </summary>
        /// <param name="layer"></param>
        /// 
        public static void FeatureWhileSet_Value(IFeature feature, string[] ChangefeidName, string[] ChangeValue)
        {

            // Names and values are parallel arrays matched by position, so values must be at least
            // as long as names. A name with no matching field gets index -1 from FindField. Store
            // runs once, after all values are set.
            for (int k = 0; k < ChangefeidName.Length; k++)
            {
                feature.set_Value(feature.Fields.FindField(ChangefeidName[k]), ChangeValue[k]);
            }
            feature.Store();
        }
        /// <summary>
        /// <param name="layer"></param>
        /// 要素调用编辑事件
        /// </summary>
        public static void FeatureWhileEdit(IEngineEditor pEngineEditor, IFeatureLayer layer, string whereString, Action<IFeature> FeatureAction)
        {

            // Each check shows its message and throws before StartOperation, so no operation is
            // opened when the editor or its workspace is missing.
            FeaturesIsNull(pEngineEditor, "未加载文件或开始编辑!");
            IWorkspaceEdit pWorkspaceEdit = pEngineEditor.EditWorkspace as IWorkspaceEdit;

            FeaturesIsNull(pWorkspaceEdit, "未加载文件或开始编辑!");

            // The operation is closed in finally, so StartOperation and StopOperation stay paired
            // even when the callback throws; the exception is then rethrown unchanged.
            pEngineEditor.StartOperation();
            try
            {
                // Only point feature classes are visited. For a line or polygon layer, the
                // operation opens and closes without any callback call.
                if (layer.FeatureClass.ShapeType == esriGeometryType.esriGeometryPoint)
                {

                    IFeatureClass pHandleFeatureClass = layer.FeatureClass;
                    IQueryFilter pQueryFilter = new QueryFilterClass();
                    pQueryFilter.WhereClause = whereString;
                    IFeatureCursor pHandleFeatureCursor = pHandleFeatureClass.Search(pQueryFilter, false);
                    IFeature pHandleFeature = pHandleFeatureCursor.NextFeature();
                    while (pHandleFeature != null)
                    {
                        FeatureAction(pHandleFeature);
                        pHandleFeature = pHandleFeatureCursor.NextFeature();
                    }
                    Marshal.ReleaseComObject(pHandleFeatureCursor);

                }
            }
            catch
            {
                throw;

            }
            finally
            {
                // "TaskEdit" is the label given to the finished operation.
                pEngineEditor.StopOperation("TaskEdit");

            }



        }
        public static void SetSelectedFeatureFeidValueByIndex(IMap map, int[] ChangefeidIndex, string[] ChangeValue)
        {
            try
            {
                // Walks the map's selection across every layer. AllFields makes each enumerated
                // feature carry all its field values. The same indexes are written on every
                // feature, whatever layer it comes from.
                IEnumFeatureSetup Selectedpfeat = (IEnumFeatureSetup)map.FeatureSelection;
                Selectedpfeat.AllFields = true;
                IEnumFeature enumFeature = (IEnumFeature)Selectedpfeat;
                enumFeature.Reset();
                IFeature feature = enumFeature.Next();
                while (feature != null)
                {
                    for (int k = 0; k < ChangefeidIndex.Length; k++)
                    {
                        feature.set_Value(ChangefeidIndex[k], ChangeValue[k]);
                    }

                    // Each feature is stored on its own. If one throws, the catch ends the loop:
                    // features already stored keep their new values and the rest are left
                    // untouched.
                    feature.Store();
                    feature = enumFeature.Next();
                }

            }
            catch (Exception e)
            {

            }
        }
        /// <summary>
        /// 批量赋值
        /// </summary>
        /// <param name="map"></param>
        /// <param name="ChangefeidName"></param>
        /// <param name="ChangeValue"></param>
        public static void SetSelectedFeatureFeidValueByName(IMap map, Action<IFeature> FeatureAction)
        {

            // Same walk over the whole map selection, but the callback does all writing and
            // storing, and its exceptions reach the caller.
            IEnumFeatureSetup Selectedpfeat = (IEnumFeatureSetup)map.FeatureSelection;
            Selectedpfeat.AllFields = true;
            IEnumFeature enumFeature = (IEnumFeature)Selectedpfeat;
            enumFeature.Reset();
            IFeature feature = enumFeature.Next();
            while (feature != null)
            {
                FeatureAction(feature);
                feature = enumFeature.Next();
            }

        }
        /// <summary>
        /// 开始编辑
        /// </summary>
        /// <param name="pEngineEditor"></param>
        /// <param name="map"></param>
        public static void StartEdit(IFeatureLayer Layer, IEngineEditor pEngineEditor, IMap map)
        {

            // Does nothing while a session is already open or when no layer is given.
            if (pEngineEditor.EditState != esriEngineEditState.esriEngineStateNotEditing) { return; }
            if (Layer == null) { return; }


            IWorkspace pWorkSpace = (Layer.FeatureClass as IDataset).Workspace;
            // A remote database workspace is edited in versioned mode; every other workspace type
            // uses non-versioned mode.
            if (pWorkSpace.Type == esriWorkspaceType.esriRemoteDatabaseWorkspace)
            {
                pEngineEditor.EditSessionMode = esriEngineEditSessionMode.esriEngineEditSessionModeVersioned;
            }
            else
            {
                pEngineEditor.EditSessionMode = esriEngineEditSessionMode.esriEngineEditSessionModeNonVersioned;
            }
            // The "TaskEdit" task is made current and undo/redo is enabled before the session
            // starts on the layer's workspace for the given map.
            IEngineEditTask theEngineEditTask = pEngineEditor.GetTaskByUniqueName("TaskEdit");
            pEngineEditor.CurrentTask = theEngineEditTask;

            pEngineEditor.EnableUndoRedo(true);
            pEngineEditor.StartEditing(pWorkSpace, map);

        }
        /// <summary>
        /// 保存编辑   pEngineEditor.StopEditing(true);
        /// </summary>
        /// <param name="pEngineEditor"></param>
        /// <param name="map"></param>
        public static void StopEdit(IEngineEditor pEngineEditor, IMap map)
        {


            if (pEngineEditor != null && pEngineEditor.EditState == esriEngineEditState.esriEngineStateEditing)
            {
                // The workspace is read first because StopEditing ends the session. Edits are
                // saved, and a new session opens at once on the same workspace, so editing
                // continues.
                IWorkspace pWorkSpace = pEngineEditor.EditWorkspace;

                pEngineEditor.StopEditing(true);
                pEngineEditor.StartEditing(pWorkSpace, map);
            }


        }
        /// <summary>
        /// 撤销编辑
        /// </summary>
        /// <param name="pEngineEditor"></param>
        /// <param name="map"></param>
        public static void Undo(IFeatureLayer Layer, IEngineEditor pEngineEditor, IMap map, bool isReStart)
        {

            // Discards every unsaved edit of the session, not only the last operation. Returns
            // quietly when the editor has no editable workspace.
            IWorkspaceEdit pWorkSpace = pEngineEditor.EditWorkspace as IWorkspaceEdit;

            if (pWorkSpace ==null) { return; }

            if (pWorkSpace.IsBeingEdited())
            {
                try
                {
                    pEngineEditor.StopEditing(false);
                    pWorkSpace.StopEditing(false);
                }
                catch
                {
                    // If stopping throws, the editor is stopped again without saving and the open
                    // edit operation is aborted.
                    pEngineEditor.StopEditing(false);
                    pWorkSpace.AbortEditOperation();
                }
            }
            // With isReStart, StartEdit reopens a session on Layer's workspace; it does nothing if
            // the editor still reports an editing state.
            if (isReStart)
            {
                StartEdit(Layer, pEngineEditor, map);
            }

        }


        /// <summary>
        /// 深度Com对象copy
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static T copyCom<T>(T obj)
        {

            // ObjectCopy returns a separate copy of obj. Only the helper COM object is released
            // here, and the cast throws InvalidCastException if the copy is not a T.
            ObjectCopy objectCopy = new ObjectCopyClass();
            object objectDest = objectCopy.Copy((object)obj);
            System.Runtime.InteropServices.Marshal.ReleaseComObject(objectCopy);
            return (T)objectDest;
        }

        /// <summary>
        /// 导出要素类为shp
        /// </summary>
        /// <param name="pInFeatureClass">待导出的要素类</param>
        /// <param name="queryFilter">导出条件（可选，null则全部导）</param>
        /// <param name="outputDirectory">shp文件存放文件夹</param>
        /// <param name="outputFileName">shp文件名</param>
        /// <returns></returns>
        public static IEnumInvalidObject SaveFeatureClassToFile(IFeatureClass pInFeatureClass, QueryFilter queryFilter, string outputDirectory, string outputFileName)
        {
            // The source is named by the input class's FullName. The output is a new feature class
            // name in the shapefile workspace opened from outputDirectory.
            IDatasetName pInDatasetName = (IDatasetName)((IDataset)pInFeatureClass).FullName;
            IFeatureClassName pOutFeatureClassNmae = (IFeatureClassName)pInDatasetName;

            IDataset pDataset = new ShapefileWorkspaceFactoryClass().OpenFromFile(outputDirectory, 0) as IDataset;
            IWorkspaceName pOutWorkspaceName = (IWorkspaceName)pDataset.FullName;

            IFeatureClassName pOutDatasetName = new FeatureClassNameClass()
            {
                Name = outputFileName,
                WorkspaceName = pOutWorkspaceName
            };

            IFields pFields = null;
            IFields allFields = pInFeatureClass.Fields;

            IFieldChecker pFieldChecker = new FieldCheckerClass();
            IEnumFieldError pEnumFieldError;
            // The checker puts a fixed field set in pFields and lists problems in pEnumFieldError,
            // which is not read. The fixed fields, not the originals, define the shapefile.
            pFieldChecker.Validate(allFields, out pEnumFieldError, out pFields);

            string ShapeFieldName = pInFeatureClass.ShapeFieldName;
            int shapeFieldIndex = pInFeatureClass.FindField(ShapeFieldName);
            IField pField = pInFeatureClass.Fields.get_Field(shapeFieldIndex);


            // The shape field's geometry definition is cloned so the output gets its own object
            // rather than the input's.
            esriSystem.IClone pClone = (esriSystem.IClone)pField.GeometryDef;

            //克隆Geometry
            esriSystem.IClone pOutClone = pClone.Clone();//克隆
            IGeometryDef pOutGeometryDef = (IGeometryDef)pOutClone;//用克隆的对象进行类型转换

            IFeatureDataConverter pFeatureDataConvert = new FeatureDataConverterClass();

            // No feature dataset is given, since shapefiles have none. 1000 is the flush interval,
            // and the returned enumerator lists features that failed to convert.
            return pFeatureDataConvert.ConvertFeatureClass(pOutFeatureClassNmae, queryFilter, null, pOutDatasetName, pOutGeometryDef, pFields, "", 1000, 0);
        }
        /// <summary>
        /// 导出Excel文件
        /// </summary>
        /// <param name="excelBuilder"></param>
        /// <param name="file"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public async static Task<bool> ExportExcelAsync(IDocumentBuilder<IEnumerable<DataTable>> excelBuilder, string file, DataTable[] data)
        {
            // A null path returns false before any document is built. Otherwise all tables are
            // filled into the builder with the ".xls" template, and the result of the write is
            // returned.
            if (file == null) return false;

            var document = excelBuilder.FillData(data.ToList()).SetTemplate(".xls").Build();

            return await document.WriteAsync(file);
        }

        #region 图形与几何体操作

        public static IGeometry UnionTwoGeometries(Geometry.IGeometry geometryA, Geometry.IGeometry geometryB)
        {
            try
            {
                ITopologicalOperator pTopologicalOperator_A = geometryA as ITopologicalOperator;
                ITopologicalOperator pTopologicalOperator_B = geometryB as ITopologicalOperator;
                // A null or non-topological first geometry returns null. Both inputs are
                // simplified in place before the union, so callers see their geometries changed.
                // Any exception also returns null.
                if (!(geometryA is ITopologicalOperator)) { return null; }
                pTopologicalOperator_A.Simplify();

                pTopologicalOperator_B?.Simplify();
                return pTopologicalOperator_A.Union(geometryB);

            }
            catch (Exception)
            {

                return null;
            }
        }
        #endregion 图形与几何体操作

        #region 颜色操作


        /// <summary>
        /// 随机随机生成颜色
        /// </summary>
        /// <returns></returns>
        static readonly Random ran = new Random(19960612);
        /// <summary>
        /// The fixed seed makes the color sequence the same on every run. Each channel is 0 to 255,
        /// because the upper bound of Next is exclusive, and alpha is always 255.
        /// </summary>
        public static System.Windows.Media.Color RGetColor()
        {
            int r = ran.Next(0, 256);
            int g = ran.Next(0, 256);
            int b = ran.Next(0, 256);
            return System.Windows.Media.Color.FromArgb(255, (byte)r, (byte)g, (byte)b);
        }
        /// <summary>
        ///  mediaColor转换arcgisColor
        /// </summary>
        public static RgbColorClass colorToColor(System.Windows.Media.Color color)
        {
            // Only red, green and blue are copied; the alpha of the WPF color is dropped.
            return new RgbColorClass()
            {
                Red = color.R,
                Green = color.G,
                Blue = color.B
            };
        }
        /// <summary>
        ///  ESRI.ArcGIS.Display.IColor转换为System.Windows.Media.Color
        /// </summary>
        public static System.Windows.Media.Color ConvertIColorToColor(ESRI.ArcGIS.Display.IColor pColor)
        {
            // The packed RGB value of any IColor is read back through an RgbColor to split it into
            // channels, and the result is made opaque.
            IRgbColor rgb = new RgbColorClass();
            rgb.RGB = pColor.RGB;
            return System.Windows.Media.Color.FromArgb(255, (byte)rgb.Red, (byte)rgb.Green, (byte)rgb.Blue);
        }
        #endregion

        /// <summary>
        /// 符号转图片
        /// </summary>
        /// <param name="pSymbol"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        public static Image GetImageFromSymbol(ISymbol pSymbol, int width, int height)
        {
            // Same dispatch as SymbolHelper: marker, line and fill symbols get a preview, and any
            // other symbol returns null.
            IStyleGalleryClass pStyleGalleryClass = null;
            if (pSymbol is IMarkerSymbol)
            {
                pStyleGalleryClass = new MarkerSymbolStyleGalleryClassClass();
            }
            else if (pSymbol is ILineSymbol)
            {
                pStyleGalleryClass = new LineSymbolStyleGalleryClassClass();
            }
            else if (pSymbol is IFillSymbol)
            {
                pStyleGalleryClass = new FillSymbolStyleGalleryClassClass();
            }

            if (pStyleGalleryClass != null)
            {
                return GetImage(pStyleGalleryClass, pSymbol, width, height);
            }

            return null;
        }
        /// <summary>
        /// 符号转图片
        /// </summary>
        /// <param name="styleGalleryClass"></param>
        /// <param name="symbol"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        public static Image GetImage(IStyleGalleryClass styleGalleryClass, ISymbol symbol, int width, int height)
        {
            // Width and height set both the bitmap and the preview rectangle. The caller disposes
            // the returned bitmap.
            Bitmap bmp = new Bitmap(width, height);
            Graphics g = Graphics.FromImage(bmp);
            IntPtr hdc = g.GetHdc();
            tagRECT rect;
            rect = new tagRECT();
            rect.left = 0;
            rect.top = 0;
            rect.right = width;
            rect.bottom = height;
            styleGalleryClass.Preview(symbol, hdc.ToInt32(), ref rect);
            g.ReleaseHdc(hdc);
            g.Dispose();
            return bmp;
        }


    }
}

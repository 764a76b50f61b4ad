/*
 * Static helpers drive ArcGIS Engine editing. They start, save, stop, undo and redo an edit
 * session; move, insert, update attributes of, delete and copy features; and map non-ASCII
 * characters to letters by code range. Each edit helper reaches the feature's workspace through
 * IDataset and casts it to IWorkspaceEdit. The move, attribute and delete helpers need a session
 * already open and wrap their change in one edit operation, so it becomes a single undo step. The
 * Try methods log exceptions from their main work and report failure as false. Undo and redo also
 * need the engine editor to be in the editing state, which TryStartEdit sets up.
 */
using System;
using System.Data;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using WelleNo.Plugin;
using WelleNo.Utility.Common;

namespace WelleNo.Arcgis.Core.Utility
{
    public class EditUtility
    {
        /// <summary>
        /// 开启编辑
        /// </summary>
        /// <param name="mapControl">当前地图控件</param>
        /// <param name="pFeatureLayer">当前编辑的图层</param>
        /// <param name="pEngineEditor">引擎编辑器</param>
        public static bool TryStartEdit(AxMapControl mapControl, IFeatureLayer pFeatureLayer, IEngineEditor pEngineEditor)
        {
            bool result = false;
            // Any state other than not editing returns false without touching the editor, so a
            // second call does not restart a running session.
            if (pEngineEditor.EditState != esriEngineEditState.esriEngineStateNotEditing)
            {
                return false;
            }
            try
            {
                IWorkspace pWorkspace = (pFeatureLayer.FeatureClass as IDataset).Workspace;
                // Remote database workspaces get versioned mode and every other workspace type
                // gets non-versioned mode; the mode is set before StartEditing opens the session.
                if (pWorkspace.Type == esriWorkspaceType.esriRemoteDatabaseWorkspace)
                {
                    pEngineEditor.EditSessionMode = ESRI.ArcGIS.Controls.esriEngineEditSessionMode.esriEngineEditSessionModeVersioned;
                }
                else
                {
                    pEngineEditor.EditSessionMode = ESRI.ArcGIS.Controls.esriEngineEditSessionMode.esriEngineEditSessionModeNonVersioned;
                }
                // The task is looked up by its unique name and made current, so sketches drawn in
                // the session go to the create-new-feature task.
                IEngineEditTask pEngineEditTask = pEngineEditor.GetTaskByUniqueName("ControlToolsEditing_CreateNewFeatureTask");
                pEngineEditor.CurrentTask = pEngineEditTask;
                pEngineEditor.EnableUndoRedo(true);
                pEngineEditor.StartEditing(pWorkspace, mapControl.Map);
                // Clearing the selection and refreshing run only after StartEditing returned
                // without throwing.
                mapControl.Map.ClearSelection();
                mapControl.ActiveView.Refresh();
                result = true;
            }
            catch (Exception ex)
            {
                result = false;
                // The exception message is compared as text, so the dedicated dialog appears only
                // for this exact localized message; any other failure is only logged at debug
                // level and false is returned.
                if (ex.Message == "异常来自 HRESULT:0x80040356")
                {
                    MessageService.ShowError("请检查sde库数据是否进行版本注册，未进行版本注册将无法编辑!若已进行版本注册，请检查sde库是否被其它用户锁定", "开启编辑出错");
                }
                LogHelper.Debug("开启编辑", ex);
            }
            return result;
        }

        /// <summary>
        /// 结束编辑
        /// </summary>
        /// <param name="pFeatureLayer">当前编辑的图层</param>
        /// <param name="pEngineEditor">引擎编辑器</param>
        /// <param name="isSaveEdit">是否保存编辑操作，true 保存，false 不保存</param>
        public static bool TryEndEdit(IFeatureLayer pFeatureLayer, IEngineEditor pEngineEditor, bool isSaveEdit = true)
        {
            bool result = false;
            try
            {
                // A null editor returns false, but pFeatureLayer is not checked, so a null layer
                // or class throws into the outer catch, which logs and returns false.
                if (pEngineEditor == null)
                {
                    return false;
                }
                IWorkspaceEdit pWorkspaceEdit = (pFeatureLayer.FeatureClass as IDataset).Workspace as IWorkspaceEdit;
                if (pWorkspaceEdit == null)
                {
                    return false;
                }

                // When the workspace is not being edited, nothing is stopped and false is
                // returned, whatever state the engine editor reports.
                if (pWorkspaceEdit.IsBeingEdited())
                {
                    try
                    {
                        // Both the engine editor and the workspace-level stop follow isSaveEdit.
                        pEngineEditor.StopEditing(isSaveEdit);
                        // The workspace-level stop runs only if the workspace is still editing
                        // after the engine editor stopped.
                        if (pWorkspaceEdit.IsBeingEdited())
                        {
                            pWorkspaceEdit.StopEditing(isSaveEdit);
                        }
                        result = true;
                    }
                    catch
                    {
                        // If the workspace stop throws, the editor is stopped again as isSaveEdit
                        // says, the current operation is aborted, and true is still returned.
                        pEngineEditor.StopEditing(isSaveEdit);
                        pWorkspaceEdit.AbortEditOperation();
                        result = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions thrown by the retry inside the inner catch also end up here.
                LogHelper.Error("结束编辑出错", ex);
            }
            return result;
        }

        /// <summary>
        /// 保存编辑结果
        /// </summary>
        /// <param name="mapControl">当前地图控件</param>
        /// <param name="pEngineEditor">引擎编辑器</param>
        public static bool TrySaveEdit(AxMapControl mapControl, IEngineEditor pEngineEditor)
        {
            bool result = false;
            try
            {
                // Saving works by stopping the editor with save and at once starting it again, so
                // edits are committed while a session stays open; with no selected feature layer
                // nothing is saved and true is still returned.
                Tool.AxMapToolbox mapToolHelper = new Tool.AxMapToolbox();
                foreach (ILayer layer in mapToolHelper.GetSelectedLayers(mapControl).ToList())
                {
                    IFeatureLayer pLayer = layer as IFeatureLayer;
                    if (pLayer != null)
                    {
                        IWorkspace pWorkspace = (pLayer.FeatureClass as IDataset).Workspace;
                        // Each selected feature layer stops and restarts the session on its own
                        // workspace, so with several layers the session ends up open on the last
                        // layer's workspace.
                        pEngineEditor.StopEditing(true);
                        pEngineEditor.StartEditing(pWorkspace, mapControl.Map);
                        mapControl.Refresh();
                    }
                }
                result = true;
            }
            catch (Exception ex)
            {
                result = false;
                LogHelper.Debug("保存编辑", ex);
            }
            return result;
        }

        /// <summary>
        /// 编辑操作的撤销
        /// 当编辑状态处于开始状态且有可撤销状态时进行撤销
        /// </summary>
        /// <param name="pEngineEditor">引擎编辑器</param>
        /// <param name="pFeatureLayer">当前编辑的图层</param>
        public static bool TryEditUndo(IEngineEditor pEngineEditor, IFeatureLayer pFeatureLayer)
        {
            bool result = false;
            try
            {
                if (pEngineEditor == null)
                {
                    return false;
                }
                // The editor must be actively editing, but the undo itself goes through the
                // workspace of the given layer, not through the editor.
                if (pEngineEditor.EditState != esriEngineEditState.esriEngineStateEditing)
                {
                    return false;
                }
                bool bUndo = false;
                IDataset dataset = pFeatureLayer.FeatureClass as IDataset;
                if (dataset == null)
                {
                    return false;
                }
                IWorkspaceEdit workspace = dataset.Workspace as IWorkspaceEdit;
                if (workspace == null)
                {
                    return false;
                }
                // HasUndos fills bUndo by reference; only when an operation is on the undo stack
                // is UndoEditOperation called and true returned, so false means either nothing to
                // undo or a failed check.
                workspace.HasUndos(ref bUndo);
                if (bUndo)
                {
                    result = true;
                    workspace.UndoEditOperation();
                }
                else
                {
                    result = false;
                }
            }
            catch (Exception ex)
            {
                result = false;
                LogHelper.Debug("保存编辑", ex);
            }
            return result;
        }

        /// <summary>
        /// 编辑操作的重做
        /// 当编辑状态处于开始状态且有可重做状态时进行重做
        /// </summary>
        /// <param name="pEngineEditor">引擎编辑器</param>
        /// <param name="pFeatureLayer">当前编辑的图层</param>
        public static bool TryEditRedo(IEngineEditor pEngineEditor, IFeatureLayer pFeatureLayer)
        {
            bool result = false;
            try
            {
                if (pEngineEditor == null)
                {
                    return false;
                }
                if (pEngineEditor.EditState != esriEngineEditState.esriEngineStateEditing)
                {
                    return false;
                }
                bool bRedo = false;
                IDataset dataset = pFeatureLayer.FeatureClass as IDataset;
                if (dataset == null)
                {
                    return false;
                }
                IWorkspaceEdit workspace = dataset.Workspace as IWorkspaceEdit;
                if (workspace == null)
                {
                    return false;
                }
                // Works like TryEditUndo with the redo stack: true only when HasRedos reports an
                // entry and RedoEditOperation has run.
                workspace.HasRedos(ref bRedo);
                if (bRedo)
                {
                    result = true;
                    workspace.RedoEditOperation();
                }
                else
                {
                    result = false;
                }
            }
            catch (Exception ex)
            {
                result = false;
                LogHelper.Debug("保存编辑", ex);
            }
            return result;
        }

        /// <summary>
        /// 移动一个点
        /// </summary>
        /// <param name="mapControl">当前地图控件</param>
        /// <param name="newGeom">几何对象(设置图形的形状以点定义Geometry的形状集)</param>
        /// <param name="TargetFeature">目标要素</param>
        public static bool TryMoveFeature(AxMapControl mapControl, IGeometry newGeom, IFeature TargetFeature)
        {
            bool result = false;
            try
            {
                IFeature pFeature = TargetFeature;
                if (pFeature == null)
                {
                    return false;
                }
                if (newGeom == null)
                {
                    return false;
                }
                if (newGeom.IsEmpty)
                {
                    return false;
                }
                IDataset dataset = pFeature.Class as IDataset;
                if (dataset == null)
                {
                    return false;
                }
                IWorkspaceEdit pWorkspaceEdit = dataset.Workspace as IWorkspaceEdit;
                if (pWorkspaceEdit == null)
                {
                    return false;
                }
                // The feature's workspace must already be in an edit session; this method never
                // starts one.
                if (!pWorkspaceEdit.IsBeingEdited())
                {
                    return false;
                }
                // Wrapping the new shape and Store in one edit operation makes the move a single
                // step for TryEditUndo.
                pWorkspaceEdit.StartEditOperation();
                pFeature.Shape = newGeom;
                pFeature.Store();
                pWorkspaceEdit.StopEditOperation();
                result = true;
            }
            catch (Exception ex)
            {
                result = false;
                LogHelper.Error("属性编辑-移动点出错", ex);
            }
            // The selection and refresh run after the try block whether or not the move succeeded;
            // SelectByShape is called with justOne set to true, so a single feature meeting the
            // new geometry's envelope is selected.
            mapControl.Map.ClearSelection();
            mapControl.Map.SelectByShape(newGeom.Envelope, null, true);
            // A partial refresh of the selection phase limited to that envelope is followed by a
            // full refresh of the view.
            mapControl.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeoSelection, null, newGeom.Envelope);
            mapControl.ActiveView.Refresh();
            return result;
        }

        /// <summary>
        /// 当前图层添加要素
        /// </summary>
        /// <param name="pTargetLayer">目标图层</param>
        /// <param name="geo">新的集合对象</param>
        /// <param name="attributeTab">属性信息</param>
        public static bool TryInsertFeatureToLayer(IFeatureLayer pTargetLayer, IGeometry geo, DataTable attributeTab)
        {
            bool result = false;
            try
            {
                IFeatureClass pFeatureClass = pTargetLayer.FeatureClass;
                IWorkspaceEdit pWorkspaceEdit = (pFeatureClass as IDataset).Workspace as IWorkspaceEdit;
                // Opens its own session with undo enabled unless one is already open; this method
                // does not stop it.
                if (!pWorkspaceEdit.IsBeingEdited())
                {
                    pWorkspaceEdit.StartEditing(true);
                }
                // The whole insert, including all attribute values, is one edit operation and so
                // one undo step.
                pWorkspaceEdit.StartEditOperation();
                IFeatureBuffer pFeatureBuffer = pFeatureClass.CreateFeatureBuffer();
                // Insert(true) returns a buffered insert cursor; rows reach the class on Flush,
                // which is why Flush runs before the cursor is released.
                IFeatureCursor cursor = pFeatureClass.Insert(true);
                pFeatureBuffer.Shape = geo;
                IFields pFields = pFeatureBuffer.Fields;
                // Only the first row of attributeTab is read, and each of its columns is matched
                // to a field of the target class.
                DataRow dr = attributeTab.Rows[0];
                if (dr == null)
                {
                    result = false;
                    return result;
                }
                for (int n = 0; n < attributeTab.Columns.Count; n++)
                {
                    string columname = attributeTab.Columns[n].ColumnName;
                    string fieldvalue = dr[n].ToString();
                    // Alias lookup wins: a column named "Name" that is the alias of field F1
                    // resolves to F1's index even if another field is literally called "Name"; the
                    // field name is tried only when no alias matches.
                    int index = (pFields.FindFieldByAliasName(columname)) == -1 ? pFields.FindField(columname) : pFields.FindFieldByAliasName(columname);
                    try
                    {
                        // Columns with no matching field, fields that are not editable, and empty
                        // string values are skipped.
                        if (index != -1 && pFields.Field[index].Editable && fieldvalue != "")
                        {
                            // Blob and geometry fields are never set from the table; the shape
                            // comes only from geo.
                            if (pFields.Field[index].Type == esriFieldType.esriFieldTypeBlob || pFields.Field[index].Type == esriFieldType.esriFieldTypeGeometry)
                            {
                                continue;
                            }
                            else if (pFields.Field[index].Type == esriFieldType.esriFieldTypeInteger || pFields.Field[index].Type == esriFieldType.esriFieldTypeOID)
                            {
                                // Integer and OID fields go through Convert.ToInt32, so a value
                                // such as "12.5" throws a FormatException and ends in the catch
                                // below; double and date fields convert likewise, and every other
                                // type is assigned the raw string.
                                pFeatureBuffer.Value[index] = Convert.ToInt32(fieldvalue);
                            }
                            else if (pFields.Field[index].Type == esriFieldType.esriFieldTypeDouble)
                            {
                                pFeatureBuffer.Value[index] = Convert.ToDouble(fieldvalue);
                            }
                            else if (pFields.Field[index].Type == esriFieldType.esriFieldTypeDate)
                            {
                                pFeatureBuffer.Value[index] = Convert.ToDateTime(fieldvalue);
                            }
                            else
                            {
                                pFeatureBuffer.Value[index] = fieldvalue;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A conversion failure on any column logs the error, releases the cursor,
                        // aborts the edit operation and returns false before InsertFeature runs,
                        // so nothing is inserted; the edit session itself stays open.
                        LogHelper.Error("属性编辑-加点加线出错", ex);
                        Marshal.ReleaseComObject(cursor);
                        pWorkspaceEdit.AbortEditOperation();
                        return false;
                    }
                }
                cursor.InsertFeature(pFeatureBuffer);
                cursor.Flush();
                Marshal.ReleaseComObject(cursor);
                // The operation is closed only after Flush, so the buffered row is written inside
                // it.
                pWorkspaceEdit.StopEditOperation();
                result = true;
            }
            catch (Exception ex)
            {
                // Failures outside the column loop, for example from InsertFeature or Flush, are
                // logged here and return false.
                result = false;
                LogHelper.Error("属性编辑-加点加线 出错", ex);
            }
            return result;
        }

        /// <summary>
        /// 保存修改的属性信息
        /// </summary>
        /// <param name="fieldName">修改的属性列名称</param>
        /// <param name="fieldValue">修改的结果</param>
        /// <param name="targetFeature">目标要素</param>
        public static bool TrySaveAttributeChanged(string fieldName, string fieldValue, IFeature targetFeature)
        {
            bool result = false;
            IWorkspaceEdit pWorkspaceEdit = null;
            // inEditOperation is true only between a successful StartEditOperation and
            // StopEditOperation, so the catch aborts only an operation this method opened.
            bool inEditOperation = false;
            try
            {
                if (targetFeature == null)
                {
                    return false;
                }
                IDataset dataset = targetFeature.Class as IDataset;
                if (dataset == null)
                {
                    return false;
                }
                pWorkspaceEdit = dataset.Workspace as IWorkspaceEdit;
                if (pWorkspaceEdit == null)
                {
                    return false;
                }
                if (!pWorkspaceEdit.IsBeingEdited())
                {
                    return false;
                }
                pWorkspaceEdit.StartEditOperation();
                inEditOperation = true;
                IFields pField = targetFeature.Fields;
                // Uses the same alias-first lookup as TryInsertFeatureToLayer.
                int index = (pField.FindFieldByAliasName(fieldName) == -1 ? pField.FindField(fieldName) : pField.FindFieldByAliasName(fieldName));
                // A field that is not found or a blank value writes nothing, yet the empty
                // operation is still started and stopped and true is returned; for example
                // fieldName "NoSuchField" gives index -1 and a result of true with no change.
                if (index >= 0)
                {
                    if (fieldValue.Trim() != "")
                    {
                        // The value is passed as a string whatever the field's type.
                        targetFeature.set_Value(index, fieldValue);
                        targetFeature.Store();
                    }
                }
                pWorkspaceEdit.StopEditOperation();
                inEditOperation = false;
                result = true;
            }
            catch (Exception ex)
            {
                result = false;
                if (inEditOperation)
                {
                    pWorkspaceEdit.AbortEditOperation();
                }
                LogHelper.Error("属性编辑-保存属性 出错", ex);
            }
            return result;
        }

        /// <summary>
        /// 删除一个点
        /// </summary>
        /// <param name="mapControl">当前地图控件</param>
        /// <param name="targetFeature">目标要素</param>
        public static bool TryDeleteFeature(AxMapControl mapControl, IFeature targetFeature)
        {
            bool result = false;
            try
            {
                if (targetFeature == null)
                {
                    return false;
                }
                IDataset dataset = targetFeature.Class as IDataset;
                if (dataset == null)
                {
                    return false;
                }
                IWorkspaceEdit pWorkspaceEdit = dataset.Workspace as IWorkspaceEdit;
                if (pWorkspaceEdit == null)
                {
                    return false;
                }
                // As with TryMoveFeature, an edit session must already be open on the feature's
                // workspace.
                if (!pWorkspaceEdit.IsBeingEdited())
                {
                    return false;
                }
                // The delete is wrapped in one edit operation, so TryEditUndo can restore the
                // feature.
                pWorkspaceEdit.StartEditOperation();
                targetFeature.Delete();
                pWorkspaceEdit.StopEditOperation();
                result = true;
            }
            catch (Exception ex)
            {
                result = false;
                LogHelper.Error("属性编辑-删除属性 出错", ex);
            }
            // The refresh and the clearing of the selection run after the try block, whether or
            // not the delete succeeded.
            mapControl.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeoSelection, null, null);
            mapControl.Map.ClearSelection();
            mapControl.ActiveView.Refresh();
            return result;
        }

        /// <summary>
        /// 删除当前所有要素
        /// </summary>
        /// <param name="pFeatureLayer">目标要素</param>
        public static bool TryDeleteAllFeature(IFeatureLayer pFeatureLayer)
        {
            bool result = false;
            try
            {
                IFeatureClass pTargetfeaClass = pFeatureLayer.FeatureClass;
                IWorkspaceEdit pWorkspaceEdit = (pTargetfeaClass as IDataset).Workspace as IWorkspaceEdit;
                // Starts a session with undo enabled without checking for an open one, and stops
                // it with save, so when true is returned the deletion is already committed.
                pWorkspaceEdit.StartEditing(true);
                pWorkspaceEdit.StartEditOperation();
                ITable pTable = pTargetfeaClass as ITable;
                IQueryFilter pQueryFilter = new QueryFilterClass();
                // An empty where clause matches every row, so DeleteSearchedRows removes all
                // features of the class, not just those shown by the layer.
                pQueryFilter.WhereClause = "";
                pTable.DeleteSearchedRows(pQueryFilter);
                pWorkspaceEdit.StopEditOperation();
                pWorkspaceEdit.StopEditing(true);
                result = true;
            }
            catch (Exception ex)
            {
                result = false;
                LogHelper.Error("编辑-清空图层所有要素出错", ex);
            }
            return result;
        }

        /// <summary>
        /// 图层复制
        /// </summary>
        /// <param name="targetFeatureClass">目标要素类</param>
        /// <param name="sourceFeatureClass">源要素类</param>
        public static bool TryCopyLayer(IFeatureClass targetFeatureClass, IFeatureClass sourceFeatureClass)
        {
            bool result = false;
            try
            {
                IWorkspaceEdit pWorkspaceEdit = (targetFeatureClass as IDataset).Workspace as IWorkspaceEdit;
                // Opens a session on the target workspace and saves it at the end; only the target
                // class is edited.
                pWorkspaceEdit.StartEditing(true);
                pWorkspaceEdit.StartEditOperation();
                IFields pSourceFields = sourceFeatureClass.Fields;
                // Buffered insert cursor on the target; the source is read with a recycling cursor
                // over all rows, since Search gets a null filter and true for recycling.
                IFeatureCursor pCursor = targetFeatureClass.Insert(true);
                IFeatureBuffer pFeatureBuf = targetFeatureClass.CreateFeatureBuffer();
                IField pSourceField = new FieldClass();
                int targetindex = 0;
                IFeatureCursor sourceFeatCursor = sourceFeatureClass.Search(null, true);
                IFeature pSourceFeature = sourceFeatCursor.NextFeature();
                while (pSourceFeature != null)
                {
                    try
                    {
                        // A fresh buffer for each source feature keeps values from the previous
                        // feature out of fields that this feature skips.
                        pFeatureBuf = targetFeatureClass.CreateFeatureBuffer();
                        for (int i = 0; i < pSourceFields.FieldCount; i++)
                        {
                            pSourceField = pSourceFields.get_Field(i);
                            // Fields are matched by exact name only, with no alias lookup; source
                            // fields missing from the target, non-editable source fields and
                            // values whose text trims to empty, including DBNull, are skipped.
                            targetindex = pFeatureBuf.Fields.FindField(pSourceField.Name);
                            if (targetindex != -1 && pSourceField.Editable && pSourceFeature.Value[i].ToString().Trim() != "")
                            {
                                pFeatureBuf.Value[targetindex] = pSourceFeature.Value[i];
                            }
                        }
                        pCursor.InsertFeature(pFeatureBuf);
                    }
                    catch (Exception ex)
                    {
                        // A failure on any feature stops the operation and saves the session, so
                        // features flushed before it stay in the target, and false is returned.
                        LogHelper.Error("编辑-图层复制出错", ex);
                        pWorkspaceEdit.StopEditOperation();
                        pWorkspaceEdit.StopEditing(true);
                        return false;
                    }
                    // Flush runs after every feature, so the buffer never holds more than one
                    // pending row.
                    pCursor.Flush();
                    pSourceFeature = sourceFeatCursor.NextFeature();
                }
                pWorkspaceEdit.StopEditOperation();
                pWorkspaceEdit.StopEditing(true);
                result = true;
            }
            catch (Exception ex)
            {
                result = false;
                LogHelper.Error("编辑-图层复制出错", ex);
            }
            return result;
        }

        /// <summary>
        /// 获取一个字符串的各个汉字的首字母(包括数字和英文字符不变)
        /// </summary>
        /// <param name="str">需要获取的字符串</param>
        /// <returns>返回一个首字母合成的字符串</returns>
        public static string GetUserCodeString(string str)
        {
            // Characters from '!' to '~' are copied unchanged and all others, including space, go
            // through GetPYChar; for example "A1" stays "A1", and a null str throws because
            // nothing catches it.
            string Result = "";
            //将中文字符串转换成字符数组
            char[] chars = str.ToCharArray();
            //遍历整个字符数组
            foreach (char c in chars)
            {
                //如果为英文字符或数字
                if ((c >= '!') && (c <= '~'))
                {
                    Result += c.ToString();
                }
                else //是中文
                {
                    Result += GetPYChar(c.ToString());
                }
            }

            return Result;
        }

        /// <summary>
        /// 获取一个汉字的首字母
        /// </summary>
        /// <param name="c">需要获取首字母的汉字</param>
        /// <returns>返回首字母</returns>
        private static string GetPYChar(string c)
        {
            byte[] array = new byte[2];
            // Encoding.Default depends on the machine's code page, so results vary between
            // systems; the two-byte array created above is replaced by whatever GetBytes returns,
            // and a character that encodes to one byte returns "*".
            array = System.Text.Encoding.Default.GetBytes(c);
            if (array.Length < 2) return "*";
            // The first two bytes are combined high byte first: bytes 0xB1 and 0xA2 give 0xB1A2.
            int i = array[0] * 256 + array[1];
            // The bounds rise from top to bottom and the first one above i picks the letter;
            // 0xB1A2 passes the 0xB0A1 and 0xB0C5 checks and is below 0xB2C1, so it returns "b".
            // Values below 0xB0A1 or from 0xD7FA upward return "*", and no range returns i, u or
            // v.
            if (i < 0xB0A1) return "*";
            if (i < 0xB0C5) return "a";
            if (i < 0xB2C1) return "b";
            if (i < 0xB4EE) return "c";
            if (i < 0xB6EA) return "d";
            if (i < 0xB7a2) return "e";
            if (i < 0xB8c1) return "f";
            if (i < 0xB9FE) return "g";
            if (i < 0xBBF7) return "h";
            if (i < 0xBFA6) return "j";
            if (i < 0xC0AC) return "k";
            if (i < 0xC2E8) return "l";
            if (i < 0xC4C3) return "m";
            if (i < 0xC5B6) return "n";
            if (i < 0xC5BE) return "o";
            if (i < 0xC6DA) return "p";
            if (i < 0xC8BB) return "q";
            if (i < 0xC8F6) return "r";
            if (i < 0xCBFA) return "s";
            if (i < 0xCDDA) return "t";
            if (i < 0xCEF4) return "w";
            if (i < 0xD1B9) return "x";
            if (i < 0xD4D1) return "y";
            if (i < 0xD7FA) return "z";
            return "*";

        }
    }
}

/*
 * Shows the attributes of the features selected in one feature layer and writes edits back through
 * the engine editor. GetSelectedFeatures stores the layer and editor, resets both collections and
 * reads the layer's selection set into FeatureSelectionModels. Setting SelectedFeature queries
 * that feature by OID, keeps it in CurrentFeature and lists its non-geometry fields as
 * PropertySource rows. ValueChanged is attached to the static KeyValueModel.OnValueChangeEvent and
 * passes changed rows to ModifyAttribute, which writes into CurrentFeature inside an edit
 * operation. Clear detaches the handler and drops the layer, feature and editor references.
 */
using DevExpress.Mvvm;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.Geodatabase;
using WelleNo.Plugin.Aspect.Attributes;
using WelleNo.GaltaTec.Lib.Models;
using WelleNo.GaltaTec.Lib.Utility;
using WelleNo.GaltaTec.Lib.Views;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;

namespace WelleNo.GaltaTec.Lib.ViewModels
{
    public class FeatureAttributeViewModel : ViewModelBase
    {
        ObservableCollection<FeatureModel> featureSelectionModels = new ObservableCollection<FeatureModel>();

        private FeatureModel selectedFeature;
        /// <summary>
        /// Feature last fetched by GetProperty; ModifyAttribute writes to it, so it must be the
        /// selected entry's feature when an edit arrives.
        /// </summary>
        private IFeature CurrentFeature;
        private IFeatureLayer CurrentLayer;
        ObservableCollection<KeyValueModel> propertySource = new ObservableCollection<KeyValueModel>();
        /// <summary>
        /// Supplies the edit workspace for ModifyAttribute; set in GetSelectedFeatures.
        /// </summary>
        IEngineEditor engineEditor;
        /// <summary>
        /// 选择集合
        /// </summary>
        public ObservableCollection<FeatureModel> FeatureSelectionModels
        {
            get => featureSelectionModels;
            set
            {
                featureSelectionModels = value;
                RaisePropertyChanged("FeatureSelectionModels");
            }
        }
        /// <summary>
        /// 点击选择项
        /// </summary>
        public FeatureModel SelectedFeature
        {
            get => selectedFeature;
            set
            {
                // The event is static and shared by every KeyValueModel, so detaching before
                // attaching keeps this view model subscribed once and one edit is not applied
                // twice; while PropertySource is rebuilt the handler is off.
                KeyValueModel.OnValueChangeEvent -= ValueChanged;
                selectedFeature = value;
                RaisePropertyChanged("SelectedFeature");
                // GetProperty also replaces CurrentFeature, so later edits target the new entry; a
                // null entry yields an empty list.
                PropertySource = GetProperty(value);
                KeyValueModel.OnValueChangeEvent += ValueChanged;
            }
        }
        /// <summary>
        /// 属性
        /// </summary>
        public ObservableCollection<KeyValueModel> PropertySource
        {
            get => propertySource;
            set
            {
                propertySource = value;
                RaisePropertyChanged("PropertySource");
            }
        }
        bool isReadOnly;
        public bool IsReadOnly
        {
            get => isReadOnly;
            set
            {
                isReadOnly = value;
                RaisePropertyChanged("IsReadOnly");
            }
        }

        private void ValueChanged(bool ifChange, string field, object value)
        {
            // Only calls with ifChange true reach ModifyAttribute.
            if (ifChange)
            {
                ModifyAttribute(field, value);
            }
        }
        /// <summary>
        /// 获取集合
        /// </summary>
        /// <param name="layer"></param>
        /// <param name="editor"></param>
        /// <param name="a"></param>
        public void GetSelectedFeatures(IFeatureLayer layer, IEngineEditor editor, AxMapControl a, bool readOnly = false)
        {
            IsReadOnly = readOnly;
            CurrentLayer = layer;
            engineEditor = editor;
            // Both collections are emptied and replaced before reading, so a layer with no
            // selection leaves them empty.
            FeatureSelectionModels?.Clear();
            FeatureSelectionModels = new ObservableCollection<FeatureModel>();
            PropertySource?.Clear();
            PropertySource = new ObservableCollection<KeyValueModel>();
            ReadDataToControl();
        }
        /// <summary>
        /// 读取数据到控件
        /// </summary>
        private void ReadDataToControl()
        {
            IFeatureSelection Selection;
            Selection = CurrentLayer as IFeatureSelection;
            // With an empty selection nothing is listed, and SelectedFeature and CurrentFeature
            // keep their previous values.
            if (Selection.SelectionSet?.Count == 0)
            {
                return;
            }
            ICursor Curcor;
            // A null filter walks every selected row; recycling is off, so each returned feature
            // is a separate object that can be released.
            Selection.SelectionSet.Search(null, false, out Curcor);
            IFeatureCursor featureCursor;
            featureCursor = (IFeatureCursor)Curcor;
            // This local hides the CurrentFeature field, so listing the selection does not change
            // the feature that edits target.
            IFeature CurrentFeature = featureCursor.NextFeature();
            string str = CurrentLayer.Name;
            //判断别名是否存在
            int index = CurrentFeature.Fields.FindField(CurrentLayer.DisplayField);
            ObservableCollection<FeatureModel> items = new ObservableCollection<FeatureModel>();
            while (CurrentFeature != null)
            {
                FeatureModel opt = new FeatureModel();
                // If DisplayField "NAME" holds "Well A" at OID 7 the entry shows "Well A"; without
                // that field it shows "7".
                opt.FeatureValue = index == -1 ? CurrentFeature.OID.ToString() : CurrentFeature.Value[index].ToString();
                opt.OID = CurrentFeature.OID.ToString();
                opt.LayerName = str;
                items.Add(opt);
                // Each feature is released once its values are copied into strings.
                Marshal.ReleaseComObject(CurrentFeature);
                CurrentFeature = featureCursor.NextFeature();
            }
            FeatureSelectionModels = items;
            Marshal.ReleaseComObject(featureCursor);
            Marshal.ReleaseComObject(Curcor);
            if (FeatureSelectionModels.Count > 0)
            {
                // Selecting the first entry runs the SelectedFeature setter, which loads its
                // attributes.
                SelectedFeature = FeatureSelectionModels.FirstOrDefault();
            }
        }
        /// <summary>
        /// 获取属性
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        private ObservableCollection<KeyValueModel> GetProperty(FeatureModel node)
        {
            ObservableCollection<KeyValueModel> items = new ObservableCollection<KeyValueModel>();
            if (node == null || CurrentLayer == null)
            {
                return items;
            }
            // The feature is read again by OID because ReadDataToControl released its copies; an
            // OID field "FID" and OID 12 give the clause "FID = 12".
            IQueryFilter Filter = new QueryFilterClass();
            Filter.WhereClause = $"{CurrentLayer.FeatureClass.OIDFieldName} = {node.OID}";
            IFeatureCursor fCursor = CurrentLayer.Search(Filter, false);
            if (fCursor == null)
            {
                return items;
            }
            CurrentFeature = fCursor.NextFeature();
            if (CurrentFeature == null)
            {
                return items;
            }
            IFields fields = CurrentFeature.Fields;
            //获取属性
            for (int i = 0; i < fields.FieldCount; i++)
            {
                IField item = fields.Field[i];
                //如果不是shape
                if (item.Type != esriFieldType.esriFieldTypeGeometry)
                {
                    KeyValueModel keyValue = new KeyValueModel();
                    keyValue.Property = item.AliasName;
                    string value = CurrentFeature.get_Value(i).ToString();
                    // A DBNull value prints as an empty string, and whitespace-only values are
                    // shown as empty too.
                    keyValue.Value = string.IsNullOrWhiteSpace(value) ? "" : value;
                    items.Add(keyValue);
                }
            }
            // Only the cursor is released; CurrentFeature stays alive for ModifyAttribute.
            Marshal.ReleaseComObject(fCursor);
            return items;
        }
        /// <summary>
        /// 更改值
        /// </summary>
        /// <param name="sFieldName>"></param>
        /// <param name="sFieldValue"></param>
        private void ModifyAttribute(string sFieldName, object sFieldValue)
        {
            // Needs GetSelectedFeatures to have run with an editor; rows are labelled by alias, so
            // the field is found by alias name.
            IWorkspaceEdit workspaceEdit;
            // 获取要素编辑
            workspaceEdit = engineEditor.EditWorkspace as IWorkspaceEdit;
            // 开启事务编辑
            workspaceEdit.StartEditOperation();
            //修改此要素的属性值.
            int fieldIndex;
            fieldIndex = CurrentFeature.Fields.FindFieldByAliasName(sFieldName);
            if (fieldIndex > 0)
            {
                // Non-editable fields are left unchanged, but Store still runs.
                if (CurrentFeature.Fields.Field[fieldIndex].Editable)
                {
                    CurrentFeature.Value[fieldIndex] = sFieldValue;
                }
                CurrentFeature.Store();
            }
            // The layer is redrawn over the feature's envelope so the change shows on the map.
            GlobalUI.Refresh(CurrentLayer, CurrentFeature.Shape.Envelope);
            // The engine editor operation, labelled ModifyTool, is stopped first; the workspace
            // operation is then closed only if it is still open, or if the workspace cannot report
            // its state.
            engineEditor.StopOperation("ModifyTool");
            // 停止编辑操作
            IWorkspaceEdit2 workspaceEdit2 = workspaceEdit as IWorkspaceEdit2;
            if (workspaceEdit2 == null || workspaceEdit2.IsInEditOperation)
            {
                workspaceEdit.StopEditOperation();
            }
        }
        /// <summary>
        /// 释放变量
        /// </summary>
        public void Clear()
        {
            FeatureSelectionModels?.Clear();
            FeatureSelectionModels = new ObservableCollection<FeatureModel>();
            // Setting SelectedFeature to null runs the setter, which re-subscribes ValueChanged to
            // the static event; the handler is detached again right after.
            SelectedFeature = null;
            KeyValueModel.OnValueChangeEvent -= ValueChanged;
            PropertySource?.Clear();
            PropertySource = new ObservableCollection<KeyValueModel>();
            // With no layer, GetProperty returns an empty list until GetSelectedFeatures runs
            // again.
            CurrentLayer = null;
            CurrentFeature = null;
            engineEditor = null;
        }
    }
}

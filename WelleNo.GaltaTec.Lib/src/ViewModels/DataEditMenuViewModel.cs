/*
 * Drives a toolbar for editing point features on the map. Starting an edit session collects every
 * point layer into a name-keyed dictionary and pushes those names into a layer combo box. Choosing
 * a layer through LayerSelected ends the prior edit, fills the X and Y field combo boxes from that
 * layer's editable columns, and starts editing it. The remaining commands each build an edit tool
 * against the page's map control, either running it once or installing it as the map's current
 * tool. EditManager holds the shared editor and current layer between these steps, and pointLayers
 * starts empty, so StartEditCommand must run before a layer selection can start editing.
 */
using DevExpress.Mvvm;
using DevExpress.Xpf.Bars;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.SystemUI;
using WelleNo.Plugin;
using WelleNo.Plugin.DataBinding;
using WelleNo.Plugin.Models;
using WelleNo.GaltaTec.Lib.Utility;
using WelleNo.GaltaTec.Lib.Utility.EditTool;
using WelleNo.GaltaTec.Lib.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace WelleNo.GaltaTec.Lib.ViewModels
{
    internal class DataEditMenuViewModel : ViewModelBase
    {
        /// <summary>
        /// Resolved from the plugin provider on every access rather than cached; it can be null,
        /// and only StartEditCommand checks for that.
        /// </summary>
        public MapControlPage page
        {
            get
            {
                return AppHost.Current.PluginProvider.Get<MapControlPage>();
            }
        }

        public ILocalization Localization { get; }

        private string layerSelected;
        public string LayerSelected
        {
            get
            {
                return layerSelected;
            }
            set
            {
                //结束上一个编辑
                if (LayerSelected != null)
                {
                    // Tests the old value before assignment, so the previous layer's edit session
                    // is closed before another is started; an initial null selection skips this.
                    EditManager.EndEdit(EditManager.EngineEditor, Localization);
                }
                layerSelected = value;
                base.RaisePropertyChanged("LayerSelected");
                //开始选中的编辑
                if (value != null && pointLayers.TryGetValue(value, out var layer))
                {
                    // A null name or a name missing from pointLayers leaves editing ended with
                    // nothing started. Otherwise the layer becomes EditManager's current layer,
                    // its fields refill the X/Y combo boxes, and only then is the editor started
                    // on the map control.
                    EditManager.CurrentLyr = layer;
                    GetFields(layer);
                    EditManager.StartEdit(EditManager.EngineEditor, layer, page.MapControl);
                }
            }
        }
        private string xFieldSelected;
        public string XFieldSelected
        {
            get
            {
                return xFieldSelected;
            }
            set
            {
                xFieldSelected = value;
                base.RaisePropertyChanged("XFieldSelected");
            }
        }
        private string yFieldSelected;
        public string YFieldSelected
        {
            get
            {
                return yFieldSelected;
            }
            set
            {
                yFieldSelected = value;
                base.RaisePropertyChanged("YFieldSelected");
            }
        }
        /// <summary>
        /// Keyed by display name, which is the feature class alias made unique with a numeric
        /// suffix; filled by InitLayerCommobox and emptied by FinishEditCommand.
        /// </summary>
        public Dictionary<string, IFeatureLayer> pointLayers = new Dictionary<string, IFeatureLayer>();
        /// <summary>
        /// Candidate column names are checked in array order when a layer is chosen; the first one
        /// present among the layer's editable field aliases becomes the default X (here) or Y (next
        /// line) selection.
        /// </summary>
        private string[] xFields = new string[] { "longitude", "经度" };
        private string[] yFields = new string[] { "latitude", "纬度" };

        public DataEditMenuViewModel(ILocalization localization)
        {
            Localization = localization;
        }

        public DelegateCommand StartEditCommand
        {
            get
            {
                // Each read of the property builds a new command object.
                return new DelegateCommand(() =>
                {
                    if (page == null)
                        return;
                    // A fresh editor replaces any earlier one before the layer list is rebuilt, so
                    // the later StartEdit and EndEdit calls in this class use this instance.
                    EditManager.EngineEditor = new EngineEditorClass();
                    InitLayerCommobox();
                    StartEditTool tool = new StartEditTool();
                    tool.OnCreate(null);
                    tool.OnClick();
                });
            }
        }

        public DelegateCommand FinishEditCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    EndEditTool tool = new EndEditTool(Localization);
                    tool.OnCreate(null);
                    tool.OnClick();
                    // With the dictionary emptied, selecting a layer name starts no edit until
                    // StartEditCommand rebuilds the list.
                    pointLayers?.Clear();
                });
            }
        }

        public DelegateCommand ChooseCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    ModifyFeatureTool tool = new ModifyFeatureTool(page.MapControl);
                    tool.OnCreate(null);
                    // The tool is installed as CurrentTool, so it acts on later map interaction
                    // rather than running here; the move, add and delete commands follow the same
                    // pattern, while start, finish and save call OnClick once.
                    page.MapControl.CurrentTool = tool;
                });
            }
        }

        public DelegateCommand MovePointCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    MovePointTool tool = new MovePointTool(page.MapControl);
                    tool.OnCreate(null);
                    page.MapControl.CurrentTool = tool;
                    page.MapControl.MousePointer = esriControlsMousePointer.esriPointerArrow;
                });
            }
        }

        public DelegateCommand AddPointCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // The X and Y field names are passed as they stand when the command runs, and
                    // they may be null if none has been chosen since the last layer change.
                    AddPointTool tool = new AddPointTool(page.MapControl, XFieldSelected, YFieldSelected);
                    tool.OnCreate(null);
                    page.MapControl.CurrentTool = tool;
                });
            }
        }

        public DelegateCommand DeleteCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    DeleteFeatureTool tool = new DeleteFeatureTool(page.MapControl, Localization);
                    tool.OnCreate(null);
                    page.MapControl.CurrentTool = tool;
                });
            }
        }

        public DelegateCommand SaveChangeCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // The save tool runs once through OnClick instead of being installed on the
                    // map.
                    SaveEditTool tool = new SaveEditTool(page.MapControl, Localization);
                    tool.OnCreate(null);
                    tool.OnClick();
                });
            }
        }

        /// <summary>
        /// 初始化下拉框
        /// </summary>
        private void InitLayerCommobox()
        {
            var layerName = "";
            // Cleared first so repeated starts do not accumulate keys or make Add throw on an
            // existing key.
            pointLayers.Clear();
            GlobalUI.GetAllLayers().ForEach(f =>
            {
                // Only point feature classes are offered; other layers returned by GetAllLayers
                // are skipped.
                if (f.FeatureClass.ShapeType == esriGeometryType.esriGeometryPoint)
                {
                    string name = f.FeatureClass.AliasName;
                    //判断字典存不存在，同名称图层
                    if (pointLayers.TryGetValue(name, out var layer))
                    {
                        // Duplicate aliases get a suffix. Three layers aliased Wells become Wells,
                        // Wells_1 and Wells_2, because the loop keeps advancing num until the key
                        // is unused.
                        int num = 1;
                        string nam2 = name + "_" + num;
                        //用遍历模式，来查找显示图层的与同名的的包含数字键
                        while (pointLayers.TryGetValue(nam2, out var layer1))
                        {
                            nam2 = name + "_" + num;
                            num++;
                        }
                        pointLayers.Add(nam2, f);
                    }
                    else
                    {
                        pointLayers.Add(name, f);
                    }
                }
            });
            if (pointLayers.Count > 0)
            {
                // Keys are joined with semicolons because Items is set as a single string, for
                // example Wells;Wells_1.
                layerName = string.Join(";", pointLayers.Keys);
                // The property handler and the combo box are located by type name and control Id
                // among the plugin provider's registrations.
                var propertyHandler = AppHost.Current.PluginProvider.Gets<IPropertyHandler>().FirstOrDefault(p => p.GetType().FullName == "WelleNo.Plugin.DataBinding.ControlPropertyBinding");
                var barEdit = AppHost.Current.PluginProvider.Gets<BarEditItem>().Where(p => ((ControlItem)p.Tag).Id == "EditLayerComboBox").FirstOrDefault();
                propertyHandler.SetProperty(barEdit, new ControlProperty { Property = "Items", Value = layerName });
                // Preselects the first key the dictionary yields.
                propertyHandler.SetProperty(barEdit, new ControlProperty { Property = "EditValue", Value = pointLayers.FirstOrDefault().Key });
                return;
            }
            // Reached only when no point layer was found; this method leaves the combo box items
            // untouched in that case.
            MessageService.ShowError(Localization.GetString("ThereAreNoPointLayersToEditString"));
        }

        /// <summary>
        /// 设置可编辑的字段
        /// </summary>
        /// <param name="layer"></param>
        private void GetFields(IFeatureLayer layer)
        {
            IFields fields = layer.FeatureClass.Fields;
            List<string> fieldNames = new List<string>();
            for (int i = 0; i < fields.FieldCount; i++)
            {
                IField field = fields.get_Field(i);
                // Keeps editable attribute columns, skipping geometry and object ID. For example,
                // fields OBJECTID, Shape, Name and longitude give Name;longitude. Aliases, not
                // field names, are collected.
                if (field.Editable && field.Type != esriFieldType.esriFieldTypeGeometry && field.Type != esriFieldType.esriFieldTypeOID)
                {
                    fieldNames.Add(field.AliasName);
                }
            }
            var value = string.Join(";", fieldNames);
            var propertyHandler = AppHost.Current.PluginProvider.Gets<IPropertyHandler>().FirstOrDefault(p => p.GetType().FullName == "WelleNo.Plugin.DataBinding.ControlPropertyBinding");
            var xBarEdit = AppHost.Current.PluginProvider.Gets<BarEditItem>().Where(p => ((ControlItem)p.Tag).Id == "EditXComboBox").FirstOrDefault();
            var yBarEdit = AppHost.Current.PluginProvider.Gets<BarEditItem>().Where(p => ((ControlItem)p.Tag).Id == "EditYComboBox").FirstOrDefault();
            propertyHandler.SetProperty(xBarEdit, new ControlProperty { Property = "Items", Value = value });
            propertyHandler.SetProperty(yBarEdit, new ControlProperty { Property = "Items", Value = value });
            // Cleared so a field chosen for the previous layer does not carry over. The defaults
            // below are applied to the combo boxes through the property handler, not written to
            // these properties.
            XFieldSelected = null;
            YFieldSelected = null;
            // The first candidate in xFields found among the aliases wins; if none match, the X
            // combo box gets no preset value.
            for (int i = 0; i < xFields.Length; i++)
            {
                if (fieldNames.Contains(xFields[i]))
                {
                    propertyHandler.SetProperty(xBarEdit, new ControlProperty { Property = "EditValue", Value = xFields[i] });
                    break;
                }
            }
            // Same search for the Y combo box, using yFields.
            for (int i = 0; i < yFields.Length; i++)
            {
                if (fieldNames.Contains(yFields[i]))
                {
                    propertyHandler.SetProperty(yBarEdit, new ControlProperty { Property = "EditValue", Value = yFields[i] });
                    break;
                }
            }
        }
    }
}

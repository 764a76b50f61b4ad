/*
 * Counts and highlights sampling progress across point layers on the shared map control. The
 * constructor gathers the map's point feature layers into WorkLayers and builds one
 * GroupSampleModel per team from the user service. Picking a layer name, from the list or by
 * loading a shapefile through OpenLayer, validates the layer's fields, stores the layer and
 * recomputes totals, collected counts, percentage strings and per-team counts through
 * IFeatureSelection queries. Original plus parallel layers go through Calculate, DisplayByStatus
 * and DisplayByGroup, while a single independent layer with a Whether flag goes through
 * Calculate1, DisplayByStatus1 and DisplayByGroup1. Counting borrows the layers' map selection and
 * clears it afterwards, whereas the display methods leave their selection on the map as the
 * highlight.
 */
using DevExpress.Mvvm;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using Ookii.Dialogs.Wpf;
using WelleNo.Arcgis.Core.DataServer;
using WelleNo.Controls;
using WelleNo.Plugin;
using WelleNo.GaltaTec.Lib.Api;
using WelleNo.GaltaTec.Lib.DbModels;
using WelleNo.GaltaTec.Lib.Models;
using WelleNo.GaltaTec.Lib.Utility;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using WelleNo.Arcgis.Core;
using WelleNo.Plugin.Extension;
using ESRI.ArcGIS.Geometry;
using Microsoft.Win32;

namespace WelleNo.GaltaTec.Lib.ViewModels
{
    /// <summary>
    /// 采样进度统计视图模型
    /// </summary>
    public class SamplingProgressViewModel : DevExpress.Mvvm.ViewModelBase
    {
        /// <summary>
        /// Supplies the user list that initial turns into team entries; it must be assigned before
        /// initial runs.
        /// </summary>
        private Api.IUserManagement GroupService;
        /// <summary>
        /// Resolves the error text shown when a chosen layer lacks required fields.
        /// </summary>
        private WelleNo.Plugin.ILocalization localization;

        /// <summary>
        /// 重复样独立模式
        /// </summary>
        private bool isDuplicateSampleIndependenceMode;
        /// <summary>
        /// 重复样独立模式
        /// </summary>
        public bool IsDuplicateSampleIndependenceMode
        {
            get { return isDuplicateSampleIndependenceMode; }
            // The mode switch recomputes and redraws on every assignment, even when SetProperty
            // finds the value unchanged. The redraw follows isDisplayByGroup, showing the group
            // view if it is set and the status view otherwise, so the map highlight matches the
            // active panel.
            set
            {
                SetProperty(ref isDuplicateSampleIndependenceMode, value, nameof(IsDuplicateSampleIndependenceMode), () =>
                {
                    RaisePropertiesChanged(nameof(IsDuplicateSampleIndependenceMode));
                });
                if (value)//重复样独立图层模式
                {
                    Calculate1();
                    if (isDisplayByGroup)
                    {
                        DisplayByGroup1();
                    }
                    else
                    {
                        DisplayByStatus1();

                    }
                }
                else//原样加重复样模式
                {
                    Calculate();
                    if (isDisplayByGroup)
                    {
                        DisplayByGroup();
                    }
                    else
                    {
                        DisplayByStatus();
                    }
                }


            }
        }

        /// <summary>
        /// Set only through SelectedDuplicateSampleIndependenceName and left null when the chosen
        /// layer lacks samp_team, status or Whether; every method of the independent mode treats
        /// null as no data.
        /// </summary>
        private ESRI.ArcGIS.Carto.IFeatureLayer duplicateSampleIndependenceLayer;//重复样独立图层
        /// <summary>
        /// 原(加密)样图层
        /// </summary>
        private IFeatureLayer sampleLayer;
        /// <summary>
        /// 平行样图层
        /// </summary>
        private IFeatureLayer duplicateLayer;
        /// <summary>
        /// 地图控件
        /// </summary>
        private AxMapControl mapControl;
        /// <summary>
        /// 重复样独立图层名称
        /// </summary>
        private string selectedDuplicateSampleIndependenceName;
        /// <summary>
        /// 重复样独立图层名称
        /// </summary>
        public string SelectedDuplicateSampleIndependenceName
        {
            get { return selectedDuplicateSampleIndependenceName; }
            set
            {
                SetProperty(ref selectedDuplicateSampleIndependenceName, value, nameof(SelectedDuplicateSampleIndependenceName), () =>
                {
                    RaisePropertiesChanged(nameof(SelectedDuplicateSampleIndependenceName));
                });
                // A null or empty name, as assigned when OpenLayer was cancelled or rejected the
                // file, clears the layer. Other names are resolved against WorkLayers, so a name
                // not found there leaves the layer null without an error message.
                if (!string.IsNullOrEmpty(value))
                {
                    duplicateSampleIndependenceLayer = WorkLayers.Find(p => p.Name == value);
                    // All three fields are required because Calculate1 queries Whether as well as
                    // status and samp_team. FindField returns a negative index for a missing
                    // field.
                    if (duplicateSampleIndependenceLayer!=null && (duplicateSampleIndependenceLayer.FeatureClass.Fields.FindField("samp_team") < 0 ||
                        duplicateSampleIndependenceLayer.FeatureClass.Fields.FindField("status") < 0||
                        duplicateSampleIndependenceLayer.FeatureClass.Fields.FindField("Whether") < 0))
                    {
                        duplicateSampleIndependenceLayer = null;
                        // The backing field is cleared directly rather than through the property
                        // so the setter is not re-entered; the notification below makes a bound
                        // selector drop the rejected name.
                        selectedDuplicateSampleIndependenceName = null;
                        MessageService.ShowError(localization.GetString("SamplingProgressLayerMissingFieldsString"));
                        RaisePropertyChanged(() => SelectedDuplicateSampleIndependenceName);
                    }
                }
                else
                {
                    duplicateSampleIndependenceLayer = null;
                }
                // Calculate1 runs even when the layer was rejected or cleared. It then sees a null
                // layer and sets every total to zero.
                Calculate1();
            }
        }
        /// <summary>
        /// 采样点图层集合
        /// </summary>
        public ObservableCollection<string> LayerItemsSource { get; set; } = new ObservableCollection<string>();
        /// <summary>
        /// 组别列表
        /// </summary>
        public ObservableCollection<GroupSampleModel> GroupList { get; set; } = new ObservableCollection<GroupSampleModel>();
        /// <summary>
        /// 工作层
        /// </summary>
        private List<IFeatureLayer> WorkLayers = new List<IFeatureLayer>();
        /// <summary>
        /// 采集状态字段名称
        /// </summary>
        private string Cyzt = "status";
        /// <summary>
        /// 组别字段名称
        /// </summary>
        private string Zb = "samp_team";

        /// <summary>
        /// The order matters: GroupService must be assigned before initial, which calls GetAll on
        /// it. mapControl must also be set before any name setter runs Calculate, which clears the
        /// map selection.
        /// </summary>
        public SamplingProgressViewModel(Api.IUserManagement userManagement, WelleNo.Plugin.ILocalization localization)
        {
            GroupService = userManagement;
            this.localization = localization;
            mapControl = GlobalUI.MapControlPage.MapControl;
            initial();
        }

        /// <summary>
        /// 原(加密)调查点图层名称
        /// </summary>
        private string selectedSampleName;
        /// <summary>
        /// 原(加密)样图层名称
        /// </summary>
        public string SelectedSampleName
        {
            get { return selectedSampleName; }
            set
            {
                SetProperty(ref selectedSampleName, value, nameof(SelectedSampleName), () =>
                {
                    RaisePropertiesChanged(nameof(SelectedSampleName));
                });
                if (!string.IsNullOrEmpty(value))
                {
                    // Find returns the first layer with that name. Loaded layers get unique names
                    // from OpenLayer, but map layers gathered by initial may share one.
                    sampleLayer = WorkLayers.Find(p => p.Name == value);
                    // Unlike the independent layer, this one only needs samp_team and status.
                    if (sampleLayer!=null&&(sampleLayer.FeatureClass.Fields.FindField("samp_team") < 0 ||
                        sampleLayer.FeatureClass.Fields.FindField("status") < 0))
                    {
                        sampleLayer = null;
                        selectedSampleName = null;
                        MessageService.ShowError(localization.GetString("SamplingProgressLayerMissingFieldsString"));
                        RaisePropertyChanged(() => SelectedSampleName);
                    }
                }
                else
                {
                    sampleLayer = null;
                }
                // Calculate runs in every case, so a rejected or cleared name resets the
                // original-sample figures to zero while the parallel-sample figures are recomputed
                // from duplicateLayer.
                Calculate();
            }
        }

        /// <summary>
        /// 平行样图层名称
        /// </summary>
        private string selectedDuplicateName;
        /// <summary>
        /// 平行样图层名称
        /// </summary>
        public string SelectedDuplicateName
        {
            get { return selectedDuplicateName; }
            set
            {
                SetProperty(ref selectedDuplicateName, value, nameof(SelectedDuplicateName), () =>
                {
                    RaisePropertiesChanged(nameof(SelectedDuplicateName));
                });
                if (!string.IsNullOrEmpty(value))
                {
                    duplicateLayer = WorkLayers.FirstOrDefault(p => p.Name == value);
                    // When no layer has that name, duplicateLayer stays null and no message
                    // appears.
                    if (duplicateLayer!=null)
                    {
                        if (duplicateLayer.FeatureClass.Fields.FindField("samp_team") < 0 ||
                        duplicateLayer.FeatureClass.Fields.FindField("status") < 0)
                        {
                            MessageService.ShowError(localization.GetString("SamplingProgressLayerMissingFieldsString"));
                            duplicateLayer = null;
                            selectedDuplicateName = null;
                            RaisePropertyChanged(() => SelectedDuplicateName);
                        }
                    }
                }
                else
                {
                    duplicateLayer = null;
                }
                Calculate();
            }
        }

        /// <summary>
        /// The counts are doubles so that the ratio division in the Calculate methods keeps
        /// fractions instead of truncating to a whole percent.
        /// </summary>
        private double total;
        /// <summary>
        /// 总数
        /// </summary>
        public double Total
        {
            get { return total; }
            set
            {
                SetProperty(ref total, value, nameof(Total), () =>
                {
                    RaisePropertiesChanged(nameof(Total));
                });
            }
        }

        private double totalSample;
        /// <summary>
        /// 原(加密)样总数
        /// </summary>
        public double TotalSample
        {
            get { return totalSample; }
            set
            {
                SetProperty(ref totalSample, value, nameof(TotalSample), () =>
                {
                    RaisePropertiesChanged(nameof(TotalSample));
                });
            }
        }

        private double totalDuplicate;
        /// <summary>
        /// 平行样总数
        /// </summary>
        public double TotalDuplicate
        {
            get { return totalDuplicate; }
            set
            {
                SetProperty(ref totalDuplicate, value, nameof(TotalDuplicate), () =>
                {
                    RaisePropertiesChanged(nameof(TotalDuplicate));
                });
            }
        }

        private double originalSampledCount;
        /// <summary>
        /// 原(加密)样已采数
        /// </summary>
        public double OriginalSampledCount
        {
            get { return originalSampledCount; }
            set
            {
                SetProperty(ref originalSampledCount, value, nameof(OriginalSampledCount), () =>
                {
                    RaisePropertiesChanged(nameof(OriginalSampledCount));
                });
            }
        }

        /// <summary>
        /// Ratios are stored as finished display strings built by Calculate or Calculate1, for
        /// example "37.50%" or "0%".
        /// </summary>
        private string originalSampledRatio;
        /// <summary>
        /// 原(加密)样已采比例
        /// </summary>
        public string OriginalSampledRatio
        {
            get { return originalSampledRatio; }
            set
            {
                SetProperty(ref originalSampledRatio, value, nameof(OriginalSampledRatio), () =>
                {
                    RaisePropertiesChanged(nameof(OriginalSampledRatio));
                });
            }
        }

        private double duplicateSampledCount;
        /// <summary>
        /// 平行样已采数
        /// </summary>
        public double DuplicateSampledCount
        {
            get { return duplicateSampledCount; }
            set
            {
                SetProperty(ref duplicateSampledCount, value, nameof(DuplicateSampledCount), () =>
                {
                    RaisePropertiesChanged(nameof(DuplicateSampledCount));
                });
            }
        }

        private string duplicateSampledRatio;
        /// <summary>
        /// 平行样已采比例
        /// </summary>
        public string DuplicateSampledRatio
        {
            get { return duplicateSampledRatio; }
            set
            {
                SetProperty(ref duplicateSampledRatio, value, nameof(DuplicateSampledRatio), () =>
                {
                    RaisePropertiesChanged(nameof(DuplicateSampledRatio));
                });
            }
        }

        private double totalSampledCount;
        /// <summary>
        /// 总已采数
        /// </summary>
        public double TotalSampledCount
        {
            get { return totalSampledCount; }
            set
            {
                SetProperty(ref totalSampledCount, value, nameof(TotalSampledCount), () =>
                {
                    RaisePropertiesChanged(nameof(TotalSampledCount));
                });
            }
        }

        private string totalSampledRatio;
        /// <summary>
        /// 总已采比例
        /// </summary>
        public string TotalSampledRatio
        {
            get { return totalSampledRatio; }
            set
            {
                SetProperty(ref totalSampledRatio, value, nameof(TotalSampledRatio), () =>
                {
                    RaisePropertiesChanged(nameof(TotalSampledRatio));
                });
            }
        }

        /// <summary>
        /// Progress view and group view exclude each other; the progress view is active at start.
        /// </summary>
        private bool isDisplayByProgress = true;
        /// <summary>
        /// 进度显示
        /// </summary>
        public bool IsDisplayByProgress
        {
            get { return isDisplayByProgress; }
            set
            {
                SetProperty(ref isDisplayByProgress, value, nameof(IsDisplayByProgress), () =>
                {
                    RaisePropertiesChanged(nameof(IsDisplayByProgress));
                });
                GlobalUI.ClearCurrentMap();
                // Clearing the map on each change removes highlights left by the other view.
                // Setting IsDisplayByGroup to false runs its setter once, which clears the map
                // again but does not come back here because its value is false.
                if (value) IsDisplayByGroup = false;
            }
        }

        private bool isDisplayByGroup;
        /// <summary>
        /// 分组显示
        /// </summary>
        public bool IsDisplayByGroup
        {
            get { return isDisplayByGroup; }
            set
            {
                SetProperty(ref isDisplayByGroup, value, nameof(IsDisplayByGroup), () =>
                {
                    RaisePropertiesChanged(nameof(IsDisplayByGroup));
                });
                GlobalUI.ClearCurrentMap();
                // Mirrors IsDisplayByProgress, so turning the group view on turns the progress
                // view off.
                if (value) IsDisplayByProgress = false;
            }
        }

        private bool isUnassigned;
        /// <summary>
        /// 未分配显示
        /// </summary>
        public bool IsUnassigned
        {
            get { return isUnassigned; }
            set
            {
                SetProperty(ref isUnassigned, value, nameof(IsUnassigned), () =>
                {
                    RaisePropertiesChanged(nameof(IsUnassigned));
                });
                // Each status flag redraws at once. DisplayByLayerStatus reads all three flags, so
                // the highlight becomes the union of the checked statuses.
                if (isDuplicateSampleIndependenceMode)
                {
                     DisplayByStatus1();
                }
                else
                {
                    DisplayByStatus();
                }
            }
        }

        private bool isUnSampled;
        /// <summary>
        /// 未采样显示
        /// </summary>
        public bool IsUnSampled
        {
            get { return isUnSampled; }
            set
            {
                SetProperty(ref isUnSampled, value, nameof(IsUnSampled), () =>
                {
                    RaisePropertiesChanged(nameof(IsUnSampled));
                });
                if (isDuplicateSampleIndependenceMode)
                {
                    DisplayByStatus1();
                }
                else
                {
                    DisplayByStatus();
                }
            }
        }

        private bool isSampled;
        /// <summary>
        /// 已采样显示
        /// </summary>
        public bool IsSampled
        {
            get { return isSampled; }
            set
            {
                SetProperty(ref isSampled, value, nameof(IsSampled), () =>
                {
                    RaisePropertiesChanged(nameof(IsSampled));
                });
                if (isDuplicateSampleIndependenceMode)
                {
                    DisplayByStatus1();
                }
                else
                {
                    DisplayByStatus();
                }
            }
        }
        /// <summary>
        /// 命令:选择本底图层
        /// </summary>
        public DelegateCommand SelectSampleFile
        {
            // A new command object is built on each read of the property. If the dialog is
            // cancelled or the file lacks fields, name stays null and the assignment clears the
            // current original-sample layer.
            get => new DelegateCommand(() =>
            {
                string name = null;
                OpenLayer(ref name);
                SelectedSampleName = name;
            });
        }
        /// <summary>
        /// 命令:选择重复图层
        /// </summary>
        public DelegateCommand SelectDuplicateFile
        {
            // Same flow as SelectSampleFile, so a cancelled dialog clears the current
            // parallel-sample layer.
            get => new DelegateCommand(() =>
            {
                string name = null;
                OpenLayer(ref name);
                SelectedDuplicateName = name;
            });
        }    
        /// <summary>
        /// 命令:选择平行样点位
        /// </summary>
        public DelegateCommand SelectselectedDuplicateSampleIndependenceFile
        {
            // OpenLayer checks only samp_team and status, so the setter may still reject the
            // loaded layer for lacking Whether after it has been added to the map and the lists.
            get => new DelegateCommand(() =>
            {
                string name = null;
                OpenLayer(ref name);
                SelectedDuplicateSampleIndependenceName = name;
            });
        }

        /// <summary>
        /// 命令:分组统计中checkBox状态改变（选中或取消）
        /// </summary>
        public DelegateCommand<CheckBox> ChangeCheckStatusCommand
        {
            get => new DelegateCommand<CheckBox>((sender) =>
            {
                // The indicator covers the display query, which can take a while on large layers.
                WaitHelper.StartWaiting();
                try
                {
                    // The check box's Tag must hold its GroupSampleModel. IsChecked is updated
                    // before redrawing because the display methods read it to decide which teams
                    // to query.
                    GroupSampleModel model = (GroupSampleModel)sender.Tag;
                    model.IsChecked = sender.IsChecked ?? false;
                    if (isDuplicateSampleIndependenceMode)//重复样独立图层模式
                    {
                        DisplayByGroup1();
                    }
                    else//原样加重复样模式
                    {
                        DisplayByGroup();
                    }
                }
                catch (Exception ex)
                {
                    // Errors are logged and swallowed, so the waiting indicator below is closed on
                    // failure too.
                    AppHost.Current.PluginProvider.Get<ILogger<SamplingProgressViewModel>>().Error(ex);
                }
                WaitHelper.CloseWaiting();
            });
        }

        private void initial()
        {
            // Only point feature classes are offered; a layer whose FeatureClass is null fails the
            // ?. comparison and is skipped. LayerItemsSource and WorkLayers are filled in step, so
            // each listed name has a layer.
            foreach (IFeatureLayer layer in GlobalUI.GetAllLayers())
            {
                if (layer != null)
                {
                    IFeatureLayer flayer = layer;
                    if (flayer != null)
                    {
                        if (flayer.FeatureClass?.ShapeType == esriGeometryType.esriGeometryPoint)
                        {
                            LayerItemsSource.Add(layer.Name);
                            WorkLayers.Add(flayer);
                        }
                    }
                }
            }
            // Users with no team or team "0" are dropped. The team text is split on ';' and its
            // last part is the group key, so "A;B;3" and "3" fall into group "3". Members are
            // joined with '、', groups are ordered as strings so "10" sorts before "2", and
            // SampleCount stays zero until a Calculate method runs.
            GroupList = GroupService.GetAll().Where(k => k.Team != null && k.Team != "0").GroupBy(f => f.Team.Split(';').LastOrDefault()).Select(g => new GroupSampleModel()
            {
                Group = g.FirstOrDefault().Team.Split(';').LastOrDefault(),
                Members = g.Select(o => o.UserName).Aggregate((x, y) => x + "、" + y),
                SampleCount = 0
            }).OrderBy(p => p.Group).ToObservableCollection();
        }

        /// <summary>
        /// layerName is written only on success. Callers pass null, so null afterwards means the
        /// dialog was cancelled or the file was rejected.
        /// </summary>
        private void OpenLayer(ref string layerName)
        {
            var dialog = new OpenFileDialog();
            dialog.Filter = "Shp|*.shp|Shp|*.Shp";
            if (dialog.ShowDialog() == true)
            {
                // The layer name is the file name up to its first dot: "points.v2.shp" gives
                // "points".
                string name1 = dialog.SafeFileName.Split('.')[0];
                string name = name1;
                int index = 1;
                // If that name is already listed, suffixes are tried in order; with "points" and
                // "points_1" present, the result is "points_2".
                while (LayerItemsSource.Contains(name))
                {
                    name = name1 + "_" + index;
                    index += 1;
                }
                var layer = MapDataServer.FromPath(dialog.FileName).Layer as IFeatureLayer;
                // A rejected file is not added to the map or to either list.
                if (layer.FeatureClass.Fields.FindField("samp_team") < 0 ||
                        layer.FeatureClass.Fields.FindField("status") < 0)
                {
                    MessageService.ShowError(localization.GetString("SamplingProgressLayerMissingFieldsString"));
                }
                else
                {
                    // The deduplicated name is set before the layer is stored, so the setters'
                    // name lookup in WorkLayers finds exactly this layer.
                    layer.Name = name;
                    // The loaded layer goes onto the map so that its selection can be drawn.
                    mapControl.AddLayer(layer);
                    WorkLayers.Add(layer);
                    LayerItemsSource.Add(name);
                    layerName = name;
                }              
            }
        }

        /// <summary>
        /// 统计(原加密和平行)
        /// </summary>
        private void Calculate()
        {
            IQueryFilter queryFilter = new QueryFilterClass();
            // One filter for collected points: status equal to the description text of
            // collectStatus.End.
            queryFilter.WhereClause = Cyzt +
                $" ='{EnumExtensions.GetDescription(TaskAllocationViewModel.collectStatus.End)}'";
            if (sampleLayer == null)
            {
                TotalSample = 0;
                OriginalSampledCount = 0;
                OriginalSampledRatio = "0%";
            }
            else
            {
                IFeatureSelection featureSelection = sampleLayer as IFeatureSelection;
                // A null filter with a new-selection result selects every feature, so the count is
                // the layer's feature count; the next query then replaces it with the collected
                // subset.
                featureSelection.SelectFeatures(null, esriSelectionResultEnum.esriSelectionResultNew, false);
                TotalSample = featureSelection.SelectionSet.Count;//统计总点位数
                featureSelection.SelectFeatures(queryFilter, esriSelectionResultEnum.esriSelectionResultNew, false);
                OriginalSampledCount = featureSelection.SelectionSet.Count;//统计原加密样已采点位数
                // Example: 3 collected of 8 gives 3*100/8 = 37.5, formatted "37.50%"; 1 of 200
                // gives "00.50%" because the pattern pads the integer part to two digits.
                OriginalSampledRatio = TotalSample == 0 ? "0%" : (OriginalSampledCount * 100 / TotalSample).ToString("00.00") + "%";

            }
            if (duplicateLayer == null)
            {
                TotalDuplicate = 0;
                DuplicateSampledCount = 0;
                DuplicateSampledRatio = "0%";
            }
            else
            {
                IFeatureSelection duplicateSelection = duplicateLayer as IFeatureSelection;
                duplicateSelection.SelectFeatures(null, esriSelectionResultEnum.esriSelectionResultNew, false);
                TotalDuplicate = duplicateSelection.SelectionSet.Count;//统计总点位数
                duplicateSelection.SelectFeatures(queryFilter, esriSelectionResultEnum.esriSelectionResultNew, false);
                DuplicateSampledCount = duplicateSelection.SelectionSet.Count;//统计平行样已采点位数
                DuplicateSampledRatio = TotalDuplicate == 0 ? "0%" : (DuplicateSampledCount * 100 / TotalDuplicate).ToString("00.00") + "%";
            }
            // Overall figures are plain sums of both layers, so a missing layer contributes zero.
            Total = TotalSample + TotalDuplicate;
            TotalSampledCount = OriginalSampledCount + DuplicateSampledCount;
            TotalSampledRatio = Total == 0 ? "0%" : (TotalSampledCount * 100 / Total).ToString("00.00") + "%";
            //分组统计
            mapControl.Map.ClearSelection();
            // The map selection is cleared just before, so the added per-team selections below
            // start empty rather than from the collected points left by the queries above.
            IFeatureSelection sampleSelection = sampleLayer as IFeatureSelection;
            IFeatureSelection duplicateSelection1 = duplicateLayer as IFeatureSelection;
            queryFilter = new QueryFilterClass();
            var sampleCount = 0;
            foreach (GroupSampleModel model in GroupList)
            {
                // Apostrophes are doubled to keep the quoted where clause intact, so O'Neil
                // becomes O''Neil.
                string groupID = model.Group?.Replace("'", "''");
                queryFilter.WhereClause = Zb + $" = '{groupID}' and " + Cyzt + $" = '{EnumExtensions.GetDescription(TaskAllocationViewModel.collectStatus.End)}'";
                if (sampleSelection != null)
                {
                    sampleSelection.SelectFeatures(queryFilter, esriSelectionResultEnum.esriSelectionResultAdd, false);
                }
                if (duplicateSelection1 != null)
                {
                    duplicateSelection1.SelectFeatures(queryFilter, esriSelectionResultEnum.esriSelectionResultAdd, false);
                }
                // Selections accumulate with the add result, so each team's count is the growth of
                // both layers' combined count. If team 1 brings the total to 5 and team 2 to 8,
                // team 2 gets 3. Each feature holds one samp_team value, so teams do not overlap.
                var totalCount = (sampleSelection?.SelectionSet?.Count ?? 0) + (duplicateSelection1?.SelectionSet?.Count ?? 0);
                model.SampleCount = totalCount - sampleCount;
                sampleCount = totalCount;
            }
            // Cleared at the end so counting leaves no highlight on the map.
            mapControl.Map.ClearSelection();
        }

        /// <summary>
        /// 统计(不包含原加密和平行样)
        /// </summary>
        private void Calculate1()
        {
            // Everything comes from the one independent layer. All features and the collected ones
            // fill the original-sample fields, while features with Whether = 1 fill the
            // parallel-sample fields, so the parallel figures are a subset of the totals.
            IQueryFilter queryFilter = new QueryFilterClass();
            queryFilter.WhereClause = Cyzt +
                $" ='{EnumExtensions.GetDescription(TaskAllocationViewModel.collectStatus.End)}'";
            // This mode tests the independent layer itself, so both branches are zero exactly
            // when no usable independent layer is chosen.
            if (duplicateSampleIndependenceLayer==null)
            {
                TotalSample = 0;
                OriginalSampledCount = 0;
                OriginalSampledRatio = "0%";
            }
            else
            {
                IFeatureSelection duplicateSelection = duplicateSampleIndependenceLayer as IFeatureSelection;
                duplicateSelection.SelectFeatures(null, esriSelectionResultEnum.esriSelectionResultNew, false);
                TotalSample = duplicateSelection.SelectionSet.Count;//统计总点位数
                duplicateSelection.SelectFeatures(queryFilter, esriSelectionResultEnum.esriSelectionResultNew, false);
                OriginalSampledCount = duplicateSelection.SelectionSet.Count;//统计原加密样已采点位数
                OriginalSampledRatio = TotalSample == 0 ? "0%" : (OriginalSampledCount * 100 / TotalSample).ToString("00.00") + "%";

            }
            if (duplicateSampleIndependenceLayer == null)
            {
                TotalDuplicate = 0;
                DuplicateSampledCount = 0;
                DuplicateSampledRatio = "0%";
            }
            else
            {
                // Whether is compared as a number; only rows flagged 1 are kept.
                queryFilter.WhereClause = "Whether = 1";
                IFeatureSelection duplicateSelection = duplicateSampleIndependenceLayer as IFeatureSelection;
                duplicateSelection.SelectFeatures(queryFilter, esriSelectionResultEnum.esriSelectionResultNew, false);
                TotalDuplicate = duplicateSelection.SelectionSet.Count;//统计总点位数
                queryFilter.WhereClause = "Whether = 1 and "+ Cyzt +
                $" ='{EnumExtensions.GetDescription(TaskAllocationViewModel.collectStatus.End)}'" ;
                duplicateSelection.SelectFeatures(queryFilter, esriSelectionResultEnum.esriSelectionResultNew, false);
                DuplicateSampledCount = duplicateSelection.SelectionSet.Count;//统计平行样已采点位数
                DuplicateSampledRatio = TotalDuplicate == 0 ? "0%" : (DuplicateSampledCount * 100 / TotalDuplicate).ToString("00.00") + "%";
            }
            // Total is not TotalSample plus TotalDuplicate here, since the flagged rows are
            // already among all features.
            Total = TotalSample;
            // TotalSampledCount is OriginalSampledCount, which already includes the collected
            // duplicates.
            TotalSampledCount = OriginalSampledCount;
            TotalSampledRatio = Total == 0 ? "0%" : (TotalSampledCount * 100 / Total).ToString("00.00") + "%";
            //分组统计
            mapControl.Map.ClearSelection();
            queryFilter = new QueryFilterClass();
            IFeatureSelection duplicateSelection1 = duplicateSampleIndependenceLayer as IFeatureSelection;
            foreach (GroupSampleModel model in GroupList)
            {
                string groupID = model.Group?.Replace("'", "''");
                queryFilter.WhereClause = Zb + $" = '{groupID}' and " + Cyzt + $" = '{EnumExtensions.GetDescription(TaskAllocationViewModel.collectStatus.End)}'";
                if (duplicateSelection1 != null)
                {
                    // Unlike Calculate, each team query replaces the selection, so the count is
                    // that team's own number without a running difference.
                    duplicateSelection1.SelectFeatures(queryFilter, esriSelectionResultEnum.esriSelectionResultNew, false);
                }
                var totalCount = duplicateSelection1?.SelectionSet?.Count?? 0;
                model.SampleCount = totalCount ;
            }
            mapControl.Map.ClearSelection();
        }

        /// <summary>
        /// 显示
        /// </summary>
        private void DisplayByStatus()
        {
            // Clears the whole map selection first, then adds the checked statuses for both
            // layers; with no status checked, nothing stays highlighted.
            mapControl.Map.ClearSelection();
            DisplayByLayerStatus(sampleLayer);
            DisplayByLayerStatus(duplicateLayer);
            mapControl.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewAll, null, mapControl.ActiveView.Extent);
        }
        /// <summary>
        /// 显示
        /// </summary>
        private void DisplayByStatus1()
        {
            mapControl.Map.ClearSelection();
            DisplayByLayerStatus(duplicateSampleIndependenceLayer);
            mapControl.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewAll, null, mapControl.ActiveView.Extent);
        }

        private void DisplayByLayerStatus(IFeatureLayer layer)
        {
            // A null layer casts to a null selection and returns early, so callers can pass unset
            // layers. A layer without the status field is also skipped.
            IFeatureSelection featureSelection = layer as IFeatureSelection;
            if (featureSelection == null)
            {
                return;
            }
            IQueryFilter queryFilter = new QueryFilterClass();
            if (layer.FeatureClass.Fields.FindField(Cyzt) == -1)
            {
                return;
            }
            // Every branch adds to the selection, so checking two statuses highlights features
            // with either value. Nothing is reset here, which is why the callers clear the map
            // first.
            if (IsUnassigned)
            {
                queryFilter.WhereClause =Cyzt+$" ='{EnumExtensions.GetDescription(TaskAllocationViewModel.collectStatus.No)}'";
                featureSelection.SelectFeatures(queryFilter, esriSelectionResultEnum.esriSelectionResultAdd, false);
            }
            if (IsUnSampled)
            {
                queryFilter.WhereClause = Cyzt +
                    $" ='{EnumExtensions.GetDescription(TaskAllocationViewModel.collectStatus.loading)}'";
                featureSelection.SelectFeatures(queryFilter, esriSelectionResultEnum.esriSelectionResultAdd, false);
            }
            if (IsSampled)
            {
                queryFilter.WhereClause = Cyzt +
                    $" ='{EnumExtensions.GetDescription(TaskAllocationViewModel.collectStatus.End)}'";
                featureSelection.SelectFeatures(queryFilter, esriSelectionResultEnum.esriSelectionResultAdd, false);
            }
            // This refresh runs after each layer, and the caller refreshes once more after all its
            // layers.
            mapControl.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewAll, null, mapControl.ActiveView.Extent);
        }

        private void DisplayByGroup()
        {
            mapControl.Map.ClearSelection();
            // Only checked teams are queried, and unchecked teams keep the SampleCount from the
            // last calculation. The running difference works as in Calculate, but over checked
            // teams only.
            IFeatureSelection sampleSelection = sampleLayer as IFeatureSelection;
            IFeatureSelection duplicateSelection = duplicateLayer as IFeatureSelection;
            IQueryFilter queryFilter = new QueryFilterClass();
            var sampleCount = 0;
            foreach (GroupSampleModel model in GroupList)
            {
                if (model.IsChecked)
                {
                    string groupID = model.Group?.Replace("'", "''");
                    queryFilter.WhereClause = Zb + $" = '{groupID}' and " + Cyzt + $" = '{EnumExtensions.GetDescription(TaskAllocationViewModel.collectStatus.End)}'";
                    if (sampleSelection != null)
                    {
                        sampleSelection.SelectFeatures(queryFilter, esriSelectionResultEnum.esriSelectionResultAdd, false);
                    }
                    if (duplicateSelection != null)
                    {
                        duplicateSelection.SelectFeatures(queryFilter, esriSelectionResultEnum.esriSelectionResultAdd, false);
                    }
                    var totalCount = (sampleSelection?.SelectionSet?.Count ?? 0) + (duplicateSelection?.SelectionSet?.Count ?? 0);
                    model.SampleCount = totalCount - sampleCount;
                    sampleCount = totalCount;
                }
            }
            // The selection is left in place so the checked teams' collected points stay
            // highlighted.
            mapControl.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewAll, null, mapControl.ActiveView.Extent);
        }
        /// <summary>
        /// 显示
        /// </summary>
        private void DisplayByGroup1()
        {
            mapControl.Map.ClearSelection();
            // Same flow as DisplayByGroup on the independent layer alone.
            IFeatureSelection duplicateSelection = duplicateSampleIndependenceLayer as IFeatureSelection;
            IQueryFilter queryFilter = new QueryFilterClass();
            var sampleCount = 0;
            foreach (GroupSampleModel model in GroupList)
            {
                if (model.IsChecked)
                {
                    string groupID = model.Group?.Replace("'", "''");
                    queryFilter.WhereClause = Zb + $" = '{groupID}' and " + Cyzt + $" = '{EnumExtensions.GetDescription(TaskAllocationViewModel.collectStatus.End)}'";
                    if (duplicateSelection != null)
                    {
                        // Each checked team adds to the layer's selection, and the count is the
                        // growth since the previous checked team.
                        duplicateSelection.SelectFeatures(queryFilter, esriSelectionResultEnum.esriSelectionResultAdd, false);
                    }
                    var totalCount = duplicateSelection?.SelectionSet?.Count ?? 0;
                    model.SampleCount = totalCount - sampleCount;
                    sampleCount = totalCount;
                }
            }
            mapControl.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewAll, null, mapControl.ActiveView.Extent);
        }
        /// <summary>
        /// 图层关闭时清空工作层
        /// </summary>
        public void Clear()
        {
            // Only WorkLayers is emptied, while LayerItemsSource and the chosen layer fields keep
            // their values. A later name selection then finds no layer, leaves it null and reports
            // zero counts.
            WorkLayers.Clear();
        }
    }
}

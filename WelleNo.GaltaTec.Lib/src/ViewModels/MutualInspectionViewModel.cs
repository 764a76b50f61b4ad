/*
 * Drives a mutual-inspection page: it lists point layers from the map, lets the user pick a group
 * folder, a card type and a date under the project's field-card folder, and collects the matching
 * card files into FileDic. Selections flow in a fixed order: group, then type, then date. Each of
 * the first two rebuilds the next control and calls ReLoad to drop results loaded for the earlier
 * choice. Localized option lists for the review grids are chosen once from the thread culture.
 * initData must run after `page` is set, because it fills page controls and hooks the page's
 * Closing event.
 */
using WelleNo.Document;
using WelleNo.Document.Abstractions;
using WelleNo.Plugin;
using WelleNo.GaltaTec.Lib.Api;
using WelleNo.GaltaTec.Lib.DbModels;
using WelleNo.GaltaTec.Lib.Models;
using WelleNo.GaltaTec.Lib.Utility;
using WelleNo.GaltaTec.Lib.Views;
using DevExpress.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using Brush = System.Windows.Media.Brush;
using Color = System.Windows.Media.Color;
using Point = System.Windows.Point;
using WelleNo.Arcgis.Controls;
using System.Text.RegularExpressions;
using WelleNo.Arcgis.License;
using WelleNo.Arcgis.Core.DataServer;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geodatabase;

namespace WelleNo.GaltaTec.Lib.ViewModels
{
    #region ==========================================================================  
    public partial class MutualInspectionViewModel : ViewModelBase
    {
        

        /// <summary>
        /// Bound flag that starts out true. DevExpress SetProperty runs the callback only when the
        /// stored value actually changes.
        /// </summary>
        public bool DuplicateSampleIndependenceCheck
        {
            get => duplicateSampleIndependenceCheck;
            set => 
                SetProperty(ref duplicateSampleIndependenceCheck, value, nameof(DuplicateSampleIndependenceCheck), () => 
                    RaisePropertiesChanged(nameof(DuplicateSampleIndependenceCheck))
                );
        }
      
        /// <summary>
        /// Replacing the whole collection raises a change for the property. ReLoad instead clears
        /// it in place, which relies on the collection's own notifications.
        /// </summary>
        public ObservableCollection<CoordCheckResult> CoordCheckTable
        {
            get => _coordCheckTable;
            set
            {
                _coordCheckTable = value;
                RaisePropertyChanged(()=> CoordCheckTable);
            }
        }
        /// <summary>
        /// Same pattern as CoordCheckTable: ReLoad clears this table in place rather than replacing
        /// it.
        /// </summary>
        public ObservableCollection<CheckGeochegrmu> CheckGeochegrmuTable
        {
            get => _checkGeochegrmuTable;
            set
            {
                _checkGeochegrmuTable = value;
                RaisePropertyChanged(() => CheckGeochegrmuTable);
            }
        }
        /// <summary>
        /// ReLoad sets this table to null rather than clearing it, so bindings see a property
        /// change to an empty value.
        /// </summary>
        public ObservableCollection<SamplingCardInfo> SamplingCardInfoTable
        {
            get => _samplingCardInfoTable;
            set
            {
                _samplingCardInfoTable = value;
                RaisePropertyChanged(() => SamplingCardInfoTable);
            }
        }
        public ObservableCollection<SamplingCardInfo> SamplingCardInfoTable1
        {
            get => _samplingCardInfoTable1;
            set
            {
                _samplingCardInfoTable1 = value;
                RaisePropertyChanged(() => SamplingCardInfoTable1);
            }
        }
        /// <summary>
        /// Set to a new empty collection in initData, and cleared in place by ReLoad.
        /// </summary>
        public ObservableCollection<ChangeReview> DiscardTable
        {
            get => _discardTable;
            set
            {
                _discardTable = value;
                RaisePropertyChanged(() => DiscardTable);
            }
        }
       
        /// <summary>
        /// The page whose controls the commands read and write directly. It must be assigned before
        /// initData or any selection command runs.
        /// </summary>
        public MutualInspectionPage page { get; set; }

       
        /// <summary>
        /// Chosen from the card-type combo box index in ExcleExport_Type_SelectionChanged. Unknown
        /// indexes fall back to the stream-sediment card.
        /// </summary>
        private CardType NowCardType { get; set; }

        private ObservableCollection<CoordCheckResult> _coordCheckTable;
        private ObservableCollection<CheckGeochegrmu> _checkGeochegrmuTable;
        private ObservableCollection<SamplingCardInfo> _samplingCardInfoTable;
        private ObservableCollection<SamplingCardInfo> _samplingCardInfoTable1;

        private ObservableCollection<ChangeReview> _discardTable;
        private readonly IDocumentBuilder<CardRegionGeoWaSed> _CardRegionGeoWaSed_ExcelBuilder;
        private readonly IDocumentBuilder<CardGeochesoilmeas> _CardGeochesoilmeas_ExcelBuilder;
        private readonly IDocumentBuilder<CardGeocherockmeas> _CardGeocherockmeas_ExcelBuilder;
        private readonly IDocumentBuilder<CardGeocheHMCmeas> _CardGeocheHMCmeas_ExcelBuilder;

        readonly IProjectManagement projectManagement;
        readonly IService<DiscripAdddiscard> discripAdddiscard;
        readonly IService<CardRegionGeoWaSed> cardRegionGeoWaSed;
        readonly IService<CardGeochesoilmeas> cardGeochesoilmeas;
        readonly IService<CardGeocherockmeas> cardGeocherockmeas;
        readonly IService<CardGeocheHMCmeas> cardGeocheHMCmeas;
        readonly IService<CheckGeochegrmu> checkGeochegrmu;
        readonly IService<CheckGeochegrse> checkGeochegrse;

        readonly IService<CardRegionGeoWaSedNew> cardRegionGeoWaSedNew;

        readonly IService<DeploymentSample> DeploymentSample;

        private IUserManagement UserManagement;

        private readonly ILocalization Localization;

        readonly IService<DeliverySample> checkHandover;

        /// <summary>
        /// Only stores the injected services and builders. No page or map work happens here; that
        /// waits until initData.
        /// </summary>
        public MutualInspectionViewModel(
            IProjectManagement projectManagement, 
            IDocumentBuilder<CardRegionGeoWaSed> _CardRegionGeoWaSed_ExcelBuilder, 
            IDocumentBuilder<CardGeochesoilmeas> _CardGeochesoilmeas_ExcelBuilder,
            IDocumentBuilder<CardGeocherockmeas> _CardGeocherockmeas_ExcelBuilder,
            IDocumentBuilder<CardGeocheHMCmeas> _CardGeocheHMCmeas_ExcelBuilder, 
            IService<DiscripAdddiscard> discripAdddiscard, 
            IService<CardRegionGeoWaSed> cardRegionGeoWaSed, 
            IService<CardGeochesoilmeas> cardGeochesoilmeas, 
            IService<CardGeocherockmeas> cardGeocherockmeas, 
            IService<CardGeocheHMCmeas> cardGeocheHMCmeas,
            IService<CheckGeochegrmu> checkGeochegrmu, 
            IService<CardRegionGeoWaSedNew> cardRegionGeoWaSedNew, 
            IUserManagement UserManagement, 
            ILocalization Localization, 
            IService<CheckGeochegrse> checkGeochegrse, 
            IService<DeploymentSample> deploymentSample,
            IService<DeliverySample> checkHandover
            )
        {
            this.checkHandover = checkHandover;
            this.projectManagement = projectManagement;
            this.discripAdddiscard = discripAdddiscard;
            this.cardRegionGeoWaSed = cardRegionGeoWaSed;
            this.cardGeochesoilmeas = cardGeochesoilmeas;
            this.cardGeocherockmeas = cardGeocherockmeas;
            this.cardGeocheHMCmeas = cardGeocheHMCmeas;
            this.checkGeochegrmu = checkGeochegrmu;
            this.cardRegionGeoWaSedNew = cardRegionGeoWaSedNew;

            this._CardRegionGeoWaSed_ExcelBuilder = _CardRegionGeoWaSed_ExcelBuilder;
            this._CardGeochesoilmeas_ExcelBuilder = _CardGeochesoilmeas_ExcelBuilder;
            this._CardGeocherockmeas_ExcelBuilder = _CardGeocherockmeas_ExcelBuilder;
            this._CardGeocheHMCmeas_ExcelBuilder = _CardGeocheHMCmeas_ExcelBuilder;

            this.UserManagement = UserManagement;
            this.Localization = Localization;

            this.checkGeochegrse = checkGeochegrse;
            DeploymentSample = deploymentSample;
        }

        /// <summary>
        /// Order matters here: the layer list and selection come first, then the string table, then
        /// the group list. The group path is built from StringManagerDic entries added just above
        /// it.
        /// </summary>
        public void initData()
        {
            foreach (var item in GlobalUI.GetAllLayers())
            {
                // Only feature layers with point geometry are offered. The null-conditional chain
                // skips layers that have no feature class.
                if (item is IFeatureLayer flayer && flayer?.FeatureClass?.ShapeType == esriGeometryType.esriGeometryPoint)
                {
                    LayerItemsSource.Add(item.Name);
                }
            }
            // FirstOrDefault yields null when no point layer exists. The SelectedLayerName setter
            // then looks up its fallback layer name instead.
            SelectedLayerName = LayerItemsSource.FirstOrDefault();

            DiscardTable = new ObservableCollection<ChangeReview>();
            CardModel_ExcceldataList = new List<CardModel>();



            // The workspace folder is taken from the last project the management service returns.
            // Every card path below is built from this entry.
            StringManagerDic.Add("workspaceFolder", projectManagement.GetAll().LastOrDefault().Folder);//在哪个工作目录下   projectManagement
            StringManagerDic.Add("cardPathString", "5FieldCards");// 卡片文件夹位置
            StringManagerDic.Add("tracksString", "6Tracks");//GPS路线的文件夹路径
            StringManagerDic.Add("pictureSting", "7Images");//图片的文件夹路径
            // Messages are chosen by whether the culture name contains "zh", so a culture such as
            // zh-CN gets the Chinese text and any other culture gets English.
            StringManagerDic.Add("ExcceldataTableIsNull", CultureInfo.CurrentCulture.Name.Contains("zh") ? "采样卡未加载完成请重试，数据为空" : "The sampling card is not loaded. Please try again. The data is empty");// 采样卡未加载完成请重试，数据为空
            StringManagerDic.Add("FeaturelistIsNull", CultureInfo.CurrentCulture.Name.Contains("zh") ? "图层目录未加载工作布置点图层" : "The layer directory does not load the layout point layer");// 图层目录未加载工作布置点图层
            StringManagerDic.Add("EndReviewed", CultureInfo.CurrentCulture.Name.Contains("zh") ? "变更点未审核数" : "Unreviewed altered points");// 变更点未审核数
            StringManagerDic.Add("NoReviewed", CultureInfo.CurrentCulture.Name.Contains("zh") ? "变更点已审核数" : "Reviewed altered points");// 变更点已审核数
            StringManagerDic.Add("IsInto", Localization.GetString("IsItInStorageString"));
            // In non-Chinese cultures a space is put between the two localized parts; Chinese text
            // is joined directly.
            StringManagerDic.Add("erroTracksPathString", Localization.GetString("track") + (CultureInfo.CurrentCulture.Name.Contains("zh") ? "" : " ") + Localization.GetString("GpxnotExistsErrorString"));// 路径不存在或该路径下没有GPX文件
            StringManagerDic.Add("erroFilePathString", Localization.GetString("GpxnotExistsErrorString"));// 路径不存在或该路径下没有GPX文件


            IsExistDirectoriesOrFile(StringManagerDic["workspaceFolder"] + "\\" + StringManagerDic["cardPathString"] + "\\");
            // The group combo box is filled with the entries GetDirectoriesOrFile returns for
            // <workspace>\5FieldCards\.
            page.ExcleExport_Group.ItemsSource = new ObservableCollection<string>(GetDirectoriesOrFile(StringManagerDic["workspaceFolder"] + "\\" + StringManagerDic["cardPathString"] + "\\"));
            // On close, the window-state handler is detached and every layer this view model added
            // to MapLayers is removed from the map.
            page.Closing += (o, e) =>
            {
                Application.Current.MainWindow.StateChanged -= MainWindow_StateChanged;
                if (MapLayers != null)
                {
                    foreach (var layer in MapLayers)
                    {
                        // Each layer removal is wrapped separately, so one failing DeleteLayer is
                        // logged and the remaining layers are still removed.
                        try
                        {
                            mapControl.Map.DeleteLayer(layer);
                        }
                        catch (Exception ex)
                        {
                            AppHost.Current.PluginProvider.Get<ILogger<MutualInspectionViewModel>>().Error(ex);
                        }
                    }
                }
            };
            // Paired with the unsubscribe in the Closing handler, so the main window stops calling
            // into this view model once the page closes.
            Application.Current.MainWindow.StateChanged += MainWindow_StateChanged;
        }

        /// <summary>
        /// Options for the track check. The Chinese and English arrays line up index by index, so
        /// index 0 is always the pass option in either language. The culture is read once, when the
        /// view model is created.
        /// </summary>
        public IReadOnlyList<string> c_TracksItemsSource { get; } = Thread.CurrentThread.CurrentCulture.Name.Contains("zh") ? new string[]
       {
            "合格",
            "无航迹",
            "格式错误",
            "航迹连续性和清晰度不好",
            "样品信息与航迹不对",
            "其他"
       } : new string[]
       {
           "Standard",
            "Null",
            "Format incorrect",
            "Poor track continuity and clarity",
            "Sample information unmatch the tracks",
            "Others"
       } ;
       
        /// <summary>
        /// Photo check options. As with the track list, both language arrays share the same order,
        /// with pass at index 0.
        /// </summary>
        public IReadOnlyList<string> c_PhotoItemsSource { get; } = Thread.CurrentThread.CurrentCulture.Name.Contains("zh") ? new string[]
       {
            "合格",
            "照片数量不够",
            "拍照方式不符合要求",
            "照片格式不符合要求",
            "照片编号错误"
       } : new string[]
       {
           "Standard",
            "Insufficient quantity",
            "Capture mode incorrect",
            "Photo format incorrect",
            "Photo number incorrect"
       } ;
        public IReadOnlyList<string> c_RationalityItemsSource { get; } = Thread.CurrentThread.CurrentCulture.Name.Contains("zh") ? new string[]
      {
            "合格",
            "控制范围不合理",
            "重要信息失控",
            "其他"
      } : new string[]
       {
           "Standard",
            "Control area unreasonable",
            "Information uncontrolled",
            "Others"
       } ;
        /// <summary>
        /// Three-way judgement on a change: reasonable, unreasonable or no change.
        /// </summary>
        public IReadOnlyList<string> c_IsChangeItemSource { get; } = Thread.CurrentThread.CurrentCulture.Name.Contains("zh") ? new string[]
        {
                "合理",
                "不合理",
                "无变更"
        } : new string[]
       {
           "Reasonable",
            "Unreasonable",
            "No change"
       } ;
        /// <summary>
        /// Same as c_IsChangeItemSource but without the "no change" choice.
        /// </summary>
        public IReadOnlyList<string> c_IsChangeItemSource2 { get; } = Thread.CurrentThread.CurrentCulture.Name.Contains("zh") ? new string[]
       {
                "合理",
                "不合理",
       } : new string[]
       {
           "Reasonable",
            "Unreasonable",
       } ;
        public IReadOnlyList<string> c_GeologicalConstructionlithologyItemsSource { get; } = Thread.CurrentThread.CurrentCulture.Name.Contains("zh") ? new string[]
        {
                "合格",
                "与地址图不符",
                "其他"
        } : new string[]
       {
           "Standard",
            "Unmatch the geological map",
            "Others"
       } ;
        public IReadOnlyList<string> c_MineralizationAlterationItemsSource { get; } = Thread.CurrentThread.CurrentCulture.Name.Contains("zh") ? new string[]
        {
                "合格",
                "矿化浊变信息记录不准",
                "其他"
        } : new string[]
       {
           "Standard",
            "Information incorrect",
            "Others"
       };
        public IReadOnlyList<string> c_SamplingMediumItemsSource { get; } = Thread.CurrentThread.CurrentCulture.Name.Contains("zh") ? new string[]
       {
                "合格",
                "采样介质与记录不符",
                "其他"
       } : new string[]
       {
           "Standard",
            "Media unmatches record",
            "Others"
       };
        public IReadOnlyList<string> c_CompositionOfMatterItemsSource { get; } = Thread.CurrentThread.CurrentCulture.Name.Contains("zh") ? new string[]
       {
                "合格",
                "物质组成记录不准确",
                "其他"
       } : new string[]
       {
           "Standard",
            "Record incorrect",
            "Others"
       };
        public IReadOnlyList<string> c_WeightItemsSource { get; } = Thread.CurrentThread.CurrentCulture.Name.Contains("zh") ? new string[]
        {
                "合格",
                "样品重量不够",
                "其他"
        } : new string[]
       {
           "Standard",
            "Underweight",
            "Others"
       };
        /// <summary>
        /// Rectification options; index 0 means no rectification is needed.
        /// </summary>
        public IReadOnlyList<string> c_RectificationOpinionsItemsSource { get; } = Thread.CurrentThread.CurrentCulture.Name.Contains("zh") ? new string[]
        {
                "无",
                "室内整改",
                "野外现场整改",
                "共性问题报告"
        } : new string[]
       {
           "Null",
            "Indoor rectification",
            "Field rectification",
            "Common problem"
       };

        /// <summary>
        /// Reasons for altering a sampling point. The last entry is the catch-all "other" in both
        /// languages.
        /// </summary>
        public IReadOnlyList<string> B_Reason { get; } = Thread.CurrentThread.CurrentCulture.Name.Contains("zh") ? new string[]
        {
                "地形陡峻无法抵达设计点位",
                "地形图与现场不符，现场采样发现更有利采样位置",
                "设计点位处没有水系沉积物可采",
                "设计点位无法有效控制代表区，发现重要找矿线索",
                "其他"
        } : new string[]
       {
           "Not available to get access because of the  topographic condition",
            "The real site situation does not coincide with  the topographic maps, better locations on the site found",
            "None stream sediment around the planned sampling location",
            "Significant mineralization identified, the planned location could not effectively control the corresponding area",
            "Others"
       };
        /// <summary>
        /// Kinds of point alteration, in the same order in both languages.
        /// </summary>
        public IReadOnlyList<string> B_typeOfAlternative { get; } = Thread.CurrentThread.CurrentCulture.Name.Contains("zh") ? new string[]
        {
                "废点",
                "弃点",
                "移点",
                "增点",
                "介质变更",
                "其他"
        } : new string[]
       {
           "Abolished",
            "Abandoned",
            "Movement",
            "New point",
            "Media Change",
            "Others"
       };

        #region 属性


        /// <summary>
        /// Resolved from the plugin provider on every access rather than cached, so it always
        /// returns the current map control page's control.
        /// </summary>
        ESRI.ArcGIS.Controls.AxMapControl mapControl => AppHost.Current.PluginProvider.Get<MapControlPage>().MapControl;

        /// <summary>
        /// Layers this view model has put on the map; the page's Closing handler removes them.
        /// </summary>
        List<IFeatureLayer> MapLayers = new ();
        /// <summary>
        /// Distance difference below which two points are treated as the same location, per the
        /// field comment.
        /// </summary>
        double CoordinateThreshold = 30;//判断点是否重合的相差阈值
        /// <summary>
        /// Maps each matched card file's full path to the text after its last underscore, up to the
        /// first dot. It is rebuilt whenever a date is chosen.
        /// </summary>
        Dictionary<string,string> FileDic = new Dictionary<string,string>();
        /// <summary>
        /// Names used when building folder paths and messages. initData fills it with Add, so each
        /// key is added only once per call.
        /// </summary>
        Dictionary<string, string> StringManagerDic = new Dictionary<string, string>();//该字典用于后续文件操作方便统一修改

        /// <summary>
        /// Names of the point layers in the map plus any shapefiles opened through OpenSHPCommand.
        /// The layer picker binds to this list.
        /// </summary>
        public ObservableCollection<string> LayerItemsSource { get; set; } = new ();

        #endregion

        #region  AXMAP属性
        string selectedLayerName;
        /// <summary>
        /// Gets or sets the selected layer name
        /// </summary>
        public string SelectedLayerName
        {
            get => selectedLayerName;
            set =>
                SetProperty(ref selectedLayerName, value, nameof(SelectedLayerName), () =>
                {
                    RaisePropertiesChanged(nameof(SelectedLayerName));
                    // A null selection falls back to the layer named "工作布置点". The result is null
                    // if the named layer is not a feature layer.
                    targetLayer = GetLayerByName(mapControl, SelectedLayerName ?? "工作布置点") as IFeatureLayer;
                });
        }

        IFeatureLayer targetLayer;
        /// <summary>
        /// The expression body builds a new DelegateCommand each time the property is read.
        /// </summary>
        public DelegateCommand OpenSHPCommand => new (() =>
        { 
            var dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.Filter = "Shp|*.shp|Shp|*.Shp";
            if (dialog.ShowDialog().GetValueOrDefault())
            {
                // The layer name is the file name up to its first dot, so "a.b.shp" becomes "a".
                string name = dialog.SafeFileName.Split('.')[0];
                string layerName = name;
                int i = 1;
                // Adds a numeric suffix until the name is unused. If "roads" and "roads_1" already
                // exist, the new layer becomes "roads_2".
                while (LayerItemsSource.Contains(layerName))
                {
                    layerName = name + "_" + i;
                    i++;
                }
                ILayer layer = WelleNo.Arcgis.Core.DataServer.MapDataServer.FromPath(dialog.FileName).Layer;
                layer.Name = layerName;
                mapControl.AddLayer(layer);
                LayerItemsSource.Add(layerName);
                // Selecting the new name runs the setter, which resolves targetLayer to the layer
                // just added.
                SelectedLayerName = layerName;
            }
        });

        public DelegateCommand ExcleExport_Group_SelectionChanged => new (() =>
        {
            // Clearing the list first makes the type combo box rebind to a fresh list. The current
            // date is saved and cleared so it can be put back only if it is still allowed.
            page.ExcleExport_Type.ItemsSource = null;
            var selectedDate = page.ExcleExport_Date.SelectedDate;
            page.ExcleExport_Date.SelectedDate = null;
            page.ExcleExport_Type.ItemsSource = new ObservableCollection<string>() { Localization.GetString("StreamSedimentSamplingRecordCardString"),
                        Localization.GetString("SoilSamplingRecordCardString"),
                        Localization.GetString("RockSamplingRecordCardString"),
                        Localization.GetString("HeavySandSamplingRecordCardString")};
            if (page.ExcleExport_Type.ItemsSource != null)
            {
                // Always selects the first card type, the stream-sediment card, after a group
                // change.
                page.ExcleExport_Type.SelectedIndex = 0;
            }
            // The saved date is restored only if there was none, or if it is not blacked out and
            // lies inside the calendar's display range.
            if (selectedDate == null
                || (!page.ExcleExport_Date.BlackoutDates.Contains(selectedDate.Value)
                    && !(selectedDate.Value.Date < page.ExcleExport_Date.DisplayDateStart)
                    && !(selectedDate.Value.Date > page.ExcleExport_Date.DisplayDateEnd)))
            {
                page.ExcleExport_Date.SelectedDate = selectedDate;
            }
            // Any data loaded for the previous group is dropped.
            ReLoad();
        });

        /// <summary>
        /// The order matches the card type list, so groupMapping[SelectedIndex] gives the file name
        /// tag for the selected card type. The tags are matched against the underscore-separated
        /// parts of the file name.
        /// </summary>
        string[] groupMapping = new string[] { "SD", "S", "R", "HMC" };
        public DelegateCommand ExcleExport_Type_SelectionChanged => new DelegateCommand(() =>
        {
            // Nothing to do while the type list is being rebuilt with no selection.
            if (page.ExcleExport_Type.SelectedItem == null)
            {
                return;
            }
            // Path shape: <workspace>\5FieldCards\<group>\. Its entries are the date folders.
            string path = StringManagerDic["workspaceFolder"] + "\\" + StringManagerDic["cardPathString"] + "\\" + page.ExcleExport_Group.SelectedItem.ToString() + "\\";

            string[] file2 = GetDirectoriesOrFile(path);
            List<DateTime> dateTimes = new List<DateTime>();
            var selectedDate = page.ExcleExport_Date.SelectedDate;
            page.ExcleExport_Date.SelectedDate = null;
            foreach (string item in file2)
            {
                // Only entries whose names parse exactly as yyyyMMdd count as dates; any other
                // entry is ignored.
                if (DateTime.TryParseExact(item, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime result))
                {
                    dateTimes.Add(result);
                }
            }

            if (dateTimes.Count > 0)
            {
                // The first and last parsed dates are taken as the range ends, so this relies on
                // the entries coming back in date order.
                DateTime minDate = dateTimes.First();
                DateTime maxDate = dateTimes.Last();

                DateTime mom = minDate;
                page.ExcleExport_Date.BlackoutDates.Clear();
                foreach (var item in dateTimes.Skip(1))
                {
                    // Blacks out each gap between dates that have folders. Folders on day 1 and
                    // day 4 give a blackout from day 2 to day 3; folders on consecutive days add
                    // nothing.
                    if (item.AddDays(-1).Date != mom.Date)
                    {
                        // Earlier blackout ranges are cleared before this loop, so ranges from a
                        // previously selected group do not stay on the calendar.
                        page.ExcleExport_Date.BlackoutDates.Add(new CalendarDateRange(mom.AddDays(1), item.AddDays(-1)));
                    }
                    mom = item;
                }
                // Limits the calendar to the span between the first and last date folders. With no
                // date folders, the previous limits are kept.
                page.ExcleExport_Date.DisplayDateStart = minDate;
                page.ExcleExport_Date.DisplayDateEnd = maxDate;
            }
            // The same validity test as in the group command, now applied after the blackout
            // ranges and display range have been recomputed.
            if (selectedDate == null
                || (!page.ExcleExport_Date.BlackoutDates.Contains(selectedDate.Value)
                    && !(selectedDate.Value.Date < page.ExcleExport_Date.DisplayDateStart)
                    && !(selectedDate.Value.Date > page.ExcleExport_Date.DisplayDateEnd)))
            {
                page.ExcleExport_Date.SelectedDate = selectedDate;
            }
            
            // The index order matches the card type list built in
            // ExcleExport_Group_SelectionChanged and the groupMapping tags.
            switch (page.ExcleExport_Type.SelectedIndex)
            {
                case 0:
                    NowCardType = CardType.cardRegionGeoWaSed;
                    break;
                case 1:
                    NowCardType = CardType.cardGeochesoilmeas;
                    break;
                case 2:
                    NowCardType = CardType.cardGeocherockmeas;
                    break;
                case 3:
                    NowCardType = CardType.cardGeocheHMCmeas;
                    break;
                default:
                    NowCardType = CardType.cardRegionGeoWaSed;
                    break;
            }

            ReLoad();
        });
      
        /// <summary>
        /// Clears the page's path boxes and every result table, rollback entry and cached old
        /// value, so nothing from a previous group, type or date selection remains.
        /// </summary>
        void ReLoad()
        {
            this.page.SamplingInformationPathTextBox.Text = "";
            this.page.tracksPathTextBox.Text = "";
            CoordCheckTable?.Clear();
            SamplingCardInfoTable = null;
            CheckGeochegrmuTable?.Clear();
            DiscardTable?.Clear();
            RollbackList.Clear();
            CardModel_ExcceldataList.Clear();
            changeReviewOldValue.Clear();
        }

        /// <summary>
        /// Local data table
        /// </summary>
        private IReadOnlyList<DataTable> ExcceldataTable { get; set; }

        public DelegateCommand ExcleExport_Time_SelectionChanged => new DelegateCommand(() =>
        {
            // A null selection becomes DateTime.MinValue through GetValueOrDefault, so clearing
            // the date ends the command here.
            if (page.ExcleExport_Date.SelectedDate.GetValueOrDefault() == DateTime.MinValue)
            {
                return;
            }
            // Path shape: <workspace>\5FieldCards\<group>\<yyyyMMdd>.
            string path = StringManagerDic["workspaceFolder"] + "\\" + StringManagerDic["cardPathString"] + "\\" + page.ExcleExport_Group.SelectedItem.ToString() + "\\" + page.ExcleExport_Date.SelectedDate.GetValueOrDefault().ToString("yyyyMMdd");

            // A file matches when any underscore-separated part of its name equals the tag
            // exactly. The tag "S" therefore does not match a name whose only tag is "SD".
            string[] array = GetDirectoriesOrFile(path, true)
                .Where(f => System.IO.Path.GetFileNameWithoutExtension(f).Split('_').Contains(groupMapping[page.ExcleExport_Type.SelectedIndex])).ToArray();

            // FileDic is emptied first, so it holds only files for the current group, type and
            // date.
            FileDic.Clear();
            foreach (string item in array)
            {
                // The split is on the full path, so the last part is the file name's final
                // segment. A file ending in "_SD_12.xls" maps to "12".
                string[] array2 = item.Split('_');
                if (FileDic.TryGetValue(item,out var _)){
                    FileDic[item] = array2.Last().Split('.')[0];
                }
                else {
                    FileDic.Add(item, array2.Last().Split('.')[0]);
                }
            }
        });

        #endregion

        /// <summary>
        /// 样品编号的所在列
        /// </summary>
        const int SAMPLE_ID_EXECL_INDEX = 7;
        IReadOnlyList<CardRegionGeoWaSed> CardRegionGeoWaSed_ExcceldataList;
        IReadOnlyList<CardGeochesoilmeas> CardGeochesoilmeas_ExcceldataList;
        IReadOnlyList<CardGeocherockmeas> CardGeocherockmeas_ExcceldataList;
        IReadOnlyList<CardGeocheHMCmeas> CardGeocheHMCmeas_ExcceldataList;
        IReadOnlyList<CardRegionGeoWaSedNew> In_CardRegionGeoWaSed_ExcceldataList;
        List<CardModel> CardModel_ExcceldataList;
        const string SampleIdField = "sample_no";
        /// <summary>
        /// Name of the attribute field that holds the sample number.
        /// </summary>
        private List<CoordCheckResult> originCoords;
        /// <summary>
        /// Four amount levels from none to more than 70%. The Chinese and English arrays follow the
        /// same order.
        /// </summary>
        private string[] cardRegionGeoWaSedSampsubstances = Thread.CurrentThread.CurrentCulture.Name.Contains("zh") ? new string[]
        {
            "无", "少(<30%)", "中(30%~70%)", "多(>70%)"
        } : new string[]
        {
            "nil", "less", "medium", "larger"
        };
        /// <summary>
        /// Matches one or more digits followed by "组", such as "3组". enGroupRegex matches the
        /// English form, such as "3group".
        /// </summary>
        readonly Regex zhGroupRegex = new Regex("[0-9]{1,}组");
        readonly Regex enGroupRegex = new Regex("[0-9]{1,}group");
        /// <summary>
        /// Keyed by ChangeReview instance and cleared by ReLoad along with the tables.
        /// </summary>
        private Dictionary<ChangeReview, string> changeReviewOldValue = new Dictionary<ChangeReview, string>();
        private bool duplicateSampleIndependenceCheck = true;
      
        /// <summary>
        /// Pairs each change review with a coordinate result. ReLoad clears it, so entries never
        /// carry over to another selection.
        /// </summary>
        public ObservableCollection<KeyValuePair<ChangeReview, CoordCheckResult>> RollbackList { get; } = new ObservableCollection<KeyValuePair<ChangeReview, CoordCheckResult>>();
    }
    #endregion
}

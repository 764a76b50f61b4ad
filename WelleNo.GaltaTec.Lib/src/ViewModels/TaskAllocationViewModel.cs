/*
 * Drives a window that assigns the sample points of an ArcGIS point layer to field teams, then
 * exports the result to the project database and a Task.xls workbook. initial builds the team list
 * from the user accounts, loads the four status symbols and lists the map's point and polygon
 * layers. Choosing a layer runs SelectLayer, which adds any missing fields, fills blank statuses,
 * counts tasks per team and applies a renderer keyed on team and status. BeginSelectCommand hooks
 * map clicks to pointSelect, and EndSelectCommand writes the chosen team to the selected features
 * after saving their old values in shapeDatas; RestoreCommand or a discarding close writes those
 * saved values back. SaveCommand stores touched features as deployment samples, writes the
 * workbook sheets and reports totals, while the static isLoad flag refuses a second window until
 * Dispose clears it.
 */
using DevExpress.Mvvm;
using DevExpress.Spreadsheet;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Ribbon;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.SystemUI;
using Newtonsoft.Json.Linq;
using Ookii.Dialogs.Wpf;
using WelleNo.Arcgis.Controls;
using WelleNo.Arcgis.Core.DataServer;
using WelleNo.Controls;
using WelleNo.Document;
using WelleNo.Plugin;
using WelleNo.Plugin.Extension;
using WelleNo.GaltaTec.Lib.Api;
using WelleNo.GaltaTec.Lib.DbModels;
using WelleNo.GaltaTec.Lib.Utility;
using WelleNo.GaltaTec.Lib.Views;
using WelleNo.Utility.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms.Integration;
using System.Windows.Threading;
using System.Xml.Linq;

namespace WelleNo.GaltaTec.Lib.ViewModels
{
    /// <summary>
    /// page must be assigned before initial is called, because initial reads the preview hosts from
    /// it and hooks its Closing event. Dispose is reached through CloseWin once the page actually
    /// closes, and it releases the main-window and map hooks that initial and BeginSelectCommand
    /// attached.
    /// </summary>
    public sealed class TaskAllocationViewModel : ViewModelBase, IDisposable
    {
        private IUserManagement APIUserInfo;
        private IService<DeploymentSample> deploymentSample;
        private IProjectManagement projectManagement;
        /// <summary>
        /// This service and the three card services below are read only in SaveCommand, each
        /// filtered to records whose Sample_id is one of the original sample numbers collected
        /// while the layer is exported.
        /// </summary>
        private IService<CardRegionGeoWaSed> CardRegionGeoWaSed;//沉积物
        private IService<CardGeochesoilmeas> CardGeochesoilmeas;//土壤卡表
        private IService<CardGeocherockmeas> CardGeocherockmeas;//岩屑
        private IService<CardGeocheHMCmeas> CardGeocheHMCmeas;//重矿物
        private readonly ILocalization localization;
        /// <summary>
        /// Number of features in the layer selection after the latest pointSelect. The option
        /// setters treat a non-zero count as pending work and offer to save it before switching
        /// modes, then reset it to 0.
        /// </summary>
        private int selectedCount;
        /// <summary>
        /// Taken from the MapControlPage in initial; every map edit, refresh, selection and mouse
        /// hook below goes through it, so none of the commands work before initial has run.
        /// </summary>
        private AxMapControl mapControl = null;
        /// <summary>
        /// 选中的属性表
        /// </summary>
        private IFeatureLayer selectLayer;
        /// <summary>
        /// 当前选定的分组ID
        /// </summary>
        private int SelectedTeamOid = 0;

        /// <summary>
        /// Field names in the working layer. SelectLayer adds the team, sample time, status, map25
        /// code and map25 name fields when missing, and SaveCommand reads all of these for the
        /// normal and duplicate sheets.
        /// </summary>
        private string layerTufuCodeField = "map25_code";
        private string layerTufuNameField = "map25_name";
        private string MapCode5Field = "map5_code";
        private string SampleIdField = "sample_no";
        private string OrignalIdField = "orig_no";
        private string LonField = "longitude";
        private string LatField = "latitude";
        private string SampleType = "samp_type";
        /// <summary>
        /// 采集任务分配属性表状态字段名称
        /// </summary>
        private string Cyzt = "status";

        /// <summary>
        /// Team field; holds the team oid as text, for example "3", which matches the TeamName
        /// values in ColorEdit so the renderer can pair a team value with its color.
        /// </summary>
        private string Zb = "samp_team";
        /// <summary>
        /// Written by EndSelectCommand with the assignment time in yyyy/MM/dd HH:mm:ss form and
        /// exported as the Assigned Date column of both sheet layouts.
        /// </summary>
        private string SampleTime = "sampledate";

        /// <summary>
        /// Field names used only by the combined normal-and-duplicate export and by SetInitialValue
        /// when it creates features. They name the layer's own columns; a missing one gives index
        /// -1, which most reads check before using it.
        /// </summary>
        private string in_layerTufuNameField = "Name_250K";
        private string in_layerTufuCodeField = "Code_250K";
        private string in_MapCode5Field = "Code_50K";
        private string in_MapName5Field = "Name_50K";
        private string in_SampleIdField = "Sample_No";
        private string in_OrignalIdField = "Normal_NO";
        private string in_unitName = "Unit_Name";

        private IEngineEditor pEngineEditor;
        /// <summary>
        /// Static, so shared by every instance: initial sets it and refuses a second window while
        /// it is true, and only Dispose clears it again.
        /// </summary>
        private static bool isLoad = false;
        public ObservableCollection<string> LayerItemsSource { get; set; } = new ObservableCollection<string>();
        public ObservableCollection<string> TufuItemsSource { get; set; } = new ObservableCollection<string>();
        private string selectedLayerName;
        /// <summary>
        /// Setting a non-empty name runs SelectLayer. SelectLayer resets the name to null when a
        /// symbol is missing, and that null passes through this setter without calling SelectLayer
        /// again, so there is no recursion.
        /// </summary>
        public string SelectedLayerName {
            get => selectedLayerName;
            set
            {
                SetProperty(ref selectedLayerName, value, nameof(SelectedLayerName), () => RaisePropertiesChanged(nameof(SelectedLayerName)));
                if (!string.IsNullOrEmpty(value))
                {
                    SelectLayer();
                }
            }
        }
        /// <summary>
        /// Point layers found on the map in initial plus any opened with OpenSHPCommand.
        /// SelectLayer looks the chosen name up here, so a name with no matching entry leaves
        /// selectLayer null.
        /// </summary>
        private List<IFeatureLayer> WorkLayers = new List<IFeatureLayer>();
        public TaskAllocationPage page { get; set; }
        /// <summary>
        /// Set to false by BeginSelectCommand and back to true only by a successful save; while
        /// false, CloseWin asks before closing and restores the values kept in shapeDatas.
        /// </summary>
        private bool Canclose = true;
        /// <summary>
        /// Pre-assignment field values keyed by feature OID. Only the first capture for an OID is
        /// kept, so after several assignments to the same point it still holds the state from
        /// before the first one, which is what a discarding close writes back.
        /// </summary>
        private Dictionary<int, ShapeData> shapeDatas = new Dictionary<int, ShapeData>();
        #region colorpage
        private ObservableCollection<ColorEditList> _colorEdit;

        /// <summary>
        /// One entry per team with TeamName set to the team oid text; unqiueValue turns each entry
        /// into four renderer classes, one per status.
        /// </summary>
        public ObservableCollection<ColorEditList> ColorEdit
        {
            get { return _colorEdit; }
            set
            {
                _colorEdit = value;
                this.RaisePropertyChanged(() => ColorEdit);
            }
        }

        private ObservableCollection<TaskList> _TaskListTable;

        /// <summary>
        /// 任务分组
        /// </summary>
        public ObservableCollection<TaskList> TaskListTable
        {
            get { return _TaskListTable; }
            set { _TaskListTable = value; this.RaisePropertyChanged(() => TaskListTable); }
        }

        #endregion

        #region colors
        public WindowsFormsHost NoDistributionPreview { get; set; }
        public WindowsFormsHost LoadingDistributionPreview { get; set; }
        public WindowsFormsHost EdDistributionPreview { get; set; }
        public WindowsFormsHost AbandonedPreview { get; set; }
        public ISymbol NoDistributionSymbol { get; set; }
        public ISymbol LoadingDistributionSymbol { get; set; }
        public ISymbol EdDistributionSymbol { get; set; }
        public ISymbol AbandonedSymbol { get; set; }
        /// <summary>
        /// The backing fields and the public properties refer to the same PictureBox objects.
        /// initial places each into its WindowsFormsHost, and thisLoadingStyle2 and the symbol
        /// commands set their preview images.
        /// </summary>
        private System.Windows.Forms.PictureBox noDistributionBox = new System.Windows.Forms.PictureBox();
        private System.Windows.Forms.PictureBox edDistributionBox = new System.Windows.Forms.PictureBox();
        private System.Windows.Forms.PictureBox abandonedBox = new System.Windows.Forms.PictureBox();
        private System.Windows.Forms.PictureBox loadingDistributionBox = new System.Windows.Forms.PictureBox();
        public System.Windows.Forms.PictureBox NoDistributionBox { get => noDistributionBox; set => SetProperty(ref noDistributionBox, value, nameof(NoDistributionBox), () => RaisePropertiesChanged(nameof(NoDistributionBox))); }
        public System.Windows.Forms.PictureBox EdDistributionBox { get => edDistributionBox; set => SetProperty(ref edDistributionBox, value, nameof(EdDistributionBox), () => RaisePropertiesChanged(nameof(EdDistributionBox))); }
        public System.Windows.Forms.PictureBox AbandonedBox { get => abandonedBox; set => SetProperty(ref abandonedBox, value, nameof(AbandonedBox), () => RaisePropertiesChanged(nameof(AbandonedBox))); }
        public System.Windows.Forms.PictureBox LoadingDistributionBox { get => loadingDistributionBox; set => SetProperty(ref loadingDistributionBox, value, nameof(LoadingDistributionBox), () => RaisePropertiesChanged(nameof(LoadingDistributionBox))); }
        #endregion
        #region options
        private bool independentRepeatCheckBoxBoxIsChecked;
        /// <summary>
        /// Setting it also sets IsLayerEnable to true. SamplingSeparatelyChecked keeps this flag at
        /// its own opposite, and SaveCommand uses it both to build the combined sheet and to decide
        /// which sheets to delete before saving.
        /// </summary>
        public bool IndependentRepeatCheckBoxBoxIsChecked
        {
            get { return independentRepeatCheckBoxBoxIsChecked; }
            set
            {
                IsLayerEnable = true;
                SetProperty(ref independentRepeatCheckBoxBoxIsChecked, value, nameof(IndependentRepeatCheckBoxBoxIsChecked), () => RaisePropertiesChanged(nameof(IndependentRepeatCheckBoxBoxIsChecked)));
            }
        }
        private bool samplingSeparatelyChecked;
        /// <summary>
        /// Changing this option is refused while selection is active, and when features are still
        /// selected it offers to save them under the old mode first.
        /// </summary>
        public bool SamplingSeparatelyChecked
        {
            get { return samplingSeparatelyChecked; }
            set
            {
                // Old value kept so the change can be rolled back, or applied later once the save
                // has finished.
                var temp = samplingSeparatelyChecked;
                IsLayerEnable = true;
                SetProperty(ref samplingSeparatelyChecked, value, nameof(SamplingSeparatelyChecked), () =>
                {
                    // The callback runs after the field has already changed, so the rollback
                    // writes the field directly and raises the notification again to push the old
                    // value back to the checkbox.
                    if (hasBeginSelect)
                    {
                        MessageService.ShowError(localization.GetString("PleaseStopSelectingFirstString"));
                        samplingSeparatelyChecked = temp;
                        IndependentRepeatCheckBoxBoxIsChecked = !temp;
                        RaisePropertiesChanged(nameof(SamplingSeparatelyChecked));
                        return;
                    }
                    RaisePropertiesChanged(nameof(SamplingSeparatelyChecked));
                    // Keeps the two modes exclusive: checking this option unchecks
                    // IndependentRepeatCheckBoxBoxIsChecked, and unchecking it checks that one.
                    IndependentRepeatCheckBoxBoxIsChecked = !value;

                    if (selectedCount > 0)
                    {
                        // Yes saves under the previous mode: the old value is put back,
                        // autoCloseWindow is cleared so SaveCommand does not close the page, and
                        // the continuation on the UI context then applies the new value and turns
                        // auto close back on. Any other answer runs RestoreCommand to undo the
                        // pending assignment.
                        if (MessageService.ShowQueryMessage(localization.GetString("TaskAllocaNotCompleteString")) == MessageBoxResult.Yes)
                        {
                            autoCloseWindow = false;
                            samplingSeparatelyChecked = temp;
                            IndependentRepeatCheckBoxBoxIsChecked = !temp;
                            SaveCommand.ExecuteAsync(page.TaskDataGrid).ContinueWith(r =>
                                            {
                                                samplingSeparatelyChecked = value;
                                                IndependentRepeatCheckBoxBoxIsChecked = !value;
                                                autoCloseWindow = true;
                                                RaisePropertiesChanged(nameof(SamplingSeparatelyChecked));

                                            }, System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext());
                        }
                        else
                        {
                            RestoreCommand.Execute(page.TaskDataGrid);
                        }
                        // Reset so the next switch does not ask again about the same selection.
                        selectedCount = 0;
                        return;
                    }
                });
            }
        }
        /// <summary>
        /// Read only together with SamplingSeparatelyChecked: 0 exports the normal sheet at
        /// position 0 and 1 the duplicate sheet at position 1. OpenSampleLayer sets it to 1 through
        /// the page for one particular layer name.
        /// </summary>
        private int samplingSeparatelyIndex;
        public int SamplingSeparatelyIndex
        {
            get { return samplingSeparatelyIndex; }
            set { SetProperty(ref samplingSeparatelyIndex, value, nameof(SamplingSeparatelyIndex), () => RaisePropertiesChanged(nameof(SamplingSeparatelyIndex))); }
        }
        #endregion
        private bool isLayerEnable = false;
        /// <summary>
        /// Starts false and is set to true by either option setter, including the assignment made
        /// in the constructor.
        /// </summary>
        public bool IsLayerEnable { get => isLayerEnable; set => SetProperty(ref isLayerEnable, value, nameof(IsLayerEnable), () => RaisePropertiesChanged(nameof(IsLayerEnable))); }
        private string statusLabelText;
        public string StatusLabelText { get => statusLabelText; set => SetProperty(ref statusLabelText, value, nameof(StatusLabelText), () => RaisePropertiesChanged(nameof(StatusLabelText))); }


        #region 图属修改
        private bool? is_prefixText;
        /// <summary>
        /// Nullable flags read by setAffix; only an explicit true applies the text, so null and
        /// false both leave sample numbers unchanged.
        /// </summary>
        public bool? IsPrefixText { get => is_prefixText; set => SetProperty(ref is_prefixText, value, nameof(IsPrefixText), () => RaisePropertiesChanged(nameof(IsPrefixText))); }
        private bool? is_suffixText;
        public bool? IsSuffixText { get => is_suffixText; set => SetProperty(ref is_suffixText, value, nameof(IsSuffixText), () => RaisePropertiesChanged(nameof(IsSuffixText))); }
        private string prefixText;
        public string PrefixText { get => prefixText; set => SetProperty(ref prefixText, value, nameof(PrefixText), () => RaisePropertiesChanged(nameof(PrefixText))); }
        private string suffixText;
        public string SuffixText { get => suffixText; set => SetProperty(ref suffixText, value, nameof(SuffixText), () => RaisePropertiesChanged(nameof(SuffixText))); }
        #endregion
        private bool _selectType;

        /// <summary>
        /// True makes pointSelect track a rectangle, false a polygon; initial sets it to true.
        /// </summary>
        public bool SelectType
        {
            get { return _selectType; }
            set { SetProperty(ref _selectType, value, nameof(SelectType), () => RaisePropertiesChanged(nameof(SelectType))); }
        }
        /// <summary>
        /// When true, a successful SaveCommand closes the page; the option setters clear it for the
        /// save they start before a mode switch.
        /// </summary>
        private bool autoCloseWindow = true;
        /// <summary>
        /// The Description texts, not the numeric values, are what get written to and compared
        /// against the status field; SaveCommand lowercases them in the exported sheets.
        /// </summary>
        public enum collectStatus
        {
            [Description("Unassigned")]
            No = 1,
            [Description("Uncompleted")]
            loading = 2,
            [Description("Completed")]
            End = 3,
            [Description("Abandoned")]
            Abandoned = 4
        }

        #region
        /// <summary>
        /// 任务分配页面viewModel的构造函数
        /// </summary>
        /// <param name="UserInfo">用户信息</param>
        /// <param name="deploymentSample">布设样点信息</param>
        public TaskAllocationViewModel(IUserManagement UserInfo, IService<DeploymentSample> deploymentSample, IProjectManagement projectManagement, IService<CardRegionGeoWaSed> cardRegionGeoWaSed, IService<CardGeochesoilmeas> cardGeochesoilmeas, IService<CardGeocherockmeas> cardGeocherockmeas, IService<CardGeocheHMCmeas> cardGeocheHMCmeas, ILocalization localization)
        {
            this.localization = localization;
            this.deploymentSample = deploymentSample;
            APIUserInfo = UserInfo;
            this.projectManagement = projectManagement;
            CardRegionGeoWaSed = cardRegionGeoWaSed;
            CardGeochesoilmeas = cardGeochesoilmeas;
            CardGeocherockmeas = cardGeocherockmeas;
            CardGeocheHMCmeas = cardGeocheHMCmeas;
            // Runs the option setter, so IsLayerEnable also becomes true;
            // SamplingSeparatelyChecked stays false, which matches the exclusive pair.
            IndependentRepeatCheckBoxBoxIsChecked = true;
            SamplingSeparatelyIndex = 0;
        }

        /// <summary>
        /// Reflection-based form of the option setter logic for a group of three flags: tempCheck
        /// names the private backing field, now the changed property, second and third the other
        /// two properties. A checked option clears both others; an unchecked one, when the other
        /// two are equal, sets second to true and third to false so one option stays checked.
        /// </summary>
        private void SelectChanged(bool value, bool temp, string tempCheck, string now, string second, string third)
        {
            var secondProperty = GetType().GetProperty(second);
            var thirdProperty = GetType().GetProperty(third);
            if (hasBeginSelect)
            {
                MessageService.ShowError(localization.GetString("PleaseStopSelectingFirstString"));
                // tempCheck must name a private instance field of this class, since GetField
                // returns null otherwise and SetValue is then called on null.
                GetType().GetField(tempCheck, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(this, temp);
                if (temp)
                {
                    secondProperty.SetValue(this, !temp);
                    thirdProperty.SetValue(this, !temp);
                }
                else if (Equals(secondProperty.GetValue(this), thirdProperty.GetValue(this)))
                {
                    secondProperty.SetValue(this, !temp);
                    thirdProperty.SetValue(this, temp);
                }
                RaisePropertiesChanged(now);
                return;
            }
            RaisePropertiesChanged(now);
            if (value)
            {
                secondProperty.SetValue(this, !value);
                thirdProperty.SetValue(this, !value);
            }
            else if (Equals(secondProperty.GetValue(this), thirdProperty.GetValue(this)))
            {
                secondProperty.SetValue(this, !value);
                thirdProperty.SetValue(this, value);
            }
            // Same save-or-restore prompt as in SamplingSeparatelyChecked, with the backing field
            // set through reflection before and after the save.
            if (selectedCount > 0)
            {
                if (MessageService.ShowQueryMessage(localization.GetString("TaskAllocaNotCompleteString")) == MessageBoxResult.Yes)
                {
                    autoCloseWindow = false;
                    GetType().GetField(tempCheck, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(this, temp);
                    SaveCommand.ExecuteAsync(page.TaskDataGrid).ContinueWith(r =>
                    {
                        GetType().GetField(tempCheck, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(this, value);
                        autoCloseWindow = true;
                        RaisePropertiesChanged(now);
                    }, System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext());
                }
                else
                {
                    RestoreCommand.Execute(page.TaskDataGrid);
                }
                selectedCount = 0;
            }
        }

        /// <summary>
        /// Must run after page is assigned. The setup sits inside the try, so a failure there is
        /// logged and shown, but the single-window check and the event hooks below still run.
        /// </summary>
        public void initial()
        {
            try
            {
                // Users whose Team is neither null nor "0" are grouped by the last ';' segment of
                // Team, which must parse as an int or the whole setup fails into the catch.
                // Example: Team values "1;3" and "3" both fall in group 3, whose TeamName joins
                // the user names with '、'.
                TaskListTable = APIUserInfo.GetAll().Where(k => k.Team != null && k.Team != "0").GroupBy(f => f.Team.Split(';').LastOrDefault()).Select(g =>
                                    {
                                        TaskList ta = new TaskList()
                                        {
                                            oid = int.Parse(g.FirstOrDefault().Team.Split(';').LastOrDefault()),
                                            TeamName = g.Select(o => o.UserName).Aggregate((x, y) => x + "、" + y),
                                            TaskCount = 0
                                        };
                                        return ta;
                                    }).OrderBy(p => p.oid).ToObservableCollection();

                // One color per team from Uility.RGetColor, keyed by the same oid text that
                // EndSelectCommand writes to the team field.
                ColorEdit = TaskListTable.Select(p => new ColorEditList { TeamName = p.oid.ToString(), colorEdit = Uility.RGetColor() }).ToObservableCollection();

                IsSuffixText = false;
                IsPrefixText = false;
                SelectType = true;
                NoDistributionPreview = page.NoDistribution;
                LoadingDistributionPreview = page.loadingDistribution;
                EdDistributionPreview = page.EdDistribution;
                AbandonedPreview = page.Abandoned;
                // mapControl and pEngineEditor must exist before thisLoadingStyle2 and any of the
                // commands run.
                mapControl = AppHost.Current.FindControl<MapControlPage>().MapControl;
                pEngineEditor = new EngineEditorClass();
                ((System.ComponentModel.ISupportInitialize)NoDistributionBox).BeginInit();
                NoDistributionPreview.Child = NoDistributionBox;
                NoDistributionBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
                ((System.ComponentModel.ISupportInitialize)NoDistributionBox).EndInit();
                ((System.ComponentModel.ISupportInitialize)LoadingDistributionBox).BeginInit();
                LoadingDistributionPreview.Child = LoadingDistributionBox;
                LoadingDistributionBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
                ((System.ComponentModel.ISupportInitialize)LoadingDistributionBox).EndInit();
                ((System.ComponentModel.ISupportInitialize)EdDistributionBox).BeginInit();
                EdDistributionPreview.Child = EdDistributionBox;
                EdDistributionBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
                ((System.ComponentModel.ISupportInitialize)EdDistributionBox).EndInit();
                ((System.ComponentModel.ISupportInitialize)AbandonedBox).BeginInit();
                AbandonedPreview.Child = AbandonedBox;
                AbandonedBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
                ((System.ComponentModel.ISupportInitialize)AbandonedBox).EndInit();

                // Loads the four status symbols; if the style file is missing they stay null, and
                // choosing a layer or saving is blocked until each symbol has been chosen.
                thisLoadingStyle2();

                // Point feature layers become choices for the working layer; polygon layers only
                // fill TufuItemsSource.
                foreach (IFeatureLayer p in GlobalUI.GetAllLayers())
                {
                    if (p is IFeatureLayer fl)
                    {
                        if (fl?.FeatureClass?.ShapeType == esriGeometryType.esriGeometryPoint)
                        {
                            LayerItemsSource.Add(p.Name);
                            WorkLayers.Add(fl);
                            continue;
                        }
                        if (fl?.FeatureClass?.ShapeType == esriGeometryType.esriGeometryPolygon)
                        {
                            TufuItemsSource.Add(p.Name);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                AppHost.Current.Logger?.Debug(e);
                MessageService.ShowError(e.Message);
            }
            // Checked only after setup, so a second window is fully initialized before it is
            // closed and the exception thrown. The Closing handler is attached after this check,
            // so closing the refused page does not run CloseWin and leaves isLoad set.
            if (isLoad)
            {
                page.Close();
                throw new InvalidOperationException("只能打开一个任务分配窗口");
            }
            isLoad = true;
            page.Closing += CloseWin;
            // Mirrors main-window state changes onto the page; removed again in Dispose.
            Application.Current.MainWindow.StateChanged += MainWindow_StateChanged;
        }
        /// <summary>
        /// Reads marker symbols from Styles\GaltaTec.style under the application root into the four
        /// status symbol properties by item name, then renders each one into its preview box.
        /// </summary>
        private void thisLoadingStyle2()
        {
            var pStyleGallery = new ESRI.ArcGIS.Framework.StyleGalleryClass();
            var pStyleGalleryStorage = pStyleGallery as IStyleGalleryStorage;
            bool isEx = false;
            string stylePath = PathHelper.GetCurrentRootPath() + "Styles\\GaltaTec.style";

            if (!File.Exists(stylePath))
            {
                MessageService.ShowError(localization.GetString("CantFindFileString") + stylePath);
                return;
            }
            // The file is added to the gallery storage only when it is not already listed, so
            // opening the window again does not register it twice.
            for (int i = 0; i < pStyleGalleryStorage.FileCount; i++)
            {
                if (pStyleGalleryStorage.get_File(i) == stylePath)
                {
                    isEx = true;
                }
            }
            if (File.Exists(stylePath))
            {
                if (!isEx)
                    pStyleGalleryStorage.AddFile(stylePath);

                //...Grab the styles in the style file
                IEnumStyleGalleryItem pEnumStyleGalleryItem = pStyleGallery.get_Items("Marker Symbols", stylePath, "");
                pEnumStyleGalleryItem.Reset();
                IStyleGalleryItem pStyleGalleryItem = pEnumStyleGalleryItem.Next();
                while ((pStyleGalleryItem) != null)
                {
                    if (pStyleGalleryItem.Name == "已采集")
                    {
                        //页面初始值取样标已采集的样式
                        EdDistributionSymbol = (ISymbol)pStyleGalleryItem.Item;
                    }
                    else if (pStyleGalleryItem.Name == "待采集")
                    {
                        LoadingDistributionSymbol = (ISymbol)pStyleGalleryItem.Item;
                    }
                    else if (pStyleGalleryItem.Name == "未采集")
                    {
                        NoDistributionSymbol = (ISymbol)pStyleGalleryItem.Item;
                    }
                    else if (pStyleGalleryItem.Name == "弃点")
                    {
                        AbandonedSymbol = (ISymbol)pStyleGalleryItem.Item;

                    }
                    pStyleGalleryItem = pEnumStyleGalleryItem.Next();
                }
                Marshal.ReleaseComObject(pEnumStyleGalleryItem);
            }
            // Preview images are drawn at the current PictureBox width and height.
            EdDistributionBox.Image = SymbolHelper.GetImageFromSymbol(EdDistributionSymbol, EdDistributionBox.Width, EdDistributionBox.Height);
            EdDistributionBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            AbandonedBox.Image = SymbolHelper.GetImageFromSymbol(AbandonedSymbol, AbandonedBox.Width, AbandonedBox.Height);
            AbandonedBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            LoadingDistributionBox.Image = SymbolHelper.GetImageFromSymbol(LoadingDistributionSymbol, LoadingDistributionBox.Width, LoadingDistributionBox.Height);
            LoadingDistributionBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            NoDistributionBox.Image = SymbolHelper.GetImageFromSymbol(NoDistributionSymbol, NoDistributionBox.Width, NoDistributionBox.Height);
            NoDistributionBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;

        }
        /// <summary>
        /// Builds the four symbols in code from character markers instead of the style file: black
        /// 18-point markers for completed, abandoned and unassigned, and for uncompleted a
        /// two-layer marker with a white 15.5-point character rotated 90 degrees and offset over a
        /// black one.
        /// </summary>
        [Obsolete("这个方法会存在预览图形细微不一致的问题")]
        private void thisLoadingStyle()
        {
            IRgbColor color1 = new RgbColorClass
            {
                Red = 0,
                Green = 0,
                Blue = 0
            };

            IRgbColor color2 = new RgbColorClass
            {
                Red = 255,
                Green = 255,
                Blue = 255
            };

            //页面初始值取样标已采集的样式
            ICharacterMarkerSymbol DistributionSymbol = new ESRI.ArcGIS.Display.CharacterMarkerSymbolClass();
            DistributionSymbol.Color = color1;
            DistributionSymbol.Size = 18;
            //72，60，47
            DistributionSymbol.CharacterIndex = 72;
            EdDistributionSymbol = (ISymbol)DistributionSymbol;
            EdDistributionBox.Image = SymbolHelper.GetImageFromSymbol(EdDistributionSymbol, EdDistributionBox.Width, EdDistributionBox.Height);
            EdDistributionBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;


            ICharacterMarkerSymbol AbandonedSym = new ESRI.ArcGIS.Display.CharacterMarkerSymbolClass();
            AbandonedSym.Color = color1;
            AbandonedSym.Size = 18;
            //72，60，47
            AbandonedSym.CharacterIndex = 63;
            AbandonedSymbol = (ISymbol)AbandonedSym;
            AbandonedBox.Image = SymbolHelper.GetImageFromSymbol(AbandonedSymbol, AbandonedBox.Width, AbandonedBox.Height);
            AbandonedBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;


            IMultiLayerMarkerSymbol DistributionSymbol2 = new MultiLayerMarkerSymbolClass();
            ICharacterMarkerSymbol characterMarkerSymbol2 = new CharacterMarkerSymbolClass();
            characterMarkerSymbol2.Size = 15.5;
            characterMarkerSymbol2.Angle = 90;
            characterMarkerSymbol2.Color = color2;
            characterMarkerSymbol2.CharacterIndex = 60;
            characterMarkerSymbol2.XOffset = -0.25;
            characterMarkerSymbol2.YOffset = 0.25;
            ICharacterMarkerSymbol characterMarkerSymbol = new CharacterMarkerSymbolClass();
            characterMarkerSymbol.Size = 18;
            characterMarkerSymbol.Color = color1;
            characterMarkerSymbol.CharacterIndex = 33;
            DistributionSymbol2.AddLayer(characterMarkerSymbol);
            DistributionSymbol2.AddLayer(characterMarkerSymbol2);
            LoadingDistributionSymbol = (ISymbol)DistributionSymbol2;
            LoadingDistributionBox.Image = SymbolHelper.GetImageFromSymbol(LoadingDistributionSymbol, LoadingDistributionBox.Width, LoadingDistributionBox.Height);
            LoadingDistributionBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;



            ICharacterMarkerSymbol DistributionSym = new ESRI.ArcGIS.Display.CharacterMarkerSymbolClass();
            DistributionSym.Color = color1;
            DistributionSym.Size = 18;
            DistributionSym.CharacterIndex = 82;
            NoDistributionSymbol = (ISymbol)DistributionSym;
            NoDistributionBox.Image = SymbolHelper.GetImageFromSymbol(NoDistributionSymbol, NoDistributionBox.Width, NoDistributionBox.Height);
            NoDistributionBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;

        }

        /// <summary>
        /// 下拉选择持久性图层,用作任务分配
        /// </summary>
        private void SelectLayer()
        {
            if (LoadingDistributionSymbol == null)
            {
                MessageService.ShowMessage(localization.GetString("PleaseSetTheSamplePointDisplayFirstString"));
                // Setting null goes back through the setter, which skips SelectLayer for an empty
                // value, so this does not recurse.
                SelectedLayerName = null;
                return;
            }
            if (NoDistributionSymbol == null)
            {
                MessageService.ShowMessage(localization.GetString("PleaseSetTheSamplePointDisplayFirstString"));
                SelectedLayerName = null;
                return;
            }
            if (EdDistributionSymbol == null)
            {
                MessageService.ShowMessage(localization.GetString("PleaseSetTheSamplePointDisplayFirstString"));
                SelectedLayerName = null;
                return; ;
            }
            if (AbandonedSymbol == null)
            {
                MessageService.ShowMessage(localization.GetString("PleaseSetTheSamplePointDisplayFirstString"));
                SelectedLayerName = null;
                return;
            }
            WaitHelper.StartWaiting();
            // Editing on the previously selected layer is stopped before switching layers.
            Uility.StopEdit(pEngineEditor, mapControl.Map);
            // Matched by layer name against WorkLayers; the first layer with that name is used.
            selectLayer = WorkLayers.Find(p => p.Name == SelectedLayerName.ToString());

            if (selectLayer == null)
            {
                return;
            }

            //开始编辑
            IFeatureClass pFC = selectLayer.FeatureClass;
            IDataset pDataset = pFC as IDataset;
            IWorkspace pWorkspace = pDataset.Workspace;
            // Stops any open edit session on the workspace, saving its edits, and opens an edit
            // operation; any exception here is ignored so the steps below still run.
            try
            {
                (pWorkspace as IWorkspaceEdit).StopEditing(true);
                (pWorkspace as IWorkspaceEdit).StartEditOperation();
            }
            catch (Exception)
            {
            }

            // Adds each required string field of width 50 that the layer lacks; choosing the same
            // layer again adds nothing.
            if (selectLayer.FeatureClass.Fields.FindField(Zb) == -1)
            {
                Uility.AddField(selectLayer, Zb, esriFieldType.esriFieldTypeString, 50);
            }

            if (selectLayer.FeatureClass.Fields.FindField(SampleTime) == -1)
            {
                Uility.AddField(selectLayer, SampleTime, esriFieldType.esriFieldTypeString, 50);
            }

            if (selectLayer.FeatureClass.Fields.FindField(Cyzt) == -1)
            {
                Uility.AddField(selectLayer, Cyzt, esriFieldType.esriFieldTypeString, 50);
            }
            //添加图幅的代码和名称字段
            if (selectLayer.FeatureClass.Fields.FindField(layerTufuCodeField) == -1)
            {
                Uility.AddField(selectLayer, layerTufuCodeField, esriFieldType.esriFieldTypeString, 50);
            }
            if (selectLayer.FeatureClass.Fields.FindField(layerTufuNameField) == -1)
            {
                Uility.AddField(selectLayer, layerTufuNameField, esriFieldType.esriFieldTypeString, 50);
            }

            // Task marks features changed in this session: EndSelectCommand sets it to "1",
            // SaveCommand stores only features with "1", ChangeFixTextCommand only edits them, and
            // CloseWin deletes the field when the window closes.
            if (selectLayer.FeatureClass.Fields.FindField("Task") == -1)
            {
                Uility.AddField(selectLayer, "Task", esriFieldType.esriFieldTypeString, 50);
            }
            IWorkspaceFactory workspaceFactory = pWorkspace.WorkspaceFactory;
            IWorkspaceFactoryLockControl workspaceFactoryLockControl = workspaceFactory as IWorkspaceFactoryLockControl;
            // Schema locking is turned off on the workspace factory; Dispose repeats this for the
            // selected layer.
            if (workspaceFactoryLockControl.SchemaLockingEnabled)
            {
                workspaceFactoryLockControl.DisableSchemaLocking();
            }
            Marshal.ReleaseComObject(workspaceFactory);
            // Order matters: statuses are filled first, so the counts and the status-based
            // renderer see no blank status values.
            SetInitialValue();
            Summarize();
            unqiueValue();
            WaitHelper.CloseWaiting();
        }
        /// <summary>
        /// 选择图层命令
        /// </summary>
        public DelegateCommand OpenSHPCommand
        {
            get
            {
                return new DelegateCommand(OpenSampleLayer);
            }
        }

        /// <summary>
        /// Adds a polygon shapefile to the map and to TufuItemsSource under a unique name. Example:
        /// opening area.shp while area and area_1 are listed adds area_2.
        /// </summary>
        public DelegateCommand OpenTufuCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    Microsoft.Win32.OpenFileDialog ofdialog = new Microsoft.Win32.OpenFileDialog();
                    ofdialog.Filter = "Shp|*.shp|Shp|*.Shp";
                    if (ofdialog.ShowDialog() == true)
                    {
                        // The name is everything before the first dot, so a.b.shp becomes a.
                        var temp = ofdialog.SafeFileName.Split('.')[0];
                        var current = temp;
                        int uniqueCount = 1;
                        while (TufuItemsSource.Contains(current))
                        {
                            current = temp + "_" + uniqueCount.ToString();
                            uniqueCount++;
                        }
                        ILayer layer = MapDataServer.FromPath(ofdialog.FileName).Layer;
                        layer.Name = current;
                        mapControl.AddLayer(layer);
                        TufuItemsSource.Add(current);
                    }
                }
                );
            }
        }

        /// <summary>
        /// 任务列表行选择事件：即点击不同分组，获取选择的分组的ID，以便下一步修改选择样点的分配人信息
        /// </summary>
        public DelegateCommand<GridControl> TaskGridControlSelectionChangedCommand
        {
            get
            {
                return new DelegateCommand<GridControl>(TaskGridControl =>
                {

                    // The team oid stored here is what EndSelectCommand writes to the team field
                    // and what the status text shows during selection.
                    SelectedTeamOid = (TaskGridControl.SelectedItem as TaskList).oid;
                });
            }
        }

        /// <summary>
        /// 开始选择事件，点击页面开始选择按钮，获取要选择的任务
        /// </summary>
        public DelegateCommand<GridControl> BeginSelectCommand
        {
            get
            {
                // Requires a working layer and at least one team before selection can start.
                return new DelegateCommand<GridControl>(TaskDaraGrid =>
                {
                    if (selectLayer == null)
                    {
                        MessageService.ShowError(localization.GetString("NoLayerSelectedString"));
                        return;
                    }
                    if (TaskListTable.Count == 0)
                    {
                        MessageService.ShowError(localization.GetString("TheNumberOfGroupsIsEmptyString"));
                        return;
                    }

                    // Clears any active map tool so mouse downs reach pointSelect instead.
                    mapControl.CurrentTool = null;
                    mapControl.MousePointer = esriControlsMousePointer.esriPointerDefault;

                    page.beginSelectButton.Visibility = Visibility.Collapsed;
                    page.endSelectButton.Visibility = Visibility.Visible;

                    // The existing map selection is cleared so the XOR selection in pointSelect
                    // starts empty.
                    if (mapControl.Map.FeatureSelection is IFeatureSelection)
                    {
                        mapControl.Map.ClearSelection();
                        GlobalUI.Refresh();
                    }

                    // Removing before adding keeps a single subscription when Begin is pressed
                    // more than once.
                    mapControl.OnMouseDown -= pointSelect;
                    mapControl.OnMouseDown += pointSelect;
                    hasBeginSelect = true;
                    Uility.StartEdit(selectLayer, pEngineEditor, mapControl.Map);
                    // From here the option setters refuse changes until EndSelectCommand clears
                    // hasBeginSelect, and CloseWin asks before closing until a save sets Canclose
                    // again.
                    Canclose = false;
                });
            }
        }

        /// <summary>
        /// 结束选择命令
        /// </summary>
        public DelegateCommand<GridControl> EndSelectCommand
        {
            get
            {
                // Ends selection and applies the selected team to the current map selection in two
                // passes: one to count and keep old values, one to write the new ones.
                return new DelegateCommand<GridControl>(TaskDaraGrid =>
                {
                    hasBeginSelect = false;
                    page.beginSelectButton.Visibility = Visibility.Visible;
                    page.endSelectButton.Visibility = Visibility.Collapsed;
                    StatusLabelText = "";
                    mapControl.OnMouseDown -= pointSelect;

                    // Index positions used below: 0 sample number, 1 team, 2 status, 3 Task, 4
                    // sample time.
                    string[] strshpname = { SampleIdField, Zb, Cyzt, "Task", SampleTime };
                    int[] shpIndex = new int[strshpname.Length];
                    for (int i = 0; i < strshpname.Length; i++)
                    {
                        shpIndex[i] = selectLayer.FeatureClass.Fields.FindField(strshpname[i]);
                    }

                    var UnsampledStatus = collectStatus.loading.GetDescription();
                    int count = 0, sum = 0;

                    // First pass: features already Completed or Abandoned are skipped. Every other
                    // feature has its current values saved in shapeDatas if not already there, is
                    // counted in sum, and is also counted in count when it already has a team.
                    Uility.SetSelectedFeatureFeidValueByName(mapControl.Map, p =>
                    {
                        var teamStatus = p.get_Value(shpIndex[2]).ToString();
                        if (!teamStatus.Equals(collectStatus.End.GetDescription()) && !teamStatus.Equals(collectStatus.Abandoned.GetDescription()))
                        {
                            var TeamName = p.get_Value(shpIndex[1]).ToString();
                            if (!shapeDatas.TryGetValue(p.OID, out var value))
                            {
                                value = new ShapeData
                                {
                                    Oid = p.OID,
                                    Smaple_id = p.get_Value(shpIndex[0]).ToString(),//1
                                    SampleTeam = TeamName,
                                    SampleStatus = p.get_Value(shpIndex[2]).ToString(),//Task 2
                                    Task = p.get_Value(shpIndex[3]).ToString(),
                                    SampTime = p.get_Value(shpIndex[4]).ToString()
                                };
                                shapeDatas.Add(p.OID, value);
                            }
                            if (!string.IsNullOrWhiteSpace(TeamName))
                                count++;
                            sum++;
                        }
                    });

                    bool reassign = true;
                    // Asks only when some eligible feature already has a team. Example: 10
                    // eligible features, 4 with a team, give the prompt 4/10; OK or Yes reassigns,
                    // and any other answer leaves all fields as they were.
                    if (sum > 0 && count > 0)
                    {
                        var result = MessageBoxResult.OK;
                        if (localization.CurrentLanguageName == "zh-CN")
                        {
                            result = MessageService.ShowQueryMessage($"{count}/{sum}个任务已被分配，确定重新分配给第{SelectedTeamOid}小组？");
                        }
                        else
                        {
                            result = MessageService.ShowQueryMessage($"About {count}-{sum} of the points have been assigned.Make Sure you want to reassign these points to the group{SelectedTeamOid}?");
                        };

                        reassign = result == MessageBoxResult.OK || result == MessageBoxResult.Yes;
                    }
                    if (reassign)
                    {
                        // Second pass writes the selected team, the Uncompleted status, Task "1"
                        // and the current time to each eligible feature; with no team row picked,
                        // the team written is "0".
                        Uility.SetSelectedFeatureFeidValueByName(mapControl.Map, p =>
                        {
                            var teamStatus = p.get_Value(shpIndex[2]).ToString();
                            if (!teamStatus.Equals(collectStatus.End.GetDescription()) && !teamStatus.Equals(collectStatus.Abandoned.GetDescription()))
                            {
                                Uility.FeatureWhileSet_Value(p, new string[] { Zb, Cyzt, "Task", SampleTime }, new string[] { SelectedTeamOid.ToString(), UnsampledStatus, "1", DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") });
                            }
                        });
                        // The renderer is reapplied before the counts: TaskCount is each team's
                        // Completed count and TaskAllCount its Uncompleted count, both taken from
                        // countBySql on the layer.
                        unqiueValue();
                        foreach (var item in TaskDaraGrid.VisibleItems)
                        {
                            TaskList tem = item as TaskList;
                            tem.TaskCount = Uility.countBySql(selectLayer, Zb + " = '" + tem.oid.ToString() + "' and " + Cyzt + " = '" + collectStatus.End.GetDescription() + "'");
                            tem.TaskAllCount = Uility.countBySql(selectLayer, Zb + " = '" + tem.oid.ToString() + "' AND " + Cyzt + " = '" + collectStatus.loading.GetDescription() + "'");
                        }
                    }
                    // Selection is cleared and editing stopped whether or not the reassignment
                    // happened.
                    mapControl.Map.ClearSelection();
                    Uility.StopEdit(pEngineEditor, mapControl.Map);
                    mapControl.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewAll, selectLayer, mapControl.ActiveView.Extent);
                });
            }
        }

        /// <summary>
        /// 恢复选择命令
        /// </summary>
        public DelegateCommand<GridControl> RestoreCommand
        {
            get
            {
                // Undoes assignments for the team row selected in the grid; what is undone depends
                // on whether selection is still active.
                return new DelegateCommand<GridControl>(TaskGridControl =>
                {
                    StatusLabelText = "";
                    mapControl.OnMouseDown -= pointSelect;
                    if (TaskGridControl.SelectedItem != null)
                    {
                        // That team's completed count is zeroed first and recomputed by the loop
                        // below.
                        TaskListTable.Where(p => p.oid == (TaskGridControl.SelectedItem as TaskList).oid).FirstOrDefault().TaskCount = 0;
                        string NoSampleStatus = collectStatus.No.GetDescription();
                        // During selection, every selected feature that is not Completed or
                        // Abandoned gets its team and time cleared and the Unassigned status. A
                        // feature seen for the first time has its values saved and gets Task "1";
                        // one already in shapeDatas gets back its saved Task value.
                        if (hasBeginSelect)
                        {
                            string[] strshpname = { SampleIdField, Zb, Cyzt, "Task", SampleTime };
                            int[] shpIndex = new int[strshpname.Length];
                            for (int i = 0; i < strshpname.Length; i++)
                            {
                                shpIndex[i] = selectLayer.FeatureClass.Fields.FindField(strshpname[i]);
                            }
                            Uility.SetSelectedFeatureFeidValueByName(mapControl.Map, p =>
                            {
                                var teamStatus = p.get_Value(shpIndex[2]).ToString();
                                if (!teamStatus.Equals(collectStatus.End.GetDescription()) && !teamStatus.Equals(collectStatus.Abandoned.GetDescription()))
                                {
                                    if (!shapeDatas.TryGetValue(p.OID, out var value))
                                    {
                                        shapeDatas.Add(p.OID, new ShapeData
                                        {
                                            Oid = p.OID,
                                            Smaple_id = p.get_Value(shpIndex[0]).ToString(),//1
                                            SampleTeam = p.get_Value(shpIndex[1]).ToString(),
                                            SampleStatus = p.get_Value(shpIndex[2]).ToString(),//Task 2
                                            Task = p.get_Value(shpIndex[3]).ToString(),
                                            SampTime = p.get_Value(shpIndex[4]).ToString()
                                        });
                                        Uility.FeatureWhileSet_Value(p, new string[] { Zb, Cyzt, "Task", SampleTime }, new string[] { "", NoSampleStatus, "1", "" });
                                    }
                                    else
                                    {
                                        Uility.FeatureWhileSet_Value(p, new string[] { Zb, Cyzt, "Task", SampleTime }, new string[] { "", NoSampleStatus, value.Task, "" });
                                    }
                                }
                            });
                            // pointSelect was unhooked at the top, so it is hooked again to let
                            // selection continue.
                            mapControl.OnMouseDown -= pointSelect;
                            mapControl.OnMouseDown += pointSelect;
                        }
                        else
                        {
                            // After selection, only features of the selected team with Task '1'
                            // are visited, and only those present in shapeDatas are reset to no
                            // team, Unassigned and their saved Task value.
                            Uility.StartEdit(selectLayer, pEngineEditor, mapControl.Map);
                            Uility.FeatureWhileEdit(pEngineEditor, selectLayer, string.Format("{0} = '{1}' AND Task = '1'", Zb, (TaskGridControl.SelectedItem as TaskList).oid),
                                k =>
                                {
                                    if (shapeDatas.TryGetValue(k.OID, out var value))
                                    {
                                        Uility.FeatureWhileSet_Value(k, new string[] { Zb, Cyzt, "Task", SampleTime }, new string[] { "", NoSampleStatus, value.Task, "" });
                                    }
                                });
                            Uility.StopEdit(pEngineEditor, mapControl.Map);
                        }
                        unqiueValue();
                    }

                    // Counts for every visible team row are recomputed even when no row was
                    // selected, and the success message always shows.
                    foreach (var item in page.TaskDataGrid.VisibleItems)
                    {
                        TaskList tem = item as TaskList;
                        tem.TaskCount = Uility.countBySql(selectLayer, Zb + " = '" + tem.oid.ToString() + "' and " + Cyzt + " = '" + collectStatus.End.GetDescription() + "'");
                        tem.TaskAllCount = Uility.countBySql(selectLayer, Zb + " = '" + tem.oid.ToString() + "'AND " + Cyzt + " = '" + collectStatus.loading.GetDescription() + "'");
                    }
                    unqiueValue();
                    mapControl.Map.ClearSelection();
                    mapControl.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewAll, selectLayer, mapControl.ActiveView.Extent);
                    MessageService.ShowMessage(localization.GetString("RestoreSucceededString"));
                });
            }
        }

        /// <summary>
        /// 保存修改后的任务数据
        /// </summary>
        public AsyncCommand<GridControl> SaveCommand
        {
            get
            {
                // Refuses to run while selection is active, or without a working layer or all four
                // symbols, then exports under a waiting indicator; failures inside the try are
                // logged and shown.
                return new AsyncCommand<GridControl>(async TaskGridControl =>
                {

                    if (page.beginSelectButton.Visibility == Visibility.Collapsed)
                    {
                        MessageService.ShowError(localization.GetString("PleaseStopSelectingFirstString"));
                        return;
                    }
                    if (SelectedLayerName == null)
                    {
                        MessageService.ShowError(localization.GetString("LayoutPointFileNotLoadedString"));
                        return;
                    }
                    if (selectLayer == null)
                    {
                        MessageService.ShowError(localization.GetString("NoLayerSelectedString"));
                        return;
                    }
                    if (LoadingDistributionSymbol == null)
                    {
                        MessageService.ShowMessage(localization.GetString("PleaseSetTheSamplePointDisplayFirstString"));
                        return;
                    }
                    if (NoDistributionSymbol == null)
                    {
                        MessageService.ShowMessage(localization.GetString("PleaseSetTheSamplePointDisplayFirstString"));
                        return;
                    }
                    if (EdDistributionSymbol == null)
                    {
                        MessageService.ShowMessage(localization.GetString("PleaseSetTheSamplePointDisplayFirstString"));
                        return; ;
                    }
                    if (AbandonedSymbol == null)
                    {
                        MessageService.ShowMessage(localization.GetString("PleaseSetTheSamplePointDisplayFirstString"));
                        return;
                    }

                    WaitHelper.StartWaiting();

                    try
                    {


                        //明确定义需要导出的字段，
                        string[] strshpname = { SampleIdField, Zb, Cyzt, OrignalIdField, layerTufuCodeField, layerTufuNameField, "Task", SampleTime, MapCode5Field, SampleType };
                        // Index positions: 0 sample_no, 1 team, 2 status, 3 orig_no, 4 map25 code,
                        // 5 map25 name, 6 Task, 7 sample time, 8 map5 code, 9 sample type; a
                        // missing field gives -1.
                        int[] shpIndex = new int[strshpname.Length];

                        for (int i = 0; i < strshpname.Length; i++)
                        {
                            shpIndex[i] = selectLayer.FeatureClass.Fields.FindField(strshpname[i]);
                        }
                        // Twelve columns for the normal and duplicate sheets; the loop fills
                        // columns 0 to 10, with column 10 (Assigned Date) taken from the sample
                        // time field.
                        DataTable shpDatatable = Uility.CreateDataTable(new string[] { "order", "Sample No", "Longitude", "Latitude", "sampling group", "status", "Original sample No", "Working Area", "Quadrangle No", "Quadrangle Name", "Assigned Date", "simpling Date" });
                        shpDatatable.TableName = "normal sample";

                        //获取需要导出记录的shp属性表，并开始循环导出
                        IFeatureCursor esriCursor = selectLayer.Search(null, false);
                        if (esriCursor == null)
                        {
                            return;
                        }

                        IFeature feature = esriCursor.NextFeature();

                        DataRow shpDatarow;
                        List<string> initialSampleIdList = new List<string>();
                        // The first project record supplies the work area name written on every
                        // row and the folder that holds the workbook.
                        var projinfo = projectManagement.GetAll().FirstOrDefault();
                        var workareaName = projinfo.Workarea_name;
                        // Existing deployment sample ids decide between insert and update. Ids
                        // inserted during this save are added to the set, so a sample number
                        // repeated in the layer is inserted once and then updated. Example: stored
                        // {A}, layer rows A, B, B give update A, insert B, update B.
                        var initialSamplesList = deploymentSample.GetAll().Select(p => p.Sample_id).ToList();
                        HashSet<string> initialSampleHashSet = new HashSet<string>(initialSamplesList);
                        List<DeploymentSample> deploymentSampleList = new List<DeploymentSample>();
                        List<DeploymentSample> deploymentSampleList_updateExists = new List<DeploymentSample>();
                        while (feature != null)
                        {
                            try
                            {
                                shpDatarow = shpDatatable.NewRow();
                                IPoint ipPoint = feature.Shape as IPoint;
                                // Empty points are skipped without adding a row.
                                if (ipPoint.IsEmpty)
                                {
                                    feature = esriCursor.NextFeature();
                                    continue;
                                }
                                // Coordinates are written with six decimals, for example 112.5
                                // becomes 112.500000, and the same strings are parsed back for the
                                // stored record.
                                string tdbLongitude = ipPoint.X.ToString("F6");
                                string tdbLatitude = ipPoint.Y.ToString("F6");

                                shpDatarow[0] = feature.OID.ToString();
                                shpDatarow[1] = feature.get_Value(shpIndex[0]).ToString();//sample_no
                                shpDatarow[2] = tdbLongitude;
                                shpDatarow[3] = tdbLatitude;
                                shpDatarow[4] = feature.get_Value(shpIndex[1]).ToString();//samp_team
                                string status = feature.get_Value(shpIndex[2]).ToString();//status;
                                // Status text is lowercased in the sheet, and Sampling_status
                                // below is taken from this cell, so the stored value is lowercase
                                // too.
                                shpDatarow[5] = status?.ToLowerInvariant();
                                // Non-blank original numbers are collected so the card records for
                                // them can be exported later.
                                if (shpIndex[3] != -1)//orig_no
                                {
                                    var oriNo = feature.get_Value(shpIndex[3]).ToString();
                                    shpDatarow[6] = oriNo;
                                    if (!string.IsNullOrWhiteSpace(oriNo))
                                    {
                                        initialSampleIdList.Add(oriNo);
                                    }
                                }
                                shpDatarow[7] = workareaName;
                                shpDatarow[8] = feature.get_Value(shpIndex[4]).ToString();//map25_code
                                shpDatarow[9] = feature.get_Value(shpIndex[5]).ToString();//map25_NAME
                                shpDatarow[10] = feature.get_Value(shpIndex[7]).ToString();
                                shpDatatable.Rows.Add(shpDatarow);
                                // Only features with Task "1" become deployment sample records;
                                // team and assignment date are set only when their text parses as
                                // an int and a date.
                                if (feature.get_Value(shpIndex[6]).ToString() == "1")
                                {
                                    DeploymentSample inserSample = new DeploymentSample()
                                    {
                                        Sample_id = shpDatarow[1].ToString(),
                                        orig_id = shpDatarow[6].ToString(),
                                        Abscissa = Convert.ToDouble(tdbLongitude),
                                        Ordinate = Convert.ToDouble(tdbLatitude),
                                        Sampling_status = shpDatarow[5].ToString(),
                                        Quadrangle_id = shpDatarow[8].ToString(),
                                        Frame_name = shpDatarow[9].ToString(),
                                        WorkareaName = workareaName,
                                        map5_code = shpIndex[8] != -1 ? feature.get_Value(shpIndex[8]).ToString() : "",
                                        samp_type = shpIndex[9] != -1 ? feature.get_Value(shpIndex[9]).ToString() : "",
                                    };
                                    if (int.TryParse(shpDatarow[4]?.ToString(), out var team))
                                    {
                                        inserSample.Sample_team = team;
                                    }
                                    if (DateTime.TryParse(shpDatarow[10].ToString(), out var assignDate))
                                    {
                                        inserSample.Assign_date = assignDate;
                                    }
                                    if (initialSampleHashSet.Contains(inserSample.Sample_id))
                                    {
                                        deploymentSampleList_updateExists.Add(inserSample);
                                    }
                                    else
                                    {
                                        initialSampleHashSet.Add(inserSample.Sample_id);
                                        deploymentSampleList.Add(inserSample);
                                    }
                                }
                                feature = esriCursor.NextFeature();
                            }
                            catch (Exception)
                            {
                                // An error on one feature skips that feature and moves on to the
                                // next.
                                feature = esriCursor.NextFeature();
                            }
                        }
                        // All new records are added in one call and existing ones updated in
                        // another, after the whole layer has been read.
                        deploymentSample.Add(deploymentSampleList);
                        deploymentSample.Update(deploymentSampleList_updateExists);

                        deploymentSampleList.Clear();
                        deploymentSampleList_updateExists.Clear();
                        Marshal.ReleaseComObject(esriCursor);

                        // The project info file is rebuilt with the combined-sheet flag before the
                        // workbook is written.
                        await projectManagement.BuildProjectInfoFileAsync(independentRepeatCheckBoxBoxIsChecked);

                        var folderName = projinfo.Folder ?? "";

                        // The workbook lives in the 4Tasks folder under the project folder and is
                        // replaced on every save.
                        string szXlsPath = $"{folderName}\\4Tasks\\Task.xls";

                        Workbook workbook = new Workbook();
                        if (System.IO.File.Exists(szXlsPath))
                        {
                            await workbook.LoadDocumentAsync(szXlsPath).ConfigureAwait(true);
                            // An existing workbook is padded to at least seven sheets so the
                            // insert positions 0 to 6 used below are valid; padding sheets with
                            // default names are removed again before saving when their last used
                            // column index is 0.
                            while (workbook.Worksheets.Count < 7)
                            {
                                workbook.Worksheets.Add();
                            }
                        }
                        else
                        {
                            // A new workbook gets the seven named sheets, and the sheet that was
                            // first before them is removed.
                            workbook.Worksheets.Add("normal sample");
                            workbook.Worksheets.Add("duplicate sample");
                            workbook.Worksheets.Add("normal and duplicate sample");
                            workbook.Worksheets.Add("Card_RgSd");
                            workbook.Worksheets.Add("Card_RgRock");
                            workbook.Worksheets.Add("Card_RgHMC");
                            workbook.Worksheets.Add("Card_RgSoil");

                            workbook.Worksheets.RemoveAt(0);
                        }
                        // With separate sampling, index 0 writes the normal sheet at position 0
                        // and index 1 the duplicate sheet at position 1; otherwise the combined
                        // branch below builds its own table from the layer.
                        if (SamplingSeparatelyChecked && SamplingSeparatelyIndex == 0)
                        {
                            //单一样
                            WriteDataTableToExcel(0, shpDatatable, workbook);

                        }
                        else if (SamplingSeparatelyChecked && SamplingSeparatelyIndex == 1)
                        {
                            //重复样
                            shpDatatable.TableName = "duplicate sample";
                            WriteDataTableToExcel(1, shpDatatable, workbook);
                        }
                        else if (independentRepeatCheckBoxBoxIsChecked)
                        {
                            // Fourteen columns; the loop fills columns 0 to 12, with Site geology
                            // from the unit name field and Assigned Date from the sample time
                            // field.
                            DataTable shpDatatable_double = Uility.CreateDataTable(new string[] { "Order", "Sample No.", "Normal No.", "Longitude", "Latitude", "Sampling group", "status", "1:250k Quadrangle code", "1:250k Quadrangle name", "1:50k Map code", "1:50k Map name", "Site geology", "Assigned Date", "Simpling Date" });
                            shpDatatable_double.TableName = "normal and duplicate sample";

                            //明确定义需要导出的字段，
                            string[] shpname_double = { in_SampleIdField, Zb, Cyzt, in_OrignalIdField, in_layerTufuCodeField, in_layerTufuNameField, "Task", SampleTime, in_MapCode5Field, SampleType, in_MapName5Field, in_unitName };
                            // Index positions: 0 Sample_No, 1 team, 2 status, 3 Normal_NO, 4
                            // Code_250K, 5 Name_250K, 6 Task, 7 sample time, 8 Code_50K, 9 sample
                            // type, 10 Name_50K, 11 Unit_Name.
                            int[] shpIndex_double = new int[shpname_double.Length];
                            for (int i = 0; i < shpname_double.Length; i++)
                            {
                                shpIndex_double[i] = selectLayer.FeatureClass.Fields.FindField(shpname_double[i]);
                            }

                            //获取需要导出记录的shp属性表，并开始循环导出
                            IFeatureCursor esriCursor_double = selectLayer.Search(null, false);
                            if (esriCursor_double == null)
                            {
                                return;
                            }

                            // Second full pass over the layer with the input field names. The
                            // insert and update split reuses the id set from the first pass, so
                            // records inserted there are updated here rather than inserted twice.
                            IFeature feature_double = esriCursor_double.NextFeature();
                            while (feature_double != null)
                            {
                                try
                                {
                                    shpDatarow = shpDatatable_double.NewRow();
                                    IPoint ipPoint = feature_double.Shape as IPoint;
                                    if (ipPoint.IsEmpty)
                                    {
                                        feature_double = esriCursor_double.NextFeature();
                                        continue;
                                    }
                                    string tdbLongitude = ipPoint.X.ToString("F6");
                                    string tdbLatitude = ipPoint.Y.ToString("F6");

                                    shpDatarow[0] = feature_double.OID.ToString();
                                    shpDatarow[1] = feature_double.get_Value(shpIndex_double[0]).ToString();//sample_no
                                    if (shpIndex_double[3] != -1)
                                    {
                                        var oriNo = feature_double.get_Value(shpIndex_double[3]).ToString();
                                        shpDatarow[2] = oriNo;
                                    }
                                    shpDatarow[3] = tdbLongitude;
                                    shpDatarow[4] = tdbLatitude;
                                    shpDatarow[5] = feature_double.get_Value(shpIndex_double[1]).ToString();//samp_team
                                    string status = feature_double.get_Value(shpIndex_double[2]).ToString();//status;
                                    shpDatarow[6] = status?.ToLowerInvariant();
                                    if (shpIndex_double[4] != -1)
                                    {
                                        shpDatarow[7] = feature_double.get_Value(shpIndex_double[4]).ToString();
                                    }
                                    if (shpIndex_double[5] != -1)
                                    {
                                        shpDatarow[8] = feature_double.get_Value(shpIndex_double[5]).ToString();
                                    }
                                    if (shpIndex_double[8] != -1)
                                    {
                                        shpDatarow[9] = feature_double.get_Value(shpIndex_double[8]).ToString();
                                    }
                                    if (shpIndex_double[10] != -1)
                                    {
                                        shpDatarow[10] = feature_double.get_Value(shpIndex_double[10]).ToString();
                                    }
                                    shpDatarow[11] = feature_double.get_Value(shpIndex_double[11]).ToString();
                                    shpDatarow[12] = feature_double.get_Value(shpIndex_double[7]).ToString();

                                    shpDatatable_double.Rows.Add(shpDatarow);
                                    if (feature_double.get_Value(shpIndex_double[6]).ToString() == "1")//task
                                    {
                                        DeploymentSample inserSample = new DeploymentSample()
                                        {
                                            Sample_id = shpDatarow[1].ToString(),
                                            orig_id = shpDatarow[2].ToString(),
                                            Abscissa = Convert.ToDouble(tdbLongitude),
                                            Ordinate = Convert.ToDouble(tdbLatitude),
                                            Sampling_status = shpDatarow[6].ToString(),
                                            Quadrangle_id = shpDatarow[7].ToString(),
                                            Frame_name = shpDatarow[8].ToString(),
                                            WorkareaName = workareaName,
                                            map5_code = shpIndex_double[8] != -1 ? feature_double.get_Value(shpIndex_double[8]).ToString() : "",
                                            samp_type = shpIndex_double[9] != -1 ? feature_double.get_Value(shpIndex_double[9]).ToString() : "",
                                        };
                                        if (int.TryParse(shpDatarow[5]?.ToString(), out var team))
                                        {
                                            inserSample.Sample_team = team;
                                        }
                                        if (DateTime.TryParse(shpDatarow[12].ToString(), out var assignDate))
                                        {
                                            inserSample.Assign_date = assignDate;
                                        }
                                        if (initialSampleHashSet.Contains(inserSample.Sample_id))
                                        {
                                            deploymentSampleList_updateExists.Add(inserSample);
                                        }
                                        else
                                        {
                                            initialSampleHashSet.Add(inserSample.Sample_id);
                                            deploymentSampleList.Add(inserSample);
                                        }
                                    }
                                    feature_double = esriCursor_double.NextFeature();
                                }
                                catch (Exception)
                                {
                                    feature_double = esriCursor_double.NextFeature();
                                }

                            }

                            // The lists were cleared after the first pass, so these calls send
                            // only this pass's records.
                            deploymentSample.Add(deploymentSampleList);
                            deploymentSample.Update(deploymentSampleList_updateExists);

                            deploymentSampleList.Clear();
                            deploymentSampleList_updateExists.Clear();
                            Marshal.ReleaseComObject(esriCursor_double);

                            WriteDataTableToExcel(2, shpDatatable_double, workbook);

                        }

                        // Card sheets are written unless the single normal sheet was chosen or no
                        // original numbers were found; each card service is filtered to records
                        // whose Sample_id is one of those numbers, and the results go to sheets 3
                        // to 6 by table name.
                        if (!(SamplingSeparatelyChecked && SamplingSeparatelyIndex == 0) && initialSampleIdList.Count > 0)
                        {
                            var cardRegionGeoWaSed = CardRegionGeoWaSed.Get(p => initialSampleIdList.Contains(p.Sample_id)).ToDataTable(CultureInfo.InvariantCulture);
                            cardRegionGeoWaSed.TableName = "Card_RgSd";
                            WriteDataTableToExcel(3, cardRegionGeoWaSed, workbook);

                            var cardGeocherockmeas = CardGeocherockmeas.Get(p => initialSampleIdList.Contains(p.Sample_id)).ToDataTable(CultureInfo.InvariantCulture);
                            cardGeocherockmeas.TableName = "Card_RgRock";
                            WriteDataTableToExcel(4, cardGeocherockmeas, workbook);

                            var cardGeocheHMCmeas = CardGeocheHMCmeas.Get(p => initialSampleIdList.Contains(p.Sample_id)).ToDataTable(CultureInfo.InvariantCulture);
                            cardGeocheHMCmeas.TableName = "Card_RgHMC";
                            WriteDataTableToExcel(5, cardGeocheHMCmeas, workbook);

                            var cardGeochesoilmeas = CardGeochesoilmeas.Get(p => initialSampleIdList.Contains(p.Sample_id)).ToDataTable(CultureInfo.InvariantCulture);
                            cardGeochesoilmeas.TableName = "Card_RgSoil";
                            WriteDataTableToExcel(6, cardGeochesoilmeas, workbook);
                        }

                        // Walks backwards so removing a sheet does not shift the ones still to
                        // visit. In combined mode the separate normal and duplicate sheets are
                        // dropped, otherwise the combined sheet is; then sheets whose names start
                        // with sheet and whose last used column index is 0 are dropped.
                        for (int i = workbook.Worksheets.Count - 1; i > -1; i--)
                        {
                            bool haveRemove = false;
                            Worksheet worksheet = workbook.Worksheets[i];
                            if (independentRepeatCheckBoxBoxIsChecked)//技术要求移除不清晰的sheet
                            {
                                if (worksheet.Name == "normal sample" || worksheet.Name == "duplicate sample")
                                {
                                    workbook.Worksheets.Remove(worksheet);
                                    haveRemove = true;

                                }
                            }
                            else//未强制两张表
                            {
                                if (worksheet.Name == "normal and duplicate sample")
                                {
                                    workbook.Worksheets.Remove(worksheet);
                                    haveRemove = true;
                                }
                            }
                            if (!haveRemove && worksheet.Name.StartsWith("sheet", StringComparison.OrdinalIgnoreCase) && worksheet.Columns.LastUsedIndex == 0)
                            {
                                workbook.Worksheets.Remove(worksheet);
                            }
                        }

                        // Saved to the same path it was loaded from, replacing the earlier file.
                        await workbook.SaveDocumentAsync(szXlsPath).ConfigureAwait(true);
                        workbook.Dispose();
                        WaitHelper.CloseWaiting();
                        // Three selections on the whole layer give the totals: all features,
                        // Completed ones and Unassigned ones; assigned is total minus unassigned.
                        IFeatureSelection pSelsection = selectLayer as IFeatureSelection;
                        pSelsection.SelectFeatures(null, esriSelectionResultEnum.esriSelectionResultNew, false);
                        var temp_ = pSelsection.SelectionSet.Count;

                        IQueryFilter qFilter_ = new QueryFilterClass();
                        qFilter_.WhereClause = Cyzt + " ='" + collectStatus.End.GetDescription() + "'";
                        pSelsection.SelectFeatures(qFilter_, esriSelectionResultEnum.esriSelectionResultNew, false);
                        var temp_f = pSelsection.SelectionSet.Count;

                        qFilter_.WhereClause = Cyzt + " ='" + collectStatus.No.GetDescription() + "'";
                        pSelsection.SelectFeatures(qFilter_, esriSelectionResultEnum.esriSelectionResultNew, false);
                        var temp_d = pSelsection.SelectionSet.Count;
                        StringBuilder str = new StringBuilder();
                        // Labels follow the current culture: any culture name containing zh gets
                        // the Chinese labels.
                        if (System.Globalization.CultureInfo.CurrentCulture.Name.Contains("zh"))
                        {
                            str.Append("总样点数 ");
                        }
                        else
                        {
                            str.Append("Total ");
                        }
                        str.AppendLine(temp_.ToString());
                        if (System.Globalization.CultureInfo.CurrentCulture.Name.Contains("zh"))
                        {
                            str.Append("已分配样点 ");
                        }
                        else
                        {
                            str.Append("Assigned ");
                        }

                        // Example: 120 features in total with 83 Unassigned show 37 assigned.
                        str.AppendLine((temp_ - temp_d).ToString());
                        if (System.Globalization.CultureInfo.CurrentCulture.Name.Contains("zh"))
                        {
                            str.Append("已分配比例 ");
                        }
                        else
                        {
                            str.Append("Assigned percent ");
                        }

                        // Integer percentage of points whose status is not "Unassigned", truncated
                        // toward zero; e.g. 37 of 120 total gives 3700 / 120 = 30. Throws
                        // DivideByZeroException when the layer has no features, which the outer
                        // catch reports after the workbook is already saved.
                        str.Append((temp_ - temp_d) * 100 / (temp_));
                        str.AppendLine("%");
                        if (System.Globalization.CultureInfo.CurrentCulture.Name.Contains("zh"))
                        {
                            str.Append("已采集样点 ");
                        }
                        else
                        {
                            str.Append("Completed ");
                        }

                        str.AppendLine(temp_f.ToString());
                        if (System.Globalization.CultureInfo.CurrentCulture.Name.Contains("zh"))
                        {
                            str.Append("已采集比例 ");
                        }
                        else
                        {
                            str.Append("Completed percent ");
                        }
                        // Same integer truncation as the assigned percent: 12 completed of 120
                        // gives 1200 / 120 = 10.
                        str.Append(temp_f * 100 / (temp_));
                        str.Append('%');
                        MessageService.ShowMessage(str.ToString(), localization.GetString("SaveSuccessString"));
                        // A successful save drops the kept values and allows closing without the
                        // restore prompt; the page then closes unless a mode switch started this
                        // save.
                        shapeDatas?.Clear();
                        Canclose = true;
                        if (autoCloseWindow)
                        {
                            page.Close();
                        }
                    }
                    catch (Exception e)
                    {
                        WaitHelper.CloseWaiting();
                        AppHost.Current.Logger?.Debug(e);
                        MessageService.ShowError(e.Message);
                    }
                });
            }
        }

        /// <summary>
        /// 修改任务样点编号的前缀和后缀
        /// </summary>
        public DelegateCommand ChangeFixTextCommand
        {
            get
            {
                // Runs setAffix on every feature whose Task is '1', inside an edit session on the
                // working layer, and reports success afterwards.
                return new DelegateCommand(() =>
                {
                    Uility.StartEdit(selectLayer, pEngineEditor, mapControl.Map);
                    Uility.FeatureWhileEdit(pEngineEditor, selectLayer, "Task='1'", p => setAffix(p));
                    Uility.StopEdit(pEngineEditor, mapControl.Map);
                    MessageService.ShowMessage(localization.GetString("NumberModifiedSuccessfullyString"));
                });
            }
        }

        /// <summary>
        /// 将数据表写入工作簿中与表同名的工作表
        /// </summary>
        /// <param name="index">工作表不存在时插入的位置</param>
        /// <param name="dataTable"></param>
        /// <param name="workbook"></param>
        private void WriteDataTableToExcel(int index, DataTable dataTable, Workbook workbook)
        {
            // A sheet with the table's name is replaced at its own position; otherwise the new
            // sheet goes in at index. Row 0 holds the column names and data rows start at 1, so a
            // 3-row table fills rows 0 to 3.
            Worksheet worksheet = workbook.Worksheets.Where(r => r.Name == dataTable.TableName).FirstOrDefault();
            if (worksheet != null)
            {
                index = worksheet.Index;
                workbook.Worksheets.Remove(worksheet);
            }
            Worksheet sheet = workbook.Worksheets.Insert(index);
            sheet.Name = dataTable.TableName;
            dataTable.Columns.Cast<DataColumn>().ForEach((c, i) =>
            {
                sheet[0, i].Value = c.ColumnName;
            });
            for (int i = 0; i < dataTable.Rows.Count; i++)
            {
                for (int p = 0; p < dataTable.Columns.Count; p++)
                {
                    // Null values are written as empty text.
                    sheet[i + 1, p].Value = dataTable.Rows[i][p]?.ToString() ?? "";
                }
            }
        }

        #region 样点选择样点操作
        /// <summary>
        /// 点选样点 要素
        /// </summary>
        public void pointSelect(object sender, IMapControlEvents2_OnMouseDownEvent e)
        {
            // Handles each map mouse down while selection is active, resetting the tool and
            // pointer each time.
            mapControl.CurrentTool = null;
            mapControl.MousePointer = esriControlsMousePointer.esriPointerDefault;
            if (selectLayer == null)
            {
                return;
            }

            IGeometry geometry;
            // The shape comes from TrackRectangle or TrackPolygon according to SelectType.
            if (SelectType)
                geometry = mapControl.TrackRectangle();
            else
                geometry = mapControl.TrackPolygon();

            IFeatureSelection pSelsection = selectLayer as IFeatureSelection;

            //选择未分配任务的和采集状态在采集中的要素
            ISpatialFilter pQFilter = new SpatialFilterClass();
            pQFilter.Geometry = geometry;
            // Only Unassigned and Uncompleted features can be picked, so Completed and Abandoned
            // points never enter the selection.
            pQFilter.WhereClause = Cyzt + " = '" + collectStatus.No.GetDescription() + "' OR " + Cyzt + " = '" + collectStatus.loading.GetDescription() + "' ";

            pQFilter.SpatialRel = esriSpatialRelEnum.esriSpatialRelIntersects;
            // XOR toggles: drawing over features already selected deselects them, so the count can
            // also fall.
            pSelsection.SelectFeatures(pQFilter, esriSelectionResultEnum.esriSelectionResultXOR, false);
            // This count drives the save prompt in the option setters.
            selectedCount = pSelsection.SelectionSet.Count;
            if (System.Threading.Thread.CurrentThread.CurrentCulture.Name.Equals("zh-CN"))
            {
                StatusLabelText = $"当前选择小组：{SelectedTeamOid.ToString()}；选中数量：{selectedCount}";
            }
            else
            {
                StatusLabelText = $"Current selected group：{SelectedTeamOid.ToString()}；Selected quantity：{selectedCount}";
            }
            mapControl.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeography | esriViewDrawPhase.esriViewGeoSelection, selectLayer, geometry.Envelope);

        }
        #endregion
        /// <summary>
        /// 根据图层属性值设置样式
        /// </summary>
        private void unqiueValue()
        {
            // Builds a two-field renderer on team and status. Each team gets four classes in its
            // color, one per status symbol, and four more cover a blank team with no color.
            // Example: three teams give 3 x 4 + 4 = 16 classes.
            UniqueValueUtil UniqueItemsRenderer = new UniqueValueUtil();
            List<symbolClass> list = new List<symbolClass>();

            foreach (var item in ColorEdit)
            {
                list.Add(new symbolClass(item.TeamName, Uility.colorToColor(item.colorEdit), collectStatus.No.GetDescription(), NoDistributionSymbol));
                list.Add(new symbolClass(item.TeamName, Uility.colorToColor(item.colorEdit), collectStatus.loading.GetDescription(), LoadingDistributionSymbol));
                list.Add(new symbolClass(item.TeamName, Uility.colorToColor(item.colorEdit), collectStatus.End.GetDescription(), EdDistributionSymbol));
                list.Add(new symbolClass(item.TeamName, Uility.colorToColor(item.colorEdit), collectStatus.Abandoned.GetDescription(), AbandonedSymbol));
            }

            list.Add(new symbolClass("", null, collectStatus.No.GetDescription(), NoDistributionSymbol));
            list.Add(new symbolClass("", null, collectStatus.loading.GetDescription(), LoadingDistributionSymbol));
            list.Add(new symbolClass("", null, collectStatus.End.GetDescription(), EdDistributionSymbol));
            list.Add(new symbolClass("", null, collectStatus.Abandoned.GetDescription(), AbandonedSymbol));
            UniqueItemsRenderer.UniqueValueRenderer(selectLayer, new string[] { Zb, Cyzt }, new string[] {
                    collectStatus.No.GetDescription(), collectStatus.loading.GetDescription(), collectStatus.End.GetDescription(), collectStatus.Abandoned.GetDescription()
                }, list);
            // Clears the map selection and refreshes the layer and the table of contents, so the
            // new symbols show at once.
            mapControl.Map.ClearSelection();

            mapControl.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewAll, selectLayer, mapControl.ActiveView.Extent);
            AppHost.Current.PluginProvider.Gets<TocControlPage>().First().TocControl.Update();
        }

        /// <summary>
        /// 按设置为样点编号添加前缀或后缀
        /// </summary>
        private void setAffix(IFeature feature)
        {
            // Example: sample number S01 with prefix A and suffix B both on becomes AS01B. The
            // feature is stored only when at least one flag is true, and running the command twice
            // applies the affixes twice.
            string sampleId = feature.get_Value(feature.Fields.FindField(SampleIdField)).ToString();
            if (IsPrefixText == true)
            {
                sampleId = PrefixText + sampleId;
            }
            if (IsSuffixText == true)
            {
                sampleId += SuffixText;
            }
            if (IsPrefixText == true || IsSuffixText == true)
            {
                feature.set_Value(feature.Fields.FindField(SampleIdField), sampleId);
                feature.Store();
            }
        }

        /// <summary>
        /// True between BeginSelectCommand and EndSelectCommand; while it is set, the option
        /// setters refuse changes and RestoreCommand works on the live selection.
        /// </summary>
        private bool hasBeginSelect = false;
        /// <summary>
        /// 设置样点采集标记初始值，即将所有在采集开始前没有标记的样点赋初值，被该命令取消刷新的样点更新为默认数据
        /// </summary>
        private void SetInitialValue()
        {
            // Nothing happens when the layer has no status field. The map25 code indexes are
            // looked up by alias name and the name indexes by field name.
            int statusIndex = selectLayer.FeatureClass.Fields.FindField(Cyzt);
            var map25_Code_Index = selectLayer.FeatureClass.Fields.FindFieldByAliasName(layerTufuCodeField);
            var map25_Name_Index = selectLayer.FeatureClass.Fields.FindField(layerTufuNameField);

            var in_map25_Code_Index = selectLayer.FeatureClass.Fields.FindFieldByAliasName(in_layerTufuCodeField);
            var in_map25_Name_Index = selectLayer.FeatureClass.Fields.FindField(in_layerTufuNameField);
            if (statusIndex != -1)
            {
                Uility.StartEdit(selectLayer, pEngineEditor, mapControl.Map);
                //设置初始值
                string NoSampleStatus = collectStatus.No.GetDescription();
                var sampleIdIndex = selectLayer.FeatureClass.Fields.FindField(SampleIdField);
                // Deployment samples are pulled back into the layer only in single-normal or
                // combined mode: records with Storage_status 1 either update the status of the
                // feature with that sample number or create a new point feature.
                if (SamplingSeparatelyChecked && SamplingSeparatelyIndex == 0 || independentRepeatCheckBoxBoxIsChecked)
                {
                    var dsList = deploymentSample.Get(p => p.Storage_status == 1);
                    if (dsList != null && dsList.Count > 0 && sampleIdIndex != -1)
                    {
                        var geoDataset = selectLayer as IGeoDataset;
                        var lonIndex = selectLayer.FeatureClass.Fields.FindField(LonField);
                        var latIndex = selectLayer.FeatureClass.Fields.FindField(LatField);
                        var smapTeamIndex = selectLayer.FeatureClass.Fields.FindField(Zb);
                        var oriIdIndex = selectLayer.FeatureClass.Fields.FindField(OrignalIdField);
                        foreach (var ds in dsList)
                        {
                            IQueryFilter qFilter = new QueryFilterClass();
                            // Single quotes in the id are doubled for the where clause, so O'1
                            // becomes O''1; only the first matching feature is updated.
                            qFilter.WhereClause = SampleIdField + " ='" + ds.Sample_id?.Replace("'", "''") + "'";
                            IFeatureCursor pCursor = selectLayer.Search(qFilter, false);
                            var select = pCursor.NextFeature();
                            if (select != null)
                            {
                                select.set_Value(statusIndex, ds.Sampling_status);
                                select.Store();
                            }
                            else
                            {
                                select = selectLayer.FeatureClass.CreateFeature();
                                IPoint ip = new PointClass();
                                ip.PutCoords(ds.Abscissa, ds.Ordinate);
                                // The new point takes the layer's spatial reference, and attribute
                                // fields are set only where the layer has them.
                                ip.SpatialReference = geoDataset.SpatialReference;
                                select.Shape = (IGeometry)ip;
                                if (lonIndex != -1)
                                {
                                    select.set_Value(lonIndex, ds.Abscissa);
                                }
                                if (latIndex != -1)
                                {
                                    select.set_Value(latIndex, ds.Ordinate);
                                }
                                if (sampleIdIndex != -1)
                                {
                                    select.set_Value(sampleIdIndex, ds.Sample_id);
                                }
                                if (oriIdIndex != -1)
                                {
                                    select.set_Value(oriIdIndex, ds.orig_id);
                                }
                                if (smapTeamIndex != -1)
                                {
                                    select.set_Value(smapTeamIndex, ds.Sample_team);
                                }
                                if (statusIndex != -1)
                                {
                                    select.set_Value(statusIndex, ds.Sampling_status);
                                }
                                if (map25_Code_Index != -1)
                                {
                                    select.set_Value(map25_Code_Index, ds.Quadrangle_id);
                                }
                                if (map25_Name_Index != -1)
                                {
                                    select.set_Value(map25_Name_Index, ds.Frame_name);
                                }
                                if (in_map25_Code_Index != -1)
                                {
                                    select.set_Value(in_map25_Code_Index, ds.Quadrangle_id);
                                }
                                if (in_map25_Name_Index != -1)
                                {
                                    select.set_Value(in_map25_Name_Index, ds.Frame_name);
                                }
                                select.Store();
                            }

                            // Storage_status is set to 0 and saved, so each record is applied to
                            // the layer only once.
                            ds.Storage_status = 0;
                            deploymentSample.Update(ds);
                            Marshal.ReleaseComObject(pCursor);
                        }
                    }
                }
                IQueryFilter pQFilter = new QueryFilterClass();
                // Then every feature whose status is null or a single space is set to Unassigned.
                pQFilter.WhereClause = Cyzt + " IS null OR " + Cyzt + " =' '";
                IFeatureCursor esriCursor = selectLayer.Search(pQFilter, false);
                IFeature feature = esriCursor.NextFeature();
                while (feature != null)
                {
                    feature.set_Value(statusIndex, NoSampleStatus);
                    feature.Store();
                    feature = esriCursor.NextFeature();
                }
                Marshal.ReleaseComObject(esriCursor);
                Uility.StopEdit(pEngineEditor, mapControl.Map);

            }
        }

        /// <summary>
        /// 统计信息
        /// </summary>
        private void Summarize()
        {
            // Fills each team row: TaskCount from countBySql on Completed features and
            // TaskAllCount from a selection of Uncompleted ones. The selection is cleared
            // afterwards, and errors are only logged.
            try
            {
                IQueryFilter pQFilter = new QueryFilterClass();
                IFeatureSelection pSel = selectLayer as IFeatureSelection;
                foreach (var item in TaskListTable)
                {
                    pQFilter.WhereClause = Zb + " = '" + item.oid.ToString() + "' AND " + Cyzt + " = '" + collectStatus.loading.GetDescription() + "'";
                    item.TaskCount = Uility.countBySql(selectLayer, Zb + " = '" + item.oid.ToString() + "' and " + Cyzt + " = '" + collectStatus.End.GetDescription() + "'");
                    pSel.SelectFeatures(pQFilter, esriSelectionResultEnum.esriSelectionResultNew, false);
                    item.TaskAllCount = pSel.SelectionSet.Count;
                }
                mapControl.Map.ClearSelection();
            }
            catch (Exception e)
            {
                AppHost.Current.Logger?.Debug(e);
            }

        }

        /// <summary>
        /// Maximizing the main window restores the page to its normal size rather than maximizing
        /// it.
        /// </summary>
        private void MainWindow_StateChanged(object sender, EventArgs e)
        {
            switch (Application.Current.MainWindow.WindowState)
            {
                case WindowState.Normal:
                    page.WindowState = WindowState.Normal;
                    break;
                case WindowState.Minimized:
                    page.WindowState = WindowState.Minimized;
                    break;
                case WindowState.Maximized:
                    page.WindowState = WindowState.Normal;
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Closing while selecting is refused. With unsaved assignments the user must answer Yes to
        /// close; then every kept value in shapeDatas is written back by OID, the renderer
        /// reapplied and a message shown, with any error ignored.
        /// </summary>
        private void CloseWin(object sender, CancelEventArgs e)
        {
            if (!Canclose)
            {
                if (page.beginSelectButton.Visibility == Visibility.Collapsed)
                {
                    MessageService.ShowError(localization.GetString("PleaseStopSelectingFirstString"));
                    e.Cancel = true;
                    return;
                }
                if (MessageService.ShowQueryMessage(localization.GetString("NotSavedDoYouWantToCloseString")) != MessageBoxResult.Yes)
                {
                    e.Cancel = true;
                    return;
                }
                else
                {
                    try
                    {
                        StatusLabelText = "";
                        mapControl.OnMouseDown -= pointSelect;

                        TaskListTable.ForEach(p => p.TaskCount = 0);
                        Uility.StartEdit(selectLayer, pEngineEditor, mapControl.Map);
                        shapeDatas.ForEach(p =>
                        {
                            Uility.FeatureWhileEdit(pEngineEditor, selectLayer, $"{selectLayer.FeatureClass.OIDFieldName}={p.Key}", k =>
                            {
                                Uility.FeatureWhileSet_Value(k, new string[] { Zb, Cyzt, "Task", SampleTime },
                                 new string[] { p.Value.SampleTeam, p.Value.SampleStatus, p.Value.Task, p.Value.SampTime });
                            });
                        });
                        Uility.StopEdit(pEngineEditor, mapControl.Map);
                        shapeDatas.Clear();
                        unqiueValue();
                        mapControl.Map.ClearSelection();
                        GlobalUI.Refresh(selectLayer);
                        MessageService.ShowMessage(localization.GetString("RestoreSucceededString"));
                    }
                    catch (Exception)
                    {
                    }

                }
            }
            // Runs on every close that is not cancelled: the Task field is deleted and Dispose
            // releases the window's hooks.
            if (selectLayer != null)
                if (selectLayer.FeatureClass.Fields.FindField("Task") != -1)
                {
                    Uility.DeleteField(selectLayer, "Task");
                }
            Dispose();
        }
        /// <summary>
        /// Clears isLoad so another window can open, removes the event hooks and disposes the
        /// preview boxes; each field and its property return the same box, so every box is disposed
        /// through both.
        /// </summary>
        public void Dispose()
        {
            isLoad = false;
            Application.Current.MainWindow.StateChanged -= MainWindow_StateChanged;
            mapControl.OnMouseDown -= pointSelect;
            
            noDistributionBox.Dispose();
            NoDistributionBox.Dispose();
            edDistributionBox.Dispose();
            EdDistributionBox.Dispose();
            abandonedBox.Dispose();
            AbandonedBox.Dispose();
            loadingDistributionBox.Dispose();
            LoadingDistributionBox.Dispose();  

            // Schema locking is turned off again on the selected layer's workspace factory.
            if (selectLayer!=null)
            {
                IFeatureClass pFC = selectLayer.FeatureClass;
                IDataset pDataset = pFC as IDataset;
                IWorkspace pWorkspace = pDataset.Workspace;
                IWorkspaceFactory workspaceFactory = pWorkspace.WorkspaceFactory;
                IWorkspaceFactoryLockControl workspaceFactoryLockControl = workspaceFactory as IWorkspaceFactoryLockControl;
                if (workspaceFactoryLockControl.SchemaLockingEnabled)
                {
                    workspaceFactoryLockControl.DisableSchemaLocking();
                }
                Marshal.ReleaseComObject(workspaceFactory);
            }
        }

        #endregion

        public DelegateCommand LoadingDistributionCommand
        {
            get
            {
                return new DelegateCommand(ChooseLoadingDistributionSymbol);
            }
        }

        public DelegateCommand NoDistributionCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // The selector dialog starts from the current symbol; only a different
                    // reference after it closes counts as a change. The new symbol and preview are
                    // kept, but the map shows them only at the next unqiueValue call.
                    LayerSymbolSelector selector = new LayerSymbolSelector(NoDistributionSymbol, esriSymbologyStyleClass.esriStyleClassMarkerSymbols);
                    selector.Topmost = true;
                    var oldSymbol = selector.pSymbol;
                    selector.ShowDialog();
                    if (selector.pSymbol != oldSymbol)
                    {
                        NoDistributionSymbol = selector.pSymbol;
                        NoDistributionBox.Image = selector.previewImage;
                    }
                });
            }
        }

        public DelegateCommand EdDistributionCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // Same pattern as the unassigned symbol, for the completed symbol.
                    LayerSymbolSelector selector = new LayerSymbolSelector(EdDistributionSymbol, esriSymbologyStyleClass.esriStyleClassMarkerSymbols);
                    selector.Topmost = true;
                    var oldSymbol = selector.pSymbol;
                    selector.ShowDialog();
                    if (selector.pSymbol != oldSymbol)
                    {
                        EdDistributionSymbol = selector.pSymbol;
                        EdDistributionBox.Image = selector.previewImage;
                    }
                });
            }
        }

        public DelegateCommand AbandonedSymbolCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // Same pattern, for the abandoned symbol.
                    LayerSymbolSelector selector = new LayerSymbolSelector(AbandonedSymbol, esriSymbologyStyleClass.esriStyleClassMarkerSymbols);
                    selector.Topmost = true;
                    var oldSymbol = selector.pSymbol;
                    selector.ShowDialog();
                    if (selector.pSymbol != oldSymbol)
                    {
                        AbandonedSymbol = selector.pSymbol;
                        AbandonedBox.Image = selector.previewImage;
                    }
                });
            }
        }

        /// <summary>
        /// Needs all four symbols because setting SelectedLayerName below runs SelectLayer, which
        /// checks them too. The name is made unique against LayerItemsSource the same way as in
        /// OpenTufuCommand.
        /// </summary>
        private void OpenSampleLayer()
        {
            if (LoadingDistributionSymbol == null || NoDistributionSymbol == null || EdDistributionSymbol == null || AbandonedSymbol == null)
            {
                MessageService.ShowMessage(localization.GetString("PleaseSetTheSamplePointDisplayFirstString"));
                return;
            }
            Microsoft.Win32.OpenFileDialog ofdialog = new Microsoft.Win32.OpenFileDialog();
            ofdialog.Filter = "Shp|*.shp|Shp|*.Shp";
            if (ofdialog.ShowDialog() == true)
            {
                var temp = ofdialog.SafeFileName.Split('.')[0];

                var current = temp;
                int uniqueCount = 1;
                while (LayerItemsSource.Contains(current))
                {
                    current = temp + "_" + uniqueCount.ToString();
                    uniqueCount++;
                }
                ILayer layer = MapDataServer.FromPath(ofdialog.FileName).Layer;
                layer.Name = current;
                mapControl.AddLayer(layer);
                LayerItemsSource.Add(current);
                // The layer goes into WorkLayers before the name is set, so SelectLayer can find
                // it.
                WorkLayers.Add(layer as IFeatureLayer);
                SelectedLayerName = current;
                // For this one fixed layer name, the page's checkbox is checked and the combo set
                // to index 1, selecting separate duplicate sampling.
                if (SelectedLayerName?.Equals("重复采样点") == true)
                {
                    page.SeparateCheckBox.IsChecked = true;
                    page.SeparateComboBox.SelectedIndex = 1;
                }
            }
        }
        private void ChooseLoadingDistributionSymbol()
        {
            // Same selector dialog pattern as the other symbol commands, for the uncompleted
            // symbol; its preview is updated only when the reference changes.
            LayerSymbolSelector selector = new LayerSymbolSelector(LoadingDistributionSymbol, esriSymbologyStyleClass.esriStyleClassMarkerSymbols);
            selector.Topmost = true;
            var oldSymbol = selector.pSymbol;
            selector.ShowDialog();
            if (selector.pSymbol != oldSymbol)
            {
                LoadingDistributionSymbol = selector.pSymbol;
                ObjectCopyClass objectCopy = new ObjectCopyClass();
                var pm = objectCopy.Copy(selector.pSymbol) as IMultiLayerMarkerSymbol;
                if (pm != null)
                {
                    objectCopy.Copy(pm.get_Layer(0));
                    objectCopy.Copy(pm.get_Layer(1));
                }
                Marshal.ReleaseComObject(objectCopy);
                LoadingDistributionBox.Image = selector.previewImage;
            }
        }
       
    }
}

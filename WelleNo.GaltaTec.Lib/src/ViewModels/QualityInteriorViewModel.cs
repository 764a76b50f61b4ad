/*
 * Runs a quality-inspection window for field sampling record cards. The chosen card type and
 * inspection level decide which database service supplies cards for a date range, and DateSelet
 * rebuilds the card grid and its statistics whenever a filter changes. Selecting a row reads that
 * card's row from the team's .xls field-card file into a name/value list. Edits collect in
 * editHistory until SaveCardCommand writes them to the spreadsheet and the database, and pending
 * edits are offered for saving before a reselection or close. Level 2 and level 3 checklists are
 * generated from selected cards, stored through the check services, exported to .xls and cached as
 * JSON between sessions. Map commands add sample-point or GPX track layers to the shared map
 * control; page must be set and init called before any command runs.
 */
using DevExpress.Mvvm;
using DevExpress.Xpf.Grid;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using Newtonsoft.Json;
using Ookii.Dialogs.Wpf;
using WelleNo.Arcgis.Core.Utility;
using WelleNo.Controls;
using WelleNo.Document;
using WelleNo.Document.Abstractions;
using WelleNo.Plugin;
using WelleNo.Plugin.Extension;
using WelleNo.GaltaTec.Lib.Api;
using WelleNo.GaltaTec.Lib.DbModels;
using WelleNo.GaltaTec.Lib.Extensions;
using WelleNo.GaltaTec.Lib.Models;
using WelleNo.GaltaTec.Lib.Utility;
using WelleNo.GaltaTec.Lib.Views;
using WelleNo.Utility.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace WelleNo.GaltaTec.Lib.ViewModels
{
    public class QualityInteriorViewModel : ViewModelBase
    {
        #region 属性集
        #region 页面
        /// <summary>
        /// Window whose named controls nearly every member reads and writes directly. It must be
        /// assigned before init or any command runs, and both init and the track command cast it to
        /// Window to attach Closing handlers.
        /// </summary>
        public QualityInterior page { get; set; }
        #endregion

        #region Json字符串

        /// <summary>
        /// Selected record-card kind. The card combo index is cast straight to it, and
        /// GetCardTypeString indexes by its integer value, so the combo item order, that code array
        /// and the enum values must stay aligned.
        /// </summary>
        CardType NowCardType;
        /// <summary>
        /// Chooses which checklist table, grid, JSON cache file and check service the commands use.
        /// Only the level combo handler sets it: index 0 gives Check2, any other index Check3.
        /// </summary>
        CheckType NowCheckType;
        /// <summary>
        /// Root passed to LastTimeJsonHelper.ReadTimeFromJson, which supplies the begin date for
        /// the current card and check type when the card combo changes.
        /// </summary>
        string jsonPath = PathHelper.GetCurrentRootPath() + "QualityInteriorJson";
        /// <summary>
        /// Runtime type name that identifies the GSAS card model. That model keys samples by
        /// Sample_No and dates them by Date, while the other four use sample_id/Sample_id and
        /// Samdete, so reflection-based code branches on this name.
        /// </summary>
        string NewWaterTableName = nameof(CardRegionGeoWaSedNew);
        #endregion

        #region 下拉框字符串数组
        /// <summary>
        /// Level combo items used only when the culture name is exactly zh-CN. Index 0 means level
        /// 2 and index 1 level 3 everywhere in the class, so the order must not change.
        /// </summary>
        IReadOnlyList<string> QualityInspectionLevelStrings { get; set; } = new string[]
        {
            "二级质量检查",
            "三级质量检查"
        };
        /// <summary>
        /// English level items used by init for every culture other than zh-CN. Selection is read
        /// by index, so the order must match the Chinese list.
        /// </summary>
        IReadOnlyList<string> QualityInspectionLevelStringsEN { get; set; } = new string[]
        {
               "Level 2",
               "Level 3"
        };

        /// <summary>
        /// Card-type combo items in CardType order. init shows this list or its English twin and
        /// then selects index 4, the GSAS stream sediment card.
        /// </summary>
        IReadOnlyList<string> TableSelectionComboBoxStrings { get; set; } = new string[]
        {
            "水系沉积物采样记录卡",
            "土壤采样记录卡",
            "岩石采样记录卡",
            "重砂采样记录卡",
            "水系沉积物（GSAS）采样记录卡"
        };
        /// <summary>
        /// English card-type items. Their order has to match the Chinese list, because the combo
        /// index is cast to CardType.
        /// </summary>
        IReadOnlyList<string> TableSelectionComboBoxStringsEN { get; set; } = new string[]
        {
            "Stream Sediment",
            "Soil",
            "Rock",
            "HMC",
            "GSAS Stream Sediment"
        };

        /// <summary>
        /// These option lists pick their language once, when the view model is built, by testing
        /// whether the culture name contains zh. init's combos instead require exactly zh-CN, so
        /// zh-TW gets English combos and Chinese options. Index 0 of each list is the default
        /// written into new checklist rows.
        /// </summary>
        public IReadOnlyList<string> material_completeComBoStrings { get; set; } = Thread.CurrentThread.CurrentCulture.Name.Contains("zh") ?
            new string[]
            {
                "材料齐全",
                "材料不齐全",
                "缺失"
            } : new string[]
{
                "Complete materials",
                "Incomplete materials",
                "Deficiency"
            };
        /// <summary>
        /// Answers for whether a problem was found. Index 0 (no problem) fills synquestion and, on
        /// level 3 rows, c2_synquestion.
        /// </summary>
        public IReadOnlyList<string> synquestionComBoStrings { get; set; } = Thread.CurrentThread.CurrentCulture.Name.Contains("zh") ?
          new string[]
          {
                "未发现问题",
                "发现问题"
          } : new string[]
{
                    "No",
                "Yes",
};
        /// <summary>
        /// Rectification status options. Index 0 fills correction_status and, on level 3 rows,
        /// c2_correction_status.
        /// </summary>
        public IReadOnlyList<string> correction_statusComBoStrings { get; set; } = Thread.CurrentThread.CurrentCulture.Name.Contains("zh") ?
        new string[]
        {
                "无问题",
                "已整改",
                "整改不到位"
        }:new string[]
{
               "Standard",
                "Rectified",
                "Rectification unplaced"
};

        /// <summary>
        /// Track verdicts. Index 0, the passing value, fills trackconsist on every generated
        /// checklist row.
        /// </summary>
        public IReadOnlyList<string> c_TracksItemsSource { get; } = Thread.CurrentThread.CurrentCulture.Name.Contains("zh") ?
        new string[]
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
};
        /// <summary>
        /// Lithology and structure verdicts. Index 0 fills bedrock on generated rows.
        /// </summary>
        public IReadOnlyList<string> c_GeologicalConstructionlithologyItemsSource { get; } = Thread.CurrentThread.CurrentCulture.Name.Contains("zh") ?
            new string[]
        {
                "合格",
                "描述不准确"
        } : new string[]
{
                    "Standard",
                "Inaccurate description"
};
        /// <summary>
        /// Mineralization and alteration verdicts. Index 0 fills alteration on generated rows.
        /// </summary>
        public IReadOnlyList<string> c_MineralizationAlterationItemsSource { get; } = Thread.CurrentThread.CurrentCulture.Name.Contains("zh") ?
        new string[]
        {
                "合格",
                "记录不准"
        }: new string[]
{
                   "Standard",
                "Inaccurate records"
};
        /// <summary>
        /// Record consistency verdicts. Index 0 fills pconsist on generated rows.
        /// </summary>
        public IReadOnlyList<string> pconsistComBoStrings { get; set; } = Thread.CurrentThread.CurrentCulture.Name.Contains("zh") ?
        new string[]
        {
                "合格",
                "记录不全/不准确"
        }:new string[]
{
                    "Standard",
                    "Incomplete/inaccurate records"
};

        /// <summary>
        /// Photo verdicts. Index 0 fills photos on generated rows.
        /// </summary>
        public IReadOnlyList<string> c_PhotoItemsSource { get; } = Thread.CurrentThread.CurrentCulture.Name.Contains("zh") ?
        new string[]
        {

                "合格",
                "照片数量不够",
                "拍照方式不符合要求",
                "照片格式不符合要求",
                "照片编号错误"
        }: new string[]
{
                    "Standard",
                "Insufficient quantity",
                "Capture mode incorrect",
         "Photo format incorrect",
                "Photo number incorrect"
};
        #endregion

        #region 字符串管理器
        /// <summary>
        /// Path segments and messages that init fills with Add, so init may run only once: a second
        /// call throws on the duplicate keys, and that error is caught and logged. The export,
        /// track, photo and storage commands read entries by key and throw KeyNotFoundException if
        /// init has not run.
        /// </summary>
        Dictionary<string, string> StringManagerDic = new();
        #endregion

        #region 临时数据

        /// <summary>
        /// 用于地图图层
        /// </summary>
        List<GpxModel> gpxModels = new List<GpxModel>();

        /// <summary>
        /// 上一次点击生成图层的Layer
        /// </summary>
        List<IFeatureLayer> pointsLayers = new List<IFeatureLayer>();

        /// <summary>
        /// 是否航迹列值只读
        /// </summary>
        private bool cardValueColumnIsReadOnly = true;
        /// <summary>
        /// 记录卡修改历史，修改前/后值
        /// </summary>
        private readonly Dictionary<SamplingCardInfo, KeyValuePair<string, string>> editHistory = new();
        /// <summary>
        /// 当前修改的记录卡
        /// </summary>
        private dynamic currentEditCardModel;
        /// <summary>
        /// 当前记录卡的小组
        /// </summary>
        private int cardSampleTeam;
        /// <summary>
        /// 修改记录卡的用户
        /// </summary>
        private UserInfo editUser;
        /// <summary>
        /// 生成检查单用的记录卡数据
        /// </summary>
        private List<CardModel> CardModel_ExcceldataList;

        #endregion
        #region Services

        /// <summary>
        /// localization turns resource keys into user-facing messages. logger records the
        /// exceptions that command handlers catch and do not show.
        /// </summary>
        private readonly ILocalization localization;
        private readonly IEditRecordService editRecordService;
        private readonly ILogger<QualityInteriorViewModel> logger;

        #endregion
        #region Api
        /// <summary>
        /// One card service per CardType. DateSelet queries the matching service for the date
        /// range, while SaveCardCommand resolves the same IService&lt;T&gt; again through the
        /// plugin provider for the runtime card type.
        /// </summary>
        IService<CardRegionGeoWaSed> cardRegionGeoWaSed;
        IService<CardGeochesoilmeas> cardGeochesoilmeas;
        IService<CardGeocherockmeas> cardGeocherockmeas;
        IService<CardGeocheHMCmeas> cardGeocheHMCmeas;
        IService<CardRegionGeoWaSedNew> cardRegionGeoWaSed_New;

        /// <summary>
        /// checkGeochegrmu and check2Geochewildsamp are only read, to fill the detail dialogs.
        /// check2Lndoorgc and check3Lndoorgc supply the already-checked sample ids for DateSelet
        /// and also store new checklist rows.
        /// </summary>
        IService<CheckGeochegrmu> checkGeochegrmu;
        IService<Check2Geochewildsamp> check2Geochewildsamp;
        IService<Check2_lndoorgc> check2Lndoorgc;
        IService<Check3_lndoorgc> check3Lndoorgc;
        /// <summary>
        /// The last project returned by GetAll supplies the workspace folder under which field
        /// cards, tracks, images and checklists are found.
        /// </summary>
        IProjectManagement projectManagement;

        #endregion

        #region DataModels

        /// <summary>
        /// 修改/审核记录卡数据结构
        /// </summary>
        public ObservableCollection<SamplingCardInfo> SamplingCardInfoTable
        {
            get => _samplingCardInfoTable;
            // The collection is replaced on every card selection: an empty list when the
            // spreadsheet or row is missing, and null when no card matches. The setter raises
            // change notification so bindings pick up the new instance.
            set { _samplingCardInfoTable = value; RaisePropertyChanged(() => SamplingCardInfoTable); }
        }
        private ObservableCollection<SamplingCardInfo> _samplingCardInfoTable;
        /// <summary>
        /// 二级内检数据结构
        /// </summary>
        public ObservableCollection<Check2_lndoorgc> Check2LndoorgcTable
        {
            get => _check2LndoorgcTable;
            // Loaded from the JSON cache in init, created on first generation, and emptied row by
            // row as WarehousingButtonCommand stores rows.
            set { _check2LndoorgcTable = value; RaisePropertyChanged(() => Check2LndoorgcTable); }
        }
        private ObservableCollection<Check2_lndoorgc> _check2LndoorgcTable;

        /// <summary>
        /// 三级内检数据结构
        /// </summary>
        public ObservableCollection<Check3_lndoorgc> Check3LndoorgcTable
        {
            get => _check3LndoorgcTable;
            // Level 3 counterpart, with the same lifecycle as the level 2 table but its own cache
            // file.
            set { _check3LndoorgcTable = value; RaisePropertyChanged(() => Check3LndoorgcTable); }
        }
        private ObservableCollection<Check3_lndoorgc> _check3LndoorgcTable;
        /// <summary>
        /// Track layers from the most recent track load. They are removed from the map before new
        /// tracks load and again on window close.
        /// </summary>
        List<IFeatureLayer> MapLayers = new List<IFeatureLayer>();

        /// <summary>
        /// 筛选状态
        /// </summary>
        public int StatusSelectedIndex
        {
            get { return statusSelectedIndex; }
            set
            {
                statusSelectedIndex = value;
                RaisePropertyChanged(() => StatusSelectedIndex);
                // Any change to the status filter reloads the card grid. 0 shows all cards in
                // range, 1 only unchecked cards and 2 only checked cards.
                DateSelet();
            }
        }
        private int statusSelectedIndex;
        #endregion
        #endregion

        #region 修改记录卡功能
        /// <summary>
        /// 修改/审核 模式切换
        /// </summary>
        public DelegateCommand<CheckBox> ChangeEditModeCommand => new(c =>
        {
            // Turning edit mode on needs a password dialog and a role that editRecordService
            // allows. When either step fails, the checkbox is unticked again so it matches the
            // read-only state.
            if (CardValueColumnIsReadOnly)
            {
                // The dialog mode is a static property and must be set before the dialog is
                // resolved. Check3 uses mode 4 and Check2 mode 2, the same mapping
                // WarehousingButtonCommand uses.
                ConfirmPasswordDialog.Mode = NowCheckType == CheckType.Check3 ? 4 : 2;
                var dialog = AppHost.Current.PluginProvider.Get<ConfirmPasswordDialog>();
                var va = dialog.ShowDialog();
                if (va == true)
                {
                    // Kept so SaveCardCommand can record this user's name on every edit record.
                    editUser = dialog.User;
                    if (editRecordService.CanEdit(editUser.UserRole))
                    {
                        CardValueColumnIsReadOnly = false;
                    }
                    else
                    {
                        MessageService.ShowMessage(localization.GetString("CurrentUserPermissionCannotModifyCardInformationString"));
                        c.IsChecked = false;
                    }
                }
                else
                {
                    c.IsChecked = false;
                }
            }
            else
            {
                // Leaving edit mode needs no confirmation, and edits already in editHistory stay
                // pending until saved or discarded.
                CardValueColumnIsReadOnly = true;
            }
        });

        /// <summary>
        /// 是否为只读值
        /// </summary>
        public bool CardValueColumnIsReadOnly
        {
            get { return cardValueColumnIsReadOnly; }
            set
            {
                // Raises change notification so anything bound to this flag follows it.
                // CellValueChangedCommand itself records changes whatever the flag's value.
                cardValueColumnIsReadOnly = value; RaisePropertyChanged(() => CardValueColumnIsReadOnly);
            }
        }
        /// <summary>
        /// 修改采样记录卡Excel数据
        /// </summary>
        public AsyncCommand SaveCardCommand => new AsyncCommand(async () =>
        {
            // When no cell has changed the command returns at once, so neither the wait indicator
            // nor any file access starts.
            if (editHistory.Count == 0)
            {
                return;
            }

            WaitHelper.StartWaiting();
            // 将数据加入 DataTable
            var dt = new DataTable();
            // Builds a one-row table whose columns are the displayed field names in display order.
            // The row's values then line up with the spreadsheet columns by position; for example,
            // fields Sample No, Date and Sampler become columns 0, 1 and 2.
            SamplingCardInfoTable.Select(p => p.FeidName).ForEach(p => dt.Columns.Add(p));
            var row = dt.NewRow();
            row.ItemArray = SamplingCardInfoTable.Select(p => p.FeidValue).ToArray();
            // 获取一系列参数
            var cardTypeString = GetCardTypeString();
            // Sampler and Date must be among the field names, because they build the file name. A
            // Date value that DateTime.Parse cannot read throws out of the command.
            var sampler = row["Sampler"] as string;
            // The date is reformatted as yyyyMMdd, the form used in both the date folder name and
            // the file name.
            var time = DateTime.Parse(row["Date"] as string).ToString("yyyyMMdd");
            // 获取文件路径
            var paths = new[] { projectManagement.GetAll().LastOrDefault().Folder, "5FieldCards",
                $"{cardSampleTeam}group", time, $"{cardSampleTeam}group_{cardTypeString}_{sampler}_{time}.xls" };
            // The path is
            // {workspace}\5FieldCards\{team}group\{yyyyMMdd}\{team}group_{code}_{Sampler}_{yyyyMMdd}.xls,
            // the same layout the row-selection command reads. The team comes from the selected
            // card; for team 3 and a soil card the file name starts 3group_S_.
            var file = Path.Combine(paths);
            if (File.Exists(file))
            {
                // 获取目标Excel数据
                var fileDts = await AppHost.Current.PluginProvider.Get<IDocumentBuilder<DataTable>>().SetTemplate(file).Build().ReadAsync();
                // Only the first sheet is searched and changed, but every sheet that was read is
                // passed back to the writer.
                var targetDt = fileDts.FirstOrDefault();
                // Rows are matched on the Sample No column in both the edited row and the file's
                // first sheet.
                var sampleId = row["Sample No"] as string;
                var found = false;
                foreach (DataRow rw in targetDt.Rows)
                {
                    if (rw["Sample No"] as string == sampleId)
                    {
                        found = true;
                        // Replaces the whole spreadsheet row by position and rewrites the file
                        // immediately. This happens for each row whose Sample No matches.
                        rw.ItemArray = row.ItemArray;
                        await AppHost.Current.PluginProvider.Get<IDocumentBuilder<IEnumerable<DataTable>>>().FillData(fileDts).SetTemplate(".xls").Build().WriteAsync(file);
                    }
                }
                if (!found)
                {
                    // A sample that is absent from the file is appended as a new row before the
                    // file is rewritten.
                    targetDt.Rows.Add(row.ItemArray);
                    await AppHost.Current.PluginProvider.Get<IDocumentBuilder<IEnumerable<DataTable>>>().FillData(fileDts).SetTemplate(".xls").Build().WriteAsync(file);
                }
                // Success is reported once the spreadsheet is written, before the database update
                // below runs.
                MessageService.ShowMessage(localization.GetString("SaveSuccessString"));
                // 改数据库
                Type cardType = currentEditCardModel.GetType();
                var models = Activator.CreateInstance(typeof(List<>).MakeGenericType(cardType));
                models.GetType().GetMethod("Add").Invoke(models, new object[] { currentEditCardModel });
                // The converter is chosen as the last public method whose name contains
                // ToDataTableAllProperty and is invoked with the list and the invariant culture,
                // so the method order in DataTableExtension2 decides which overload runs.
                targetDt = typeof(DataTableExtension2).GetMethods().Last(m => m.Name.Contains("ToDataTableAllProperty"))
                    .MakeGenericMethod(cardType).Invoke(null, new object[] { models, CultureInfo.InvariantCulture }) as DataTable;
                // The ID is read through the dynamic indexer before mapping, so each edit record
                // refers to the card's key.
                string id = currentEditCardModel["ID"];
                foreach (var item in editHistory)
                {
                    // Here the edited field names must also be column names of the property table.
                    // DataRow's indexer throws for a name it does not know, so a display header
                    // that is not a property name fails at this step.
                    targetDt.Rows[0][item.Key.FeidName] = item.Value.Value;
                }
                var list = targetDt.ToList(cardType, CultureInfo.InvariantCulture);
                // The mapped result replaces currentEditCardModel, and that object is what Update
                // and the edit records receive.
                currentEditCardModel = AppHost.Current.PluginProvider.Get<IMapper>().Map(list[0], (object)currentEditCardModel);
                // Resolves IService<T> for the runtime card type so that Update reaches the
                // matching table.
                dynamic service = AppHost.Current.PluginProvider.Get(typeof(IService<>).MakeGenericType(cardType));
                try
                {
                    currentEditCardModel.ResetChanges(true);
                    service.Update(currentEditCardModel);
                    foreach (var item in editHistory)
                    {
                        // One edit record per changed field, holding the field name, old value,
                        // new value and the user who unlocked edit mode.
                        editRecordService.Add((object)currentEditCardModel, id, item.Key.FeidName, item.Value.Key, item.Value.Value, editUser.UserName);
                    }
                }
                catch (Exception ex)
                {
                    // The spreadsheet is saved already; a failed database write is shown.
                    MessageService.ShowError(ex.Message);
                }
            }
            else
            {
                // When the spreadsheet is missing, neither the file nor the database is changed,
                // yet the pending edits below are still cleared.
                MessageService.ShowError(localization.GetString("GpxnotExistsErrorString"));
            }
            // The history is cleared after both the written path and the missing-file path, so
            // those edits are not offered again on the next selection.
            editHistory.Clear();
            WaitHelper.CloseWaiting();
        });

        /// <summary>
        /// Maps NowCardType's integer value to the file-name code. Both stream sediment kinds,
        /// values 0 and 4, share SD; a rock card, value 2, gives R. A value above 4 throws
        /// IndexOutOfRangeException.
        /// </summary>
        private string GetCardTypeString() => new[] { "SD", "S", "R", "HMC", "SD" }[(int)NowCardType];

        /// <summary>
        /// 采样记录卡GridControl CellValueChanged - 修改记录卡内容
        /// </summary>
        public DelegateCommand<CellValueChangedEventArgs> CellValueChangedCommand => new(args =>
        {
            // Keyed by the edited row, so repeated edits to one field keep only the latest pair.
            // For example, editing A to B and then B to C stores (B, C), and the edit record logs
            // B as the old value.
            editHistory[args.Row as SamplingCardInfo] = new(args.OldValue as string, args.Value as string);
        });
        #endregion

        #region 质量检查部分
        /// <summary>二级/三级质量检查页面初始化
        /// 
        /// </summary>
        public QualityInteriorViewModel(IService<CardRegionGeoWaSed> cardRegionGeoWaSed, IService<CardGeochesoilmeas> cardGeochesoilmeas, IService<CardGeocherockmeas> cardGeocherockmeas, IService<CardGeocheHMCmeas> cardGeocheHMCmeas, IService<CardRegionGeoWaSedNew> cardRegionGeoWaSed_New, IService<CheckGeochegrmu> checkGeochegrmu, IService<Check2Geochewildsamp> check2Geochewildsamp, IService<Check2_lndoorgc> check2Lndoorgc, IService<Check3_lndoorgc> check3Lndoorgc, IProjectManagement projectManagement, IEditRecordService editRecordService, ILocalization localization, ILogger<QualityInteriorViewModel> logger)
        {
            // Only stores the injected services. No control is touched here, because page is
            // assigned afterwards and init does the setup.
            this.editRecordService = editRecordService;
            this.logger = logger;
            this.localization = localization;
            this.cardRegionGeoWaSed = cardRegionGeoWaSed;
            this.cardGeochesoilmeas = cardGeochesoilmeas;
            this.cardGeocherockmeas = cardGeocherockmeas;
            this.cardGeocheHMCmeas = cardGeocheHMCmeas;
            this.cardRegionGeoWaSed_New = cardRegionGeoWaSed_New;
            this.checkGeochegrmu = checkGeochegrmu;
            this.check2Geochewildsamp = check2Geochewildsamp;
            this.check2Lndoorgc = check2Lndoorgc;
            this.check3Lndoorgc = check3Lndoorgc;
            this.projectManagement = projectManagement;
        }
        /// <summary>
        /// Fills the combos, the string dictionary and the cached checklist, and hooks the close
        /// handler. It must run after page is set and only once, because the dictionary entries are
        /// added rather than assigned.
        /// </summary>
        public void init()
        {
            try
            {
                //ComBox下拉框添加子项
                if (System.Threading.Thread.CurrentThread.CurrentCulture.Name.Equals("zh-CN"))
                {
                    // The combos switch to Chinese only for exactly zh-CN; every other culture
                    // gets the English lists.
                    page.QualityInspectionLevelComboBox.ItemsSource = QualityInspectionLevelStrings;
                    page.TableSelectionComboBox.ItemsSource = TableSelectionComboBoxStrings;
                }
                else
                {
                    page.QualityInspectionLevelComboBox.ItemsSource = QualityInspectionLevelStringsEN;
                    page.TableSelectionComboBox.ItemsSource = TableSelectionComboBoxStringsEN;
                }
                //设置ComBox默认值
                page.QualityInspectionLevelComboBox.SelectedIndex = 0;
                // The level combo defaults to level 2 and the card combo to index 4, the GSAS
                // stream sediment card.
                page.TableSelectionComboBox.SelectedIndex = 4;
                #region 字符串管理器
                //字符串管理中心
                StringManagerDic.Add("workspaceFolder", projectManagement.GetAll().LastOrDefault().Folder);
                // Folder segments below the workspace. For example, a level 2 export is written to
                // {workspace}\8QualityCheck\Inspection_L2\In_Insp\In_Insp_{yyyyMMdd}.xls.
                StringManagerDic.Add("CheckPathString", "8QualityCheck");
                StringManagerDic.Add("Check2String", "Inspection_L2");
                StringManagerDic.Add("Check3String", "Inspection_L3");
                StringManagerDic.Add("LndoorgcSting", "In_Insp");
                StringManagerDic.Add("LndoorgcheckSting", "In_Insp");
                // The export-failure, save-failure, folder-not-found and missing-track texts are
                // fixed Chinese strings; the other messages come from localization.
                StringManagerDic.Add("errorExportString", "导出失败");
                StringManagerDic.Add("InfoExportString", localization.GetString("ExportSuccessInfoString"));
                StringManagerDic.Add("errorSaveString", "保存失败");
                StringManagerDic.Add("InfoSaveString", localization.GetString("SaveSuccessString"));
                StringManagerDic.Add("errorIntoDataBaseString", localization.GetString("StorageFailString"));
                StringManagerDic.Add("InfoIntoDataBaseString", localization.GetString("StorageSuccessString"));
                StringManagerDic.Add("tracksString", "6Tracks");
                StringManagerDic.Add("pictureSting", "7Images");
                StringManagerDic.Add("FileError", localization.GetString("GpxnotExistsErrorString"));
                StringManagerDic.Add("FileError2", "未在该路径下找到文件：");
                StringManagerDic.Add("erroTracksPathString", "航迹文件不存在");
                #endregion
                ((Window)page).Closing += new System.ComponentModel.CancelEventHandler(this.CloseWin);
                switch (NowCheckType)
                {
                    case CheckType.Check2:
                        // The cache file is named after the property,
                        // {BaseDirectory}\Check2LndoorgcTable with no extension, which is the name
                        // CloseWin writes. Only the checklist for the current NowCheckType is
                        // loaded, and a missing or unreadable cache leaves the grid source null.
                        page.InteriorGridControl2.ItemsSource = Check2LndoorgcTable = readJson<ObservableCollection<Check2_lndoorgc>>(AppDomain.CurrentDomain.BaseDirectory + "\\" + nameof(Check2LndoorgcTable));
                        break;
                    case CheckType.Check3:
                        page.InteriorGridControl3.ItemsSource = Check3LndoorgcTable = readJson<ObservableCollection<Check3_lndoorgc>> (AppDomain.CurrentDomain.BaseDirectory + "\\" + nameof(Check3LndoorgcTable));
                        break;
                }
                // The end date is stored as a nullable date; when none is stored it stays now.
                page.endDate.SelectedDate = readJson<DateTime?>(AppDomain.CurrentDomain.BaseDirectory + "\\endDate") ?? DateTime.Now;
            }
            catch (Exception error)
            {
                this.logger.Error(error);
            }
        }
        public DelegateCommand<GridControl> QualityInspectionLevelComboBox_ComoBoxOnSelctionChanged
        {
            get => new DelegateCommand<GridControl>((CardGridControl) =>
            {
                // The statistics are blanked first. DateSelet refills them only when both dates
                // are set.
                page.ProportionCheckedTextBlock.Text = "";
                page.QuantityCheckedTextBlock.Text = "";
                try
                {
                    // The level setup is skipped while the percentage box does not exist yet, but
                    // DateSelet still runs afterwards.
                    if (page.PercentageSelectionTextBox != null)
                    {
                        if (page.QualityInspectionLevelComboBox.SelectedIndex == 0)
                        {
                            // Level 2 sets the sampling percentage to 5 and shows the mutual
                            // inspection button and the level 2 grid.
                            page.PercentageSelectionTextBox.Text = "5";
                            NowCheckType = CheckType.Check2;
                            page.CheckMutualInspectionButton.Visibility = System.Windows.Visibility.Visible;
                            page.ViewPreQualityControlButton.Visibility = System.Windows.Visibility.Collapsed;
                            page.InteriorGridControl2.Visibility = System.Windows.Visibility.Visible;
                            page.InteriorGridControl3.Visibility = System.Windows.Visibility.Collapsed;
                        }
                        else
                        {
                            // Level 3 sets the sampling percentage to 3 and shows the button for
                            // the earlier quality-control records and the level 3 grid.
                            page.PercentageSelectionTextBox.Text = "3";
                            NowCheckType = CheckType.Check3;
                            page.ViewPreQualityControlButton.Visibility = System.Windows.Visibility.Visible;
                            page.CheckMutualInspectionButton.Visibility = System.Windows.Visibility.Collapsed;
                            page.InteriorGridControl3.Visibility = System.Windows.Visibility.Visible;
                            page.InteriorGridControl2.Visibility = System.Windows.Visibility.Collapsed;
                        }
                    }
                    // Reloads the cards, because the checked or unchecked status depends on which
                    // level's checklist table is queried.
                    DateSelet();
                }
                catch (Exception error)
                {
                    logger.Error(error);
                }
            });
        }

        /// <summary>
        /// 采样卡下拉框触发事件
        /// </summary>
        public DelegateCommand<GridControl> TableSelectionComboBox_ComoBoxOnSelctionChanged
        {
            get => new DelegateCommand<GridControl>(async (CardGridControl) =>
            {
                try
                {
                    // Pending edits belong to the previous card, so they must be offered for
                    // saving before the card type changes.
                    await CheckEditHistory();
                    // The combo index is cast straight to CardType; this is what keeps the combo
                    // item order tied to the enum.
                    NowCardType = (CardType)page.TableSelectionComboBox.SelectedIndex;
                    // The begin date comes from the last-time helper for this card and check type,
                    // and the end date is reset to now.
                    page.beginDate.SelectedDate = LastTimeJsonHelper.ReadTimeFromJson(jsonPath, NowCardType, NowCheckType, cardRegionGeoWaSed, cardGeochesoilmeas, cardGeocherockmeas, cardGeocheHMCmeas, cardRegionGeoWaSed_New);
                    page.endDate.SelectedDate = DateTime.Now;
                    DateSelet();
                }
                catch (Exception error)
                {

                    logger.Error(error);
                }
            });
        }

        /// <summary>
        /// EndDate失去焦点委托
        /// </summary>
        public DelegateCommand endDateLostFocusCommand
        {
            // Leaving the end date box reruns the filter. Errors are only logged.
            get => new DelegateCommand(() =>
            {
                try
                {
                    DateSelet();
                }
                catch (Exception error)
                {
                    logger.Error(error);
                }
            });
        }

        /// <summary>
        /// BeginDate失去焦点委托
        /// </summary>
        public DelegateCommand beginDateLostFocusCommand
        {
            // Leaving the begin date box reruns the filter in the same way.
            get => new DelegateCommand(() =>
            {
                try
                {
                    DateSelet();
                }
                catch (Exception error)
                {
                    logger.Error(error);
                }
            });
        }

        /// <summary>
        /// 采样卡表修改记录检查
        /// </summary>
        /// <returns></returns>
        private async Task CheckEditHistory()
        {
            // Asks only when edits exist. Yes saves through SaveCardCommand, and any answer then
            // discards whatever history is left, so the next card starts clean.
            if (editHistory.Count > 0 && MessageService.ShowQueryMessage(localization.GetString("DoYouWantToSaveSamplingCarInformationString")) == System.Windows.MessageBoxResult.Yes)
            {
                // The getter creates a new command instance each time. Awaiting ExecuteAsync makes
                // the save finish before the history is cleared.
                await SaveCardCommand.ExecuteAsync(null);
            }
            editHistory.Clear();
        }
        /// <summary>
        /// 选中CardGridControl行 加载 样品卡数据
        /// </summary>
        public DelegateCommand<GridControl> GridControlSelectionChangedCommand
        {
            // Shared by the card grid and both checklist grids. It finds the card whose sample id
            // matches the selected row, mirrors the selection into the other grid, then loads that
            // card's spreadsheet row into SamplingCardInfoTable.
            get => new DelegateCommand<GridControl>(async g =>
            {
                await CheckEditHistory();
                //判断是否为空
                if (g.SelectedItem == null || page.CardGridControl.ItemsSource == null)
                {
                    this.SamplingCardInfoTable = null;
                    return;
                }

                // The selected row may be a card or a checklist row, so the key property is found
                // by reflection and case-insensitively. GSAS cards use Sample_No; every other type
                // uses sample_id, which also matches the Sample_id property of the older cards.
                var innerCardType = g.SelectedItem.GetType();
                var sampleId = innerCardType.Name == NewWaterTableName ? "Sample_No" : "sample_id";
                var sampleID = innerCardType.GetProperties().FirstOrDefault(p => p.Name.Equals(sampleId, StringComparison.OrdinalIgnoreCase)).GetValue(g.SelectedItem) as string;
                // 找到目标样品卡
                var sampleId2 = ((IEnumerable<object>)page.CardGridControl.ItemsSource).FirstOrDefault()?.GetType().Name == NewWaterTableName ? "Sample_No" : "sample_id";
                dynamic tempCardType = ((IEnumerable<object>)page.CardGridControl.ItemsSource).FirstOrDefault(pp =>
                     pp.GetType().GetProperties().FirstOrDefault(p => p.Name.Equals(sampleId2, StringComparison.OrdinalIgnoreCase)).GetValue(pp) as string == sampleID);

                // When the current card list has no card for this sample, the detail table is
                // cleared and nothing more is loaded.
                if (tempCardType == null)
                {
                    this.SamplingCardInfoTable = null;
                    return;
                }
                // A selection in the card grid moves the current level's checklist grid to the
                // same sample. A selection in a checklist grid moves the card grid instead. Where
                // no row matches, SelectedItem becomes null.
                if (((FrameworkElement)g).Name == nameof(page.CardGridControl))
                {
                    switch (NowCheckType)
                    {
                        case CheckType.Check2:
                            page.InteriorGridControl2.SelectedItem = Check2LndoorgcTable?.FirstOrDefault(p => p.sample_id == sampleID);
                            page.InteriorGridControl2.CurrentItem = page.InteriorGridControl2.SelectedItem;
                            break;
                        case CheckType.Check3:
                            page.InteriorGridControl3.SelectedItem = Check3LndoorgcTable?.FirstOrDefault(p => p.sample_id == sampleID);
                            page.InteriorGridControl3.CurrentItem = page.InteriorGridControl3.SelectedItem;
                            break;
                    }
                }
                else
                {
                    // The card grid source is cast to the list type of the current card type. A
                    // cast that fails yields null through the null-conditional operator, leaving
                    // no selection.
                    switch (NowCardType)
                    {
                        case CardType.cardRegionGeoWaSed:
                            page.CardGridControl.SelectedItem = (page.CardGridControl.ItemsSource as IEnumerable<CardRegionGeoWaSed>)?.FirstOrDefault(p => p.Sample_id == sampleID);
                            break;
                        case CardType.cardGeochesoilmeas:
                            page.CardGridControl.SelectedItem = (page.CardGridControl.ItemsSource as IEnumerable<CardGeochesoilmeas>)?.FirstOrDefault(p => p.Sample_id == sampleID);
                            break;
                        case CardType.cardGeocherockmeas:
                            page.CardGridControl.SelectedItem = (page.CardGridControl.ItemsSource as IEnumerable<CardGeocherockmeas>)?.FirstOrDefault(p => p.Sample_id == sampleID);
                            break;
                        case CardType.cardGeocheHMCmeas:
                            page.CardGridControl.SelectedItem = (page.CardGridControl.ItemsSource as IEnumerable<CardGeocheHMCmeas>)?.FirstOrDefault(p => p.Sample_id == sampleID);
                            break;
                        case CardType.cardRegionGeoWaSed_New:
                            page.CardGridControl.SelectedItem = (page.CardGridControl.ItemsSource as IEnumerable<CardRegionGeoWaSedNew>)?.FirstOrDefault(p => p.Sample_No == sampleID);
                            break;
                    }
                    // Keeps the focused row in step with the selection set above.
                    page.CardGridControl.CurrentItem = page.CardGridControl.SelectedItem;
                }

                WaitHelper.StartWaiting();
                // Remembered for SaveCardCommand, which edits and stores this same instance.
                currentEditCardModel = tempCardType;

                // sample_team is read through dynamic, so every card type must expose a member
                // with that name.
                cardSampleTeam = (int)tempCardType.sample_team;
                // cardType holds the sampling date as yyyyMMdd, taken from Date on GSAS cards and
                // from Samdete otherwise. It names the date folder and ends the file name.
                string cardType = tempCardType.GetType().Name == NewWaterTableName ? tempCardType.Date.ToString("yyyyMMdd") : tempCardType.Samdete.ToString("yyyyMMdd");
                var cardTypeString = GetCardTypeString();
                var temppaths = new[] { projectManagement.GetAll().LastOrDefault().Folder, "5FieldCards",
                    $"{cardSampleTeam}group", cardType, null };
                // File name {team}group_{code}_{Sampler}_{yyyyMMdd}.xls, the same name
                // SaveCardCommand writes back to.
                temppaths[4] = $"{cardSampleTeam}group_{cardTypeString}_{tempCardType.Sampler}_{cardType}.xls";
                var file = Path.Combine(temppaths);
                var resultList = new ObservableCollection<SamplingCardInfo>();

                if (File.Exists(file))
                {
                    // Only the first sheet of the workbook is read.
                    var dt = (await AppHost.Current.PluginProvider.Get<IDocumentBuilder<DataTable>>().SetTemplate(file).Build().ReadAsync()).FirstOrDefault();
                    // Three header spellings for the sample column are tried in order: the
                    // bilingual header, Sample No, then Sample No. A sheet with none of them gives
                    // no row and the error below.
                    var row = dt.AsEnumerable().FirstOrDefault();
                    // 适配新旧版模板
                    if (dt.Columns.Contains("样品号(Sample No)"))
                    {
                        row = dt.AsEnumerable().FirstOrDefault(p => p["样品号(Sample No)"] as string == sampleID);
                    }
                    else if (dt.Columns.Contains("Sample No"))
                    {
                        row = dt.AsEnumerable().FirstOrDefault(p => p["Sample No"] as string == sampleID);
                    }
                    else if (dt.Columns.Contains("Sample No."))
                    {
                        row = dt.AsEnumerable().FirstOrDefault(p => p["Sample No."] as string == sampleID);
                    }
                    else
                    {
                        row = null;
                    }
                    if (row != null)
                    {
                        //根据会出现的Excel表头数据结构规则分离温湿度列名，如：温度(C)或是格式为温(C),小组为固定列名所以直接导出
                        for (int i = 0; i < dt.Columns.Count; i++)
                        {
                            // Each column becomes one name/value entry. Under zh-CN the name is
                            // the text before the first '(', elsewhere the text inside the first
                            // pair of parentheses. For example, 样品号(Sample No) becomes 样品号 or
                            // Sample No; a header with no parentheses, or an empty part, keeps the
                            // whole header.
                            string suffix = "";
                            string origineString = dt.Columns[i].ToString();
                            if (Thread.CurrentThread.CurrentCulture.Name.Equals("zh-CN"))
                            {
                                if (origineString.Contains('('))
                                {
                                    suffix = origineString.Split('(')[0];
                                }
                            }
                            else
                            {
                                string str = origineString;
                                string pattern = @"\(([^)]*)\)";
                                Match match = Regex.Match(str, pattern);
                                if (match.Success)
                                {
                                    suffix = match.Value.TrimStart('(').TrimEnd(')');
                                }
                            }
                            // Values are read by column position, and an empty cell becomes a null
                            // value rather than an error.
                            resultList.Add(new SamplingCardInfo()
                            {
                                FeidName = suffix.IsNullOrEmpty() ? origineString : suffix,
                                FeidValue = row.ItemArray[i]?.ToString()
                            });
                        }
                    }
                    else
                    {
                        // The same message is shown whether the file or the row is missing, and
                        // the detail table then becomes an empty list rather than null.
                        MessageService.ShowError(localization.GetString("GpxnotExistsErrorString"));
                    }
                }
                else
                {
                    MessageService.ShowError(localization.GetString("GpxnotExistsErrorString"));
                }
                // The detail table is replaced even when it is empty, so the previous card's
                // fields never stay visible.
                SamplingCardInfoTable = resultList;
                WaitHelper.CloseWaiting();
                // Shows how many rows are selected in the grid that raised the command.
                page.SelectedNumText.Text = g.SelectedItems.Count.ToString();

            });
        }
        /// <summary>
        /// 全选按钮
        /// </summary>
        public DelegateCommand SelectAllCommand
        {
            get => new DelegateCommand(() =>
            {

                try
                {
                    // A checked box selects every card row; otherwise the selection is cleared.
                    if (page.SelectAllCheckBox.IsChecked == true)
                    {
                        page.CardGridControl.SelectAll();
                    }
                    else
                    {
                        page.CardGridControl.UnselectAll();
                        // After unselecting, the row at list index 0 is selected again so that one
                        // card stays loaded.
                        page.CardGridControl.SelectedItem = page.CardGridControl.GetRowByListIndex(0);
                    }
                    // The count shown is taken after the change, so it reflects the final
                    // selection.
                    page.SelectedNumText.Text = page.CardGridControl.SelectedItems.Count.ToString();
                }
                catch (Exception error)
                {
                    logger.Error(error);
                }

            });
        }

        /// <summary>
        /// 生成内业检查单
        /// </summary>
        public DelegateCommand GenerateInhouseChecklistButtonCommand
        {
            get => new DelegateCommand(() =>
            {
                try
                {
                    // The previous list is emptied before a new list is built for the current card
                    // type.
                    CardModel_ExcceldataList?.Clear();
                    switch (NowCardType)
                    {
                        case CardType.cardRegionGeoWaSed:
                            // The four older card types share their field names, so their mappings
                            // to CardModel are identical.
                            CardModel_ExcceldataList = page.CardGridControl.SelectedItems.Cast<CardRegionGeoWaSed>().Select(p => new CardModel()
                            {
                                Sample_id = p.Sample_id,
                                Quadrangle_name = p.Quadrangle_name,
                                Quadrangle_id = p.Quadrangle_id,
                                Abscissa = p.Abscissa,
                                Ordinate = p.Ordinate,
                                Elevation = p.Elevation,
                                Sampler = p.Sampler,
                                Workarea_name = p.Workarea_name,
                                ChangeStats = p.Change_information,
                                OrigId = p.Orig_id,
                            }).ToList();
                            break;
                        case CardType.cardGeochesoilmeas:
                            CardModel_ExcceldataList = page.CardGridControl.SelectedItems.Cast<CardGeochesoilmeas>().Select(p => new CardModel()
                            {
                                Sample_id = p.Sample_id,
                                Quadrangle_name = p.Quadrangle_name,
                                Quadrangle_id = p.Quadrangle_id,
                                Abscissa = p.Abscissa,
                                Ordinate = p.Ordinate,
                                Elevation = p.Elevation,
                                Sampler = p.Sampler,
                                Workarea_name = p.Workarea_name,
                                ChangeStats = p.Change_information,
                                OrigId = p.Orig_id,
                            }).ToList();
                            break;
                        case CardType.cardGeocherockmeas:
                            CardModel_ExcceldataList = page.CardGridControl.SelectedItems.Cast<CardGeocherockmeas>().Select(p => new CardModel()
                            {
                                Sample_id = p.Sample_id,
                                Quadrangle_name = p.Quadrangle_name,
                                Quadrangle_id = p.Quadrangle_id,
                                Abscissa = p.Abscissa,
                                Ordinate = p.Ordinate,
                                Elevation = p.Elevation,
                                Sampler = p.Sampler,
                                Workarea_name = p.Workarea_name,
                                ChangeStats = p.Change_information,
                                OrigId = p.Orig_id,
                            }).ToList();
                            break;
                        case CardType.cardGeocheHMCmeas:
                            CardModel_ExcceldataList = page.CardGridControl.SelectedItems.Cast<CardGeocheHMCmeas>().Select(p => new CardModel()
                            {
                                Sample_id = p.Sample_id,
                                Quadrangle_name = p.Quadrangle_name,
                                Quadrangle_id = p.Quadrangle_id,
                                Abscissa = p.Abscissa,
                                Ordinate = p.Ordinate,
                                Elevation = p.Elevation,
                                Sampler = p.Sampler,
                                Workarea_name = p.Workarea_name,
                                ChangeStats = p.Change_information,
                                OrigId = p.Orig_id,
                            }).ToList();
                            break;
                        case CardType.cardRegionGeoWaSed_New:
                            // GSAS fields map onto the same CardModel: Sample_No becomes
                            // Sample_id, Name_250K and Code_250K become the quadrangle name and
                            // id, Longitude and Latitude become Abscissa and Ordinate,
                            // Project_Name becomes the work area, and Change and Normal_No become
                            // ChangeStats and OrigId.
                            CardModel_ExcceldataList = page.CardGridControl.SelectedItems.Cast<CardRegionGeoWaSedNew>().Select(p => new CardModel()
                            {
                                Sample_id = p.Sample_No,
                                Quadrangle_name = p.Name_250K,
                                Quadrangle_id = p.Code_250K,
                                Abscissa = p.Longitude,
                                Ordinate = p.Latitude,
                                Elevation = p.Elevation,
                                Sampler = p.Sampler,
                                Workarea_name = p.Project_Name,
                                ChangeStats = p.Change,
                                OrigId = p.Normal_No,
                            }).ToList();
                            break;
                    }
                    switch (NowCheckType)
                    {
                        case CheckType.Check2:
                            if (Check2LndoorgcTable == null)
                            {
                                Check2LndoorgcTable = new ObservableCollection<Check2_lndoorgc>();
                            }
                            // Regenerating discards any rows of the existing checklist that were
                            // not stored. One new row is added per selected card, with checkdate
                            // set to now and empty evaluation, correction and signature.
                            Check2LndoorgcTable.Clear();
                            this.CardModel_ExcceldataList.ForEach(p =>
                            {
                                Check2LndoorgcTable.Add(new Check2_lndoorgc()
                                {
                                    workarea_name = p.Workarea_name,
                                    quadrangle_name = p.Quadrangle_name,
                                    quadrangle_id = p.Quadrangle_id,
                                    checkdate = DateTime.Now,
                                    material_complete = material_completeComBoStrings[0],
                                    synquestion = synquestionComBoStrings[0],
                                    correction_status = correction_statusComBoStrings[0],
                                    sample_id = p.Sample_id,
                                    check_sampler = p.Sampler,
                                    trackconsist = c_TracksItemsSource[0],
                                    bedrock = c_GeologicalConstructionlithologyItemsSource[0],
                                    alteration = c_MineralizationAlterationItemsSource[0],
                                    pconsist = pconsistComBoStrings[0],
                                    photos = c_PhotoItemsSource[0],
                                    evaluation = "",
                                    correction = "",
                                    signature = "",
                                });
                            });
                            // Setting the grid source again covers the case where the table was
                            // created just above.
                            page.InteriorGridControl2.ItemsSource = Check2LndoorgcTable;
                            break;
                        case CheckType.Check3:
                            if (Check3LndoorgcTable == null)
                            {
                                Check3LndoorgcTable = new ObservableCollection<Check3_lndoorgc>();
                            }
                            Check3LndoorgcTable.Clear();
                            this.CardModel_ExcceldataList.ForEach(p =>
                            {
                                // Level 3 rows also carry the c2_ level 2 verdicts, and these
                                // default to the same index 0 values.
                                Check3LndoorgcTable.Add(new Check3_lndoorgc()
                                {
                                    workarea_name = p.Workarea_name,
                                    quadrangle_name = p.Quadrangle_name,
                                    quadrangle_id = p.Quadrangle_id,
                                    checkdate = DateTime.Now,
                                    material_complete = material_completeComBoStrings[0],
                                    synquestion = synquestionComBoStrings[0],
                                    correction_status = correction_statusComBoStrings[0],
                                    c2_material_complete = material_completeComBoStrings[0],
                                    c2_synquestion = synquestionComBoStrings[0],
                                    c2_correction_status = correction_statusComBoStrings[0],
                                    sample_id = p.Sample_id,
                                    check_sampler = p.Sampler,
                                    trackconsist = c_TracksItemsSource[0],
                                    bedrock = c_GeologicalConstructionlithologyItemsSource[0],
                                    alteration = c_MineralizationAlterationItemsSource[0],
                                    pconsist = pconsistComBoStrings[0],
                                    photos = c_PhotoItemsSource[0],
                                    evaluation = "",
                                    correction = "",
                                    signature = "",
                                });
                            });
                            // Binds the regenerated level 3 table to its grid.
                            page.InteriorGridControl3.ItemsSource = Check3LndoorgcTable;
                            break;

                    }
                }
                catch (Exception error)
                {
                    logger.Error(error);
                }
            });
        }
        /// <summary>
        /// 全部
        /// </summary>
        public DelegateCommand ShowAllSamplesCommand
        {
            get => new DelegateCommand(() =>
            {
                // Reruns the filter. What appears still depends on the dates and
                // StatusSelectedIndex.
                DateSelet();
            });
        }
        /// <summary>
        /// 查看质检明细表
        /// </summary>
        public DelegateCommand ViewPreQualityControlButtonCommand
        {
            get => new DelegateCommand(() =>
            {
                try
                {
                    // Level 3 review. The sample ids of the selected level 3 rows pick the stored
                    // mutual check, level 2 checklist and field check records, shown as three
                    // tables titled from page resources.
                    var ids = page.InteriorGridControl3.SelectedItems.Cast<Check3_lndoorgc>().Select(p => p.sample_id).ToList();
                    // Each service's GetAll loads every record, and filtering by id happens in
                    // memory.
                    var dataTablePage = new DataTablePage(3, new[] { page.FindResource("SMutualCheckList").ToString(),
                        page.FindResource("IndoorQualityChecklist2String").ToString(),
                        page.FindResource("FieldCheckTable2String").ToString() },
                        new[] { checkGeochegrmu.GetAll().Where(p => ids.Contains(p.Sample_id)).ToList().ToDataTable(),
                        check2Lndoorgc.GetAll().Where(p => ids.Contains(p.sample_id)).ToList().ToDataTable(),
                        check2Geochewildsamp.GetAll().Where(p => ids.Contains(p.sample_id)).ToList().ToDataTable() });
                    dataTablePage.ShowDialog();
                }
                catch (Exception error)
                {
                    logger.Error(error);
                }
            });
        }
        /// <summary>
        /// 查看样品互检检查表
        /// </summary>
        public DelegateCommand CheckMutualInspectionButtonCommand
        {
            get => new DelegateCommand(() =>
            {
                try
                {
                    // Level 2 review shows only the mutual check records for the selected level 2
                    // rows.
                    var ids = page.InteriorGridControl2.SelectedItems.Cast<Check2_lndoorgc>().Select(p => p.sample_id).ToList();
                    var dataTablePage = new DataTablePage(1, new[] { page.FindResource("SMutualCheckList").ToString() },
                        new[] { checkGeochegrmu.GetAll().Where(p => ids.Contains(p.Sample_id)).ToList().ToDataTable(), });
                    dataTablePage.ShowDialog();
                }
                catch (Exception error)
                {
                    logger.Error(error);
                }
            });
        }

        /// <summary>
        /// 加载航迹信息
        /// </summary>
        public DelegateCommand LoadingTrackButtonCommand
        {
            get => new DelegateCommand(() =>
            {
                try
                {
                    DateTime dt = DateTime.Now;
                    var mapControl = AppHost.Current.PluginProvider.Get<MapControlPage>().MapControl;

                    var gridcell = page.CardGridControl.View.GetCellElementByRowHandleAndColumn(page.CardGridControl.View.FocusedRowHandle, page.CardGridControl.Columns.GetColumnByFieldName(""));
                    var selectCardsample_id = "";
                    // The sample id comes from the selected row in the current level's checklist
                    // grid, not from the card grid.
                    switch (NowCheckType)
                    {
                        case CheckType.Check2:
                            selectCardsample_id = page.InteriorGridControl2.SelectedItem is Check2_lndoorgc m ? m.sample_id : null;
                            break;
                        case CheckType.Check3:
                            selectCardsample_id = page.InteriorGridControl3.SelectedItem is Check3_lndoorgc n ? n.sample_id : null;
                            break;
                    }
                    // No checklist row selected, or a row with an empty id, stops with an error
                    // before any map change.
                    if (string.IsNullOrEmpty(selectCardsample_id))
                    {
                        MessageService.ShowError(localization.GetString("PleaseSelectDataFirsttring"));
                        return;
                    }
                    var group = 0;
                    // The matching card in the card grid supplies the date and team. When no card
                    // matches, group stays 0 and dt stays now.
                    switch (NowCardType)
                    {
                        case CardType.cardRegionGeoWaSed:
                            var i = (page.CardGridControl.ItemsSource as ObservableCollection<CardRegionGeoWaSed>).Where(p => p.Sample_id == selectCardsample_id).FirstOrDefault();
                            if (i != null)
                            {
                                dt = i.Samdete;
                                group = i.sample_team;
                            }
                            break;
                        case CardType.cardGeochesoilmeas:
                            var j = (page.CardGridControl.ItemsSource as ObservableCollection<CardGeochesoilmeas>).Where(p => p.Sample_id == selectCardsample_id).FirstOrDefault();
                            if (j != null)
                            {
                                dt = j.Samdete;
                                group = j.sample_team;
                            }
                            break;
                        case CardType.cardGeocherockmeas:
                            var k = (page.CardGridControl.ItemsSource as ObservableCollection<CardGeocherockmeas>).Where(p => p.Sample_id == selectCardsample_id).FirstOrDefault();
                            if (k != null)
                            {
                                dt = k.Samdete;
                                group = k.sample_team;
                            }
                            break;
                        case CardType.cardGeocheHMCmeas:
                            var l = (page.CardGridControl.ItemsSource as ObservableCollection<CardGeocheHMCmeas>).Where(p => p.Sample_id == selectCardsample_id).FirstOrDefault();
                            if (l != null)
                            {
                                dt = l.Samdete;
                                group = l.sample_team;
                            }
                            break;
                        case CardType.cardRegionGeoWaSed_New:
                            var m = (page.CardGridControl.ItemsSource as ObservableCollection<CardRegionGeoWaSedNew>).Where(p => p.Sample_No == selectCardsample_id).FirstOrDefault();
                            if (m != null)
                            {
                                dt = m.Date;
                                group = m.sample_team;
                            }
                            break;
                    }
                    // A team number of 0 is treated as missing, so no track folder is searched.
                    if (group == 0)
                    {
                        MessageService.ShowError("未找到样品号为" + selectCardsample_id + "的小组信息，无法加载航迹");
                        return;
                    }
                    // The track folder is {workspace}\6Tracks\{team}group\.
                    var path = $@"{StringManagerDic["workspaceFolder"]}\{StringManagerDic["tracksString"]}\{group}group\";
                    // The previous track layers are removed first, and any layer whose removal
                    // throws is skipped so the rest are still removed.
                    foreach (var item in MapLayers)
                    {
                        try
                        {
                            mapControl.Map.DeleteLayer(item);
                        }
                        catch
                        {
                            continue;
                        }
                    }
                    MapLayers?.Clear();
                    // The existence check runs with creation off, so a missing folder is reported
                    // rather than created.
                    if (IsExistDirectoriesOrFile(path, false, false))
                    {
                        var time = dt.ToString("yyyyMMdd");
                        // Appends the first .gpx file whose name, before its first underscore,
                        // contains the team number and whose name contains the date. When nothing
                        // matches, null is appended, the path stays the folder, and Loadtracks
                        // reports the missing track file.
                        path += GetDirectoriesOrFile(path, true).ToList().Where(p => Path.GetExtension(p).Equals(".gpx", StringComparison.OrdinalIgnoreCase) && p.Split('_').First().Contains(group.ToString()) && p.Contains(time)).FirstOrDefault();
                    }
                    else
                    {
                        MessageService.ShowError(StringManagerDic["FileError2"] + path);
                        return;
                    }
                    // The layers are added to the map only when the file parsed into at least one
                    // point.
                    if (Loadtracks(path))
                    {
                        foreach (var item in MapLayers)
                        {
                            mapControl.AddLayer(item);
                        }
                    }

                    ((Window)page).Closing += new System.ComponentModel.CancelEventHandler((o, e) =>
                    {
                        // Every track load attaches another Closing handler. Each one reads
                        // MapLayers when the window closes, so they remove the layers current at
                        // that time.
                        foreach (var item in MapLayers)
                        {
                            try
                            {
                                mapControl.Map.DeleteLayer(item);
                            }
                            catch
                            {
                                continue;
                            }
                        }
                    });
                }
                catch (Exception error)
                {
                    logger.Error(error);
                }
            });
        }

        /// <summary>
        /// 查看照片
        /// </summary>
        public DelegateCommand ViewPhotosButtonCommand
        {
            get => new DelegateCommand(() =>
            {
                try
                {
                    int group = 0;
                    var dt = DateTime.Now;
                    var selectCardsample_id = "";

                    // Unlike the track command, an empty checklist selection shows a prompt
                    // instead of an error.
                    switch (NowCheckType)
                    {
                        case CheckType.Check2:
                            if (page.InteriorGridControl2.SelectedItem == null)
                            {
                                MessageService.ShowMessage(localization.GetString("SelectHouseChecklistDataString"));
                                return;
                            }
                            selectCardsample_id = (page.InteriorGridControl2.SelectedItem as Check2_lndoorgc).sample_id;
                            break;
                        case CheckType.Check3:
                            if (page.InteriorGridControl3.SelectedItem == null)
                            {
                                MessageService.ShowMessage(localization.GetString("SelectHouseChecklistDataString"));
                                return;
                            }
                            selectCardsample_id = (page.InteriorGridControl3.SelectedItem as Check3_lndoorgc).sample_id;
                            break;
                    }
                    var sampleId = "";
                    // The matching card gives the team, the date and the sample id that
                    // PicturePage receives as its Key.
                    switch (NowCardType)
                    {
                        case CardType.cardRegionGeoWaSed:
                            var i = (page.CardGridControl.ItemsSource as ObservableCollection<CardRegionGeoWaSed>).Where(p => p.Sample_id == selectCardsample_id).FirstOrDefault();
                            if (i == null)
                            {
                                MessageService.ShowMessage(localization.GetString("ThePhotoDoesntExistString"));
                                return;
                            }
                            group = i.sample_team;
                            dt = i.Samdete;
                            sampleId = i.Sample_id;
                            break;
                        case CardType.cardGeochesoilmeas:
                            var j = (page.CardGridControl.ItemsSource as ObservableCollection<CardGeochesoilmeas>).Where(p => p.Sample_id == selectCardsample_id).FirstOrDefault();
                            if (j == null)
                            {
                                MessageService.ShowMessage(localization.GetString("ThePhotoDoesntExistString"));
                                return;
                            }
                            group = j.sample_team;
                            dt = j.Samdete;
                            sampleId = j.Sample_id;
                            break;
                        case CardType.cardGeocherockmeas:
                            var k = (page.CardGridControl.ItemsSource as ObservableCollection<CardGeocherockmeas>).Where(p => p.Sample_id == selectCardsample_id).FirstOrDefault();
                            if (k == null)
                            {
                                MessageService.ShowMessage(localization.GetString("ThePhotoDoesntExistString"));
                                return;
                            }
                            group = k.sample_team;
                            dt = k.Samdete;
                            sampleId = k.Sample_id;
                            break;
                        case CardType.cardGeocheHMCmeas:
                            var l = (page.CardGridControl.ItemsSource as ObservableCollection<CardGeocheHMCmeas>).Where(p => p.Sample_id == selectCardsample_id).FirstOrDefault();
                            if (l == null)
                            {
                                MessageService.ShowMessage(localization.GetString("ThePhotoDoesntExistString"));
                                return;
                            }
                            group = l.sample_team;
                            dt = l.Samdete;
                            sampleId = l.Sample_id;
                            break;
                        case CardType.cardRegionGeoWaSed_New:
                            var m = (page.CardGridControl.ItemsSource as ObservableCollection<CardRegionGeoWaSedNew>).Where(p => p.Sample_No == selectCardsample_id).FirstOrDefault();
                            if (m == null)
                            {
                                MessageService.ShowMessage(localization.GetString("ThePhotoDoesntExistString"));
                                return;
                            }
                            group = m.sample_team;
                            dt = m.Date;
                            sampleId = m.Sample_No;
                            break;
                    }
                    // Team 0 is treated as missing, and a fixed message is shown.
                    if (group == 0)
                    {
                        MessageService.ShowError("未找到样品号为" + selectCardsample_id + "的小组信息，无法加载照片");
                        return;
                    }
                    // The photo folder is {workspace}\7Images\{team}group\{yyyyMMdd}, and it must
                    // already exist.
                    var imagesPathString = StringManagerDic["workspaceFolder"] + $"\\{StringManagerDic["pictureSting"]}\\{group}group" + "\\" + dt.ToString("yyyyMMdd");
                    if (!Directory.Exists(imagesPathString))
                    {
                        MessageService.ShowError("路径" + imagesPathString + "不存在");
                        return;
                    }
                    // PicturePage is given the date folder, and Key names the sample whose photos
                    // it shows.
                    PicturePage picturePage = new PicturePage(imagesPathString) { Key = sampleId };
                    // Topmost keeps the photo window above the map and the inspection window.
                    picturePage.Topmost = true;
                    //只有加载图片成功才会弹出
                    if (picturePage.init())
                    {
                        picturePage.ShowDialog();
                    }
                }
                catch (Exception error)
                {
                    logger.Error(error);
                }
            });
        }

        /// <summary>
        /// 导出表格
        /// </summary>
        public DelegateCommand exportCommand
        {
            get => new DelegateCommand(async () =>
            {
                try
                {
                    // Only the checklist of the current level is exported.
                    if (NowCheckType == CheckType.Check2)
                    {
                        // Only a null table is refused; an empty table is still passed to the
                        // exporter.
                        if (Check2LndoorgcTable == null)
                        {
                            MessageService.ShowError(localization.GetString("NoDataString"));
                            return;
                        }
                        WaitHelper.StartWaiting();
                        // The level 2 file is
                        // {workspace}\8QualityCheck\Inspection_L2\In_Insp\In_Insp_{yyyyMMdd}.xls,
                        // named after today's date.
                        await ExportExcelAsync(StringManagerDic["workspaceFolder"] + "\\" + StringManagerDic["CheckPathString"] + "\\" + StringManagerDic["Check2String"] + "\\" + StringManagerDic["LndoorgcheckSting"] + "\\" + StringManagerDic["LndoorgcSting"] + "_" + DateTime.Now.ToString("yyyyMMdd") + ".xls", new DataTable[] { Check2LndoorgcTable.ToDataTable<Check2_lndoorgc>() });
                    }
                    else
                    {
                        if (Check3LndoorgcTable == null)
                        {
                            MessageService.ShowError(localization.GetString("NoDataString"));
                            return;
                        }
                        WaitHelper.StartWaiting();
                        // The level 3 file goes under Inspection_L3 and is named
                        // In_Insp{yyyyMMdd}.xls, with no underscore before the date.
                        await ExportExcelAsync(StringManagerDic["workspaceFolder"] + "\\" + StringManagerDic["CheckPathString"] + "\\" + StringManagerDic["Check3String"] + "\\" + StringManagerDic["LndoorgcheckSting"] + "\\" + StringManagerDic["LndoorgcSting"] + DateTime.Now.ToString("yyyyMMdd") + ".xls", new DataTable[] { Check3LndoorgcTable.ToDataTable<Check3_lndoorgc>() });
                    }
                    WaitHelper.CloseWaiting();
                    MessageService.ShowMessage(StringManagerDic["InfoExportString"]);
                }
                catch (Exception error)
                {
                    // The wait indicator is closed on failure as well, and the fixed failure text
                    // is shown.
                    WaitHelper.CloseWaiting();
                    MessageService.ShowError(StringManagerDic["errorExportString"]);
                    this.logger.Error(error);
                }
            });
        }

        /// <summary>
        /// 保存内检表
        /// </summary>
        public DelegateCommand SaveButtonCommand
        {
            get => new DelegateCommand(() =>
            {

            });
        }
        /// <summary>
        /// 录入按钮
        /// mode=1：三级质量控制检查
        /// mode=0：二级质量控制检查
        /// </summary>
        public DelegateCommand<int> WarehousingButtonCommand
        {
            get => new DelegateCommand<int>(mode =>
            {
                try
                {
                    // An empty checklist for the current level stops before the password dialog
                    // appears.
                    if (NowCheckType == CheckType.Check2 && Check2LndoorgcTable.Count == 0 || NowCheckType == CheckType.Check3 && Check3LndoorgcTable.Count == 0)
                    {
                        MessageService.ShowMessage(localization.GetString("PleaseSelectDataAndGenerateChecklistBeforeEnteringTheDatabaseString"));
                        return;
                    }

                    // mode chooses only the password dialog mode, 1 giving 4 and anything else 2.
                    // Which table is stored follows NowCheckType.
                    ConfirmPasswordDialog.Mode = mode == 1 ? 4 : 2;
                    var dialog = AppHost.Current.PluginProvider.Get<ConfirmPasswordDialog>();
                    if (dialog.ShowDialog() != true)
                    {
                        return;
                    }
                    WaitHelper.StartWaiting();
                    if (NowCheckType == CheckType.Check2)
                    {
                        // The loop runs over a copy, because stored rows are removed from the
                        // bound table inside it. Each row gets a new id, the storage time and the
                        // signing user's name.
                        Check2LndoorgcTable.ToList().ForEach(p =>
                        {
                            p.Storage_time = DateTime.Now;
                            p.id = Guid.NewGuid().ToString();
                            p.signature = dialog.User.UserName;
                            // Add is tried first, and Update is tried only when Add returns false.
                            if (check2Lndoorgc.Add(p) || check2Lndoorgc.Update(p))
                            {
                                // Removing the row from the grid's source is what marks it as
                                // stored.
                                Check2LndoorgcTable.Remove(p);
                            }
                        });
                        // Rows that failed both Add and Update stay in the table, and the storage
                        // is reported as failed.
                        if (Check2LndoorgcTable.Count > 0) throw new InvalidOperationException();
                    }
                    else
                    {
                        Check3LndoorgcTable.ToList().ForEach(p =>
                        {
                            p.Storage_time = DateTime.Now;
                            p.id = Guid.NewGuid().ToString();
                            p.signature = dialog.User.UserName;
                            if (check3Lndoorgc.Add(p) || check3Lndoorgc.Update(p))
                            {
                                Check3LndoorgcTable.Remove(p);
                            }
                        });
                        if (Check3LndoorgcTable.Count > 0) throw new InvalidOperationException();
                    }
                    // Refreshes the card grid so the newly stored samples count as checked.
                    DateSelet();
                    WaitHelper.CloseWaiting();
                    MessageService.ShowMessage(StringManagerDic["InfoIntoDataBaseString"]);
                }
                catch (System.Exception)
                {
                    WaitHelper.CloseWaiting();
                    // The exception itself is not logged; only the storage-failure message is
                    // shown.
                    MessageService.ShowError(StringManagerDic["errorIntoDataBaseString"]);
                }
            });
        }

        /// <summary>
        /// 取消
        /// </summary>
        public DelegateCommand cancelButtonCommand
        {
            // Closing the window raises Closing, so CloseWin still caches the checklist and offers
            // to save edits.
            get => new DelegateCommand(() =>
            {
                ((Window)this.page).Close();
            });
        }

        /// <summary>
        /// 表格点击事件，改变选择条数
        /// </summary>
        public DelegateCommand<GridControl> OnSelctionChanged
        {
            get => new DelegateCommand<GridControl>(grid =>
            {

            });
        }

        /// <summary>
        /// 抽选命令
        /// </summary>
        public DelegateCommand PercentageSelectionCommand
        {
            get => new DelegateCommand(() =>
            {
                try
                {
                    int percentage = 0;
                    // Nothing happens unless the percentage parses as an integer and both dates
                    // are set.
                    if (int.TryParse(page.PercentageSelectionTextBox.Text, out percentage))
                    {
                        if (page.beginDate.SelectedDate.HasValue)
                        {
                            if (page.endDate.SelectedDate.HasValue)
                            {
                                // The existing selection is cleared so that only the drawn sample
                                // stays selected.
                                page.CardGridControl.SelectedItem = null;
                                page.CardGridControl.SelectedItems.Clear();
                                DateTime? beginDateSelectedDate = page.beginDate.SelectedDate;
                                // The end bound is midnight after the chosen end day, used as an
                                // exclusive limit.
                                DateTime? endDateSelectedDate = page.endDate.SelectedDate?.Date.AddDays(1);
                                switch (NowCardType)
                                {
                                    case CardType.cardRegionGeoWaSed:
                                        var c1 = page.CardGridControl.ItemsSource as IEnumerable<CardRegionGeoWaSed>;
                                        // The range includes the begin date and the whole end
                                        // day.
                                        var data1 = c1.Where(p => DateTime.Compare(p.Samdete, (DateTime)beginDateSelectedDate) >= 0 &&
                                            DateTime.Compare(p.Samdete, (DateTime)endDateSelectedDate) < 0).ToList();
                                        // The number to select is floor(count × percentage / 100).
                                        // For example, 57 cards at 5% gives floor(2.85) = 2, and
                                        // 19 cards at 5% gives 0.
                                        var toselected1 = (int)Math.Floor(data1.Count * percentage / 100d);
                                        // RDNumber draws distinct indices from 0 to
                                        // VisibleRowCount − 1, capped at that range size.
                                        var rdNumbers1 = RDNumber(0, page.CardGridControl.VisibleRowCount - 1, toselected1);
                                        // Cards are picked by their position in the date-filtered
                                        // list; a drawn index at or beyond its count picks
                                        // nothing.
                                        for (int i = 0; i < data1.Count; i++)
                                        {
                                            if (rdNumbers1.Contains(i))
                                            {
                                                page.CardGridControl.SelectedItems.Add(data1[i]);
                                            }
                                        }
                                        break;
                                    case CardType.cardGeochesoilmeas:
                                        var c2 = page.CardGridControl.ItemsSource as IEnumerable<CardGeochesoilmeas>;
                                        var data2 = c2.Where(p => DateTime.Compare(p.Samdete, (DateTime)beginDateSelectedDate) >= 0 &&
                                            DateTime.Compare(p.Samdete, (DateTime)endDateSelectedDate) < 0).ToList();
                                        // The same selection rule applies to each card type in
                                        // turn.
                                        var toselected2 = (int)Math.Floor(data2.Count * percentage / 100d);
                                        var rdNumbers2 = RDNumber(0, page.CardGridControl.VisibleRowCount - 1, toselected2);
                                        for (int i = 0; i < data2.Count; i++)
                                        {
                                            if (rdNumbers2.Contains(i))
                                            {
                                                page.CardGridControl.SelectedItems.Add(data2[i]);
                                            }
                                        }
                                        break;
                                    case CardType.cardGeocherockmeas:
                                        var c3 = page.CardGridControl.ItemsSource as IEnumerable<CardGeocherockmeas>;
                                        var data3 = c3.Where(p => DateTime.Compare(p.Samdete, (DateTime)beginDateSelectedDate) >= 0 &&
                                            DateTime.Compare(p.Samdete, (DateTime)endDateSelectedDate) < 0).ToList();
                                        var toselected3 = (int)Math.Floor(data3.Count * percentage / 100d);
                                        var rdNumbers3 = RDNumber(0, page.CardGridControl.VisibleRowCount - 1, toselected3);
                                        for (int i = 0; i < data3.Count; i++)
                                        {
                                            if (rdNumbers3.Contains(i))
                                            {
                                                page.CardGridControl.SelectedItems.Add(data3[i]);
                                            }
                                        }
                                        break;
                                    case CardType.cardGeocheHMCmeas:
                                        var c4 = page.CardGridControl.ItemsSource as IEnumerable<CardGeocheHMCmeas>;
                                        var data4 = c4.Where(p => DateTime.Compare(p.Samdete, (DateTime)beginDateSelectedDate) >= 0 &&
                                            DateTime.Compare(p.Samdete, (DateTime)endDateSelectedDate) < 0).ToList();
                                        var toselected4 = (int)Math.Floor(data4.Count * percentage / 100d);
                                        var rdNumbers4 = RDNumber(0, page.CardGridControl.VisibleRowCount - 1, toselected4);
                                        for (int i = 0; i < data4.Count; i++)
                                        {
                                            if (rdNumbers4.Contains(i))
                                            {
                                                page.CardGridControl.SelectedItems.Add(data4[i]);
                                            }
                                        }
                                        break;
                                    case CardType.cardRegionGeoWaSed_New:
                                        var c5 = page.CardGridControl.ItemsSource as IEnumerable<CardRegionGeoWaSedNew>;
                                        // GSAS cards filter on Date instead of Samdete; otherwise
                                        // the rule is the same.
                                        var data5 = c5.Where(p => DateTime.Compare(p.Date, (DateTime)beginDateSelectedDate) >= 0 &&
                                            DateTime.Compare(p.Date, (DateTime)endDateSelectedDate) < 0).ToList();
                                        var toselected5 = (int)Math.Floor(data5.Count * percentage / 100d);
                                        var rdNumbers5 = RDNumber(0, page.CardGridControl.VisibleRowCount - 1, toselected5);
                                        for (int i = 0; i < data5.Count; i++)
                                        {
                                            if (rdNumbers5.Contains(i))
                                            {
                                                page.CardGridControl.SelectedItems.Add(data5[i]);
                                            }
                                        }
                                        break;
                                }
                            }
                        }
                    }
                }
                catch (Exception error)
                {
                    logger.Error(error);
                }
            });
        }

        /// <summary>
        /// 在地图上显示选中样品
        /// </summary>
        public DelegateCommand DisplayCommand
        {
            get => new DelegateCommand(() =>
            {
                // With no selected cards the map is left unchanged.
                if (page.CardGridControl.SelectedItems == null || page.CardGridControl.SelectedItems.Count == 0)
                {
                    return;
                }
                // Rebuilt on each call from the selected cards: Ordinate becomes latitude and
                // Abscissa longitude, or Latitude and Longitude for GSAS cards.
                gpxModels = new List<GpxModel>();
                switch (NowCardType)
                {
                    case CardType.cardRegionGeoWaSed:
                        page.CardGridControl.SelectedItems.Cast<CardRegionGeoWaSed>().ToList().ForEach(p =>
                        {

                            gpxModels.Add(new GpxModel()
                            {
                                SampleId = p.Sample_id,
                                Lat = p.Ordinate,
                                Lon = p.Abscissa
                            });
                        });
                        break;
                    case CardType.cardGeochesoilmeas:
                        page.CardGridControl.SelectedItems.Cast<CardGeochesoilmeas>().ToList().ForEach(p =>
                        {

                            gpxModels.Add(new GpxModel()
                            {
                                SampleId = p.Sample_id,
                                Lat = p.Ordinate,
                                Lon = p.Abscissa
                            });
                        });
                        break;
                    case CardType.cardGeocherockmeas:
                        page.CardGridControl.SelectedItems.Cast<CardGeocherockmeas>().ToList().ForEach(p =>
                        {

                            gpxModels.Add(new GpxModel()
                            {
                                SampleId = p.Sample_id,
                                Lat = p.Ordinate,
                                Lon = p.Abscissa
                            });
                        });
                        break;
                    case CardType.cardGeocheHMCmeas:
                        page.CardGridControl.SelectedItems.Cast<CardGeocheHMCmeas>().ToList().ForEach(p =>
                        {

                            gpxModels.Add(new GpxModel()
                            {
                                SampleId = p.Sample_id,
                                Lat = p.Ordinate,
                                Lon = p.Abscissa
                            });
                        });
                        break;
                    case CardType.cardRegionGeoWaSed_New:
                        page.CardGridControl.SelectedItems.Cast<CardRegionGeoWaSedNew>().ToList().ForEach(p =>
                        {

                            gpxModels.Add(new GpxModel()
                            {
                                SampleId = p.Sample_No,
                                Lat = p.Latitude,
                                Lon = p.Longitude
                            });
                        });
                        break;
                }

                // Removes the previous sample point layer before the new one is built.
                DeleteLayers();

                AxMapControl mapControl = AppHost.Current.PluginProvider.Get<MapControlPage>().MapControl;
                // WKID 4326 is the WGS 84 geographic coordinate system, the frame the latitude and
                // longitude values are read in.
                ISpatialReference spatialReference = CoorTransformUtility.GetSpatialReferenceByWkid(4326);

                IFeatureLayer featureLayer = null;
                // The layer name follows the level combo: index 0 gives the level 2 name, anything
                // else the level 3 name.
                string typeName = page.QualityInspectionLevelComboBox.SelectedIndex == 0 ? "indoor inspection2" : "indoor inspection3";
                // When no layer is returned, the old layers are already gone and the map is left
                // without sample points.
                featureLayer = DocumentUtility.CreateShpByList(gpxModels, typeName, spatialReference, esriGeometryType.esriGeometryPoint, false);
                if (featureLayer != null)
                {
                    pointsLayers?.Clear();
                    pointsLayers = new List<IFeatureLayer>();
                    pointsLayers.Add(featureLayer);
                    mapControl.AddLayer(featureLayer);
                    // Zooms to the new layer's extent and redraws all drawing phases.
                    mapControl.ActiveView.Extent = (featureLayer as IGeoDataset).Extent;
                    mapControl.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewAll, null, null);
                }
            });
        }
        /// <summary>
        /// 删除地图上的样品点图层
        /// </summary>
        public void DeleteLayers()
        {
            // Used by DisplayCommand and CloseWin. It removes only the sample point layers, not
            // the track layers.
            AxMapControl mapControl = AppHost.Current.PluginProvider.Get<MapControlPage>().MapControl;
            foreach (var item in pointsLayers)
            {
                try
                {
                    // A layer whose deletion throws is skipped, so the remaining layers are still
                    // removed.
                    mapControl.Map.DeleteLayer(item);
                }
                catch
                {
                    continue;
                }
            }
            // Replaced with a fresh list, so later additions start from empty.
            pointsLayers?.Clear();
            pointsLayers = new List<IFeatureLayer>();
        }
        #endregion
        #region 自定义函数
        /// <summary>
        /// 页面关闭事件
        /// </summary>
        private async void CloseWin(object sender, System.ComponentModel.CancelEventArgs e)

        {
            // The serializer is shared by both writes, and writeJson sets its options before each
            // one.
            JsonSerializer serializer = new JsonSerializer();
            try
            {
                // Only the current level's checklist is cached, under the same names init reads. A
                // null table is written as JSON null, which init later reads back as null.
                if (NowCheckType == CheckType.Check2)
                {
                    writeJson<ObservableCollection<Check2_lndoorgc>>(AppDomain.CurrentDomain.BaseDirectory + "\\" + nameof(Check2LndoorgcTable), serializer, Check2LndoorgcTable);
                }
                else
                {
                    writeJson<ObservableCollection<Check3_lndoorgc>>(AppDomain.CurrentDomain.BaseDirectory + "\\" + nameof(Check3LndoorgcTable), serializer, Check3LndoorgcTable);
                }
                // Cached so init can restore the end date next time.
                writeJson<DateTime?>(AppDomain.CurrentDomain.BaseDirectory + "\\endDate", serializer, page.endDate.SelectedDate);
            }
            catch (Exception)
            {
            }
            // Pending card edits are offered for saving first, then the sample point layers are
            // cleared. The track layers are removed by the handlers the track command attached.
            await CheckEditHistory();
            DeleteLayers();
        }
        /// <summary>
        /// 读取指定文件(一般为Json类型)
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="file"></param>
        /// <returns></returns>
        private T readJson<T>(string file)
        {
            // A missing file and any read or parse error both yield default(T), which is null for
            // the collections and for DateTime?.
            try
            {
                if (File.Exists(file))
                {
                    // The whole file is read into memory and deserialized in one call.
                    return JsonConvert.DeserializeObject<T>(File.ReadAllText(file));
                }
            }
            catch (Exception)
            {
            }
            return default(T);
        }

        /// <summary>
        /// 将指定类型写入到指定文件
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="file"></param>
        /// <param name="serializer"></param>
        /// <param name="Data"></param>
        /// <returns></returns>
        private bool writeJson<T>(string file, JsonSerializer serializer, T Data)
        {
            try
            {
                // Null members are left out of the written JSON. MissingMemberHandling only
                // affects reading.
                serializer.MissingMemberHandling = MissingMemberHandling.Ignore;
                serializer.NullValueHandling = NullValueHandling.Ignore;
                // Passing false overwrites any existing file, and the content is UTF-8. Any
                // failure returns false instead of throwing.
                using (StreamWriter sw = new StreamWriter(file, false, Encoding.UTF8, 5030))
                {
                    using (JsonWriter jw = new JsonTextWriter(sw))
                    {
                        serializer.Serialize(jw, Data);
                    }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// 数据导出
        /// </summary>
        /// <param name="file">文件路径</param>
        /// <param name="data">数据</param>
        /// <returns></returns>
        private async Task<bool> ExportExcelAsync(string file, DataTable[] data)
        {
            // The table writer comes from the plugin provider and uses the .xls template.
            var doc = AppHost.Current.PluginProvider.Get<IDocumentBuilder<IEnumerable<DataTable>>>();
            if (file != null)
            {
                var result = await doc.FillData(data.ToList()).SetTemplate(".xls").Build().WriteAsync(file);
                // The written file is opened whatever WriteAsync returned.
                FileUtility.LaunchFile(file);
                return result;
            }
            return false;
        }
        /// <summary>
        /// 数据筛选
        /// </summary>
        private void DateSelet()
        {
            // Central refresh for the card grid and its statistics. If either date is unset it
            // does nothing at all.
            if (page.beginDate.SelectedDate.HasValue)
            {
                if (page.endDate.SelectedDate.HasValue)
                {
                    // The selection is cleared before the grid source is replaced.
                    page.CardGridControl.SelectedItem = null;
                    page.CardGridControl.SelectedItems.Clear();
                    DateTime? beginDateSelectedDate = page.beginDate.SelectedDate;
                    // Adding one day to the end date and using it as an exclusive bound includes
                    // cards from any time on the end day.
                    DateTime? endDateSelectedDate = page.endDate.SelectedDate?.Date.AddDays(1);
                    // Sample ids already stored in the current level's checklist table decide
                    // whether a card counts as checked.
                    var checkedsampleIdList = page.QualityInspectionLevelComboBox.SelectedIndex == 0 //二级质量检查
                    ? check2Lndoorgc.GetAll().Select(p => p.sample_id).ToList() : check3Lndoorgc.GetAll().Select(p => p.sample_id).ToList();
                    try
                    {
                        switch (NowCardType)
                        {
                            case CardType.cardRegionGeoWaSed:
                                // Queries the cards in the date range. The checked count and the
                                // percentage cover all of them, before the status filter applies.
                                var c1 = cardRegionGeoWaSed.Get(p => DateTime.Compare(p.Samdete, (DateTime)beginDateSelectedDate) >= 0 && DateTime.Compare(p.Samdete, (DateTime)endDateSelectedDate) < 0);
                                int checkedsampleCount1 = c1.Count(p => checkedsampleIdList.Contains(p.Sample_id));
                                page.QuantityCheckedTextBlock.Text = $"{checkedsampleCount1}";
                                var d1 = c1.ToObservableCollection();
                                // A status of 0, or any value other than 1 or 2, keeps every card
                                // in range.
                                switch (StatusSelectedIndex)
                                {
                                    case 1:
                                        d1 = c1.Where(p => !checkedsampleIdList.Contains(p.Sample_id)).ToObservableCollection(); //未质检
                                        break;
                                    case 2:
                                        d1 = c1.Where(p => checkedsampleIdList.Contains(p.Sample_id)).ToObservableCollection(); //已质检
                                        break;
                                }
                                // The grid and the total count show the filtered list.
                                page.CardGridControl.ItemsSource = d1;
                                page.SumNumText.Text = d1.Count.ToString();
                                // Integer arithmetic rounds down: 7 checked of 30 gives 700 / 30 =
                                // 23%. With no cards in range the division throws, and the catch
                                // shows 0% after the grid has already been set to the empty list.
                                page.ProportionCheckedTextBlock.Text = $"{checkedsampleCount1 * 100 / c1.Count}%";
                                break;
                            case CardType.cardGeochesoilmeas:
                                var c2 = cardGeochesoilmeas.Get(p => DateTime.Compare(p.Samdete, (DateTime)beginDateSelectedDate) >= 0 && DateTime.Compare(p.Samdete, (DateTime)endDateSelectedDate) < 0);
                                int checkedsampleCount2 = c2.Count(p => checkedsampleIdList.Contains(p.Sample_id));
                                page.QuantityCheckedTextBlock.Text = $"{checkedsampleCount2}";
                                var d2 = c2.ToObservableCollection();
                                switch (StatusSelectedIndex)
                                {
                                    case 1:
                                        d2 = c2.Where(p => !checkedsampleIdList.Contains(p.Sample_id)).ToObservableCollection(); //未质检
                                        break;
                                    case 2:
                                        d2 = c2.Where(p => checkedsampleIdList.Contains(p.Sample_id)).ToObservableCollection(); //已质检
                                        break;
                                }
                                page.CardGridControl.ItemsSource = d2;
                                page.SumNumText.Text = d2.Count.ToString();
                                page.ProportionCheckedTextBlock.Text = $"{checkedsampleCount2 * 100 / c2.Count}%";
                                break;
                            case CardType.cardGeocherockmeas:
                                var c3 = cardGeocherockmeas.Get(p => DateTime.Compare(p.Samdete, (DateTime)beginDateSelectedDate) >= 0 && DateTime.Compare(p.Samdete, (DateTime)endDateSelectedDate) < 0);
                                int checkedsampleCount3 = c3.Count(p => checkedsampleIdList.Contains(p.Sample_id));
                                page.QuantityCheckedTextBlock.Text = $"{checkedsampleCount3}";
                                var d3 = c3.ToObservableCollection();
                                switch (StatusSelectedIndex)
                                {
                                    case 1:
                                        d3 = c3.Where(p => !checkedsampleIdList.Contains(p.Sample_id)).ToObservableCollection(); //未质检
                                        break;
                                    case 2:
                                        d3 = c3.Where(p => checkedsampleIdList.Contains(p.Sample_id)).ToObservableCollection(); //已质检
                                        break;
                                }
                                page.CardGridControl.ItemsSource = d3;
                                page.SumNumText.Text = d3.Count.ToString();
                                page.ProportionCheckedTextBlock.Text = $"{checkedsampleCount3 * 100 / c3.Count}%";
                                break;
                            case CardType.cardGeocheHMCmeas:
                                var c4 = cardGeocheHMCmeas.Get(p => DateTime.Compare(p.Samdete, (DateTime)beginDateSelectedDate) >= 0 && DateTime.Compare(p.Samdete, (DateTime)endDateSelectedDate) < 0);
                                int checkedsampleCount4 = c4.Count(p => checkedsampleIdList.Contains(p.Sample_id));
                                page.QuantityCheckedTextBlock.Text = $"{checkedsampleCount4}";
                                var d4 = c4.ToObservableCollection();
                                switch (StatusSelectedIndex)
                                {
                                    case 1:
                                        d4 = c4.Where(p => !checkedsampleIdList.Contains(p.Sample_id)).ToObservableCollection(); //未质检
                                        break;
                                    case 2:
                                        d4 = c4.Where(p => checkedsampleIdList.Contains(p.Sample_id)).ToObservableCollection(); //已质检
                                        break;
                                }
                                page.CardGridControl.ItemsSource = d4;
                                page.SumNumText.Text = d4.Count.ToString();
                                page.ProportionCheckedTextBlock.Text = $"{checkedsampleCount4 * 100 / c4.Count}%";
                                break;

                            case CardType.cardRegionGeoWaSed_New:
                                var c5 = cardRegionGeoWaSed_New.Get(p => DateTime.Compare(p.Date, (DateTime)beginDateSelectedDate) >= 0 && DateTime.Compare(p.Date, (DateTime)endDateSelectedDate) < 0);
                                // GSAS cards match checklist ids on Sample_No and filter on Date.
                                int checkedsampleCount5 = c5.Count(p => checkedsampleIdList.Contains(p.Sample_No));
                                page.QuantityCheckedTextBlock.Text = $"{checkedsampleCount5}";
                                var d5 = c5.ToObservableCollection();
                                switch (StatusSelectedIndex)
                                {
                                    case 1:
                                        d5 = c5.Where(p => !checkedsampleIdList.Contains(p.Sample_No)).ToObservableCollection(); //未质检
                                        break;
                                    case 2:
                                        d5 = c5.Where(p => checkedsampleIdList.Contains(p.Sample_No)).ToObservableCollection(); //已质检
                                        break;
                                }
                                page.CardGridControl.ItemsSource = d5;
                                page.SumNumText.Text = d5.Count.ToString();
                                page.ProportionCheckedTextBlock.Text = $"{checkedsampleCount5 * 100 / c5.Count}%";
                                break;
                        }
                    }
                    catch (DivideByZeroException)
                    {
                        // Only division by zero is handled here; any other error leaves the
                        // method.
                        page.ProportionCheckedTextBlock.Text = "0%";
                    }
                }
            }
        }
        /// <summary>
        /// 获取路径下的子目录或文件名
        /// </summary>
        /// <param name="path"></param>
        /// <param name="isfile"></param>
        /// <returns></returns>
        public string[] GetDirectoriesOrFile(string path, bool isfile = false)
        {
            // Returns file or folder names with the given path removed. The path must end with a
            // separator to give bare names: for {folder}\ and {folder}\a.gpx the result is a.gpx.
            string[] dirpathList;
            if (isfile)
            {
                dirpathList = Directory.GetFiles(path);
            }
            else
            {
                dirpathList = Directory.GetDirectories(path);
            }
            for (int i = 0; i < dirpathList.Length; i++)
            {
                // Replace removes every occurrence of the path text, not only the leading one.
                dirpathList[i] = dirpathList[i].Replace(path, "");
            }
            return dirpathList;
        }
        /// <summary>
        /// Returns true only when the file or folder already exists. When it is missing and
        /// isCreate is set, it is created but false is still returned, and any creation error also
        /// returns false.
        /// </summary>
        public bool IsExistDirectoriesOrFile(string path, bool isfile = false, bool isCreate = true)
        {
            if (isfile)
            {
                if (!System.IO.File.Exists(path))
                {

                    try
                    {
                        if (isCreate)
                        {
                            // The created file's handle is disposed at once, leaving an empty
                            // file.
                            System.IO.File.Create(path).Dispose();
                        }
                        return false;
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                }
                return true;
            }

            if (!System.IO.Directory.Exists(path))
            {

                try
                {
                    if (isCreate)
                    {
                        Directory.CreateDirectory(path);
                    }
                    // The folder is created when requested, and false is still returned.
                    return false;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 抽选方法
        /// </summary>
        /// <param name="beginIndex"></param>
        /// <param name="endIndex"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public List<int> RDNumber(int beginIndex, int endIndex, int count)
        {
            // Returns distinct indices within beginIndex..endIndex inclusive, in the order they
            // were drawn.
            List<int> list = new List<int>();
            // count is clamped to the size of the range so the loop can end. A range of 0..9 with
            // count 15 gives 10 picks, and an endIndex of −1 for an empty grid gives 0.
            count = Math.Max(0, Math.Min(count, endIndex - beginIndex + 1));

            // Seed 1 means the same range and count always return the same indices in the same
            // order.
            Random rd = new Random(1);
            while (list.Count != count)
            {
                // The upper bound of Next is exclusive, hence endIndex + 1.
                int index = rd.Next(beginIndex, endIndex + 1);
                // Repeated draws are discarded until count distinct indices are collected.
                if (!list.Contains(index))
                {
                    list.Add(index);
                }
            }
            return list;
        }
        /// <summary>
        /// 加载航迹数据
        /// </summary>
        /// <param name="tracksPathString">矢量航迹图层</param>
        /// <returns></returns>
        private bool Loadtracks(string tracksPathString)
        {
            // The path is checked as a file with creation off. A folder path, when no .gpx
            // matched, fails here.
            if (IsExistDirectoriesOrFile(tracksPathString, true, false))
            {
                List<GpxModel> ListGpxModel = null;
                try
                {
                    // The route output is not used.
                    ListGpxModel = DocumentUtility.GpxToList(tracksPathString, out var route);
                }
                catch (FormatException)
                {
                    MessageService.ShowError(localization.GetString("TrackFileFormatErrorString"));
                    return false;
                }
                // An empty track returns false without a message, so no layers are added.
                if (ListGpxModel?.Count == 0)
                {
                    return false;

                }
                // IfSample splits the parsed points. Sample points become a labelled marker layer;
                // the rest build both a track line layer and a track point layer.
                List<GpxModel> onlyPoints = ListGpxModel.FindAll(p => p.IfSample == true);
                List<GpxModel> linsAndTrackPoint = ListGpxModel.FindAll(p => p.IfSample == false);
                ISpatialReference spatialReference = CoorTransformUtility.GetSpatialReferenceByWkid(4326);
                // The sample point layer is created first, then given its marker symbol and
                // labels.
                IFeatureLayer onlyPointsFault = DocumentUtility.CreateShpByList(onlyPoints, "Sample", spatialReference, esriGeometryType.esriGeometryPoint, true);

                // Sample markers get a fixed color, size and glyph index.
                IFeatureLayer sampleLayer = setSymbol(onlyPointsFault, new CharacterMarkerSymbolClass()
                {
                    Color = new RgbColorClass() { Red = 255, Green = 97, Blue = 0 },
                    Size = 18,
                    CharacterIndex = 35
                }) as IFeatureLayer;
                // Layers are collected in MapLayers in the order line, track points, samples, and
                // the caller adds them to the map in that order.
                MapLayers.Add(DocumentUtility.CreateShpByList(linsAndTrackPoint, "TrackLine", spatialReference, esriGeometryType.esriGeometryPolyline, true));
                MapLayers.Add(DocumentUtility.CreateShpByList(linsAndTrackPoint, "TackPoint", spatialReference, esriGeometryType.esriGeometryPoint, true));//显示追踪点
                MapLayers.Add(sampleLayer);
                // Labels each sample point with its Sid field in 8-point red text.
                LabelLayer(sampleLayer, new TextElementClass()
                {
                    Symbol = new TextSymbolClass() { Size = 8, Color = new RgbColorClass() { Red = 255 } },
                    FontName = "宋体",
                });
                return true;

            }
            // Reached when the path is not an existing file; false tells the caller to add no
            // layers.
            MessageService.ShowError(StringManagerDic["erroTracksPathString"]);
            return false;
        }
        /// <summary>
        /// 将图层加上符号
        /// </summary>
        /// <param name="feature"></param>
        /// <param name="symbol"></param>
        /// <returns></returns>
        private ILayer setSymbol(ILayer feature, ISymbol symbol)
        {
            // The layer must implement IGeoFeatureLayer. Its renderer is replaced by a
            // single-symbol renderer, so every feature draws with the given symbol.
            IGeoFeatureLayer geo = feature as IGeoFeatureLayer;
            ISimpleRenderer renderer = new SimpleRendererClass();
            renderer.Symbol = symbol;
            // The layer is returned for chaining, and the caller casts it back to IFeatureLayer.
            geo.Renderer = renderer as IFeatureRenderer;
            return geo;
        }
        /// <summary>
        /// 给点加标注
        /// </summary>
        /// <param name="pFeaturelayer"></param>
        /// <param name="text"></param>
        public void LabelLayer(IFeatureLayer pFeaturelayer, ITextElement text)
        {
            // A null layer is ignored.
            if (pFeaturelayer == null)
                return;
            IGeoFeatureLayer geoFeatureLayer = (IGeoFeatureLayer)pFeaturelayer;
            //设置标注类
            IAnnotateLayerPropertiesCollection annotationPropertiesCollection = geoFeatureLayer.AnnotationProperties;
            //清楚标注属性，重新设置标注属性
            annotationPropertiesCollection.Clear();
            IBasicOverposterLayerProperties4 basicOverposterLayerProperties = new BasicOverposterLayerProperties();
            // The overposter feature type follows the layer's geometry. Any other geometry type
            // keeps the default.
            switch (pFeaturelayer.FeatureClass.ShapeType)
            {
                case ESRI.ArcGIS.Geometry.esriGeometryType.esriGeometryPolygon:
                    basicOverposterLayerProperties.FeatureType = esriBasicOverposterFeatureType.esriOverposterPolygon;
                    break;
                case ESRI.ArcGIS.Geometry.esriGeometryType.esriGeometryPoint:
                    basicOverposterLayerProperties.FeatureType = esriBasicOverposterFeatureType.esriOverposterPoint;
                    break;
                case ESRI.ArcGIS.Geometry.esriGeometryType.esriGeometryPolyline:
                    basicOverposterLayerProperties.FeatureType = esriBasicOverposterFeatureType.esriOverposterPolyline;
                    break;
            }
            // Labels are placed around each point.
            basicOverposterLayerProperties.PointPlacementMethod = esriOverposterPointPlacementMethod.esriAroundPoint;
            ILabelEngineLayerProperties layerEngineLayerProperties = new LabelEngineLayerProperties();
            // The label text is the Sid field, so the layer must carry a field with that name.
            layerEngineLayerProperties.Expression = "[Sid]";
            // The text scales with the map.
            text.ScaleText = true;
            layerEngineLayerProperties.Symbol = text.Symbol;
            layerEngineLayerProperties.BasicOverposterLayerProperties = (IBasicOverposterLayerProperties)basicOverposterLayerProperties;
            // The label properties are added to the layer's collection, which was cleared above.
            annotationPropertiesCollection.Add(layerEngineLayerProperties as IAnnotateLayerProperties);
            //开启图层标注显示
            geoFeatureLayer.DisplayAnnotation = true;
        }
        #endregion
    }
}

/*
 * Loads field and quality-check records from one of several injected services and filters them by
 * date range, investigator and sample number. The results are shown in a grid through QueryData.
 * QueryCommand fills QueryData and the row-to-entity map datarowObjectDic, and later steps depend
 * on both. Cell edits are collected in editHistory, and SaveCardEditInfo writes them back through
 * the entity's own IService and an edit-record log. OutputAsync exports the selected rows, writing
 * an .xlsx file first and then, when enabled, Word or PDF documents from .docx templates chosen by
 * query type and UI language. Editing is possible only for the card tables (QueryTypeIndex 0)
 * after ChangeEditModeCommand accepts a user, and AllowOutput is kept opposite to AllowEditing so
 * export is off while cells can be edited.
 */
using DevExpress.Mvvm;
using DevExpress.Spreadsheet;
using WelleNo.Controls;
using WelleNo.Document;
using WelleNo.Document.Abstractions;
using WelleNo.Document.Utility;
using WelleNo.Plugin;
using WelleNo.Plugin.Aspect.Attributes;
using WelleNo.Plugin.Extension;
using WelleNo.GaltaTec.Lib.Api;
using WelleNo.GaltaTec.Lib.DbModels;
using WelleNo.GaltaTec.Lib.Extensions;
using WelleNo.GaltaTec.Lib.Utility;
using WelleNo.GaltaTec.Lib.Views;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace WelleNo.GaltaTec.Lib.ViewModels
{
    /// <summary>
    /// 数据查询viewmodel
    /// </summary>
    [RaisePropertyChanged]
    public class DataQueryOldViewModel : ViewModelBase
    {
        /// <summary>
        /// 野外质量控制表导出类型
        /// </summary>
        private int queryTypeIndex = 0;

        /// <summary>
        /// Selects which record type QueryCommand loads and OutputAsync turns into documents: 0 is
        /// the card tables, with QueryTableIndex picking which one, and 1 to 9 each map to a single
        /// check or record service. Setting it also updates the two enable flags below.
        /// </summary>
        public int QueryTypeIndex
        {
            get => queryTypeIndex;
            set
            {
                queryTypeIndex = value;
                //进行表格检查时 
                //卡片索引只有0有效
                IsTableTypeEnabled = queryTypeIndex == 0;
                //样品采集进行设计质量检查时
                //无样品编号
                IsSampleIdTextEditEnabled = queryTypeIndex != 8;
            }
        }

        /// <summary>
        /// 表格查询类型索引
        /// </summary>
        public virtual int QueryTableIndex { get; set; } = 0;

        /// <summary>
        /// When true, QueryCommand skips the date, investigator and sample filters and returns
        /// every record of the chosen type, still sorted by its date.
        /// </summary>
        public virtual bool IsFullTableQuery { get; set; } = false;

        /// <summary>
        /// Free-text filter that QueryCommand matches against a per-type person field (Sampler,
        /// selftester, Selftester, check_sampler, sampreceiver, Recorder or Examiner) by substring
        /// in either direction.
        /// </summary>
        public virtual string Investigator { get; set; }

        /// <summary>
        /// Matched against the record's sample number in the same two-way substring way. It is not
        /// applied for QueryTypeIndex 8, whose query has no sample filter.
        /// </summary>
        public virtual string SampleId { get; set; }

        /// <summary>
        /// Defaults to today at 00:00:00.000. Formatting with literal zero time fields and parsing
        /// back with the invariant culture drops the time of day.
        /// </summary>
        private DateTime startTime = DateTime.Parse(DateTime.Now.ToString("yyyy/MM/dd 00:00:00.000", CultureInfo.InvariantCulture),
            CultureInfo.InvariantCulture);
        /// <summary>
        /// A value later than EndTime is replaced by EndTime as it stands, keeping its 23:59:59.999
        /// time. Any other value is cut back to midnight, so 14:30 on a day becomes 00:00:00.000 of
        /// that day. QueryCommand treats both bounds as inclusive.
        /// </summary>
        public virtual DateTime StartTime
        {
            get => startTime;
            set
            {
                if (value > EndTime)
                { value = EndTime; }
                else
                { value = DateTime.Parse(value.ToString("yyyy/MM/dd 00:00:00.000", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture); }
                startTime = value;
            }
        }

        /// <summary>
        /// Defaults to the last millisecond of today, so a range that starts and ends today covers
        /// the whole day.
        /// </summary>
        private DateTime endTime = DateTime.Parse(DateTime.Now.ToString("yyyy/MM/dd 23:59:59.999", CultureInfo.InvariantCulture),
            CultureInfo.InvariantCulture);
        /// <summary>
        /// A value earlier than StartTime is replaced by StartTime, which is a midnight. Any other
        /// value is pushed to 23:59:59.999 of its own day, so choosing the same day for both bounds
        /// spans that full day.
        /// </summary>
        public virtual DateTime EndTime { get => endTime;
            set
            {
                if (value < StartTime)
                { value = StartTime; }
                else
                { value = DateTime.Parse(value.ToString("yyyy/MM/dd 23:59:59.999", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture); }
                endTime = value;
            }
        }

        /// <summary>
        /// 数据
        /// </summary>
        private DataTable queryData;
        /// <summary>
        /// Copies a non-null table into a new one with a leading string "Id" column holding the
        /// 1-based row number, followed by the source columns with their types and values in order.
        /// For example, three rows get Ids "1", "2" and "3". Because the rows are new objects,
        /// callers must read QueryData.Rows after setting it, as QueryCommand does when it builds
        /// datarowObjectDic.
        /// </summary>
        public virtual DataTable QueryData { get => queryData; set 
            {
                if (value != null)
                {
                    DataTable tempData = new DataTable();
                    tempData.Columns.Add("Id", typeof(string));
                    foreach (DataColumn item in value.Columns)
                    {
                        tempData.Columns.Add(item.ColumnName, item.DataType);
                    }
                    for (int i = 0; i < value.Rows.Count; i++)
                    {
                        DataRow tempRow = tempData.NewRow();
                        tempRow[0] = (i + 1).ToString(CultureInfo.InvariantCulture);
                        for (int j = 0; j < value.Columns.Count; j++)
                        {
                            // j + 1 shifts every source value one place right, past the Id column.
                            tempRow[j + 1] = value.Rows[i][j];
                        }
                        tempData.Rows.Add(tempRow);
                    }
                    tempData.Dispose();
                    value = tempData;
                }
                else 
                {
                    // A null value is replaced by an empty table with no columns, so the getter
                    // does not return null after any set.
                    value = new DataTable(); 
                    value.Dispose();
                }
                queryData = value;
            }
        }

        /// <summary>
        /// 输出路径
        /// </summary>
        public virtual string OutputPath { get; set; }

        /// <summary>
        /// Each read of these expression-bodied command properties builds a new DelegateCommand.
        /// The three clear commands only empty their text field.
        /// </summary>
        public DelegateCommand ClearSampleIdTextCommand 
            => new DelegateCommand(() => 
            {
                SampleId = "";
            });

        public DelegateCommand ClearInvestigatorTextCommand
            => new DelegateCommand(() =>
            {
                Investigator = "";
            });

        public DelegateCommand ClearOutputPathTextCommand
            => new DelegateCommand(() =>
            {
                OutputPath = "";
            });

        /// <summary>
        /// Opens the folder picker through CheckOutputPath; its return value is not needed here.
        /// </summary>
        public DelegateCommand SetOutputPathCommand
             => new DelegateCommand(() => { CheckOutputPath(); });

        /// <summary>
        /// The grid's Tag holds the select-all CheckBox. When it is ticked every row is selected,
        /// otherwise the selection is emptied. QueryCommand unticks this box after each query.
        /// </summary>
        public DelegateCommand<DevExpress.Xpf.Grid.GridControl> SelectAllCommand
        => new DelegateCommand<DevExpress.Xpf.Grid.GridControl>((c) =>
        {
            if (((CheckBox)c.Tag).IsChecked.GetValueOrDefault())
            {
                c.SelectAll();
            }
            else
            {
                c.SelectedItems.Clear();
            }
        });

        /// <summary>
        /// waord是否使能
        /// </summary>
        public bool IsExportWordDocumentEnabled { get; set; } = false;

        /// <summary>
        /// pdf是否使能
        /// </summary>
        public bool IsExportPdfDocumentEnabled { get; set; } = false;
        /// <summary>
        /// 是否生成重采样清单是否使能
        /// </summary>
        public bool IsGenerateDuplicateSampleListEnabled { get; set; } = false;

        /// <summary>
        /// 表格查询类型选择是否使能
        /// </summary>
        public virtual bool IsTableTypeEnabled { get; set; } = true;

        /// <summary>
        /// 样品编号输入框是否使能
        /// </summary>

        public virtual bool IsSampleIdTextEditEnabled { get; set; } = true;

        /// <summary>
        /// True only while a user accepted by ChangeEditModeCommand is viewing the card tables;
        /// QueryCommand and ChangeEditModeCommand set it.
        /// </summary>
        public virtual bool AllowEditing { get; set; } = false;

        /// <summary>
        /// Kept as the opposite of AllowEditing by CheckEditHistory, QueryCommand and
        /// ChangeEditModeCommand, so export is off while cells can be edited.
        /// </summary>
        public virtual bool AllowOutput { get; set; } = true;
        /// <summary>
        /// Pending edits since the last save or clear: for each edited grid row, the set of column
        /// names changed in it. The HashSet keeps a column once however often it is edited, and
        /// SaveCardEditInfo reads the row's current values, so only the last value of each column
        /// is saved.
        /// </summary>
        private Dictionary<DataRowView, HashSet<string>> editHistory = new Dictionary<DataRowView , HashSet<string>>();
        /// <summary>
        /// Maps each row of QueryData back to the entity it was built from. It is rebuilt by every
        /// query. SaveCardEditInfo uses it to find the entity to update, and OutputAsync uses it to
        /// collect the objects for card documents.
        /// </summary>
        private readonly Dictionary<DataRow, object> datarowObjectDic = new Dictionary<DataRow, object>();

        /// <summary>
        /// One data service per record type; QueryCommand's switch picks which of these GetAll is
        /// called on.
        /// </summary>
        private readonly IService<CheckGPS> gpsVerification;
        private readonly IService<CheckGeochegrse> checkGeochegrse;
        private readonly IService<DeliverySample> checkHandover;
        private readonly IService<CardGeocheHMCmeas> cardGeocheHMCmeas;
        private readonly IService<CardGeocherockmeas> cardGeocherockmeas;
        private readonly IService<CardGeochesoilmeas> cardGeochesoilmeas;
        private readonly IService<CardRegionGeoWaSed> cardRegionGeoWaSed;
        private readonly IService<CheckGeochegrmu> checkGeochegrmu;
        private readonly IService<CardRegionGeoWaSedNew> cardRegionGeoWaSedNew;
        /// <summary>
        /// Writes the .xlsx export from a DataTable of string columns.
        /// </summary>
        private readonly IDocumentBuilder<DataTable> excelBuilder;
        /// <summary>
        /// Supplies UI strings and the current language name that decides between the Chinese
        /// templates and those in the en folder.
        /// </summary>
        private readonly ILocalization localization;
        private readonly IService<Check2Geochewildsamp> check2Geochewildsamp;
        private readonly IService<Check3Geochewildsamp> check3Geochewildsamp;
        private readonly IService<Check2_lndoorgc> check2lndoorgc;
        private readonly IService<Check3_lndoorgc> check3lndoorgc;
        private readonly IService<DiscripAdddiscard> discripAdddiscard;
        /// <summary>
        /// Decides by role who may edit, and stores one record per changed cell when edits are
        /// saved.
        /// </summary>
        private readonly IEditRecordService editRecordService;

        /// <summary>
        /// Only stores the injected services; nothing is loaded until QueryCommand runs.
        /// </summary>
        public DataQueryOldViewModel(ILocalization localization,
                                  IDocumentBuilder<DataTable> excelBuilder,
                                  IService<CardRegionGeoWaSed> cardRegionGeoWaSed,
                                  IService<CardGeochesoilmeas> cardGeochesoilmeas,
                                  IService<CardGeocherockmeas> cardGeocherockmeas,
                                  IService<CardGeocheHMCmeas> cardGeocheHMCmeas,
                                  IService<CardRegionGeoWaSedNew> cardRegionGeoWaSedNew,
                                  IService<CheckGeochegrse> checkGeochegrse, 
                                  IService<CheckGeochegrmu> checkGeochegrmu,
                                  IService<Check2_lndoorgc> check2lndoorgc,
                                  IService<Check3_lndoorgc> check3lndoorgc, 
                                  IService<Check2Geochewildsamp> check2Geochewildsamp, 
                                  IService<Check3Geochewildsamp> check3Geochewildsamp,
                                  IService<DeliverySample> checkHandover,
                                  IService<CheckGPS> gpsVerification,
                                  IService<DiscripAdddiscard> discripAdddiscard,
                                  IEditRecordService editRecordService)
        {
            this.editRecordService = editRecordService;
            this.discripAdddiscard = discripAdddiscard;
            this.localization = localization;
            this.excelBuilder = excelBuilder;
            this.gpsVerification = gpsVerification;
            this.checkGeochegrse = checkGeochegrse;
            this.checkHandover = checkHandover;
            this.cardGeocheHMCmeas = cardGeocheHMCmeas;
            this.cardGeocherockmeas = cardGeocherockmeas;
            this.cardGeochesoilmeas = cardGeochesoilmeas;
            this.cardRegionGeoWaSed = cardRegionGeoWaSed;
            this.cardRegionGeoWaSedNew = cardRegionGeoWaSedNew;
            this.checkGeochegrmu = checkGeochegrmu;
            this.check2Geochewildsamp = check2Geochewildsamp;
            this.check3Geochewildsamp = check3Geochewildsamp;
            this.check2lndoorgc = check2lndoorgc;
            this.check3lndoorgc = check3lndoorgc;
        }
        /// <summary>
        /// Hooks the window's Closing event so that pending edits are offered for saving before the
        /// window goes away. Each call adds another handler, so the view calls it once per window.
        /// </summary>
        public void SetWindow(Window window)
        {
            window.Closing += (s, e) => { CheckEditHistory(); };
        }
        /// <summary>
        /// Offers to save when editHistory holds any edit, and clears the edits whether the answer
        /// is yes or no, so refusing the prompt discards them. It runs before each query and on
        /// close because a query replaces QueryData and the row map the edits refer to. It then
        /// resyncs AllowOutput with AllowEditing.
        /// </summary>
        private void CheckEditHistory()
        {
            if (editHistory.Count > 0)
            {
                if (MessageService.ShowQueryMessage(localization.GetString("DoYouWantToSaveSamplingCarInformationString"))== MessageBoxResult.Yes)
                {
                    SaveCardEditInfo();
                }
                editHistory.Clear();
            }
            AllowOutput = !AllowEditing;
        }
        /// <summary>
        /// When editing is off, a password dialog is shown and the user's role is checked.
        /// Cancelling the dialog, or lacking permission, unticks the box and leaves editing off.
        /// editUser is set only while editing is on. SaveCardEditInfo reads it as the author of
        /// each change, so pending edits are offered for saving before editing is turned off.
        /// </summary>
        public DelegateCommand<CheckBox> ChangeEditModeCommand => new DelegateCommand<CheckBox>((c) =>
        {
            // The flags are flipped before CheckEditHistory so that it leaves AllowOutput true.
            // editUser is cleared only afterwards, because a save triggered by the prompt names
            // editUser as the author of each change.
            if (AllowEditing)
            {
                AllowEditing = false;
                AllowOutput = true;
                CheckEditHistory();
                editUser = null;
            }
            else
            {
                // The dialog comes from the plugin provider; a false or null dialog result is
                // treated as cancel.
                ConfirmPasswordDialog dialog = AppHost.Current.PluginProvider.Get<ConfirmPasswordDialog>();
                if (!(dialog.ShowDialog()??false) )
                {
                    c.IsChecked = false;
                    return;
                }
                editUser = dialog.User;

                // CanEdit decides by the user's role. On refusal the box is unticked and editUser
                // is dropped, so QueryCommand will not turn editing back on for this user.
                if (editRecordService.CanEdit(editUser.UserRole))
                {
                    AllowEditing = true;
                    AllowOutput = false;
                }
                else
                {
                    MessageService.ShowMessage(localization.GetString("CurrentUserPermissionCannotModifyCardInformationString"));
                    c.IsChecked = false;
                    AllowOutput = true;
                    editUser = null;
                }
            }
           
        });

        /// <summary>
        /// Records which column of which row changed. Edits to the generated Id column, the row
        /// number added by QueryData, are marked handled and not recorded. For example, editing
        /// Sampler twice and Sample_id once on one row leaves that row's set as {Sampler,
        /// Sample_id}.
        /// </summary>
        public DelegateCommand<DevExpress.Xpf.Grid.CellValueChangedEventArgs> CellValueChangedCommand
             => new DelegateCommand<DevExpress.Xpf.Grid.CellValueChangedEventArgs>((args) =>
             {
                 if (args.Cell.Property == "Id")
                 {
                     args.Handled = true;
                     return;
                 }
                 // The DataRowView bound to the grid row is the dictionary key, so repeated edits
                 // of one row share a single entry.
                 DataRowView editRow = args.Row as DataRowView;

                 if (editHistory.TryGetValue(editRow, out HashSet<string> properties))
                 {
                     properties.Add(args.Cell.Property);
                 }
                 else
                 {
                     editHistory[editRow] = new HashSet<string> { args.Cell.Property };
                 }
             });

				/// <summary>
				/// Set from the password dialog and left non-null only when CanEdit accepted the
				/// user. QueryCommand uses it to restore editing after a card query.
				/// </summary>
				private UserInfo editUser;

				/// <summary>
				/// Lets the view save on demand, rather than only through the prompt in
				/// CheckEditHistory.
				/// </summary>
				public DelegateCommand SaveCardCommand => new DelegateCommand(SaveCardEditInfo);

				/// <summary>
				/// 保存卡片修改信息
				/// </summary>
				[DbTransaction]
				public virtual void SaveCardEditInfo()
				{
					// With nothing pending, return before the success message.
					if (editHistory.Count == 0)
					{
						return;
					}
					// For each edited row, the entity is turned into a one-row DataTable of all
					// its properties. The changed columns are logged and overwritten with the
					// grid's values, and the row is turned back into a typed list that is passed
					// to Update on the entity type's own IService. Reflection is needed because
					// the entity type is known only at run time, from datarowObjectDic.
					foreach (var euit in editHistory)
					{
						// Rows without an entity in the map are skipped.
						if (datarowObjectDic.TryGetValue(euit.Key.Row, out object obj))
						{
							// Builds a List<T> holding only this entity, with T its runtime type,
							// because ToDataTableAllProperty is generic over the element type.
							object generiObject = typeof(List<>).MakeGenericType(obj.GetType()).CreateInstance();
							generiObject.GetType().GetMethod("Add").Invoke(generiObject, new object[] { obj });
							// Takes the first public method named ToDataTableAllProperty on
							// DataTableExtension2 and closes it over T. Indexing its single row by
							// the grid's column names below relies on both tables using the same
							// column names.
							DataTable edited = typeof(DataTableExtension2).GetMethods().First(p => p.Name == "ToDataTableAllProperty").MakeGenericMethod(obj.GetType())
								.Invoke(null, new object[] { generiObject }) as DataTable;
							foreach (var property in euit.Value)
							{
								// Writes one edit record per changed column, naming the entity's
								// "ID" field value, the column, the two values and the editing
								// user, before the edit is written over the old value.
								editRecordService.Add(obj, (string)((dynamic)obj)["ID"], property,
									 edited.Rows[0][property], euit.Key.Row[property], editUser.UserName);
								// The old value is read for the log before this line overwrites it
								// with the grid's value; swapping the two lines would log the new
								// value as the old one.
								edited.Rows[0][property] = euit.Key.Row[property];
							}
							// Converts the edited row back into objects of the entity type. Cast
							// and ToList then make a typed List<T> to pass to Update.
							System.Collections.IEnumerable castList = (System.Collections.IEnumerable)typeof(Enumerable).GetMethod("Cast").MakeGenericMethod(obj.GetType()).Invoke(null, new object[] { edited.ToList(obj.GetType()) });
							object toList = typeof(Enumerable).GetMethod("ToList").MakeGenericMethod(obj.GetType()).Invoke(null, new object[] { castList });
							// Resolves IService<T> for the entity's own type, so an edit in any
							// card table goes to its matching service.
							var serviceInstance = AppHost.Current.PluginProvider.Get(typeof(IService<>).MakeGenericType(obj.GetType()));
							// Invokes the last method named Update that GetMethods returns,
							// passing the one-item list.
							serviceInstance.GetType().GetMethods().Last(m => m.Name == "Update").Invoke(serviceInstance, new object[] { toList });
						}
					}
            // Clears only after every row has been processed. The success message is shown even
            // when some rows were skipped for lack of an entity.
            editHistory.Clear();
            MessageService.ShowMessage(localization.GetString("SaveSuccessString"));
        }

						/// <summary>
						/// Shows the folder picker and stores the chosen path in OutputPath.
						/// Returns true only when that path is non-empty, and OutputAsync relies on
						/// this to stop when nothing was picked.
						/// </summary>
						private bool CheckOutputPath()
						{
							using (System.Windows.Forms.FolderBrowserDialog folder = new System.Windows.Forms.FolderBrowserDialog())
							{
								folder.ShowDialog();
								OutputPath = folder.SelectedPath;
								return !string.IsNullOrEmpty(OutputPath);
							}
						}

						/// <summary>
						/// 查询
						/// </summary>
						public DelegateCommand<DevExpress.Xpf.Grid.GridControl> QueryCommand => new DelegateCommand<DevExpress.Xpf.Grid.GridControl>((control) =>
						{
							// Pending edits are settled first because the query replaces QueryData
							// and the row map they point at.
							CheckEditHistory();
							// Only the card tables (type 0) can be edited. For them, editing comes
							// back on if a user still holds edit mode; otherwise export is
							// allowed.
							if (QueryTypeIndex != 0)
							{
								AllowOutput = true;
								AllowEditing = false;
							}
							else 
							{
								AllowEditing = editUser != null;
								AllowOutput = !AllowEditing;
							}
							
							((CheckBox)control.Tag).IsChecked = false;
							// Stays null for an index that no case handles.
							IEnumerable<object> queryResult = null;
							// Each case loads all records of one type and, unless IsFullTableQuery
							// is set, narrows them in memory by an inclusive date range, the
							// investigator and the sample number; AsEnumerable makes the Where
							// calls run as LINQ to Objects. The text tests drop records whose
							// field is empty and match a substring either way. For example, the
							// filter "AB" keeps "ABC", "AB" and "B" but not "AC".
							switch (QueryTypeIndex)
							{
								case 0:
									// QueryTableIndex picks the card table. Cards 1 to 4 filter on
									// Samdete but are sorted by Checkdate.
									switch (QueryTableIndex)
									{
										case 1:
											var tableResult1 = cardRegionGeoWaSed.GetAll().AsEnumerable();
											if (!IsFullTableQuery)
											{
												tableResult1 = tableResult1.Where(p => p.Samdete >= startTime && p.Samdete <= EndTime);
												if (!string.IsNullOrEmpty(Investigator))
												{
													tableResult1 = tableResult1.Where(p => !string.IsNullOrEmpty(p.Sampler))
																			 .Where(p => p.Sampler.Contains(Investigator) || Investigator.Contains(p.Sampler));
												}
												if (!string.IsNullOrEmpty(SampleId))
												{
													tableResult1 = tableResult1.Where(p => !string.IsNullOrEmpty(p.Sample_id))
																			 .Where(p => p.Sample_id.Contains(SampleId) || SampleId.Contains(p.Sample_id));
												}
											}
											queryResult = tableResult1.OrderBy(p => p.Checkdate);
											break;
										case 2:
											var tableResult2 = cardGeochesoilmeas.GetAll().AsEnumerable();
											if (!IsFullTableQuery)
											{
												tableResult2 = tableResult2.Where(p => p.Samdete >= startTime && p.Samdete <= EndTime);
												if (!string.IsNullOrEmpty(Investigator))
												{
													tableResult2 = tableResult2.Where(p => !string.IsNullOrEmpty(p.Sampler))
																			 .Where(p => p.Sampler.Contains(Investigator) || Investigator.Contains(p.Sampler));
												}

												if (!string.IsNullOrEmpty(SampleId))
												{
													tableResult2 = tableResult2.Where(p => !string.IsNullOrEmpty(p.Sample_id))
																			 .Where(p => p.Sample_id.Contains(SampleId) || SampleId.Contains(p.Sample_id));
												}
											}
											queryResult = tableResult2.OrderBy(p => p.Checkdate);
											break;
										case 3:
											var tableResult3 = cardGeocherockmeas.GetAll().AsEnumerable();
											if (!IsFullTableQuery)
											{
												tableResult3 = tableResult3.Where(p => p.Samdete >= startTime && p.Samdete <= EndTime);
												if (!string.IsNullOrEmpty(Investigator))
												{
													tableResult3 = tableResult3.Where(p => !string.IsNullOrEmpty(p.Sampler))
																			 .Where(p => p.Sampler.Contains(Investigator) || Investigator.Contains(p.Sampler));
												}

												if (!string.IsNullOrEmpty(SampleId))
												{
													tableResult3 = tableResult3.Where(p => !string.IsNullOrEmpty(p.Sample_id))
																			 .Where(p => p.Sample_id.Contains(SampleId) || SampleId.Contains(p.Sample_id));
												}
											}
											queryResult = tableResult3.OrderBy(p => p.Checkdate);
											break;
										case 4:
											var tableResult4 = cardGeocheHMCmeas.GetAll().AsEnumerable();
											if (!IsFullTableQuery)
											{
												tableResult4 = tableResult4.Where(p => p.Samdete >= startTime && p.Samdete <= EndTime);
												if (!string.IsNullOrEmpty(Investigator))
												{
													tableResult4 = tableResult4.Where(p => !string.IsNullOrEmpty(p.Sampler))
																			 .Where(p => p.Sampler.Contains(Investigator) || Investigator.Contains(p.Sampler));
												}

												if (!string.IsNullOrEmpty(SampleId))
												{
													tableResult4 = tableResult4.Where(p => !string.IsNullOrEmpty(p.Sample_id))
																			 .Where(p => p.Sample_id.Contains(SampleId) || SampleId.Contains(p.Sample_id));
												}
											}
											queryResult = tableResult4.OrderBy(p => p.Checkdate);
											break;
										case 0:
											// Table index 0 uses CardRegionGeoWaSedNew, which
											// filters on Date and Sample_No instead of Samdete and
											// Sample_id.
											var tableResult0 = cardRegionGeoWaSedNew.GetAll().AsEnumerable();
											if (!IsFullTableQuery)
											{
												tableResult0 = tableResult0.Where(p => p.Date >= startTime && p.Date <= EndTime);
												if (!string.IsNullOrEmpty(Investigator))
												{
													tableResult0 = tableResult0.Where(p => !string.IsNullOrEmpty(p.Sampler))
																			 .Where(p => p.Sampler.Contains(Investigator) || Investigator.Contains(p.Sampler));
												}
												if (!string.IsNullOrEmpty(SampleId))
												{
													tableResult0 = tableResult0.Where(p => !string.IsNullOrEmpty(p.Sample_No))
																			 .Where(p => p.Sample_No.Contains(SampleId) || SampleId.Contains(p.Sample_No));
												}
											}
											queryResult = tableResult0.OrderBy(p => p.Checkdate);
											break;
										// An unknown table index leaves queryResult null.
										default:
											break;
									}
									break;
								case 1:
									var crse = checkGeochegrse.GetAll().AsEnumerable();
									if (!IsFullTableQuery)
									{
										crse = crse.Where(p => p.checkdate >= startTime && p.checkdate <= EndTime);
										if (!string.IsNullOrEmpty(Investigator))
										{
											crse = crse.Where(p => !string.IsNullOrEmpty(p.selftester))
																	 .Where(p => p.selftester.Contains(Investigator) || Investigator.Contains(p.selftester));
										}
										if (!string.IsNullOrEmpty(SampleId))
										{
											crse = crse.Where(p => !string.IsNullOrEmpty(p.sample_id))
																	 .Where(p => p.sample_id.Contains(SampleId) || SampleId.Contains(p.sample_id));
										}
									}
									queryResult = crse.OrderBy(p => p.checkdate);
									break;
								case 2:
									var crmu = checkGeochegrmu.GetAll().AsEnumerable();

									if (!IsFullTableQuery)
									{
										crmu = crmu.Where(p => p.Checkdate >= startTime && p.Checkdate <= EndTime);
										if (!string.IsNullOrEmpty(Investigator))
										{
											crmu = crmu.Where(p => !string.IsNullOrEmpty(p.Selftester))
													   .Where(p => p.Selftester.Contains(Investigator) || Investigator.Contains(p.Selftester));
										}
										if (!string.IsNullOrEmpty(SampleId))
										{
											crmu = crmu.Where(p => !string.IsNullOrEmpty(p.Sample_id))
													   .Where(p => p.Sample_id.Contains(SampleId) || SampleId.Contains(p.Sample_id));
										}
									}
									queryResult = crmu.OrderBy(p => p.Checkdate);

									break;
								case 3:
									var lndoorgcLevel2 = check2lndoorgc.GetAll().AsEnumerable();
									if (!IsFullTableQuery)
									{
										lndoorgcLevel2 = lndoorgcLevel2.Where(p => p.checkdate >= startTime && p.checkdate <= EndTime);
										if (!string.IsNullOrEmpty(Investigator))
										{
											lndoorgcLevel2 = lndoorgcLevel2.Where(p => !string.IsNullOrEmpty(p.check_sampler))
													   .Where(p => p.check_sampler.Contains(Investigator) || Investigator.Contains(p.check_sampler));
										}
										if (!string.IsNullOrEmpty(SampleId))
										{
											lndoorgcLevel2 = lndoorgcLevel2.Where(p => !string.IsNullOrEmpty(p.sample_id))
													   .Where(p => p.sample_id.Contains(SampleId) || SampleId.Contains(p.sample_id));
										}
									}
									queryResult = lndoorgcLevel2.OrderBy(p => p.checkdate);
									break;
								case 4:
									var lndoorgcLevel3 = check3lndoorgc.GetAll().AsEnumerable();
									if (!IsFullTableQuery)
									{
										lndoorgcLevel3 = lndoorgcLevel3.Where(p => p.checkdate >= startTime && p.checkdate <= EndTime);
										if (!string.IsNullOrEmpty(Investigator))
										{
											lndoorgcLevel3 = lndoorgcLevel3.Where(p => !string.IsNullOrEmpty(p.check_sampler))
													   .Where(p => p.check_sampler.Contains(Investigator) || Investigator.Contains(p.check_sampler));
										}
										if (!string.IsNullOrEmpty(SampleId))
										{
											lndoorgcLevel3 = lndoorgcLevel3.Where(p => !string.IsNullOrEmpty(p.sample_id))
													   .Where(p => p.sample_id.Contains(SampleId) || SampleId.Contains(p.sample_id));
										}
									}
									queryResult = lndoorgcLevel3.OrderBy(p => p.checkdate);

									break;
								case 5:
									var fieldLevel2 = check2Geochewildsamp.GetAll().AsEnumerable();
									if (!IsFullTableQuery)
									{
										fieldLevel2 = fieldLevel2.Where(p => p.checkdate >= startTime && p.checkdate <= EndTime);
										if (!string.IsNullOrEmpty(Investigator))
										{
											fieldLevel2 = fieldLevel2.Where(p => !string.IsNullOrEmpty(p.check_sampler))
													   .Where(p => p.check_sampler.Contains(Investigator) || Investigator.Contains(p.check_sampler));
										}
										if (!string.IsNullOrEmpty(SampleId))
										{
											fieldLevel2 = fieldLevel2.Where(p => !string.IsNullOrEmpty(p.sample_id))
													   .Where(p => p.sample_id.Contains(SampleId) || SampleId.Contains(p.sample_id));
										}
									}
									queryResult = fieldLevel2.OrderBy(p => p.checkdate);
									break;
								case 6:
									var fieldLevel3 = check3Geochewildsamp.GetAll().AsEnumerable();
									if (!IsFullTableQuery)
									{
										fieldLevel3 = fieldLevel3.Where(p => p.checkdate >= startTime && p.checkdate <= EndTime);
										if (!string.IsNullOrEmpty(Investigator))
										{
											fieldLevel3 = fieldLevel3.Where(p => !string.IsNullOrEmpty(p.check_sampler))
													   .Where(p => p.check_sampler.Contains(Investigator) || Investigator.Contains(p.check_sampler));
										}
										if (!string.IsNullOrEmpty(SampleId))
										{
											fieldLevel3 = fieldLevel3.Where(p => !string.IsNullOrEmpty(p.sample_id))
													   .Where(p => p.sample_id.Contains(SampleId) || SampleId.Contains(p.sample_id));
										}
									}
									queryResult = fieldLevel3.OrderBy(p => p.checkdate);
									break;
								case 7:
									// Handover records filter by s_date and match the investigator
									// text against sampreceiver.
									var sample = checkHandover.GetAll().AsEnumerable();
									if (!IsFullTableQuery)
									{
										sample = sample.Where(p => p.s_date >= startTime && p.s_date <= EndTime);
										if (!string.IsNullOrEmpty(Investigator))
										{
											sample = sample.Where(p => !string.IsNullOrEmpty(p.sampreceiver))
													   .Where(p => p.sampreceiver.Contains(Investigator) || Investigator.Contains(p.sampreceiver));
										}
										if (!string.IsNullOrEmpty(SampleId))
										{
											sample = sample.Where(p => !string.IsNullOrEmpty(p.sample_id))
													   .Where(p => p.sample_id.Contains(SampleId) || SampleId.Contains(p.sample_id));
										}
									}
									queryResult = sample.OrderBy(p => p.s_date);
									break;
								case 8:
									// There is no sample filter here, which matches the sample box
									// being disabled for this index.
									var gps = gpsVerification.GetAll().AsEnumerable();
									if (!IsFullTableQuery)
									{
										gps = gps.Where(p => p.Viewdate >= startTime && p.Viewdate <= EndTime);
										if (!string.IsNullOrEmpty(Investigator))
										{
											gps = gps.Where(p => !string.IsNullOrEmpty(p.Recorder))
													   .Where(p => p.Recorder.Contains(Investigator) || Investigator.Contains(p.Recorder));
										}

									}
									queryResult = gps.OrderBy(p => p.Viewdate);
									break;
								case 9:
									var adddiscard = discripAdddiscard.GetAll().AsEnumerable();
									if (!IsFullTableQuery)
									{
										adddiscard = adddiscard.Where(p => p.Date >= startTime && p.Date <= EndTime);
										if (!string.IsNullOrEmpty(Investigator))
										{
											adddiscard = adddiscard.Where(p => !string.IsNullOrEmpty(p.Examiner))
													   .Where(p => p.Examiner.Contains(Investigator) || Investigator.Contains(p.Examiner));
										}
										if (!string.IsNullOrEmpty(SampleId))
										{
											adddiscard = adddiscard.Where(p => !string.IsNullOrEmpty(p.Sample_id))
													   .Where(p => p.Sample_id.Contains(SampleId) || SampleId.Contains(p.Sample_id));
										}
									}
									queryResult = adddiscard.OrderBy(p => p.Date);
									break;
								default:
									break;
							}
							// The old map is cleared before QueryData is replaced, so no entry
							// refers to a row from an earlier result.
							datarowObjectDic.Clear();
							List<object> list = queryResult?.ToList();
							// The setter copies the converted table and adds the Id column, so the
							// rows of QueryData exist only after this assignment. The i-th object
							// in list maps to the i-th row because the setter keeps row order.
							QueryData = list.ToDataTable();
							list.ForEach((p, i) =>
							{
								datarowObjectDic[QueryData.Rows[i]] = p;
							});

							// An empty result leaves an empty grid and tells the user there is no
							// data.
							if (QueryData == null || QueryData.Rows.Count == 0)
							{
								MessageService.ShowMessage(localization.GetString("NoDataString"));
							}
						});

						/// <summary>
						/// AsyncCommand runs OutputAsync with the grid, whose selected rows are the
						/// ones exported.
						/// </summary>
						public virtual AsyncCommand<DevExpress.Xpf.Grid.GridControl> OutputCommand => new AsyncCommand<DevExpress.Xpf.Grid.GridControl>(OutputAsync);

						/// <summary>
						/// Exports only the grid's selected rows, in selection order. An .xlsx of
						/// all their cells is written first. Then, if Word or PDF is enabled,
						/// documents are built from a template chosen by QueryTypeIndex and the
						/// language name: names containing "zh" use the Chinese templates, others
						/// the en subfolder.
						/// </summary>
						public virtual async Task OutputAsync(DevExpress.Xpf.Grid.GridControl c)
						{
							if (QueryData == null)
							{ return; }
							// With no folder set, the picker is shown, and the export stops if
							// none is chosen.
							if (string.IsNullOrEmpty(OutputPath) && !CheckOutputPath())
							{
								return;
							}
							//显示等待框
							WaitHelper.StartWaiting();

							// Copy of the selected rows with every column typed as string,
							// including the Id row number. The check and record documents are
							// rebuilt from this table, and the card documents from rowRealObject.
							DataTable dt = new DataTable();
							foreach (DataColumn item in QueryData.Columns)
							{
								dt.Columns.Add(item.ColumnName, typeof(string));
							}
							// Runs parallel to dt: the entity of each selected row, found through
							// datarowObjectDic, from which the card documents are filled.
							List<object> rowRealObject = new List<object>(c.SelectedItems.Count);
							foreach (DataRowView item in c.SelectedItems)
							{
								dt.Rows.Add(item.Row.ItemArray);
								rowRealObject.Add(datarowObjectDic[item.Row]);
							}
							//获取卡片类型
							ComboBox cb = (ComboBox)(((CheckBox)c.Tag).Tag);
							// The grid's Tag chain is CheckBox, then the query-type ComboBox, then
							// the table-type ComboBox. The file name starts with the selected
							// query type's text.
							string queryName = ((ComboBoxItem)cb.Items[cb.SelectedIndex]).Content.ToString();
							// For the card tables the table type's text is appended after a dash.
							// The name then ends with a yyyyMMddHHmmss stamp and .xlsx.
							if (cb.SelectedIndex == 0)
							{
								//表格查询
								ComboBox tablecb = (ComboBox)cb.Tag;
								queryName += string.Format("-{0}", ((ComboBoxItem)tablecb.Items[tablecb.SelectedIndex]).Content);
							}
							//导出xlsx
							string excelFilePath = Path.Combine(OutputPath, queryName + DateTime.Now.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture) + ".xlsx");
							// ConfigureAwait(true) keeps the rest of the method on the captured UI
							// context, where the template writes, WaitHelper and message calls
							// that follow run.
							await excelBuilder.FillData(dt)
												.SetTemplate(".xlsx")
												.Build()
												.WriteAsync(excelFilePath)
												.ConfigureAwait(true);
							// Word and PDF share one branch; each helper checks the two flags
							// again to decide which files to write.
							if (IsExportWordDocumentEnabled || IsExportPdfDocumentEnabled)
							{
							switch (QueryTypeIndex)
							{
								#region 表格查询

								case 0:
									// Cards produce one .docx per selected card from the entities
									// in rowRealObject, merge them into the requested outputs, and
									// then delete the per-card files.
									IEnumerable<string> mergeFiles = null;
									switch (QueryTableIndex)
									{
										case 1:
											string templateFile1 = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "templates\\" + (localization.CurrentLanguageName.Contains("zh") ? "水系沉积物采样记录卡" : "en\\Streamsediment card") + ".docx");
											string templateFileName1 = Path.GetFileNameWithoutExtension(templateFile1);
											mergeFiles = await BuildMergeWordFilesAsync<CardRegionGeoWaSed>(templateFile1, rowRealObject);
											MergeWordFileAndLaunch(mergeFiles, templateFileName1);
											break;
										case 2:
											string templateFile2 = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "templates\\" + (localization.CurrentLanguageName.Contains("zh") ? "土壤采样记录卡" : "en\\Soil Card") + ".docx");
											string templateFileName2 = Path.GetFileNameWithoutExtension(templateFile2);
											mergeFiles = await BuildMergeWordFilesAsync<CardGeochesoilmeas>(templateFile2, rowRealObject);
											MergeWordFileAndLaunch(mergeFiles, templateFileName2);
											break;
										case 3:
											string templateFile3 = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "templates\\" + (localization.CurrentLanguageName.Contains("zh") ? "岩石采样记录卡" : "en\\Rock card") + ".docx");
											string templateFileName3 = Path.GetFileNameWithoutExtension(templateFile3);
											mergeFiles = await BuildMergeWordFilesAsync<CardGeocherockmeas>(templateFile3, rowRealObject);
											MergeWordFileAndLaunch(mergeFiles, templateFileName3);
											break;
										case 4:
											string templateFile4 = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "templates\\" + (localization.CurrentLanguageName.Contains("zh") ? "重砂采样记录卡" : "en\\HMC Card") + ".docx");
											string templateFileName4 = Path.GetFileNameWithoutExtension(templateFile4);
											mergeFiles = await BuildMergeWordFilesAsync<CardGeocheHMCmeas>(templateFile4, rowRealObject);
											MergeWordFileAndLaunch(mergeFiles, templateFileName4);
											break;
										case 0:
											
												string templateFile0 = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "templates\\" + (localization.CurrentLanguageName.Contains("zh") ? "新水系沉积物采样记录卡" : "en\\Streamsediment_new card") + ".docx");
												string templateFileName0 = Path.GetFileNameWithoutExtension(templateFile0);
												mergeFiles = await BuildMergeWordFilesAsync<CardRegionGeoWaSedNew>(templateFile0, rowRealObject);
												MergeWordFileAndLaunch(mergeFiles, templateFileName0);
											break;
										default:
											break;
									}
									// The per-card files only feed the merge, so they are removed
									// once it is done.
									mergeFiles.ForEach(p => File.Delete(p));
									break;
								case 1:
									// Check tables are rebuilt from the string table. Rows with
									// the same check date string form a group, and each row's Num
									// is set to its group's size: three rows sharing a date each
									// get Num 3. The whole list then fills a single template.
									var crse = dt.ToList<CheckGeochegrse>();
									crse.GroupBy(p => p.checkdate.ToString(CultureInfo.InvariantCulture)).ToDictionary(k => k.Key, v => v.ToList())
										.Values.ForEach(p =>
										{
											p.ForEach(i => { i.Num = p.Count; });
										});
									string templateFile11 = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "templates\\" + (localization.CurrentLanguageName.Contains("zh") ? "样品采集质量控制记录表（自检）" : "en\\Self checking") + ".docx");
									string templateFileName11 = Path.GetFileNameWithoutExtension(templateFile11);
									await OutputFileAndLaunchAsync<List<CheckGeochegrse>>(templateFile11, templateFileName11, crse);
									break;
								case 2:
									var crmu = dt.ToList<CheckGeochegrmu>();
									crmu.GroupBy(p => p.Checkdate.ToString(CultureInfo.InvariantCulture)).ToDictionary(k => k.Key, v => v.ToList())
										.Values.ForEach(p =>
										{
											p.ForEach(i => { i.Num = p.Count; });
										});
									string templateFile21 = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "templates\\" + (localization.CurrentLanguageName.Contains("zh") ? "样品采集质量控制记录表（互检）" : "en\\Mutual checking") + ".docx");
									string templateFileName21 = Path.GetFileNameWithoutExtension(templateFile21);
									await OutputFileAndLaunchAsync<List<CheckGeochegrmu>>(templateFile21, templateFileName21, crmu);
									break;
								case 3:
									var lndoorgcLevel2 = dt.ToList<Check2_lndoorgc>();
									// Here the group key also joins signature, material_complete,
									// synquestion and correction_status, so rows share a Num only
									// when all of these match as well.
									lndoorgcLevel2.GroupBy(p => p.checkdate.ToString(CultureInfo.InvariantCulture) + p.signature?.ToString(CultureInfo.InvariantCulture) + p.material_complete
									+ p.synquestion + p.correction_status).ToDictionary(k => k.Key, v => v.ToList())
												.Values.ForEach(p =>
												{
													p.ForEach(i => { i.Num = p.Count; });
												});
									string templateFile31 = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "templates\\" + (localization.CurrentLanguageName.Contains("zh") ? "样品采集质量控制记录表（室内二级）" : "en\\Indoor quality checking sheet-level2") + ".docx");
									string templateFileName31 = Path.GetFileNameWithoutExtension(templateFile31);
									await OutputFileAndLaunchAsync<List<Check2_lndoorgc>>(templateFile31, templateFileName31, lndoorgcLevel2);
									break;
								case 4:
									var lndoorgcLevel3 = dt.ToList<Check3_lndoorgc>();
									// Same as level 2, with the c2_ fields added to the key.
									lndoorgcLevel3.GroupBy(p => p.checkdate.ToString(CultureInfo.InvariantCulture) + p.signature?.ToString(CultureInfo.InvariantCulture) + p.material_complete + p.synquestion + p.correction_status + p.c2_material_complete
									+ p.c2_synquestion + p.c2_correction_status).ToDictionary(k => k.Key, v => v.ToList())
												.Values.ForEach(p =>
												{
													p.ForEach(i => { i.Num = p.Count; });
												});
									string templateFile41 = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "templates\\" + (localization.CurrentLanguageName.Contains("zh") ? "样品采集质量控制记录表（室内三级）" : "en\\Indoor quality checking sheet-level3") + ".docx");
									string templateFileName41 = Path.GetFileNameWithoutExtension(templateFile41);
									await OutputFileAndLaunchAsync<List<Check3_lndoorgc>>(templateFile41, templateFileName41, lndoorgcLevel3);
									break;
								case 5:
									var fieldLevel2 = dt.ToList<Check2Geochewildsamp>();
									fieldLevel2.GroupBy(p => p.checkdate.ToString(CultureInfo.InvariantCulture)).ToDictionary(k => k.Key, v => v.ToList())
										.Values.ForEach(p =>
										{
											p.ForEach(i => { i.Num = p.Count; });
										});
									string templateFile51 = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "templates\\" + (localization.CurrentLanguageName.Contains("zh") ? "样品采集质量控制记录表（现场二级）" : "en\\Field quality checking sheet level2") + ".docx");
									string templateFileName51 = Path.GetFileNameWithoutExtension(templateFile51);
									await OutputFileAndLaunchAsync<List<Check2Geochewildsamp>>(templateFile51, templateFileName51, fieldLevel2);
									break;
								case 6:
									var fieldLevel3 = dt.ToList<Check3Geochewildsamp>();
									fieldLevel3.GroupBy(p => p.checkdate.ToString(CultureInfo.InvariantCulture)).ToDictionary(k => k.Key, v => v.ToList())
										.Values.ForEach(p =>
										{
											p.ForEach(i => { i.Num = p.Count; });
										});
									string templateFile61 = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "templates\\" + (localization.CurrentLanguageName.Contains("zh") ? "样品采集质量控制记录表（现场三级）" : "en\\Field quality checking sheet level3") + ".docx");
									string templateFileName61 = Path.GetFileNameWithoutExtension(templateFile61);
									await OutputFileAndLaunchAsync<List<Check3Geochewildsamp>>(templateFile61, templateFileName61, fieldLevel3);
									break;

								case 7:
									var sample = dt.ToList<DeliverySample>();
									sample.GroupBy(p => p.s_date.ToString(CultureInfo.InvariantCulture)).ToDictionary(k => k.Key, v => v.ToList())
										.Values.ForEach(p =>
										{
											p.ForEach(i => { i.Num = p.Count; });
										});
									// No numbers the handover rows 1, 2, 3 and so on in selection
									// order, after Num has been set per date group.
									sample.ForEach((p, i) =>
									{
										p.No = i + 1;
									});
									string templateFile71 = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "templates\\" + (localization.CurrentLanguageName.Contains("zh") ? "野外样品交接记录卡" : "en\\Field Samples Handing-Taking Over Sheet") + ".docx");
									string templateFileName71 = Path.GetFileNameWithoutExtension(templateFile71);
									await OutputFileAndLaunchAsync<List<DeliverySample>>(templateFile71, templateFileName71, sample);
									break;
								case 8:
									string templateFile81 = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "templates\\" + (localization.CurrentLanguageName.Contains("zh") ? "GPS验证记录表" : "en\\GPS verification") + ".docx");
									string templateFileName81 = Path.GetFileNameWithoutExtension(templateFile81);
									// GPS and change records make one document per row from the
									// string table, which is merged and then deleted like the
									// cards.
									var mergeFiles81 = await BuildMergeWordFilesAsync<CheckGPS>(templateFile81, dt);
									MergeWordFileAndLaunch(mergeFiles81, templateFileName81);
									mergeFiles81.ForEach(p => File.Delete(p));
									break;
								case 9:
									string templateFile91 = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "templates\\" + (localization.CurrentLanguageName.Contains("zh") ? "采样变更说明表" : "en\\Sample location alternative") + ".docx");
									string templateFileName91 = Path.GetFileNameWithoutExtension(templateFile91);
									var mergeFiles91 = await BuildMergeWordFilesAsync<DiscripAdddiscard>(templateFile91, dt);
									MergeWordFileAndLaunch(mergeFiles91, templateFileName91);
									mergeFiles91.ForEach(p => File.Delete(p));
									break;
									#endregion
							}
							}
							//释放资源
							dt?.Dispose();
							//关闭等待框
							WaitHelper.CloseWaiting();
							//操作完成提示
							MessageService.ShowMessage(localization.GetString("ExportSuccessInfoString"));
						}

						/// <summary>
						/// Converts the table rows to T and writes one filled copy of the template
						/// per row into OutputPath, named with the template name, a timestamp and a
						/// 1-based counter; the second row, for example, ends in "(2).docx". The
						/// writes run one after another on a single builder from the plugin
						/// provider. The returned paths keep row order, so the merged document
						/// keeps it too.
						/// </summary>
						private async Task<IEnumerable<string>> BuildMergeWordFilesAsync<T>(string templateFile, DataTable dt) where T : class
						{
							List<string> mergeFiles = new List<string>();
							IDocumentBuilder<T> wordBuilder = AppHost.Current.PluginProvider.Get<IDocumentBuilder<T>>();
							List<T> data = dt.ToList<T>();
							string templateFileName = Path.GetFileNameWithoutExtension(templateFile);
							for (int i = 0; i < data.Count; i++)
							{
								// The path is added before the write so that mergeFiles.Last()
								// names the file being written.
								mergeFiles
									.Add(Path.Combine(OutputPath, string.Format("{0}{1}({2}).docx", templateFileName, DateTime.Now.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture), i + 1)));
								await wordBuilder.SetTemplate(templateFile)
										   .FillData(data[i])
										   .Build()
										   .WriteAsync(mergeFiles.Last())
										   .ConfigureAwait(true);
							}
							return mergeFiles;
						}

						/// <summary>
						/// Works like the DataTable overload but takes entity objects.
						/// Cast&lt;T&gt; throws InvalidCastException if an element is not a T, so
						/// the list must match the card type picked in OutputAsync.
						/// </summary>
						private async Task<IEnumerable<string>> BuildMergeWordFilesAsync<T>(string templateFile, List<object> dt) where T : class
						{
							List<string> mergeFiles = new List<string>();
							IDocumentBuilder<T> wordBuilder = AppHost.Current.PluginProvider.Get<IDocumentBuilder<T>>();
							List<T> data = dt.Cast<T>().ToList();
							string templateFileName = Path.GetFileNameWithoutExtension(templateFile);
							for (int i = 0; i < data.Count; i++)
							{
								mergeFiles
									.Add(Path.Combine(OutputPath, string.Format("{0}{1}({2}).docx", templateFileName, DateTime.Now.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture), i + 1)));
								await wordBuilder.SetTemplate(templateFile)
										   .FillData(data[i])
										   .Build()
										   .WriteAsync(mergeFiles.Last())
										   .ConfigureAwait(true);
							}
							return mergeFiles;
						}

						/// <summary>
						/// Merges the per-row files into one .docx, one .pdf, or both in
						/// OutputPath, each named after the template plus a timestamp, and opens
						/// each result. With both flags set, the merge runs twice.
						/// </summary>
						private void MergeWordFileAndLaunch(IEnumerable<string> mergeFiles, string templateFileName)
						{
							if (IsExportWordDocumentEnabled)
							{
								string wordFilePath = Path.Combine(OutputPath, templateFileName + DateTime.Now.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture) + ".docx");
								WordUtil.Merge(mergeFiles, wordFilePath);
								FileUtility.LaunchFile(wordFilePath);
							}

							if (IsExportPdfDocumentEnabled)
							{
								string pdfFilePath = Path.Combine(OutputPath, templateFileName + DateTime.Now.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture) + ".pdf");
								WordUtil.Merge(mergeFiles, pdfFilePath);
								FileUtility.LaunchFile(pdfFilePath);
							}
						}

						/// <summary>
						/// Fills the template once with the whole list, so a check table becomes a
						/// single document. A fresh builder is taken for each format, and each
						/// written file is opened.
						/// </summary>
						private async Task OutputFileAndLaunchAsync<T>(string templateFile, string templateFileName, T list)
						 where T : class
						{
							string margeFile;
							if (IsExportWordDocumentEnabled)
							{
								margeFile = Path.Combine(OutputPath, templateFileName + DateTime.Now.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture) + ".docx");
								await AppHost.Current.PluginProvider.Get<IDocumentBuilder<T>>()
																	.SetTemplate(templateFile)
																	.FillData(list)
																	.Build()
																	.WriteAsync(margeFile)
																	.ConfigureAwait(true);
								FileUtility.LaunchFile(margeFile);
							}

							if (IsExportPdfDocumentEnabled)
							{
								margeFile = Path.Combine(OutputPath, templateFileName + DateTime.Now.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture) + ".pdf");
								await AppHost.Current.PluginProvider.Get<IDocumentBuilder<T>>()
																	.SetTemplate(templateFile)
																	.FillData(list)
																	.Build()
																	.WriteAsync(margeFile)
																	.ConfigureAwait(true);
								FileUtility.LaunchFile(margeFile);
							}
						}
					}
    }

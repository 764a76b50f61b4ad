/*
 * Backs a query window over sampling-card and check-record tables. The user picks a record type
 * (QueryTypeIndex, with QueryTableIndex choosing the card table when it is 0) and optional time,
 * person, sample-number and map-sheet filters; QueryCommand then loads the matching entities from
 * the default or an external SQLite database into QueryData. QueryData is a copy with a leading
 * "Id" column, and datarowObjectDic links each of its rows back to its entity, so DisplayCommand,
 * OutputAsync and SaveCardEditInfo only work after a query. Password-unlocked edit mode records
 * changed cells in editHistory; saving writes them back through the entity's service and logs each
 * column. Outputs are Excel tables, Word/PDF documents from templates, a per-250K-sheet Excel
 * workbook, a map point layer and a trimmed copy of the database file.
 */
using DevExpress.Mvvm;
using DevExpress.Spreadsheet;
using DevExpress.Xpf.Grid;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.Geometry;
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
    using Models;
    using WelleNo.Arcgis.Core.Utility;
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
    using WelleNo.Utility.Db;

    /// <summary>
    /// The virtual auto-properties hold plain view state. The properties with hand-written backing
    /// fields run side effects in their setters: refilling map-sheet lists, enabling boxes,
    /// clearing text. Writing those fields directly skips the side effects.
    /// </summary>
    [RaisePropertyChanged]
    public class DataQueryViewModel : ViewModelBase
    {
        /// <summary>
        /// 查询类型 
        /// </summary>
        private int queryTypeIndex = 0;
        /// <summary>
        /// 查询类型
        /// </summary>
        public int QueryTypeIndex
        {
            get => queryTypeIndex;
            // Type 0 is the card-table query, so the table selector is only enabled for it. While
            // sample-number filtering is on, type 8 disables the sample id box, because
            // QueryCommand's case 8 has no sample-id filter. With the checkbox off, this setter
            // leaves the box state untouched.
            set
            {
                queryTypeIndex = value;
                IsTableTypeEnabled = queryTypeIndex == 0;
                if (sampleNoChecked)
                {
                    IsSampleIdTextEditEnabled = !(queryTypeIndex == 8);
                }
            }
        }
        /// <summary>
        /// 是否启用采样类型
        /// </summary>
        public virtual bool IsTableTypeEnabled { get; set; }
        /// <summary>
        /// 是否启用样品编号
        /// </summary>
        public virtual bool IsSampleIdTextEditEnabled { get; set; }
        /// <summary>
        /// 是否启用使用外部数据库文件
        /// </summary>
        public virtual bool IsExternalDatabaseEnabled { get; set; }
        /// <summary>
        /// 外部数据库文件
        /// </summary>
        public virtual string ExternalDatabaseFile { get; set; }

        /// <summary>
        /// 选择外部数据库文件
        /// </summary>
        public DelegateCommand ChangeExternalDatabaseFileCommand
        {
            get
            {
                // A fresh command object is built on every read. Cancelling the picker gives an
                // empty result and leaves the previously chosen file in place. The file is only
                // read by QueryCommand, and only when IsExternalDatabaseEnabled is set.
                return new DelegateCommand(() =>
                {
                    string file = FileOpenPickerUtil.PickFile("db|*.db");
                    if (string.IsNullOrEmpty(file))
                    {
                        return;
                    }
                    ExternalDatabaseFile = file;
                });
            }
        }
        /// <summary>
        /// 采样类型
        /// </summary>
        public virtual int QueryTableIndex { get; set; }
        /// <summary>
        /// 是否完整查询
        /// </summary>
        public virtual bool IsFullTableQuery { get; set; }

        /// <summary>
        /// 是否通过图幅号查询
        /// </summary>
        private bool mapsheetChecked = false;
        /// <summary>
        /// 是否通过图幅号查询
        /// </summary>
        public bool MapsheetChecked
        {
            get => mapsheetChecked;
            // Refills MapsheetDatas with distinct 50K codes only for card table 0 while the table
            // selector is enabled; any other state empties the list. The list is read at check
            // time, so it is not refreshed if the table or the 250K selection changes later.
            set
            {
                mapsheetChecked = value;
                if (value && QueryTableIndex == 0 && IsTableTypeEnabled)
                {
                    // With a 250K sheet chosen, the 50K list is narrowed to records of that sheet;
                    // otherwise it falls through to every 50K code.
                    if (mapsheet250Checked && Mapsheet250Index != -1 && Mapsheet250Datas != null)
                    {
                        if (Mapsheet250Datas?.Count != 0 && Mapsheet250Datas.Count >= Mapsheet250Index)
                        {
                            // The match runs in both directions. With "AB1" selected, a record
                            // coded "AB12" matches because it contains the selection, and one
                            // coded "AB" matches because the selection contains it. Duplicate 50K
                            // codes are removed; their order is the order of first appearance.
                            MapsheetDatas = cardRegionGeoWaSedNew.Get(p => p.Code_250K.Contains(Mapsheet250Datas[Mapsheet250Index]) || Mapsheet250Datas[Mapsheet250Index].Contains(p.Code_250K)).Select(s => s.Code_50K).Distinct().ToList();
                            return;
                        }
                    }
                    MapsheetDatas = cardRegionGeoWaSedNew.GetAll().Select(s => s.Code_50K).Distinct().ToList();
                    return;

                }
                // An empty list is what turns the 50K filter in QueryCommand off, since that
                // filter needs a non-empty list.
                MapsheetDatas = new List<string>();
            }
        }
        /// <summary>
        /// 选择图幅缩号后的图幅号索引
        /// </summary>
        public virtual int MapsheetIndex
        {
            get; set;
        }
        /// <summary>
        /// 图幅缩号列表
        /// </summary>
        public virtual List<string> MapsheetDatas { get; set; }

        /// <summary>
        /// 是否通过250k图幅号查询
        /// </summary>
        private bool mapsheet250Checked = false;
        /// <summary>
        /// 是否通过250k图幅号查询
        /// </summary>
        public bool Mapsheet250Checked
        {
            get => mapsheet250Checked;
            set
            {
                mapsheet250Checked = value;
                // Loads every distinct 250K code for card table 0 and empties the list otherwise.
                // It does not touch MapsheetDatas, which only follows a new 250K choice when
                // MapsheetChecked is set again.
                if (value && QueryTableIndex == 0 && IsTableTypeEnabled)
                {
                    Mapsheet250Datas = cardRegionGeoWaSedNew.GetAll().Select(s => s.Code_250K).Distinct().ToList();
                    return;
                }
                Mapsheet250Datas = new List<string>();
            }
        }
        /// <summary>
        /// 选择250k图幅号索引
        /// </summary>
        public virtual int Mapsheet250Index { get; set; }
        /// <summary>
        /// 250k图幅号列表
        /// </summary>
        public virtual List<string> Mapsheet250Datas { get; set; }

        /// <summary>
        /// 是否通过时间查询
        /// </summary>
        public virtual bool TimeChecked { get; set; }
        /// <summary>
        /// 是否通过野外样品编号查询
        /// </summary>
        private bool sampleNoChecked = false;
        /// <summary>
        /// 是否通过野外样品编号查询
        /// </summary>
        public bool SampleNoChecked
        {
            get => sampleNoChecked;
            set
            {
                // QueryCommand filters on SampleId whenever it is non-empty, whatever this
                // checkbox says. Unchecking therefore clears the text so that a leftover value
                // stops filtering.
                sampleNoChecked = value;
                IsSampleIdTextEditEnabled = sampleNoChecked;
                if (!value)
                {
                    ClearSampleIdTextCommand?.Execute(null);
                }
            }
        }
        /// <summary>
        /// 是否通过采样员查询
        /// </summary>
        private bool samplerChecked = false;
        /// <summary>
        /// 是否通过采样员查询
        /// </summary>
        public bool SamplerChecked
        {
            get => samplerChecked;
            set
            {

                // Investigator is filtered in QueryCommand whenever it is non-empty, so unchecking
                // clears it for the same reason as the sample number.
                samplerChecked = value;
                if (!value)
                {
                    ClearInvestigatorTextCommand?.Execute(null);
                }
            }
        }
        /// <summary>
        /// 总数标签
        /// </summary>
        public virtual string AmountLabelText { get; set; }
        /// <summary>
        /// 图幅号标签
        /// </summary>
        public virtual string MapSheetLabelText { get; set; }
        /// <summary>
        /// 采样员
        /// </summary>
        public virtual string Investigator { get; set; }
        /// <summary>
        /// 野外样品编号
        /// </summary>
        public virtual string SampleId { get; set; }
        /// <summary>
        /// 开始时间
        /// </summary>
        private DateTime startTime;
        /// <summary>
        /// 开始时间
        /// </summary>
        public virtual DateTime StartTime
        {
            get => startTime;
            set
            {
                // A start later than EndTime is clamped to EndTime, which keeps its end-of-day
                // time. Any other value is cut to midnight, so 14:30 becomes 00:00:00.000 of the
                // same day. Both fields start at DateTime.MinValue, so EndTime has to be set
                // before StartTime; otherwise StartTime is clamped down to MinValue.
                if (value > EndTime)
                {
                    value = EndTime;
                }
                else
                {
                    // Formatting with a fixed "00:00:00.000" time and parsing back in the
                    // invariant culture keeps the calendar date and replaces the time of day.
                    value = DateTime.Parse(value.ToString("yyyy/MM/dd 00:00:00.000", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
                }
                startTime = value;
            }
        }
        /// <summary>
        /// 结束时间
        /// </summary>
        private DateTime endTime;
        /// <summary>
        /// 结束时间
        /// </summary>
        public virtual DateTime EndTime
        {
            get => endTime;
            set
            {
                // An end earlier than StartTime is raised to StartTime. Any other value is pushed
                // to 23:59:59.999, so the inclusive "<= EndTime" tests in QueryCommand cover the
                // whole last day.
                if (value < StartTime)
                {
                    value = StartTime;
                }
                else
                {
                    value = DateTime.Parse(value.ToString("yyyy/MM/dd 23:59:59.999", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
                }
                endTime = value;
            }
        }
        /// <summary>
        /// 照片目录
        /// </summary>
        public virtual string PhotoFolder { get; set; }

        /// <summary>
        /// 选择照片目录
        /// </summary>
        public DelegateCommand ChangePhotoFolderCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // Cancelling the folder picker returns a blank path, which leaves the previous
                    // PhotoFolder unchanged. ViewImagesCommand uses this folder as the root for
                    // photo lookup.
                    string selectFolder = FolderPickerUtil.PickFolder();
                    if (string.IsNullOrWhiteSpace(selectFolder))
                    {
                        return;
                    }
                    PhotoFolder = selectFolder;
                });
            }
        }

        /// <summary>
        /// 查询数据
        /// </summary>
        private DataTable queryData;
        public virtual DataTable QueryData
        {
            get => queryData;
            set
            {
                // Rebuilds the assigned table with a string "Id" column first, holding the 1-based
                // row number, followed by every source column under the same name and type. For
                // three source rows the Id values are "1", "2" and "3". QueryCommand keys
                // datarowObjectDic by the rows of this copy, not of the table passed in.
                DataTable dt = value;
                if (dt != null)
                {
                    DataTable inserteddt = new DataTable();
                    inserteddt.Columns.Add("Id", typeof(string));

                    foreach (DataColumn item in value.Columns)
                    {
                        inserteddt.Columns.Add(item.ColumnName, item.DataType);
                    }

                    for (int i = 0; i < value.Rows.Count; i++)
                    {
                        DataRow newRow = inserteddt.NewRow();
                        // The row number is written as text with the invariant culture, so it
                        // never carries culture-specific digit grouping.
                        newRow[0] = (i + 1).ToString(CultureInfo.InvariantCulture);

                        for (int j = 0; j < value.Columns.Count; j++)
                        {
                            // Source column j lands in column j + 1 because the Id column occupies
                            // slot 0.
                            newRow[j + 1] = value.Rows[i][j];
                        }

                        inserteddt.Rows.Add(newRow);
                    }

                    inserteddt.Dispose();
                    dt = inserteddt;
                }
                else
                {
                    // A null assignment stores an empty table. QueryData is therefore null only
                    // before the first assignment, and that is the case the null checks in
                    // DisplayCommand and OutputAsync catch.
                    dt = new DataTable();
                    dt.Dispose();
                }
                queryData = dt;
            }

        }
        /// <summary>
        /// 输出路径
        /// </summary>
        public virtual string OutputPath { get; set; }
        /// <summary>
        /// 清空样品编号文件内容
        /// </summary>
        public DelegateCommand ClearSampleIdTextCommand
        {
            // Used by SampleNoChecked when it is switched off.
            get
            {
                return new DelegateCommand(() =>
                {
                    SampleId = ""; //清除文本框中输入的内容
                });
            }
        }
        /// <summary>
        /// 清空采样员内容
        /// </summary>
        public DelegateCommand ClearInvestigatorTextCommand
        {
            // Used by SamplerChecked when it is switched off.
            get
            {
                return new DelegateCommand(() =>
                {
                    Investigator = ""; //清除文本框中输入的内容
                });
            }
        }
        /// <summary>
        /// 清空输出路径
        /// </summary>
        public DelegateCommand ClearOutputPathTextCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    OutputPath = ""; //清除文本框中输入的内容
                });
            }
        }
        /// <summary>
        /// 设置输出路径
        /// </summary>
        public DelegateCommand SetOutputPathCommand
        {
            get
            {
                // Opens the folder dialog through CheckOutputPath; the command ignores its
                // true/false result.
                return new DelegateCommand(() =>
                {
                    CheckOutputPath();
                });
            }
        }
        /// <summary>
        /// 全选
        /// </summary>
        public DelegateCommand<GridControl> SelectAllCommand
        {
            get
            {
                // The grid's Tag must hold the select-all CheckBox; the cast throws otherwise. The
                // checkbox state decides between selecting every row and clearing the selection.
                // QueryCommand unchecks the same box after each query.
                return new DelegateCommand<GridControl>(c =>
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
            }
        }

        public DelegateCommand<GridControl> ViewImagesCommand
        {
            get
            {
                // Finds the photo folder for the selected row and opens a PicturePage on it.
                // Nothing happens when no row is selected. Any exception, including a row without
                // the localized sample-number column, is caught and logged instead of shown.
                return new DelegateCommand<GridControl>(grid =>
                {
                    if (grid.SelectedItem == null)
                    {
                        return;
                    }
                    string photoFolder = PhotoFolder;
                    try
                    {
                        var dt = (grid.SelectedItem as DataRowView).DataView.ToTable();
                        string columnName = localization.GetString("sampleNo");
                        // The DataTable column is looked up by the localized "sampleNo" text. The
                        // table's column names must therefore match that string for the current
                        // language.
                        string sampNo = (grid.SelectedItem as DataRowView).Row[columnName]?.ToString();
                        // Only CardRegionGeoWaSedNew records are searched, so rows from other
                        // tables normally find no match and fall back to the bare PhotoFolder.
                        var item = cardRegionGeoWaSedNew.Get(pp => pp.Sample_No == sampNo)?.FirstOrDefault();
                        if (item != null)
                        {
                            string sampler = item.sample_team.ToString(); //采样员
                            string date = item.Date.ToString("yyyyMMdd"); //日期
                            // With a match, the path becomes
                            // PhotoFolder\<sample_team>group\<yyyyMMdd>. For team "3" the path
                            // ends in "3group\" followed by the eight date digits.
                            photoFolder = Path.Combine(photoFolder, sampler + @"group\" + date); //目标路径
                        }
                        // Either a file or a directory at the path is accepted. Anything else
                        // shows the localized "GpxnotExistsErrorString" error.
                        if (File.Exists(photoFolder) || Directory.Exists(photoFolder))
                        {
                            PicturePage page = new(photoFolder)
                            {
                                Key = sampNo,
                                Topmost = true
                            };
                            // The dialog only opens when the page reports that it could initialize
                            // from the path; otherwise the command ends silently.
                            if (page.init())
                            {
                                page.ShowDialog();
                            }
                        }
                        else
                        {
                            MessageService.ShowError(localization.GetString("GpxnotExistsErrorString"));
                        }
                    }
                    catch (Exception ex)
                    {
                        AppHost.Current.PluginProvider.Get<ILogger<MutualInspectionViewModel>>().Error(ex);
                    }
                });
            }
        }
        /// <summary>
        /// 图幅对比
        /// </summary>
        public AsyncCommand ComparisonTableCommand
        {
            get
            {
                // Writes one worksheet per distinct 250K code found in QueryData, each listing
                // that sheet's Sample_No and Normal_No values, into an .xls/.xlsx file the user
                // picks. Only card table 0 is supported; other tables get a message and stop.
                // Cancelling the save dialog does nothing.
                return new AsyncCommand(async () =>
                {
                    if (QueryTableIndex != 0)
                    {
                        MessageService.ShowMessage(localization.GetString("OnlySupportedStr"));
                        return;
                    }
                    using System.Windows.Forms.SaveFileDialog dialog = new();
                    dialog.InitialDirectory = OutputPath?.ToString();
                    dialog.Title = localization.GetString("SelectSavePathString");
                    dialog.Filter = "(*.xls;*.xlsx)|*.xls;*.xlsx";
                    if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        string path = dialog.FileName;
                        // Converts the current grid data back to CardRegionGeoWaSedNew objects. A
                        // query must have run, since QueryData is null before the first one.
                        var models = QueryData.ToList<CardRegionGeoWaSedNew>();
                        Workbook workbook = new Workbook();
                        // Distinct keeps first-appearance order, so code i here is also group i
                        // from the GroupBy below, which orders groups the same way.
                        var code_250Ks = models?.Select(s => s.Code_250K).Distinct().ToList();
                        for (int i = 0; i < code_250Ks.Count; i++)
                        {
                            // Sheets are named "<i>_<code>", e.g. "0_AB1" and "1_AB2".
                            // WriteDataTableToExcel finds them again by that exact name.
                            workbook.Worksheets.Add(i + "_" + code_250Ks[i]);
                        }
                        // Removing the workbook's initial blank sheet only after adding the others,
                        // and only when others were added, keeps the workbook from ever being
                        // without a sheet.
                        if (workbook.Worksheets.Count > 1) workbook.Worksheets.RemoveAt(0);
                        // Each group holds the sample and normal numbers of one 250K code. The
                        // data.ToList() calls in the loop re-run this grouping over the same list.
                        var data = models.Select(s => new { s.Sample_No, s.Normal_No, s.Code_250K }).ToList().GroupBy(g => g.Code_250K);
                        for (int i = 0; i < data.ToList().Count; i++)
                        {
                            var item = data.ToList()[i];
                            var tmp = item.ToList().Select(s => new { s.Sample_No, s.Normal_No }).AsEnumerable().ToDataTable();
                            // The table name built from the group index equals the sheet name
                            // created above, because both sequences share first-appearance order.
                            // This lets WriteDataTableToExcel find the existing sheet instead of
                            // inserting a new one.
                            tmp.TableName = i + "_" + item.Key;
                            int index = code_250Ks.IndexOf(item.Key);
                            // The position argument is only used when no sheet of that name
                            // exists. The count goes to cell B1 next to the code.
                            WriteDataTableToExcel(index, tmp, workbook, item.Key, item.Count());
                        }
                        // ConfigureAwait(true) resumes on the captured UI context, so the message
                        // box after the save runs on the UI thread.
                        await workbook.SaveDocumentAsync(path).ConfigureAwait(true);
                        workbook.Dispose();
                        MessageService.ShowMessage(localization.GetString("SaveSuccessString"));
                    }
                });
            }
        }
        /// <summary>
        /// 导出GSAS格式数据库文件
        /// </summary>
        public DelegateCommand ExportDatabaseToGSASCommand
        {
            get
            {
                // Builds a copy of the current database that keeps only the five card tables and
                // sqlite_sequence. The current file is copied to the chosen path, the global
                // connection is pointed at the copy, every other table is dropped, and the
                // connection is then restored. The wait indicator starts before the dialog, so
                // both the OK and the cancel branch close it.
                return new DelegateCommand(() =>
                {
                    using System.Windows.Forms.SaveFileDialog dialog = new();
                    WaitHelper.StartWaiting();
                    dialog.InitialDirectory = OutputPath?.ToString();
                    dialog.Title = localization.GetString("SelectSavePathString");
                    dialog.Filter = "(*.db;*.db3;*.sqlite;*.sqlite3)|*.db;*.db3;*.sqlite;*.sqlite3";
                    if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        var dbInfo = DbHelper.DbInfo;
                        string path = dialog.FileName;
                        try
                        {
                            // The two-argument File.Copy will not overwrite an existing file. That
                            // IOException ends in the catch below, is only logged, and leaves the
                            // target untouched.
                            File.Copy(dbInfo.DbPath, path);
                            // GetAdoHelper builds its connection from DbHelper.DbInfo, so the
                            // global setting has to name the copy before the drops run. The
                            // finally block puts the original back even after a failure.
                            DbHelper.DbInfo = new DbConnectInfo { DbPath = path, DbType = PWMIS.Common.DBMSType.SQLite };
                            // sqlite_sequence is SQLite's own bookkeeping table for AUTOINCREMENT
                            // columns, so it is kept alongside the entity tables.
                            var keeptables = new List<string>
                    {
                        new CardRegionGeoWaSed().GetTableName(),
                        new CardGeochesoilmeas().GetTableName(),
                        new CardGeocherockmeas().GetTableName(),
                        new CardGeocheHMCmeas().GetTableName(),
                        new CardRegionGeoWaSedNew().GetTableName(),
                        "sqlite_sequence"
                    };
                            var adoHelper = DbHelper.GetAdoHelper(DbHelper.DbInfo);
                            // sqlite_master lists the schema objects; the type filter keeps only
                            // tables, so indexes and views are not passed to DROP TABLE.
                            var ds = adoHelper.ExecuteDataSet("select * from sqlite_master where type = 'table'");
                            if (ds != null)
                            {
                                for (int i = 0; i < ds.Tables.Count; i++)
                                {
                                    DataTable dt = ds.Tables[i];
                                    for (int j = 0; j < dt.Rows.Count; j++)
                                    {
                                        var tableName = dt.Rows[j]["name"];
                                        // The cast makes Contains the LINQ version with default
                                        // equality. A string cell compares by value against the
                                        // kept names, and the comparison is case-sensitive.
                                        if (!((IEnumerable<object>)keeptables).Contains(tableName))
                                        {
                                            string name = tableName?.ToString() ?? "";
                                            // Doubling any embedded double quote keeps the whole
                                            // name a single quoted SQLite identifier.
                                            adoHelper.ExecuteNonQuery("DROP TABLE \"" + name.Replace("\"", "\"\"") + "\"");
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            AppHost.Current.Logger?.Error(ex);
                        }
                        finally
                        {
                            DbHelper.DbInfo = dbInfo;
                            WaitHelper.CloseWaiting();
                        }
                    }
                    else
                    {
                        WaitHelper.CloseWaiting();
                    }
                });
            }
        }
        /// <summary>
        /// 是否输出Excel文档
        /// </summary>
        public bool IsExportExcelDocumentEnabled { get; set; }
        /// <summary>
        /// 是否输出Word文档
        /// </summary>
        public bool IsExportWordDocumentEnabled { get; set; }
        /// <summary>
        /// 是否输出Pdf文档
        /// </summary>
        public bool IsExportPdfDocumentEnabled { get; set; }
        /// <summary>
        /// 是否动态生成重复样编号列表
        /// </summary>
        public bool IsGenerateDuplicateSampleListEnabled { get; set; }
        /// <summary>
        /// 当前系统数据库路径
        /// </summary>
        public virtual string SystemDatabasePath { get; set; }
        /// <summary>
        /// 设置当前默认数据库
        /// </summary>
        /// <param name="window"></param>
        public void SetWindow(Window window)
        {
            // Stores the path of the database in use when the window is set up, for display. On
            // closing, the default connection is restored first, because QueryCommand may have
            // switched to an external file. Pending edits are offered for saving after that, so a
            // save runs against the default database, the only one editing is allowed on.
            SystemDatabasePath = DbHelper.DbInfo.DbPath;
            window.Closing += (s, e) =>
            {
                DbHelper.DbInfo = DefaultSqliteDbSourceExtension.GetDbConnectionInfo();
                CheckEditHistory();
            };
        }

        /// <summary>
        /// Asks only when edits are pending. Yes saves them; No discards them, because the history
        /// is cleared either way. Output is then re-enabled exactly when editing is off.
        /// </summary>
        private void CheckEditHistory()
        {
            if (editHistory.Count > 0 && MessageService.ShowQueryMessage(localization.GetString("DoYouWantToSaveSamplingCarInformationString")) == System.Windows.MessageBoxResult.Yes)
            {
                SaveCardEditInfo();
            }
            editHistory.Clear();
            AllowOutput = !AllowEditing;
        }

        /// <summary>
        /// 允许修改
        /// </summary>
        public virtual bool AllowEditing { get; set; }

        /// <summary>
        /// One data service per record table. QueryCommand picks one by QueryTypeIndex, or by
        /// QueryTableIndex for type 0. SaveCardEditInfo instead resolves IService&lt;T&gt; from the
        /// plugin provider at run time.
        /// </summary>
        private readonly IService<DeliverySample> checkHandover;
        private readonly IService<CheckGPS> gpsVerification;
        private readonly IService<CheckGeochegrse> checkGeochegrse;
        private readonly IService<CardGeocheHMCmeas> cardGeocheHMCmeas;
        private readonly IService<CardGeocherockmeas> cardGeocherockmeas;
        private readonly IService<CardGeochesoilmeas> cardGeochesoilmeas;
        private readonly IService<CardRegionGeoWaSed> cardRegionGeoWaSed;
        private readonly IService<CheckGeochegrmu> checkGeochegrmu;
        private readonly IService<CardRegionGeoWaSedNew> cardRegionGeoWaSedNew;
        /// <summary>
        /// Writes the Excel export in OutputAsync.
        /// </summary>
        private readonly IDocumentBuilder<DataTable> excelBuilder;
        private readonly ILocalization localization;
        private readonly IService<Check2Geochewildsamp> check2Geochewildsamp;
        private readonly IService<Check3Geochewildsamp> check3Geochewildsamp;
        private readonly IService<Check2_lndoorgc> check2lndoorgc;
        private readonly IService<Check3_lndoorgc> check3lndoorgc;
        private readonly IService<DiscripAdddiscard> discripAdddiscard;
        /// <summary>
        /// Decides from a user role whether editing is allowed, and records each saved column
        /// change.
        /// </summary>
        private readonly IEditRecordService editRecordService;
        /// <summary>
        /// Set only while edit mode is unlocked. SaveCardEditInfo reads its UserName for the change
        /// log, and QueryCommand restores edit mode after a query only while it is non-null.
        /// </summary>
        private UserInfo editUser;

        /// <summary>
        /// 输出记录
        /// </summary>
        private Dictionary<DataRowView, HashSet<string>> editHistory;

        /// <summary>
        /// The services are supplied by the host's dependency resolution; the constructor only
        /// stores them and creates an empty edit history.
        /// </summary>
        public DataQueryViewModel(ILocalization localization,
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
            // Maps each edited grid row to the set of column names changed in it. The names are
            // stored without values, so the values are read from the row at save time.
            editHistory = new Dictionary<DataRowView, HashSet<string>>();
        }
        /// <summary>
        /// 是否允许输出
        /// </summary>
        public virtual bool AllowOutput { get; set; }
        /// <summary>
        /// 更改编辑模式
        /// </summary>
        public DelegateCommand<CheckBox> ChangeEditModeCommand
        {
            get
            {
                // The CheckBox argument is the edit-mode toggle. Each refused unlock sets it back
                // to false, so it does not show edit mode as on.
                return new DelegateCommand<CheckBox>(c =>
                {
                    // Leaving edit mode also forgets the user who unlocked it, so re-entering
                    // requires the password again. Pending edits are offered for saving first,
                    // while that user is still known.
                    if (AllowEditing)
                    {
                        AllowEditing = false;
                        AllowOutput = true;
                        CheckEditHistory();
                        editUser = null;
                    }
                    else
                    {
                        // External database files are read-only here; editing needs the default
                        // database, whose rows datarowObjectDic maps to saveable entities.
                        if (IsExternalDatabaseEnabled)
                        {
                            MessageService.ShowMessage(localization.GetString("ExternalDatabaseNotAllowEditString"));
                            c.IsChecked = false;
                            return;
                        }
                        // Mode is a static setting on the dialog type; it is assigned before the
                        // dialog instance is resolved from the plugin provider.
                        ConfirmPasswordDialog.Mode = 2;
                        ConfirmPasswordDialog confirmPasswordDialog = AppHost.Current.PluginProvider.Get<ConfirmPasswordDialog>();
                        // A cancelled or failed password dialog returns false or null; both leave
                        // edit mode off.
                        if (!confirmPasswordDialog.ShowDialog().GetValueOrDefault())
                        {
                            c.IsChecked = false;
                            return;
                        }
                        editUser = confirmPasswordDialog.User;
                        // Editing needs both a confirmed password and a role that the edit-record
                        // service accepts. Output is disabled while editing is on.
                        if (editRecordService.CanEdit(editUser.UserRole))
                        {
                            AllowEditing = true;
                            AllowOutput = false;
                        }
                        else
                        {
                            // A user who passed the password check but lacks the role is dropped
                            // again, so no user lingers for a later query to restore.
                            MessageService.ShowMessage(localization.GetString("CurrentUserPermissionCannotModifyCardInformationString"));
                            c.IsChecked = false;
                            AllowOutput = true;
                            editUser = null;
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Records which cells of which row changed while editing. A change to the generated "Id"
        /// column is marked handled and never recorded. Repeated edits of one cell collapse into
        /// one entry in the HashSet, and the save writes only the cell's latest value.
        /// </summary>
        public DelegateCommand<CellValueChangedEventArgs> CellValueChangedCommand
        {
            get
            {
                return new DelegateCommand<CellValueChangedEventArgs>(args =>
                {
                    if (args.Cell.Property == "Id")
                    {
                        args.Handled = true;
                        return;
                    }
                    var rv = args.Row as DataRowView;
                    if (editHistory.TryGetValue(rv, out var hashSet))
                    {
                        hashSet.Add(args.Cell.Property);
                    }
                    else
                    {
                        editHistory[rv] = new HashSet<string> { args.Cell.Property };
                    }
                });
            }
        }

        public DelegateCommand<ShowingEditorEventArgs> ShowingEditorCommand
        {
            get
            {
                // Cancels editing for columns whose header caption equals one of these localized
                // names. The comparison uses the displayed caption text, so it depends on the grid
                // headers using the same localized strings. Every other column, apart from "Id"
                // handled above, stays editable.
                return new DelegateCommand<ShowingEditorEventArgs>(args =>
                {
                    string colName = args.Column.HeaderCaption.ToString();
                    if (new string[]{localization.GetString("sampleNo"),
                                        localization.GetString("ProjectNameString"),
                                        localization.GetString("projectname"),
                                        localization.GetString("date"),
                                        localization.GetString("Name_250K"),
                                        localization.GetString("Code_250K"),
                                        localization.GetString("Name_50K"),
                                        localization.GetString("Code_50K"),
                                        localization.GetString("GPS_DeviceNO"),
                                        localization.GetString("LongitudeString"),
                                        localization.GetString("LatitudeString"),
                                        localization.GetString("elevation"),
                                        localization.GetString("elevation_planned"),
                                        localization.GetString("elevation_alternative"),
                                        localization.GetString("AltitudeString"),
                                        localization.GetString("version"),
                                        localization.GetString("photos"),
                                        localization.GetString("c_Investigator"),
                                        localization.GetString("examiner"),
                                        localization.GetString("normalNo"),
                                        localization.GetString("sampletype"),
                                        localization.GetString("photosString"),
                                        localization.GetString("necessary_photos"),
                                        localization.GetString("rechecker")}.Contains(colName))
                    {
                        args.Cancel = true;
                    }
                });
            }
        }

        /// <summary>
        /// 保存卡片数据
        /// </summary>
        public DelegateCommand SaveCardCommand
        {
            get
            {
                // The method group is passed directly, so the command runs SaveCardEditInfo,
                // including its DbTransaction attribute, on the current instance.
                return new DelegateCommand(SaveCardEditInfo);
            }
        }
        /// <summary>
        /// 保存卡片信息
        /// </summary>
        [DbTransaction]
        public virtual void SaveCardEditInfo()
        {
            // Nothing is saved and no message is shown when no cell was edited.
            if (editHistory.Count == 0)
            {
                return;
            }
            foreach (var edit in editHistory)
            {
                // Rows not found in the map are skipped, for example rows of a table replaced by a
                // later query.
                if (datarowObjectDic.TryGetValue(edit.Key.Row, out var originObj))
                {
                    // The entity type is only known at run time, so List<T> is built by reflection
                    // and the entity is added as its single element.
                    var genericType = typeof(List<>).MakeGenericType(originObj.GetType());
                    var list = genericType.CreateInstance();
                    list.GetType().GetMethod("Add").Invoke(list, new object[] { originObj });
                    // ToDataTableAllProperty is found by name and closed over the entity type,
                    // giving a one-row table whose columns are the entity's properties. Every
                    // edited column name must exist there, or the indexer below throws.
                    DataTable dataTable = typeof(DataTableExtension2).GetMethods().First(p => p.Name == "ToDataTableAllProperty")
                                                  .MakeGenericMethod(originObj.GetType()).Invoke(null, new object[] { list }) as DataTable;
                    foreach (var col in edit.Value)
                    {
                        // Records who changed which column of which record, before the edit is
                        // written over the old value. The record id is the entity's "ID" field,
                        // which every card type keeps.
                        editRecordService.Add(originObj, (string)((dynamic)originObj)["ID"], col, dataTable.Rows[0][col], edit.Key.Row[col], editUser.UserName);
                        // The old value from the entity-based row is logged before it is
                        // overwritten with the grid value. For a cell changed from "5" to "7", the
                        // log gets "5" then "7", and the row then holds "7".
                        dataTable.Rows[0][col] = edit.Key.Row[col];
                    }
                    // The patched one-row table is turned back into an entity. Cast<T> and
                    // ToList<T> produce the typed List<T> the service's Update expects.
                    var ret = typeof(Enumerable).GetMethod("Cast").MakeGenericMethod(originObj.GetType()).Invoke(null, new object[] { dataTable.ToList(originObj.GetType()) });
                    var tempObj2 = typeof(Enumerable).GetMethod("ToList").MakeGenericMethod(originObj.GetType()).Invoke(null, new object[] { ret });
                    // IService<T> is resolved from the plugin provider for the entity's own type,
                    // which is how the five card types share this one save path.
                    var serviceType = typeof(IService<>).MakeGenericType(originObj.GetType());
                    var service = AppHost.Current.PluginProvider.Get(serviceType);
                    // The last method named "Update" in the reflection list is invoked with the
                    // one-element list.
                    service.GetType().GetMethods().Last(m => m.Name == "Update").Invoke(service, new[] { tempObj2 });
                }
            }
            // The history is cleared only after every row was written. An exception part-way
            // leaves it intact, so CheckEditHistory will offer the save again.
            editHistory.Clear();
            MessageService.ShowMessage(localization.GetString("SaveSuccessString"));
        }

        /// <summary>
        /// The dialog opens at the current OutputPath when there is one. Its result is ignored and
        /// SelectedPath is read either way. On cancel, SelectedPath keeps the preset value, so an
        /// existing path survives. Returns whether a non-empty path is now set.
        /// </summary>
        private bool CheckOutputPath()
        {
            using System.Windows.Forms.FolderBrowserDialog fbd = new();
            if (!string.IsNullOrEmpty(OutputPath))
            {
                fbd.SelectedPath = OutputPath;
            }
            fbd.ShowDialog();
            OutputPath = fbd.SelectedPath;
            return !string.IsNullOrEmpty(OutputPath);
        }

        /// <summary>
        /// 查询
        /// </summary>
        public DelegateCommand<GridControl> QueryCommand
        {
            get
            {
                // Pending edits are settled first, because this query replaces the rows and clears
                // datarowObjectDic. Edits recorded against the old rows could not be saved
                // afterwards.
                return new DelegateCommand<GridControl>(control =>
                {
                    CheckEditHistory();
                    // Only type 0, the card tables, can be edited. Every other type forces edit
                    // mode off and output on.
                    if (QueryTypeIndex != 0)
                    {
                        AllowOutput = true;
                        AllowEditing = false;
                    }
                    else
                    {
                        // Editing stays refused on an external database file, as when it is
                        // unlocked.
                        AllowEditing = editUser != null && !IsExternalDatabaseEnabled;
                        // Output and editing are kept mutually exclusive.
                        AllowOutput = !AllowEditing;
                    }
                    ((CheckBox)control.Tag).IsChecked = false;

                    // An external file must exist before it is queried; a missing or empty path
                    // shows an error and leaves the previous results in place.
                    if (IsExternalDatabaseEnabled)
                    {
                        if (!File.Exists(ExternalDatabaseFile))
                        {
                            MessageService.ShowError(localization.GetString("PleaseSelectDataFirsttring")); //请选择数据文件
                            return;
                        }
                        // The global connection stays on the external file after the query. It is
                        // reset by the next non-external query or by closing the window.
                        DbHelper.DbInfo = new DbConnectInfo { DbPath = ExternalDatabaseFile, DbType = PWMIS.Common.DBMSType.SQLite };
                    }
                    else
                    {
                        DbHelper.DbInfo = DefaultSqliteDbSourceExtension.GetDbConnectionInfo();
                    }

                    // queryResult stays null if no case below matches.
                    IEnumerable<object> queryResult = null;
                    datarowObjectDic.Clear();
                    // Every case loads the whole table with GetAll and filters in memory, unless
                    // IsFullTableQuery skips all filters. The time window is inclusive at both
                    // ends. Person and sample-id tests are two-way substring matches: input "AB"
                    // keeps "ABC", which contains it, and "A", which it contains. Records with
                    // empty fields are removed first, since every string contains "".
                    switch (QueryTypeIndex)
                    {
                        // Type 9 filters Date, the Examiner field as the person, and Sample_id,
                        // and orders by Date.
                        case 9:
                            //采样变更说明
                            var discrips = discripAdddiscard.GetAll().AsEnumerable();
                            if (!IsFullTableQuery)
                            {
                                if (TimeChecked)
                                {
                                    discrips = discrips.Where(p => p.Date >= startTime && p.Date <= EndTime);
                                }
                                if (!string.IsNullOrEmpty(Investigator))
                                {
                                    discrips = discrips.Where(p => !string.IsNullOrEmpty(p.Examiner))
                                                       .Where(p => p.Examiner.Contains(Investigator) || Investigator.Contains(p.Examiner));
                                }
                                if (!string.IsNullOrEmpty(SampleId))
                                {
                                    discrips = discrips.Where(p => !string.IsNullOrEmpty(p.Sample_id))
                                                       .Where(p => p.Sample_id.Contains(SampleId) || SampleId.Contains(p.Sample_id));
                                }
                            }
                            queryResult = discrips.OrderBy(p => p.Date);
                            break;
                        // Type 8 filters Viewdate and Recorder only. It has no sample-id filter,
                        // which is why the sample id box is disabled for it.
                        case 8:
                            //GPS验证卡片
                            var gps = gpsVerification.GetAll().AsEnumerable();
                            if (!IsFullTableQuery)
                            {
                                if (TimeChecked)
                                {
                                    gps = gps.Where(p => p.Viewdate >= startTime && p.Viewdate <= EndTime);
                                }
                                if (!string.IsNullOrEmpty(Investigator))
                                {
                                    gps = gps.Where(p => !string.IsNullOrEmpty(p.Recorder))
                                             .Where(p => p.Recorder.Contains(Investigator) || Investigator.Contains(p.Recorder));
                                }
                            }
                            queryResult = gps.OrderBy(p => p.Viewdate);
                            break;
                        // Type 7 uses s_date, sampreceiver as the person, and sample_id, and
                        // orders by s_date.
                        case 7:
                            //野外样品交接卡
                            var hands = checkHandover.GetAll().AsEnumerable();
                            if (!IsFullTableQuery)
                            {
                                if (TimeChecked)
                                {
                                    hands = hands.Where(p => p.s_date >= startTime && p.s_date <= EndTime);
                                }
                                if (!string.IsNullOrEmpty(Investigator))
                                {
                                    hands = hands.Where(p => !string.IsNullOrEmpty(p.sampreceiver))
                                                 .Where(p => p.sampreceiver.Contains(Investigator) || Investigator.Contains(p.sampreceiver));
                                }
                                if (!string.IsNullOrEmpty(SampleId))
                                {
                                    hands = hands.Where(p => !string.IsNullOrEmpty(p.sample_id))
                                              .Where(p => p.sample_id.Contains(SampleId) || SampleId.Contains(p.sample_id));
                                }
                            }
                            queryResult = hands.OrderBy(p => p.s_date);
                            break;
                        // Type 6 uses checkdate, check_sampler and sample_id.
                        case 6:
                            //样品采集质量控制记录表(现场三级)
                            var c3Samples = check3Geochewildsamp.GetAll().AsEnumerable();
                            if (!IsFullTableQuery)
                            {
                                if (TimeChecked)
                                {
                                    c3Samples = c3Samples.Where(p => p.checkdate >= startTime && p.checkdate <= EndTime);
                                }
                                if (!string.IsNullOrEmpty(Investigator))
                                {
                                    c3Samples = c3Samples.Where(p => !string.IsNullOrEmpty(p.check_sampler))
                                                         .Where(p => p.check_sampler.Contains(Investigator) || Investigator.Contains(p.check_sampler));
                                }
                                if (!string.IsNullOrEmpty(SampleId))
                                {
                                    c3Samples = c3Samples.Where(p => !string.IsNullOrEmpty(p.sample_id))
                                              .Where(p => p.sample_id.Contains(SampleId) || SampleId.Contains(p.sample_id));
                                }
                            }
                            queryResult = c3Samples.OrderBy(p => p.checkdate);
                            break;
                        // Type 5 filters the same three fields as type 6, on its own table.
                        case 5:
                            //样品采集质量控制记录表(现场二级)
                            var c2Samples = check2Geochewildsamp.GetAll().AsEnumerable();
                            if (!IsFullTableQuery)
                            {
                                if (TimeChecked)
                                {
                                    c2Samples = c2Samples.Where(p => p.checkdate >= startTime && p.checkdate <= EndTime);
                                }
                                if (!string.IsNullOrEmpty(Investigator))
                                {
                                    c2Samples = c2Samples.Where(p => !string.IsNullOrEmpty(p.check_sampler))
                                                         .Where(p => p.check_sampler.Contains(Investigator) || Investigator.Contains(p.check_sampler));
                                }
                                if (!string.IsNullOrEmpty(SampleId))
                                {
                                    c2Samples = c2Samples.Where(p => !string.IsNullOrEmpty(p.sample_id))
                                              .Where(p => p.sample_id.Contains(SampleId) || SampleId.Contains(p.sample_id));
                                }
                            }
                            queryResult = c2Samples.OrderBy(p => p.checkdate);
                            break;
                        // Type 4 uses checkdate, check_sampler and sample_id.
                        case 4:
                            //样品采集质量控制记录表(室内三级)
                            var c3InnerSamples = check3lndoorgc.GetAll().AsEnumerable();
                            if (!IsFullTableQuery)
                            {
                                if (TimeChecked)
                                {
                                    c3InnerSamples = c3InnerSamples.Where(p => p.checkdate >= startTime && p.checkdate <= EndTime);
                                }
                                if (!string.IsNullOrEmpty(Investigator))
                                {
                                    c3InnerSamples = c3InnerSamples.Where(p => !string.IsNullOrEmpty(p.check_sampler))
                                                                   .Where(p => p.check_sampler.Contains(Investigator) || Investigator.Contains(p.check_sampler));
                                }
                                if (!string.IsNullOrEmpty(SampleId))
                                {
                                    c3InnerSamples = c3InnerSamples.Where(p => !string.IsNullOrEmpty(p.sample_id))
                                                                   .Where(p => p.sample_id.Contains(SampleId) || SampleId.Contains(p.sample_id));
                                }
                            }
                            queryResult = c3InnerSamples.OrderBy(p => p.checkdate);
                            break;
                        // Type 3 uses the same fields as type 4, on its own table.
                        case 3:
                            //样品采集质量控制记录表(室内二级)
                            var c2InnerSamples = check2lndoorgc.GetAll().AsEnumerable();
                            if (!IsFullTableQuery)
                            {
                                if (TimeChecked)
                                {
                                    c2InnerSamples = c2InnerSamples.Where(p => p.checkdate >= startTime && p.checkdate <= EndTime);
                                }
                                if (!string.IsNullOrEmpty(Investigator))
                                {
                                    c2InnerSamples = c2InnerSamples.Where(p => !string.IsNullOrEmpty(p.check_sampler))
                                                                   .Where(p => p.check_sampler.Contains(Investigator) || Investigator.Contains(p.check_sampler));
                                }
                                if (!string.IsNullOrEmpty(SampleId))
                                {
                                    c2InnerSamples = c2InnerSamples.Where(p => !string.IsNullOrEmpty(p.sample_id))
                                                                   .Where(p => p.sample_id.Contains(SampleId) || SampleId.Contains(p.sample_id));
                                }
                            }
                            queryResult = c2InnerSamples.OrderBy(p => p.checkdate);
                            break;
                        // Type 2 uses Checkdate, Selftester as the person, and Sample_id.
                        case 2:
                            //样品采集质量控制记录表(互检)
                            var samples3 = checkGeochegrmu.GetAll().AsEnumerable();
                            if (!IsFullTableQuery)
                            {
                                if (TimeChecked)
                                {
                                    samples3 = samples3.Where(p => p.Checkdate >= startTime && p.Checkdate <= EndTime);
                                }
                                if (!string.IsNullOrEmpty(Investigator))
                                {
                                    samples3 = samples3.Where(p => !string.IsNullOrEmpty(p.Selftester))
                                                       .Where(p => p.Selftester.Contains(Investigator) || Investigator.Contains(p.Selftester));
                                }
                                if (!string.IsNullOrEmpty(SampleId))
                                {
                                    samples3 = samples3.Where(p => !string.IsNullOrEmpty(p.Sample_id))
                                                       .Where(p => p.Sample_id.Contains(SampleId) || SampleId.Contains(p.Sample_id));
                                }
                            }
                            queryResult = samples3.OrderBy(p => p.Checkdate);
                            break;
                        // Type 1 uses checkdate, selftester and sample_id, in the lower-case
                        // spelling of its entity.
                        case 1:
                            //样品采集质量控制记录表(自检)
                            var samples2 = checkGeochegrse.GetAll().AsEnumerable();
                            if (!IsFullTableQuery)
                            {
                                if (TimeChecked)
                                {
                                    samples2 = samples2.Where(p => p.checkdate >= startTime && p.checkdate <= EndTime);
                                }
                                if (!string.IsNullOrEmpty(Investigator))
                                {
                                    samples2 = samples2.Where(p => !string.IsNullOrEmpty(p.selftester))
                                                       .Where(p => p.selftester.Contains(Investigator) || Investigator.Contains(p.selftester));
                                }
                                if (!string.IsNullOrEmpty(SampleId))
                                {
                                    samples2 = samples2.Where(p => !string.IsNullOrEmpty(p.sample_id))
                                                       .Where(p => p.sample_id.Contains(SampleId) || SampleId.Contains(p.sample_id));
                                }
                            }
                            queryResult = samples2.OrderBy(p => p.checkdate);
                            break;
                        case 0:
                            // Card tables 1–4 filter on Samdete, Sampler and Sample_id but order
                            // by Checkdate. Table 0 has its own fields and the map-sheet filters.
                            switch (QueryTableIndex)
                            {
                                case 1:
                                    //水系
                                    var samples4 = cardRegionGeoWaSed.GetAll().AsEnumerable();
                                    if (!IsFullTableQuery)
                                    {
                                        if (TimeChecked)
                                        {
                                            samples4 = samples4.Where(p => p.Samdete >= startTime && p.Samdete <= EndTime);
                                        }
                                        if (!string.IsNullOrEmpty(Investigator))
                                        {
                                            samples4 = samples4.Where(p => !string.IsNullOrEmpty(p.Sampler))
                                                               .Where(p => p.Sampler.Contains(Investigator) || Investigator.Contains(p.Sampler));
                                        }
                                        if (!string.IsNullOrEmpty(SampleId))
                                        {
                                            samples4 = samples4.Where(p => !string.IsNullOrEmpty(p.Sample_id))
                                                          .Where(p => p.Sample_id.Contains(SampleId) || SampleId.Contains(p.Sample_id));
                                        }
                                    }
                                    queryResult = samples4.OrderBy(p => p.Checkdate);
                                    break;
                                case 2:
                                    //土壤
                                    var soils = cardGeochesoilmeas.GetAll().AsEnumerable();
                                    if (!IsFullTableQuery)
                                    {
                                        if (TimeChecked)
                                        {
                                            soils = soils.Where(p => p.Samdete >= startTime && p.Samdete <= EndTime);
                                        }
                                        if (!string.IsNullOrEmpty(Investigator))
                                        {
                                            soils = soils.Where(p => !string.IsNullOrEmpty(p.Sampler))
                                                         .Where(p => p.Sampler.Contains(Investigator) || Investigator.Contains(p.Sampler));
                                        }
                                        if (!string.IsNullOrEmpty(SampleId))
                                        {
                                            soils = soils.Where(p => !string.IsNullOrEmpty(p.Sample_id))
                                                         .Where(p => p.Sample_id.Contains(SampleId) || SampleId.Contains(p.Sample_id));
                                        }
                                    }
                                    queryResult = soils.OrderBy(p => p.Checkdate);
                                    break;
                                case 3:
                                    //岩石
                                    var rocks = cardGeocherockmeas.GetAll().AsEnumerable();
                                    if (!IsFullTableQuery)
                                    {
                                        if (TimeChecked)
                                        {
                                            rocks = rocks.Where(p => p.Samdete >= startTime && p.Samdete <= EndTime);
                                        }
                                        if (!string.IsNullOrEmpty(Investigator))
                                        {
                                            rocks = rocks.Where(p => !string.IsNullOrEmpty(p.Sampler))
                                                         .Where(p => p.Sampler.Contains(Investigator) || Investigator.Contains(p.Sampler));
                                        }
                                        if (!string.IsNullOrEmpty(SampleId))
                                        {
                                            rocks = rocks.Where(p => !string.IsNullOrEmpty(p.Sample_id))
                                                         .Where(p => p.Sample_id.Contains(SampleId) || SampleId.Contains(p.Sample_id));
                                        }
                                    }
                                    queryResult = rocks.OrderBy(p => p.Checkdate);
                                    break;
                                case 4:
                                    //HMC
                                    var hmcs = cardGeocheHMCmeas.GetAll().AsEnumerable();
                                    if (!IsFullTableQuery)
                                    {
                                        if (TimeChecked)
                                        {
                                            hmcs = hmcs.Where(p => p.Samdete >= startTime && p.Samdete <= EndTime);
                                        }
                                        if (!string.IsNullOrEmpty(Investigator))
                                        {
                                            hmcs = hmcs.Where(p => !string.IsNullOrEmpty(p.Sampler))
                                                       .Where(p => p.Sampler.Contains(Investigator) || Investigator.Contains(p.Sampler));
                                        }
                                        if (!string.IsNullOrEmpty(SampleId))
                                        {
                                            hmcs = hmcs.Where(p => !string.IsNullOrEmpty(p.Sample_id))
                                                       .Where(p => p.Sample_id.Contains(SampleId) || SampleId.Contains(p.Sample_id));
                                        }
                                    }
                                    queryResult = hmcs.OrderBy(p => p.Checkdate);
                                    break;
                                case 0:
                                    // Table 0 filters on Date and Sample_No. It also applies the
                                    // 50K and 250K map-sheet filters whenever their lists are
                                    // non-empty; unchecking a box empties its list, which switches
                                    // that filter off.
                                    var samples0 = cardRegionGeoWaSedNew.GetAll().AsEnumerable();
                                    if (!IsFullTableQuery)
                                    {
                                        if (TimeChecked)
                                        {
                                            samples0 = samples0.Where(p => p.Date >= startTime && p.Date <= EndTime);
                                        }
                                        if (!string.IsNullOrEmpty(Investigator))
                                        {
                                            samples0 = samples0.Where(p => !string.IsNullOrEmpty(p.Sampler))
                                                               .Where(p => p.Sampler.Contains(Investigator) || Investigator.Contains(p.Sampler));
                                        }
                                        if (!string.IsNullOrEmpty(SampleId))
                                        {
                                            samples0 = samples0.Where(p => !string.IsNullOrEmpty(p.Sample_No))
                                                          .Where(p => p.Sample_No.Contains(SampleId) || SampleId.Contains(p.Sample_No));
                                        }
                                        if (MapsheetIndex != -1 && MapsheetDatas != null)
                                        {
                                            if (MapsheetDatas?.Count != 0 && MapsheetDatas.Count >= MapsheetIndex)
                                            {
                                                // Uses the same two-way match as the map-sheet
                                                // lists, so selecting "AB1" also keeps records coded
                                                // "AB12" or "AB".
                                                samples0 = samples0.Where(p => !string.IsNullOrEmpty(p.Code_50K))
                                                                   .Where(p => p.Code_50K.Contains(MapsheetDatas[MapsheetIndex]) || MapsheetDatas[MapsheetIndex].Contains(p.Code_50K));
                                            }
                                        }
                                        if (Mapsheet250Index != -1 && Mapsheet250Datas != null)
                                        {
                                            if (Mapsheet250Datas?.Count != 0 && Mapsheet250Datas.Count >= Mapsheet250Index)
                                            {
                                                samples0 = samples0.Where(p => !string.IsNullOrEmpty(p.Code_250K))
                                                                   .Where(p => p.Code_250K.Contains(Mapsheet250Datas[Mapsheet250Index]) || Mapsheet250Datas[Mapsheet250Index].Contains(p.Code_250K));
                                            }
                                        }
                                    }
                                    queryResult = samples0.OrderBy(p => p.Checkdate);
                                    // The label lists the distinct 250K codes of the filtered
                                    // records, joined by commas, in first-appearance order.
                                    MapSheetLabelText = string.Join(",", samples0.Select(s => s.Code_250K).Distinct());
                                    break;
                                default:
                                    break;
                            }
                            break;
                    }

                    // Materialising once fixes the order, so row i of QueryData and entity i below
                    // are the same record.
                    List<object> realObject = queryResult != null ? queryResult.ToList() : null;
                    // The setter adds the leading Id column, so every data column sits one
                    // position to the right in QueryData.
                    QueryData = realObject.ToDataTable();
                    //强制设置显示列
                    if (QueryTypeIndex == 0 && QueryTableIndex == 0 && realObject.Count > 0)
                    {
                        // For card table 0 with results, grid column 11 is moved to display
                        // position 1.
                        control.Columns[11].VisibleIndex = 1;
                    }
                    // Links each row of the new QueryData to its entity by index. Saving, output
                    // and map display all look entities up through this map.
                    realObject.ForEach((p, i) =>
                    {
                        datarowObjectDic[QueryData.Rows[i]] = p;
                    });
                    // The count is shown even when it is zero, before the no-data message.
                    AmountLabelText = realObject.Count.ToString();
                    if (QueryData == null || QueryData.Rows.Count == 0)
                    {
                        MessageService.ShowMessage(localization.GetString("NoDataString")); //没有查询到数据
                        return;
                    }
                });
            }
        }
        /// <summary>
        /// 未编辑数据缓存
        /// </summary>
        readonly Dictionary<DataRow, object> datarowObjectDic = new();
        /// <summary>
        /// 显示
        /// </summary>
        public DelegateCommand<GridControl> DisplayCommand
        {
            get
            {
                // Draws the selected rows, or all rows when none are selected, as points on the
                // map. Layers drawn earlier by this view model are removed first. Only type 0 card
                // tables produce a layer, and an empty row set draws nothing.
                return new DelegateCommand<GridControl>(grid =>
                {
                    if (QueryData == null)
                    {
                        return; //没有查询到数据
                    }
                    DeleteLayers();
                    AxMapControl control = AppHost.Current.PluginProvider.Get<MapControlPage>().MapControl;
                    List<GpxModel> coordinates = new();
                    // WKID 4326 is the WGS 84 geographic system, so the coordinates are taken as
                    // decimal degrees.
                    ISpatialReference spatialReference = CoorTransformUtility.GetSpatialReferenceByWkid(4326);
                    var layer = default(ESRI.ArcGIS.Carto.IFeatureLayer);
                    string layerName = "cardSamples";
                    // Selected grid items are DataRowViews; taking their Row gives the same
                    // DataRow keys that datarowObjectDic uses.
                    var rows = grid.SelectedItems.Count == 0 ? QueryData.AsEnumerable() : grid.SelectedItems.Cast<DataRowView>().Select(p => p.Row);
                    if (QueryTypeIndex == 0)
                    {
                        switch (QueryTableIndex)
                        {
                            case 1:
                                foreach (DataRow row in rows)
                                {
                                    // Tables 1–4 take Ordinate as latitude and Abscissa as
                                    // longitude; table 0 below uses its Latitude and Longitude
                                    // fields.
                                    var result = datarowObjectDic[row] as CardRegionGeoWaSed;
                                    coordinates.Add(new GpxModel { SampleId = result.Sample_id, Lat = result.Ordinate, Lon = result.Abscissa });
                                }
                                if (coordinates.Count == 0)
                                {
                                    break;
                                }
                                layer = DocumentUtility.CreateShpByList(coordinates, layerName, spatialReference);
                                break;
                            case 2:

                                foreach (DataRow row in rows)
                                {
                                    var result = datarowObjectDic[row] as CardGeochesoilmeas;
                                    coordinates.Add(new GpxModel { SampleId = result.Sample_id, Lat = result.Ordinate, Lon = result.Abscissa });
                                }
                                if (coordinates.Count == 0)
                                {
                                    break;
                                }
                                layer = DocumentUtility.CreateShpByList(coordinates, layerName, spatialReference);
                                break;
                            case 3:
                                foreach (DataRow row in rows)
                                {
                                    var result = datarowObjectDic[row] as CardGeocherockmeas;
                                    coordinates.Add(new GpxModel { SampleId = result.Sample_id, Lat = result.Ordinate, Lon = result.Abscissa });
                                }
                                if (coordinates.Count == 0)
                                {
                                    break;
                                }
                                layer = DocumentUtility.CreateShpByList(coordinates, layerName, spatialReference);
                                break;
                            case 4:
                                foreach (DataRow row in rows)
                                {
                                    var result = datarowObjectDic[row] as CardGeocheHMCmeas;
                                    coordinates.Add(new GpxModel { SampleId = result.Sample_id, Lat = result.Ordinate, Lon = result.Abscissa });
                                }
                                if (coordinates.Count == 0)
                                {
                                    break;
                                }
                                layer = DocumentUtility.CreateShpByList(coordinates, layerName, spatialReference);
                                break;
                            case 0:
                                foreach (DataRow row in rows)
                                {
                                    var result = datarowObjectDic[row] as CardRegionGeoWaSedNew;
                                    coordinates.Add(new GpxModel { SampleId = result.Sample_No, Lat = result.Latitude, Lon = result.Longitude });
                                }
                                if (coordinates.Count != 0)
                                {
                                    layer = DocumentUtility.CreateShpByList(coordinates, layerName, spatialReference);
                                }
                                break;
                        }
                    }
                    // The new layer replaces the tracked list, is added to the map, and the view
                    // zooms to the layer's extent before a full redraw.
                    if (layer != null)
                    {
                        MapLayers?.Clear();
                        MapLayers = new();
                        MapLayers.Add(layer);
                        control.AddLayer(layer);
                        control.ActiveView.Extent = (layer as ESRI.ArcGIS.Geodatabase.IGeoDataset).Extent;
                        control.ActiveView.PartialRefresh(ESRI.ArcGIS.Carto.esriViewDrawPhase.esriViewAll, null, null);
                    }

                });
            }
        }

        /// <summary>
        /// Removes every layer this view model added. A failed removal is ignored so the remaining
        /// layers are still removed. The list is then replaced with an empty one.
        /// </summary>
        public void DeleteLayers()
        {
            var mapControl = AppHost.Current.PluginProvider.Get<MapControlPage>().MapControl;
            foreach (var item in MapLayers)
            {
                try
                {
                    mapControl.Map.DeleteLayer(item);
                }
                catch
                {
                }
            }
            MapLayers?.Clear();
            MapLayers = new();
        }

        /// <summary>
        /// Holds the layers this view model put on the map, so DeleteLayers can take exactly those
        /// off again.
        /// </summary>
        List<ESRI.ArcGIS.Carto.IFeatureLayer> MapLayers;
        /// <summary>
        /// 输出命令
        /// </summary>
        public virtual AsyncCommand<GridControl> OutputCommand
        {
            get
            {
                return new AsyncCommand<GridControl>(OutputAsync);
            }
        }
        /// <summary>
        /// Exports the selected rows, or all rows when none are selected, to the formats that are
        /// switched on. Nothing happens before a query. A missing output path opens the folder
        /// dialog, and cancelling it stops the export.
        /// </summary>
        public virtual async Task OutputAsync(GridControl c)
        {
            if (QueryData == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(OutputPath))
            {
                if (!CheckOutputPath())
                {
                    return;
                }
            }
            WaitHelper.StartWaiting();
            // The copy has the same column names as QueryData, including Id, but all columns are
            // string-typed, so every export reads text values.
            DataTable dt = new DataTable();
            foreach (DataColumn item in QueryData.Columns)
            {
                dt.Columns.Add(item.ColumnName, typeof(string));
            }
            // The entity list is filled in the same order as the rows of dt, so card documents and
            // table rows describe the same records.
            List<object> rowRealObject = new List<object>(c.SelectedItems.Count);
            if (c.SelectedItems.Count > 0)
            {
                foreach (DataRowView row in c.SelectedItems.Cast<DataRowView>())
                {
                    dt.Rows.Add(row.Row.ItemArray);
                    rowRealObject.Add(datarowObjectDic[row.Row]);
                }
            }
            else
            {
                foreach (DataRow row in QueryData.Rows)
                {
                    dt.Rows.Add(row.ItemArray);
                    rowRealObject.Add(datarowObjectDic[row]);
                }
            }
            // The grid's Tag CheckBox carries a ComboBox in its own Tag, and the text of its
            // selected item starts the file name. When its first entry is selected, that
            // ComboBox's Tag holds a second ComboBox whose text is appended after a dash, e.g. "X"
            // and "Y" give "X-Y".
            var cboType = (ComboBox)((CheckBox)c.Tag).Tag;
            var suffix = ((ComboBoxItem)cboType.Items[cboType.SelectedIndex]).Content.ToString();
            if (cboType.SelectedIndex == 0)
            {
                var cboSource = (ComboBox)cboType.Tag;
                suffix += $"-{((ComboBoxItem)cboSource.Items[cboSource.SelectedIndex]).Content}";
            }
            // The global document options with AddMathRound(8) are passed to every builder call
            // below except the PDF branch of OutputFileAndLaunchAsync.
            var op = DocumentOptions.CreateByGlobal().AddMathRound(8);
            if (IsExportExcelDocumentEnabled)
            {
                // The Excel file name is the prefix followed by a 14-digit timestamp and ".xlsx",
                // written into OutputPath.
                string targetFile = Path.Combine(OutputPath, suffix + DateTime.Now.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture) + ".xlsx");
                await excelBuilder.FillData(dt).SetOptions(op).SetTemplate(".xlsx").Build().WriteAsync(targetFile).ConfigureAwait(true);
            }
            // Templates live under the application's templates folder: a Chinese file when the
            // language name contains "zh", otherwise one under templates\en. Card tables and types
            // 8 and 9 get one document per record, merged into one. Types 1–7 fill a single
            // document with the whole list.
            if (IsExportWordDocumentEnabled || IsExportPdfDocumentEnabled)
            {
                var pluginProvider = AppHost.Current.PluginProvider;
                string templateFileName;
                IEnumerable<string> lst;
                switch (QueryTypeIndex)
                {
                    case 0:
                        IEnumerable<string> mergeFiles = null;
                        switch (QueryTableIndex)
                        {
                            case 1:
                                string templateSamWaterFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "templates\\" + (localization.CurrentLanguageName.Contains("zh") ? "水系沉积物采样记录卡" : "en\\Streamsediment card") + ".docx");
                                templateFileName = Path.GetFileNameWithoutExtension(templateSamWaterFile);
                                // Card documents are filled from the stored entities rather than
                                // the string copy, so typed values such as dates reach the
                                // template unchanged.
                                mergeFiles = await BuildMergeWordFilesAsync<CardRegionGeoWaSed>(templateSamWaterFile, rowRealObject, op);
                                MergeWordFileAndLaunch(mergeFiles, templateFileName);
                                break;
                            case 2:
                                string templateSoilFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "templates\\" + (localization.CurrentLanguageName.Contains("zh") ? "土壤采样记录卡" : "en\\Soil Card") + ".docx");
                                templateFileName = Path.GetFileNameWithoutExtension(templateSoilFile);
                                mergeFiles = await BuildMergeWordFilesAsync<CardGeochesoilmeas>(templateSoilFile, rowRealObject, op);
                                MergeWordFileAndLaunch(mergeFiles, templateFileName);
                                break;
                            case 3:
                                string templateRockFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "templates\\" + (localization.CurrentLanguageName.Contains("zh") ? "岩石采样记录卡" : "en\\Rock card") + ".docx");
                                templateFileName = Path.GetFileNameWithoutExtension(templateRockFile);
                                mergeFiles = await BuildMergeWordFilesAsync<CardGeocherockmeas>(templateRockFile, rowRealObject, op);
                                MergeWordFileAndLaunch(mergeFiles, templateFileName);
                                break;
                            case 4:
                                string templateHMCFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "templates\\" + (localization.CurrentLanguageName.Contains("zh") ? "重砂采样记录卡" : "en\\HMC Card") + ".docx");
                                templateFileName = Path.GetFileNameWithoutExtension(templateHMCFile);
                                mergeFiles = await BuildMergeWordFilesAsync<CardGeocheHMCmeas>(templateHMCFile, rowRealObject, op);
                                MergeWordFileAndLaunch(mergeFiles, templateFileName);
                                break;
                            case 0:
                                string templateSamWaterNewFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "templates\\" + (localization.CurrentLanguageName.Contains("zh") ? "新水系沉积物采样记录卡" : "en\\Streamsediment_new card") + ".docx");
                                templateFileName = Path.GetFileNameWithoutExtension(templateSamWaterNewFile);
                                mergeFiles = await BuildMergeWordFilesAsync<CardRegionGeoWaSedNew>(templateSamWaterNewFile, rowRealObject, op);
                                MergeWordFileAndLaunch(mergeFiles, templateFileName);
                                break;
                        }
                        // The per-record files are only intermediate input for the merge and are
                        // deleted once the merged output exists.
                        mergeFiles.ForEach(p =>
                        {
                            File.Delete(p);
                        });
                        break;
                    case 1:
                        //数据卡自检
                        var data_1 = dt.ToList<CheckGeochegrse>();
                        // Num is set to the size of the record's group by check date text. Three
                        // records sharing one checkdate each get Num 3; a lone date gets 1.
                        data_1.GroupBy(p => p.checkdate.ToString(CultureInfo.InvariantCulture))
                        .ToDictionary(k => k.Key, v => v.ToList()).Values.ForEach(p =>
                        {
                            p.ForEach(i => { i.Num = p.Count; });
                        });
                        string templateSelfFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "templates\\" + (localization.CurrentLanguageName.Contains("zh") ? "样品采集质量控制记录表（自检）" : "en\\Self checking") + ".docx");
                        string templateSelfFileName = Path.GetFileNameWithoutExtension(templateSelfFile);
                        await OutputFileAndLaunchAsync(templateSelfFile, templateSelfFileName, data_1, op);
                        break;
                    case 2:
                        //数据卡互检
                        var data_2 = dt.ToList<CheckGeochegrmu>();
                        data_2.GroupBy(p => p.Checkdate.ToString(CultureInfo.InvariantCulture))
                        .ToDictionary(k => k.Key, v => v.ToList()).Values.ForEach(p =>
                        {
                            p.ForEach(i => { i.Num = p.Count; });
                        });
                        string templateMutualCheckFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "templates\\" + (localization.CurrentLanguageName.Contains("zh") ? "样品采集质量控制记录表（互检）" : "en\\Mutual checking") + ".docx");
                        string templateMutualCheckFileName = Path.GetFileNameWithoutExtension(templateMutualCheckFile);

                        await OutputFileAndLaunchAsync(templateMutualCheckFile, templateMutualCheckFileName, data_2, op);

                        break;
                    case 3:
                        //样品采集质量控制记录表(室内二级)
                        var mode_3 = dt.ToList<Check2_lndoorgc>();
                        // Here the group key joins the check date with the signature and status
                        // fields, so records only share a Num when all of them match.
                        mode_3.GroupBy(p => p.checkdate.ToString(CultureInfo.InvariantCulture) + p.signature?.ToString(CultureInfo.InvariantCulture) + p.material_complete + p.synquestion + p.correction_status)
                        .ToDictionary(k => k.Key, v => v.ToList()).Values.ForEach(p =>
                        {
                            p.ForEach(i => { i.Num = p.Count; });
                        });
                        string modeFileInnerSecondFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "templates\\" + (localization.CurrentLanguageName.Contains("zh") ? "样品采集质量控制记录表（室内二级）" : "en\\Indoor quality checking sheet-level2") + ".docx");
                        string modeFileInnerSecondFileName = Path.GetFileNameWithoutExtension(modeFileInnerSecondFile);
                        await OutputFileAndLaunchAsync(modeFileInnerSecondFile, modeFileInnerSecondFileName, mode_3, op);
                        break;
                    case 4:
                        //样品采集质量控制记录表(室内三级)
                        var mode_4 = dt.ToList<Check3_lndoorgc>();
                        // The key also includes the c2_ fields, so two records with equal
                        // level-two fields but different c2_ fields count separately.
                        mode_4.GroupBy(p => p.checkdate.ToString(CultureInfo.InvariantCulture) + p.signature?.ToString(CultureInfo.InvariantCulture) + p.material_complete + p.synquestion + p.correction_status + p.c2_material_complete + p.c2_synquestion + p.c2_correction_status)
                        .ToDictionary(k => k.Key, v => v.ToList()).Values.ForEach(p =>
                        {
                            p.ForEach(i => { i.Num = p.Count; });
                        });
                        string modeFileInnerThreeFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "templates\\" + (localization.CurrentLanguageName.Contains("zh") ? "样品采集质量控制记录表（室内三级）" : "en\\Indoor quality checking sheet-level3") + ".docx");
                        string modeFileInnerThreeFileName = Path.GetFileNameWithoutExtension(modeFileInnerThreeFile);
                        await OutputFileAndLaunchAsync(modeFileInnerThreeFile, modeFileInnerThreeFileName, mode_4, op);
                        break;
                    case 5:
                        //样品采集质量控制记录表(现场二级)
                        var mode_5 = dt.ToList<Check2Geochewildsamp>();
                        mode_5.GroupBy(p => p.checkdate.ToString(CultureInfo.InvariantCulture))
                        .ToDictionary(k => k.Key, v => v.ToList()).Values.ForEach(p =>
                        {
                            p.ForEach(i => { i.Num = p.Count; });
                        });
                        string modeFileOuterSecondFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "templates\\" + (localization.CurrentLanguageName.Contains("zh") ? "样品采集质量控制记录表（现场二级）" : "en\\Field quality checking sheet level2") + ".docx");
                        string modeFileOuterSecondFileName = Path.GetFileNameWithoutExtension(modeFileOuterSecondFile);

                        await OutputFileAndLaunchAsync(modeFileOuterSecondFile, modeFileOuterSecondFileName, mode_5, op);
                        break;
                    case 6:
                        //样品采集质量控制记录表(现场三级)
                        var mode_6 = dt.ToList<Check3Geochewildsamp>();
                        mode_6.GroupBy(p => p.checkdate.ToString(CultureInfo.InvariantCulture))
                        .ToDictionary(k => k.Key, v => v.ToList()).Values.ForEach(p =>
                        {
                            p.ForEach(i => { i.Num = p.Count; });
                        });
                        string modeFileOuterThreeFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "templates\\" + (localization.CurrentLanguageName.Contains("zh") ? "样品采集质量控制记录表（现场三级）" : "en\\Field quality checking sheet level3") + ".docx");
                        string modeFileOuterThreeFileName = Path.GetFileNameWithoutExtension(modeFileOuterThreeFile);
                        await OutputFileAndLaunchAsync(modeFileOuterThreeFile, modeFileOuterThreeFileName, mode_6, op);
                        break;
                    case 7:
                        var mode_7 = dt.ToList<DeliverySample>();
                        mode_7.GroupBy(p => p.s_date.ToString(CultureInfo.InvariantCulture))
                        .ToDictionary(k => k.Key, v => v.ToList()).Values.ForEach(p =>
                        {
                            p.ForEach(i => { i.Num = p.Count; });
                        });
                        // Besides the group count, each handover record gets a 1-based running No
                        // in export order.
                        mode_7.ForEach((p, i) =>
                        {
                            p.No = i + 1;
                        });
                        string modeFileHandsFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "templates\\" + (localization.CurrentLanguageName.Contains("zh") ? "野外样品交接记录卡" : "en\\Field Samples Handing-Taking Over Sheet") + ".docx");
                        string modeFileHandsFileName = Path.GetFileNameWithoutExtension(modeFileHandsFile);

                        await OutputFileAndLaunchAsync(modeFileHandsFile, modeFileHandsFileName, mode_7, op);
                        break;
                    case 8:
                        string templateGpsFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "templates\\" + (localization.CurrentLanguageName.Contains("zh") ? "GPS验证记录表" : "en\\GPS verification") + ".docx");
                        string templateGpsFileName = Path.GetFileNameWithoutExtension(templateGpsFile);
                        // GPS records go through the DataTable overload, which rebuilds CheckGPS
                        // objects from the string copy, and get one document each before merging.
                        lst = await BuildMergeWordFilesAsync<CheckGPS>(templateGpsFile, dt, op);
                        MergeWordFileAndLaunch(lst, templateGpsFileName);
                        lst.ForEach(p =>
                        {
                            File.Delete(p);
                        });
                        break;
                    case 9:
                        string _templateGpsFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "templates\\" + (localization.CurrentLanguageName.Contains("zh") ? "采样变更说明表" : "en\\Sample location alternative") + ".docx");
                        string _templateGpsFileName = Path.GetFileNameWithoutExtension(_templateGpsFile);
                        lst = await BuildMergeWordFilesAsync<DiscripAdddiscard>(_templateGpsFile, dt, op);
                        MergeWordFileAndLaunch(lst, _templateGpsFileName);
                        lst.ForEach(p =>
                        {
                            File.Delete(p);
                        });
                        break;
                    default:
                        break;
                }
            }
            // The wait indicator and the success message are only reached when no step above
            // threw.
            dt?.Dispose();
            WaitHelper.CloseWaiting();
            MessageService.ShowMessage(localization.GetString("ExportSuccessInfoString")); //导出成功
        }

        /// <summary>
        /// Writes one .docx per record into OutputPath, named after the template with a timestamp
        /// and a 1-based "(n)" suffix. The suffix keeps the files of one run distinct even within
        /// the same second. The returned paths are in record order, the order in which they are
        /// merged.
        /// </summary>
        async Task<IEnumerable<string>> BuildMergeWordFilesAsync<T>(string templateFile, DataTable dt, DocumentOptions op) where T : class
        {
            List<string> mergeFiles = new List<string>();
            //创建word文档并保存
            var wordBuilder = AppHost.Current.PluginProvider.Get<IDocumentBuilder<T>>();
            var data = dt.ToList<T>();
            string templateFileName = Path.GetFileNameWithoutExtension(templateFile);
            for (int i = 0; i < data.Count; i++)
            {
                mergeFiles.Add(Path.Combine(OutputPath, $"{templateFileName}{DateTime.Now.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture)}({i + 1}).docx"));
                await wordBuilder.SetOptions(op).SetTemplate(templateFile).FillData(data[i]).Build().WriteAsync(mergeFiles[mergeFiles.Count - 1]).ConfigureAwait(true);
            }
            return mergeFiles;
        }
        /// <summary>
        /// Same as the overload above, but the entities are used directly. Cast&lt;T&gt; throws if
        /// any object in the list is not a T.
        /// </summary>
        async Task<IEnumerable<string>> BuildMergeWordFilesAsync<T>(string templateFile, List<object> dt, DocumentOptions op) where T : class
        {
            List<string> mergeFiles = new List<string>();
            //创建word文档并保存
            var wordBuilder = AppHost.Current.PluginProvider.Get<IDocumentBuilder<T>>();
            var data = dt.Cast<T>().ToList();
            string templateFileName = Path.GetFileNameWithoutExtension(templateFile);
            for (int i = 0; i < data.Count; i++)
            {
                mergeFiles.Add(Path.Combine(OutputPath, $"{templateFileName}{DateTime.Now.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture)}({i + 1}).docx"));
                await wordBuilder.SetOptions(op).SetTemplate(templateFile).FillData(data[i]).Build().WriteAsync(mergeFiles[mergeFiles.Count - 1]).ConfigureAwait(true);
            }
            return mergeFiles;
        }
        /// <summary>
        /// The same per-record files are merged once into a .docx and once into a .pdf target, each
        /// opened afterwards, depending on which outputs are switched on. Each merged name takes a
        /// fresh timestamp.
        /// </summary>
        void MergeWordFileAndLaunch(IEnumerable<string> mergeFiles, string templateFileName)
        {
            //整合文件
            if (IsExportWordDocumentEnabled)
            {
                string _mergeFilePath = Path.Combine(OutputPath, templateFileName + DateTime.Now.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture) + ".docx");
                WordUtil.Merge(mergeFiles, _mergeFilePath);
                //打开文件存储位置
                FileUtility.LaunchFile(_mergeFilePath);
            }
            if (IsExportPdfDocumentEnabled)
            {
                string _mergeFilePath = Path.Combine(OutputPath, templateFileName + DateTime.Now.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture) + ".pdf");
                WordUtil.Merge(mergeFiles, _mergeFilePath);

                //打开文件存储位置
                FileUtility.LaunchFile(_mergeFilePath);
            }
        }
        /// <summary>
        /// The whole list, already carrying its Num and No values, is one data object for a single
        /// document. Word and PDF outputs are written separately from the same template, each then
        /// opened.
        /// </summary>
        async Task OutputFileAndLaunchAsync<T>(string templateFile, string templateFileName, T list, DocumentOptions op) where T : class
        {
            if (IsExportWordDocumentEnabled)
            {
                string targetFile = Path.Combine(OutputPath, templateFileName + DateTime.Now.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture) + ".docx");
                var wordBuilder = AppHost.Current.PluginProvider.Get<IDocumentBuilder<T>>();
                await wordBuilder.SetOptions(op).SetTemplate(templateFile).FillData(list).Build().WriteAsync(targetFile).ConfigureAwait(true);
                //打开文件存储位置
                FileUtility.LaunchFile(targetFile);
            }
            if (IsExportPdfDocumentEnabled)
            {
                string targetFile = Path.Combine(OutputPath, templateFileName + DateTime.Now.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture) + ".pdf");
                var wordBuilder = AppHost.Current.PluginProvider.Get<IDocumentBuilder<T>>();
                await wordBuilder.SetTemplate(templateFile).FillData(list).Build().WriteAsync(targetFile).ConfigureAwait(true);
                //打开文件存储位置
                FileUtility.LaunchFile(targetFile);
            }
        }

        /// <summary>
        /// 将数据表写入excel
        /// </summary>
        /// <param name="dataTable"></param>
        void WriteDataTableToExcel(int index, DataTable dataTable, Workbook workbook, string code, int count)
        {
            // Writes one 250K group into its sheet. An existing sheet at any position but 0 is
            // replaced by an empty sheet at the same position with the same name. A sheet at
            // position 0 is reused as it is, and an unknown name gets a new sheet at index. An
            // InvalidOperationException raised while arranging sheets is swallowed.
            var sheet = workbook.Worksheets.Where(r => r.Name == dataTable.TableName).FirstOrDefault() as Worksheet;
            try
            {
                if (sheet != null)
                {
                    if (sheet.Index != 0)
                    {
                        index = sheet.Index;
                        workbook.Worksheets.Remove(sheet);
                        sheet = workbook.Worksheets.Insert(index);
                        sheet.Name = dataTable.TableName;
                    }
                }
                else
                {
                    sheet = workbook.Worksheets.Insert(index);
                    sheet.Name = dataTable.TableName;
                }
            }
            catch (InvalidOperationException)
            {
            }
            // Row 1 holds the 250K code in A1 and the record count in B1.
            sheet[0, 0].Value = code;
            sheet[0, 1].Value = count;
            // Row 2 is the header: the localized Id label in column A, then the table's column
            // names.
            sheet[1, 0].Value = localization.GetString("IdString");
            dataTable.Columns.Cast<DataColumn>().ForEach((c, i) =>
            {
                sheet[1, i + 1].Value = c.ColumnName;
            });
            // Data starts on row 3 with a 1-based number in column A. Two records land on rows 3
            // and 4, numbered 1 and 2.
            for (int i = 0; i < dataTable.Rows.Count; i++)
            {
                sheet[i + 2, 0].Value = (i + 1);
                for (int j = 0; j < dataTable.Columns.Count; j++)
                {
                    // Every value is written as text; a null or DBNull cell becomes an empty
                    // string.
                    sheet[i + 2, j + 1].Value = dataTable.Rows[i][j]?.ToString() ?? "";
                }
            }
        }
    }
}

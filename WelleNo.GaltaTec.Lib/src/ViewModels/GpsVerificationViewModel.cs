/*
 * Loads GPS check records from local .xls files or from a date-range database query, summarises
 * their errors per axis, and exports a merged Word report. Both load paths fill dataResult.
 * GpsList holds one row per loaded record, and gpsListFiles maps each row Id to its source file.
 * CalculateMaximumError uses the GpsFiles check states and the devices listed in GpsList to pick
 * records, then rebuilds GpsResult from them. When a file's coordinate information marks metre
 * data, its rows go through CoorCalculate, and the unconverted rows are kept in oringiDatas for
 * the projection difference in the report.
 */
using DevExpress.Mvvm;
using DevExpress.Xpf.Grid;
using Microsoft.Win32;
using Ookii.Dialogs.Wpf;
using WelleNo.Controls;
using WelleNo.Document;
using WelleNo.Document.Abstractions;
using WelleNo.Document.Utility;
using WelleNo.Plugin;
using WelleNo.Plugin.Extension;
using WelleNo.GaltaTec.Lib.Api;
using WelleNo.GaltaTec.Lib.DbModels;
using WelleNo.GaltaTec.Lib.Models;
using WelleNo.GaltaTec.Lib.Services;
using WelleNo.GaltaTec.Lib.Utility;
using WelleNo.GaltaTec.Lib.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using WelleNo.GaltaTec.Lib.Converters;

namespace WelleNo.GaltaTec.Lib.ViewModels
{
    /// <summary>
    /// Every command property getter below builds a new command instance on each access, so
    /// commands hold no state of their own; all shared state lives in the fields of this class.
    /// </summary>
    public class GpsVerificationViewModel : ViewModelBase
    {
        public IReadOnlyList<string> Coordinates { get; }
        private IService<CheckGPS> gpsVerification;
        /// <summary>
        /// Reads CheckGPS records from .xls files and, in ConfirmCommand, also fills the per-record
        /// Word table from the verification template.
        /// </summary>
        private IDocumentBuilder<CheckGPS> gpsBuilder;
        private IDocumentBuilder<GpsVerificationOutputModel> wordOutputBuilder;
        private IProjectManagement projectManagement;

        /// <summary>
        /// Index into Coordinates: 0 shows GpsResult in plain decimal form, and 1 makes
        /// CalculateMaximumError format longitude and latitude through
        /// CoorCalculate.TransDegreeToDMs.
        /// </summary>
        private int coordinateIndex;

        public int CoordinateIndex
        {
            get => coordinateIndex;
            set
            {
                // Changing the index rebuilds GpsResult at once, so the grid reflects the new
                // format without reloading any data.
                SetProperty(ref coordinateIndex, value, nameof(CoordinateIndex), () =>
                {
                    RaisePropertiesChanged(nameof(CoordinateIndex));
                    CalculateMaximumError();
                });
            }
        }

        /// <summary>
        /// True while no RefleshDataAsync run is in progress; that method clears it on entry and
        /// restores it on every return path.
        /// </summary>
        private bool isFree = true;

        public bool IsFree
        {
            get => isFree;
            set
            {
                SetProperty(ref isFree, value, nameof(IsFree), () =>
                {
                    RaisePropertiesChanged(nameof(IsFree));
                });
            }
        }

        /// <summary>
        /// Gates DoubleClick: only while this is true does double-clicking a GpsList row start a
        /// process for its source file.
        /// </summary>
        private bool ifLocalFile = true;

        public bool IfLocalFile
        {
            get => ifLocalFile;
            set
            {
                SetProperty(ref ifLocalFile, value, nameof(IfLocalFile), () =>
                {
                    RaisePropertiesChanged(nameof(IfLocalFile));
                });
            }
        }

        public string OrigionalCoor { get; set; } = "WGS 1984";

        public string TargetCoor { get; set; } = "WGS 1984";

        /// <summary>
        /// The bounds default to the current day from 00:00:00.000 to 23:59:59.999, made by
        /// formatting with the invariant culture and parsing back, which drops the time of day.
        /// </summary>
        private DateTime startTime = DateTime.Parse(DateTime.Now.ToString("yyyy/MM/dd 00:00:00.000", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
        private DateTime endTime = DateTime.Parse(DateTime.Now.ToString("yyyy/MM/dd 23:59:59.999", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
        private IDocumentBuilder<DataTable> datatableBuilder;

        /// <summary>
        /// One entry per queried record, with Id i+1 at index i, so a checked entry at index i
        /// selects dataResult[i]; a local load clears it, and an empty list makes every record in
        /// dataResult count as selected.
        /// </summary>
        public ObservableCollection<CheckModel> GpsFiles { get; } = [];

        /// <summary>
        /// Row Ids are decimal strings counting up from 1; they key gpsListFiles, and
        /// CalculateMaximumError keeps only records whose GpsDevice matches some row's Content.
        /// </summary>
        public ObservableCollection<CheckModel> GpsList { get; } = [];

        /// <summary>
        /// Rebuilt by CalculateMaximumError as longitude, latitude and altitude rows, or left empty
        /// when nothing is selected.
        /// </summary>
        public ObservableCollection<GpsVerificationModel> GpsResult { get; } = [];

        private string localGpsFile;
        /// <summary>
        /// The last DataTable of each file that loaded successfully, added in load order.
        /// </summary>
        private List<DataTable> coordinateInformation;

        public GpsVerificationViewModel(ILocalization localization, IService<CheckGPS> gpsVerification, IDocumentBuilder<CheckGPS> excelBuilder, IDocumentBuilder<DataTable> datatableBuilder, IDocumentBuilder<GpsVerificationOutputModel> wordOutputBuilder, IProjectManagement projectManagement)
        {
            this.gpsVerification = gpsVerification;
            this.gpsBuilder = excelBuilder;
            this.wordOutputBuilder = wordOutputBuilder;
            this.projectManagement = projectManagement;
            this.datatableBuilder = datatableBuilder;

            // The order of these two names matters, because CoordinateIndex 1 is the one that
            // selects the degree-minute-second output.
            Coordinates = [localization.GetString("Unit_Degree"), localization.GetString("Unit_Degree_Minute_Second")];
        }
        public DateTime StartTime
        {
            get => startTime;
            set
            {
                // A start after EndTime is clamped to EndTime itself; any other value is truncated
                // to 00:00:00.000 of its own day, so 14:30 becomes midnight of that day.
                if (value > EndTime)
                {
                    value = EndTime;
                }
                else
                {
                    value = DateTime.Parse(value.ToString("yyyy/MM/dd 00:00:00.000", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
                }
                SetProperty(ref startTime, value, nameof(StartTime), () => RaisePropertiesChanged(nameof(StartTime)));
            }
        }

        public DateTime EndTime
        {
            get => endTime;
            set
            {
                // Mirrors StartTime: an end before StartTime takes StartTime's value, and any
                // other value is moved to 23:59:59.999 of its own day, so the query range includes
                // the whole end day.
                if (value < StartTime)
                {
                    value = StartTime;
                }
                else
                {
                    value = DateTime.Parse(value.ToString("yyyy/MM/dd 23:59:59.999", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
                }
                SetProperty(ref endTime, value, nameof(EndTime), () => RaisePropertiesChanged(nameof(EndTime)));
            }
        }

        public string LocalGpsFile
        {
            get => localGpsFile;
            set
            {
                SetProperty(ref localGpsFile, value, nameof(LocalGpsFile), () =>
                {
                    RaisePropertiesChanged(nameof(LocalGpsFile));
                });
            }
        }

        /// <summary>
        /// Records read from metre-type files before conversion; each local load and each refresh
        /// starts it as a new empty list, and ConfirmCommand passes it to
        /// CoorCalculate.CalculateMeterError.
        /// </summary>
        private List<CheckGPS> oringiDatas { get; set; }

        public DelegateCommand LocalGpsFileCommand
        {
            get
            {
                // Loads one or more local .xls files; cancelling the dialog or choosing nothing
                // returns before any state is touched.
                return new DelegateCommand(async () =>
                {
                    var fileDialog = new OpenFileDialog()
                    {
                        Filter = "GPS|*.xls",
                        Multiselect = true,
                    };
                    if (!fileDialog.ShowDialog().GetValueOrDefault() || fileDialog.FileNames.Length == 0)
                    {
                        return;
                    }
                    WaitHelper.StartWaiting();
                    // The paths are joined with ';' in selection order.
                    LocalGpsFile = fileDialog.FileNames.Aggregate((x, y) => x + ";" + y);
                    // All previous results are dropped first, so GpsList Ids restart at 1 for this
                    // load.
                    GpsList.Clear();
                    GpsFiles.Clear();
                    coordinateInformation = [];
                    oringiDatas = [];
                    var dateList = new List<CheckGPS>();
                    var id = 1;
                    foreach (var item in fileDialog.FileNames)
                    {
                        // Each file is read twice: once as CheckGPS records and once as raw
                        // DataTables, whose last table carries the coordinate information used
                        // below.
                        var gpsList = await gpsBuilder.SetTemplate(item).Build().ReadAsync().ConfigureAwait(true);

                        var builder = datatableBuilder.SetTemplate(item);
                        var tables = await builder.Build().ReadAsync().ConfigureAwait(true);
                        var tab = gpsList.ToDataTable();
                        var coordInfo = tables.LastOrDefault();

                        // A file whose records yield a table with no columns is skipped before its
                        // coordinate information is read.
                        if (tab?.Columns.Count == 0)
                        {
                            continue;
                        }
                        try
                        {
                            // Row 0 of the coordinate table holds the data type in column 4; the
                            // text is checked for either of two markers. Because isMetre is a
                            // shared field, the last file processed decides its final value.
                            var dataType = coordInfo.Rows[0][4].ToString();

                            isMetre = dataType.Contains("公里网") || dataType.Contains("Meters");

                            List<CheckGPS> orignalDatas = null;
                            if (isMetre)
                            {
                                // The records are copied before conversion because tab is passed
                                // by ref to CovertTabToStorage, and the copy keeps the unconverted
                                // values for oringiDatas.
                                orignalDatas = tab.ToList<CheckGPS>();
                                var hemi = coordInfo.Rows[0][2].ToString();

                                // Columns 1 and 3 of row 0 are passed straight through, the latter
                                // as an integer; column 2 becomes a flag that is true only when
                                // its text is exactly "3".
                                CoorCalculate.CovertTabToStorage(ref tab, coordInfo.Rows[0][1].ToString(), Convert.ToInt32(coordInfo.Rows[0][3]), hemi == "3");
                            }

                            // The converted rows are used for metre files, and the rows as read
                            // for all others.
                            var res = tab.ToList<CheckGPS>();

                            // The unconverted metre rows of every successfully read file are
                            // collected in load order.
                            if (orignalDatas != null)
                            {
                                oringiDatas.AddRange(orignalDatas);
                            }
                            dateList.AddRange(res);

                            coordinateInformation.Add(coordInfo);
                            // Each record gets the next Id and a gpsListFiles entry pointing at
                            // this file; id carries over between files, so two files of 3 and 2
                            // records get Ids 1–3 and 4–5.
                            res.ForEach(p =>
                            {
                                GpsList.Add(new CheckModel { Id = id.ToString(CultureInfo.InvariantCulture), Content = p.GpsDevice });
                                gpsListFiles[id.ToString(CultureInfo.InvariantCulture)] = item;
                                ++id;
                            });
                        }
                        catch (Exception ex) when (ex is FormatException || ex is NullReferenceException || ex is IndexOutOfRangeException)
                        {
                            // A file whose coordinate row cannot be read or parsed is skipped. Its records
                            // and coordinate information are left out, so ids stay contiguous
                            // across the files that load.
                            continue;
                        }
                        finally
                        {
                            // The wait is closed after every file, and once more after the loop
                            // finishes.
                            WaitHelper.CloseWaiting();
                        }
                    }
                    // dataResult now holds only the records from this load; with GpsFiles cleared,
                    // CalculateMaximumError treats all of them as selected.
                    dataResult = dateList;
                    CalculateMaximumError();

                    WaitHelper.CloseWaiting();
                });
            }
        }

        private bool isGpsFileSelectAll;

        private bool isMetre;

        private IReadOnlyList<CheckGPS> dataResult;

        /// <summary>
        /// The file each GpsList row was read from, by row Id.
        /// </summary>
        private readonly Dictionary<string, string> gpsListFiles = [];

        public bool IsGpsFileSelectAll
        {
            get => isGpsFileSelectAll;
            set
            {
                // Applies the new state to every GpsFiles entry and then reloads from the project
                // folder. Because QueryDatabaseCommand clears GpsFiles before setting this to
                // false, a change made there reloads with no checked entries.
                SetProperty(ref isGpsFileSelectAll, value, nameof(IsGpsFileSelectAll), async () =>
                {
                    GpsFiles.ForEach(p => p.IsChecked = isGpsFileSelectAll);
                    WaitHelper.StartWaiting();
                    await RefleshDataAsync().ConfigureAwait(true);
                    RaisePropertiesChanged(nameof(IsGpsFileSelectAll));
                    WaitHelper.CloseWaiting();
                });
            }
        }

        public AsyncCommand<global::System.Windows.Controls.CheckBox> ChangeCheckStatusCommand
        {
            get
            {
                // sender.Tag must carry the row's CheckModel; its check state is copied from the
                // box before the reload runs.
                return new AsyncCommand<global::System.Windows.Controls.CheckBox>(async (sender) =>
                {
                    WaitHelper.StartWaiting();
                    (sender.Tag as CheckModel).IsChecked = sender.IsChecked.GetValueOrDefault();
                    await RefleshDataAsync().ConfigureAwait(true);
                    WaitHelper.CloseWaiting();
                });
            }
        }

        /// <summary>
        /// Rebuilds GpsList from the project folder for each checked GpsFiles entry, then
        /// recalculates GpsResult. A call made while another run is in progress returns at once and
        /// loads nothing.
        /// </summary>
        private async Task RefleshDataAsync()
        {
            if (!IsFree)
            {
                return;
            }
            IsFree = false;
            oringiDatas = [];
            GpsList.Clear();
            // Only the last project returned by GetAll is used; with no project or an empty
            // Folder, the run ends with GpsList and oringiDatas already cleared.
            var prj = projectManagement.GetAll().LastOrDefault();
            if (prj == null)
            {
                WaitHelper.CloseWaiting();
                IsFree = true;
                return;
            }
            if (string.IsNullOrEmpty(prj.Folder))
            {
                WaitHelper.CloseWaiting();
                IsFree = true;
                return;
            }

            var folder = Path.Combine(prj.Folder, "3GPSVerification");
            if (folder == null)
            {
                WaitHelper.CloseWaiting();
                IsFree = true;
                return;
            }

            // Every .xls file under the project's 3GPSVerification folder and its subfolders is a
            // candidate.
            var files = Directory.EnumerateFiles(folder, "*.xls", SearchOption.AllDirectories);
            var notFound = new List<string>();
            try
            {
                foreach (var item in GpsFiles.Where(p => p.IsChecked))
                {
                    // A file matches when its name contains the device between underscores, so
                    // device A12 matches x_A12_y.xls; the first match wins.
                    var filename = "_" + item.Content + "_";
                    var file = files.FirstOrDefault(p => Path.GetFileName(p).Contains(filename));
                    if (file == null)
                    {
                        notFound.Add(item.Content);
                    }
                    else
                    {
                        // Files are appended one after another, so each call continues the Ids
                        // from the rows already added.
                        await AppendGpsListAsync(file).ConfigureAwait(true);
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception stops the remaining files and is shown as a message; the not-found
                // check below still runs.
                MessageService.ShowError(ex.Message);
            }

            // When any checked device has no file, the missing names are shown joined with '、',
            // GpsResult is cleared, and the run ends without recalculating.
            if (notFound.Count > 0)
            {
                MessageService.ShowError($"在{folder}目录下未找到{notFound.Aggregate((x, y) => x + "、" + y)}的校验表");
                GpsResult.Clear();
                IsFree = true;
                return;
            }
            CalculateMaximumError();
            IsFree = true;
        }

        public DelegateCommand QueryDatabaseCommand
        {
            get
            {
                // Loads the records whose Viewdate lies within StartTime and EndTime, both
                // inclusive, and adds one GpsFiles entry per record. GpsResult is not rebuilt
                // here.
                return new DelegateCommand(() =>
                {
                    WaitHelper.StartWaiting();
                    GpsFiles.Clear();
                    GpsList.Clear();
                    IsGpsFileSelectAll = false;
                    dataResult = gpsVerification.Get(p => p.Viewdate >= StartTime && p.Viewdate <= EndTime);
                    dataResult.ForEach((p, i) => GpsFiles.Add(new CheckModel { Id = (i + 1).ToString(CultureInfo.InvariantCulture), Content = p.GpsDevice }));
                    WaitHelper.CloseWaiting();
                });
            }
        }

        /// <summary>
        /// Appends the records of one file to GpsList and returns them as read, or null for a null
        /// path or a null result. Unlike the local load, it does not guard against unreadable
        /// coordinate information.
        /// </summary>
        private async Task<IReadOnlyList<CheckGPS>> AppendGpsListAsync(string file)
        {
            if (file is null)
            {
                return null;
            }
            // The next Id follows the largest numeric Id present, so rows 1, 2 and 5 give 6; this
            // stays correct after rows have been added by earlier calls.
            var id = GpsList.Count == 0 ? 1 : GpsList.Max(p => int.Parse(p.Id)) + 1;
            var res = await datatableBuilder.SetTemplate(file).Build().ReadAsync();
            var coorInfoTab = res.LastOrDefault();

            var dataType = coorInfoTab.Rows[0][4].ToString();

            isMetre = dataType.Contains("公里网") || dataType.Contains("Meters");

            var list = await gpsBuilder.SetTemplate(file).Build().ReadAsync().ConfigureAwait(true);
            if (isMetre)
            {
                var dbTab = list.ToDataTable();
                // The unconverted records are kept for the projection difference before the table
                // is converted.
                list.ForEach(p => oringiDatas.Add(p));
                var hemi = coorInfoTab.Rows[0][2].ToString();

                CoorCalculate.CovertTabToStorage(ref dbTab, coorInfoTab.Rows[0][1].ToString(), Convert.ToInt32(coorInfoTab.Rows[0][3]), hemi == "3");

                var allConfig = dbTab.ToList<CheckGPS>();
                allConfig.ForEach(p =>
                {
                    // Converted rows are matched to the queried records by Markname and GpsDevice.
                    // The first record with that name and device is passed to MapToPOCO, and rows
                    // without a match are ignored.
                    var item = dataResult.FirstOrDefault(i => i.Markname == p.Markname && i.GpsDevice == p.GpsDevice);
                    if (item != null)
                    {
                        p.MapToPOCO(item);
                    }
                });
            }
            if (list != null)
            {
                list.ForEach(p =>
                {
                    GpsList.Add(new CheckModel { Id = id.ToString(CultureInfo.InvariantCulture), Content = p.GpsDevice });
                    gpsListFiles[id.ToString(CultureInfo.InvariantCulture)] = file;
                    ++id;
                });
                return list;
            }
            return null;
        }

        private void CalculateMaximumError()
        {
            // GpsResult is cleared before any early return, so an empty selection leaves the grid
            // empty rather than stale.
            GpsResult.Clear();
            if (dataResult == null)
            {
                return;
            }

            List<CheckGPS> dateList = null;

            if (GpsFiles.Count == 0)
            {
                dateList = [.. dataResult];
            }
            else
            {
                // Picks dataResult at every checked index: with entries 0 and 2 checked, records 0
                // and 2 are used.
                dateList = [.. GpsFiles.Select((p, i) => p.IsChecked ? i : -1).Where(p => p != -1).Select(p => dataResult[p])];
            }
            if (dateList.Count == 0)
            {
                return;
            }

            var lang = AppHost.Current.PluginProvider.Get<ILocalization>();
            // Only records whose device also appears in GpsList contribute, so queried records
            // without a loaded file are left out.
            var res = dateList.Where(p => GpsList.Where(m => m.Content == p.GpsDevice).ToList().Count > 0).ToList();

            if (res.Count > 0)
            {
                if (CoordinateIndex == 1)
                {
                    // Longitude and latitude take the largest signed value, while altitude takes
                    // the largest absolute value: errors -0.5 and 0.2 give 0.2, but altitude
                    // errors -3 and 2 give 3.
                    GpsResult.Add(new GpsVerificationModel
                    {
                        Id = lang.GetString("LongitudeString"),
                        MaxError = CoorCalculate.TransDegreeToDMs(res.Max(p=>p.CoordloMaxerr)),
                        Std = CoorCalculate.TransDegreeToDMs(res.Max(p=>p.CoordloVstanderr)),
                        AveD = CoorCalculate.TransDegreeToDMs(res.Max(p => p.CoordloAveragerr)),
                    });


                    GpsResult.Add(new GpsVerificationModel
                    {
                        Id = lang.GetString("LatitudeString"),
                        MaxError = CoorCalculate.TransDegreeToDMs(res.Max(p => p.CoordlaMaxerr)),
                        Std = CoorCalculate.TransDegreeToDMs(res.Max(p => p.CoordlaVstanderr)),
                        AveD = CoorCalculate.TransDegreeToDMs(res.Max(p => p.CoordlaAveragerr)),
                    });

                    // Altitude is always shown with eight decimals, because TransDegreeToDMs is
                    // applied only to the angular axes.
                    GpsResult.Add(new GpsVerificationModel
                    {
                        Id = lang.GetString("AltitudeString"),
                        MaxError = res.Max(p => Math.Abs(p.CoordelMaxerr)).ToString("F8"),
                        Std = res.Max(p => Math.Abs(p.CoordelVstanderr)).ToString("F8"),
                        AveD = res.Max(p => Math.Abs(p.CoordelAveragerr)).ToString("F8"),
                    });

                    return;
                }

                GpsResult.Add(new GpsVerificationModel
                {
                    Id = lang.GetString("LongitudeString"),
                    MaxError = res.Max(p => p.CoordloMaxerr).ToString("F8"),
                    Std = res.Max(p => p.CoordloVstanderr).ToString("F8"),
                    AveD = res.Max(p => p.CoordloAveragerr).ToString("F8"),
                });


                GpsResult.Add(new GpsVerificationModel
                {
                    Id = lang.GetString("LatitudeString"),
                    MaxError = res.Max(p => p.CoordlaMaxerr).ToString("F8"),
                    Std = res.Max(p => p.CoordlaVstanderr).ToString("F8"),
                    AveD = res.Max(p => p.CoordlaAveragerr).ToString("F8"),
                });

                GpsResult.Add(new GpsVerificationModel
                {
                    Id = lang.GetString("AltitudeString"),
                    MaxError = res.Max(p => Math.Abs(p.CoordelMaxerr)).ToString("F8"),
                    Std = res.Max(p => Math.Abs(p.CoordelVstanderr)).ToString("F8"),
                    AveD = res.Max(p => Math.Abs(p.CoordelAveragerr)).ToString("F8"),
                });
            }
        }

        public DelegateCommand<Window> ConfirmCommand
        {
            get
            {
                // Builds the Word report from the selected records. The template is taken from the
                // localized templates folder when the culture name contains "zh", and from the en
                // subfolder otherwise.
                return new DelegateCommand<Window>(async (w) =>
                {
                    var templateFile = new FileInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "templates\\" + (CultureInfo.CurrentCulture.Name.Contains("zh") ? "GPS校验报告" : "en\\GPS Verification Report") + ".docx"));
                    // Nothing happens unless the template exists and the query or load produced at
                    // least one record.
                    if (templateFile.Exists == false || dataResult == null || dataResult.Count <= 0)
                    {
                        return;
                    }

                    List<CheckGPS> dateList = null;
                    if (GpsFiles.Count == 0)
                    {
                        dateList = [.. dataResult];
                    }
                    else
                    {
                        // Uses the same index-based selection as CalculateMaximumError, but
                        // without the GpsList device filter.
                        dateList = [.. GpsFiles.Select((p, v) =>
                        {
                            return p.IsChecked ? v : -1;
                        }).Where(p => p != -1).Select(p =>
                        {
                            return dataResult[p];
                        })];
                    }

                    if (dateList.Count == 0)
                    {
                        return;
                    }
                    // The selected records must all share one calendar day; two distinct yyyyMMdd
                    // values abort with an error message.
                    var dates = dateList.Distinct(p => p.Viewdate.ToString("yyyyMMdd", CultureInfo.InvariantCulture)).ToList();
                    if (dates.Count > 1)
                    {
                        MessageService.ShowError(AppHost.Current.PluginProvider.Get<ILocalization>().GetString("TheCurrentDataTimeIsInconsistentString"));
                        return;
                    }

                    var dialog = AppHost.Current.PluginProvider.Get<ConfirmPasswordDialog>();

                    dialog.ShowDialog();
                    // The report is produced only after the password dialog confirms a user, whose
                    // name fills both Reviewer and Rechecker.
                    if (dialog.User == null)
                    {
                        return;
                    }
                    WaitHelper.StartWaiting();
                    var lang = AppHost.Current.PluginProvider.Get<ILocalization>();
                    var firstDate = dates.FirstOrDefault().Viewdate;

                    var converter = new GpsExcelStringToDoubleConverter();

                    var prj = projectManagement.GetAll().LastOrDefault();

                    // The wait started above is closed on this early return, because nothing later
                    // runs.
                    if (prj?.Folder == null)
                    {
                        WaitHelper.CloseWaiting();
                        return;
                    }
                    try
                    {
                        var error = CoorCalculate.CalculateMeterError(dateList, oringiDatas); //计算米格网投影差

                        // The reference position comes from the first selected record, converted
                        // from its stored text to a number by the converter's ConvertBack.
                        var exeL = Convert.ToDouble(converter.ConvertBack(dateList[0].LmLongitude, null, null, null)).ToString("F8");
                        var exeH = Convert.ToDouble(converter.ConvertBack(dateList[0].LmLatitude, null, null, null)).ToString("F8");

                        // GpsCount and UseGpsCount both show the full GpsList row count. Writer
                        // joins every record's Recorder with ';', duplicates included, and H is
                        // formatted with the current culture.
                        var model = new GpsVerificationOutputModel
                        {
                            Day = firstDate.Day.ToString(CultureInfo.InvariantCulture),
                            Month = firstDate.Month.ToString(CultureInfo.InvariantCulture),
                            Year = firstDate.Year.ToString(CultureInfo.InvariantCulture),
                            GpsCount = GpsList.Count.ToString(CultureInfo.InvariantCulture),
                            UseGpsCount = GpsList.Count.ToString(CultureInfo.InvariantCulture),
                            Location = prj.Workarea_name,
                            Location1 = prj.Workarea_name,
                            ELocation = exeL,
                            NLocation = exeH,
                            HLocation = dateList[0].LmElevation.ToString(CultureInfo.InvariantCulture) + "m",
                            Reviewer = dialog.User.UserName,
                            Rechecker = dialog.User.UserName,
                            Writer = dateList.Select(g => g.Recorder).Aggregate((g, h) => g + ";" + h),
                            PointName = dateList[0].Markname,
                            La = dateList.Max(p => Math.Abs(p.CoordlaMaxerr)).ToString("F8"),
                            Lo = dateList.Max(p => Math.Abs(p.CoordloMaxerr)).ToString("F8"),
                            H = dateList.Max(p => Math.Abs(p.CoordelMaxerr)).ToString(),
                            LoM = error.dx.D.ToString("F8"),
                            LaM = error.dy.D.ToString("F8")
                        };

                        // La and Lo are overwritten in seconds: the largest absolute degree error
                        // times 3600, so 0.0001 degrees becomes 0.36000000.
                        model.La = dateList.Max(p => Math.Abs(p.CoordlaMaxerr) * 3600).ToString("F8");
                        model.Lo = dateList.Max(p => Math.Abs(p.CoordloMaxerr) * 3600).ToString("F8");

                        var templateFileName = Path.GetFileNameWithoutExtension(templateFile.FullName);
                        // The filled cover document is written first under a dated name and heads
                        // the merge list.
                        var wordFile = Path.Combine(Path.Combine(prj.Folder, "3GPSVerification"), templateFileName + DateTime.Now.ToString("yyyyMMdd", CultureInfo.InvariantCulture) + "副本.docx");

                        await wordOutputBuilder.SetTemplate(templateFile.FullName).FillData(model).Build().WriteAsync(wordFile).ConfigureAwait(true);
                        var docMergeFiles = new List<string>(1 + dateList.Count) { wordFile };
                        var gpsvTempFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "templates\\" + (CultureInfo.CurrentCulture.Name.Contains("zh") ? "GPS校验表" : "en\\GPS verification") + ".docx");
                        var gpsvTempFileName = Path.GetFileNameWithoutExtension(gpsvTempFile);
                        // Each record gets the confirmed user as Rechecker and its own table file
                        // numbered from 1, so the merged report lists the cover first and then the
                        // records in selection order.
                        for (var i = 0; i < dateList.Count; i++)
                        {
                            dateList[i].Rechecker = model.Rechecker;

                            var docxFile = Path.Combine(Path.Combine(prj.Folder, "3GPSVerification"), $"{gpsvTempFileName}{DateTime.Now.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}({i + 1}).docx");
                            await gpsBuilder.SetTemplate(gpsvTempFile).FillData(dateList[i]).Build().WriteAsync(docxFile).ConfigureAwait(true);
                            docMergeFiles.Add(docxFile);
                        }

                        // The final name drops the cover file's suffix and is passed through
                        // GetSaveFileNameIfExits before the merge writes it.
                        wordFile = Path.Combine(Path.Combine(prj.Folder, "3GPSVerification"), templateFileName + DateTime.Now.ToString("yyyyMMdd", CultureInfo.InvariantCulture) + ".docx");
                        wordFile = DocumentSaveUtility.GetSaveFileNameIfExits(wordFile);
                        var should = WordUtil.Merge(docMergeFiles, wordFile);
                        // The intermediate documents are deleted only when the merge succeeded.
                        // Only the merged file is opened, and only when Merge returns true.
                        if (should)
                        {
                            docMergeFiles.ForEach(f => File.Delete(f));
                        }

                        WaitHelper.CloseWaiting();

                        if (should)
                        {
                            MessageService.ShowMessage(lang.GetString("ExportSuccessReportInfoString"));
                            FileUtility.LaunchFile(wordFile);
                        }
                        // The window closes whether or not the merge succeeded; an exception skips
                        // this, logs the error and leaves the window open.
                        w.Close();
                    }
                    catch (Exception ex)
                    {
                        AppHost.Current.PluginProvider.Get<ILogger<GpsVerificationViewModel>>().Error(ex);
                        WaitHelper.CloseWaiting();
                    }


                });
            }
        }

        public DelegateCommand<Window> CloseCommand
        {
            get
            {
                return new DelegateCommand<Window>((w) =>
                {
                    // Closes the window passed as the command parameter.
                    w.Close();
                });
            }
        }

        public DelegateCommand<GridControl> DoubleClick
        {
            get
            {
                return new DelegateCommand<GridControl>((grid) =>
                {
                    if (IfLocalFile)
                    {
                        // A double-click that selects no CheckModel row does nothing.
                        CheckModel model = grid.SelectedItem as CheckModel;
                        if (model == null)
                        {
                            return;
                        }

                        // The row's Id gives the file it was read from.
                        Process.Start(gpsListFiles[model.Id]);
                        return;
                    }
                });
            }
        }
    }
}

/*
 * Lets a user pick a record type, list the matching Excel files under the current project's
 * folder, edit one in a preview table, and load the checked files into the data services. Setting
 * SelectedType runs FilterByType, which rebuilds AllFieldModeld, FileModels and Groups. The group
 * and date selectors then narrow FileModels through FilterByOther, which matches text in the file
 * paths. Selecting a file loads PreviewData, and any row edit sets the shared ifChange flag.
 * Switching files and Storage both offer to write that edit back first, and SaveCommand writes it
 * without asking. Storage asks for a password through ConfirmPasswordDialog and then either merges
 * field-card rows into existing records after a prompt for each file, or adds or updates check,
 * delivery and GPS records according to IfCover.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using System.Windows;
using WelleNo.Controls;
using WelleNo.Document.Attributes.Excel;
using WelleNo.Document.Abstractions;
using WelleNo.Plugin;
using DevExpress.Mvvm;
using WelleNo.Plugin.Extension;
using WelleNo.GaltaTec.Lib.Api;
using WelleNo.GaltaTec.Lib.DbModels;
using WelleNo.GaltaTec.Lib.Models;
using WelleNo.GaltaTec.Lib.Utility;
using System.Windows.Data;
using System.Reflection;
using System.Data;
using WelleNo.GaltaTec.Lib.Converters;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Threading;
using WelleNo.GaltaTec.Lib.Views;
using System.Text;
using WelleNo.Document;

namespace WelleNo.GaltaTec.Lib.ViewModels
{
    public class StorageManagementViewModel : ViewModelBase
    {
        private string selectedType;
        private DateTime? date;
        private string selectedGroup;
        /// <summary>
        /// Set by the RowChanged handler that PreviewData attaches and cleared after every save or
        /// declined save. While it is true, leaving the current file or running Storage first
        /// offers to write PreviewData back to that file.
        /// </summary>
        private bool ifChange;
        private CheckModel selectedFile;
        private DataTable previewData;
        /// <summary>
        /// Turned off only for field-card types, where the cover choice is fixed to true.
        /// </summary>
        private bool canCoverOrSkip = true;
        /// <summary>
        /// When true, Storage overwrites records that already exist for a row's key; when false
        /// those rows are skipped and only new keys are added. The field-card path of Storage does
        /// not read it.
        /// </summary>
        private bool ifCover = true;
        private ObservableCollection<string> groups = new ObservableCollection<string>();
        private bool boolSelectAll = true;
        private ObservableCollection<CheckModel> fileModels = new ObservableCollection<CheckModel>();

        private IDocumentBuilder<DataTable> Document { get; }
        private IDocumentBuilder<CheckGPS> GpsDocument { get; }

        private ILocalization Localization { get; }
        private IProjectManagement Project { get; }

        private IService<CheckGeochegrse> Geochegrse { get; }
        private IService<Check3Geochewildsamp> Geochewildsamp3 { get; }
        private IService<Check2Geochewildsamp> Geochewildsamp2 { get; }
        private IUserManagement UserManagement { get; }
        private IService<DeploymentSample> TaskService { get; }

        private IService<DeliverySample> Handover { get; }

        private IService<CheckGPS> Gps { get; }

        private string Folder { get; set; }

        /// <summary>
        /// Holds every file found by the last FilterByType call. FileModels is a filtered view of
        /// it that shares the same CheckModel instances, so a check mark set in one shows in the
        /// other.
        /// </summary>
        private ObservableCollection<CheckModel> AllFieldModeld { get; set; } = new ObservableCollection<CheckModel>();

        public DelegateCommand SaveCommand { get; }

        public DelegateCommand StorageCommand { get; }

        public DelegateCommand ResetCommand { get; }

        public DelegateCommand ClearDateCommand { get; }

        public List<string> Types { get; }

        public string SelectedType
        {
            get => selectedType;
            set
            {
                // The file list is rebuilt every time this setter runs, whatever the value.
                // ResetCommand sets null, and FilterByType treats null like any unmatched name, so
                // it scans field cards with the last filter in its chain.
                SetProperty(ref selectedType, value, nameof(SelectedType), () => RaisePropertiesChanged(nameof(SelectedType)));
                FilterByType(value);
            }
        }

        public bool CanCoverOrSkip
        {
            get => canCoverOrSkip;
            set => SetProperty(ref canCoverOrSkip, value, nameof(CanCoverOrSkip), () => RaisePropertiesChanged(nameof(CanCoverOrSkip)));
        }

        public bool IfCover
        {
            get => ifCover;
            set => SetProperty(ref ifCover, value, nameof(IfCover), () => RaisePropertiesChanged(nameof(IfCover)));
        }

        public DateTime? Date
        {
            get => date;
            set
            {
                SetProperty(ref date, value, nameof(Date), () => RaisePropertiesChanged(nameof(Date)));
                // Only a non-null date filters; clearing the date leaves FileModels as it is,
                // which is why ClearDateCommand refilters by group itself. The date becomes its
                // yyyyMMdd text and the group becomes a path fragment, so group 3 becomes 3group_,
                // and a file stays listed only if its path contains both.
                if (value.HasValue)
                {
                    FilterByOther(value.Value.ToString("yyyyMMdd"),
                        SelectedGroup == Localization.GetString("AllString") ? SelectedGroup : SelectedGroup + "group_");
                }
            }
        }

        public ObservableCollection<string> Groups
        {
            get => groups;
            set => SetProperty(ref groups, value, nameof(Groups), () => RaisePropertiesChanged(nameof(Groups)));
        }

        public string SelectedGroup
        {
            get => selectedGroup;
            set
            {
                SetProperty(ref selectedGroup, value, nameof(SelectedGroup), () => RaisePropertiesChanged(nameof(SelectedGroup)));
                // ResetCommand sets null here, and returning early leaves the current list as it
                // is.
                if (string.IsNullOrEmpty(value))
                    return;
                // The All entry is passed unchanged so that FilterByOther can drop it. Any other
                // group becomes a path fragment, such as 3group_ for group 3.
                var groupKey = value == Localization.GetString("AllString") ? value : value + "group_";
                if (Date.HasValue)
                {
                    FilterByOther(groupKey, Date.Value.ToString("yyyyMMdd"));
                    return;
                }
                FilterByOther(groupKey);
            }
        }

        public bool BoolSelectAll
        {
            get => boolSelectAll;
            set
            {
                SetProperty(ref boolSelectAll, value, nameof(BoolSelectAll), () => RaisePropertiesChanged(nameof(BoolSelectAll)));
                // Only the files that are currently visible change. Files hidden by the group or
                // date filter keep their own check state, and Storage reads only FileModels.
                foreach (var c in FileModels)
                {
                    c.IsChecked = value;
                }
            }
        }

        public ObservableCollection<CheckModel> FileModels
        {
            get => fileModels;
            set => SetProperty(ref fileModels, value, nameof(FileModels), () => RaisePropertiesChanged(nameof(FileModels)));
        }

        public CheckModel SelectedFile
        {
            get => selectedFile;
            set
            {
                // The pending edit belongs to the file that is still in selectedFile. The save
                // prompt must therefore run before SetProperty replaces it, so that the edits are
                // written to the file they came from.
                if (ifChange)
                {
                    if (MessageService.ShowQueryMessage(Localization.GetString("SaveMessageString")) ==
                        MessageBoxResult.Yes)
                    {
                        // A path containing gpsVerify_ is written back through the typed GPS
                        // builder, using only the first row of the table; any other file gets the
                        // whole table. The returned write task is not waited on here, whereas
                        // Storage waits for it.
                        if (selectedFile.Content.Contains("gpsVerify_"))
                        {
                            GpsDocument.SetTemplate(selectedFile.Content).FillData(PreviewData.ToList<CheckGPS>().FirstOrDefault())
                                .Build()
                                .WriteAsync(selectedFile.Content);
                        }
                        else
                        {
                            Document.SetTemplate(selectedFile.Content)
                                .FillData(PreviewData).Build().WriteAsync(selectedFile.Content);
                        }
                    }
                    // Cleared whether the answer was yes or no. After a no, the edits remain only
                    // in the old table, which is replaced below.
                    ifChange = false;
                }
                SetProperty(ref selectedFile, value, nameof(SelectedFile), () =>
                {
                    RaisePropertiesChanged(nameof(SelectedFile));
                    // The preview is loaded inside the change callback, so it reloads only when a
                    // different file is chosen. Reads block on Result. GPS files come back as
                    // typed rows and are turned into a table; other files give a list of tables,
                    // and only the first one is shown.
                    if (selectedFile != null)
                    {
                        if (selectedFile.Content.Contains("gpsVerify_"))
                        {
                            PreviewData = GpsDocument.SetTemplate(selectedFile.Content).Build().ReadAsync().Result.ToDataTable();
                            return;
                        }
                        PreviewData = Document.SetTemplate(selectedFile.Content).Build().ReadAsync().Result.FirstOrDefault();
                        return;
                    }
                    // A null selection, as when the filter leaves no files, empties the preview.
                    PreviewData = null;
                });
            }
        }

        public DataTable PreviewData
        {
            get => previewData;
            set
            {
                SetProperty(ref previewData, value, nameof(PreviewData), () => RaisePropertiesChanged(nameof(PreviewData)));
                // A handler is attached to each new table so that any row edit marks the preview
                // as changed. Clearing ifChange afterwards means that loading a file never counts
                // as an edit.
                if (value != null)
                {
                    previewData.RowChanged += (s, e) => ifChange = true;
                }
                ifChange = false;
            }
        }

        /// <summary>
        /// Returns the sample key of a field-card record by its runtime type. Storage uses it to
        /// pair each row read from a file with the stored record that has the same key, and to list
        /// those keys in the cover prompt. A type missing here makes the lookup throw
        /// KeyNotFoundException.
        /// </summary>
        private Dictionary<Type, Func<object, string>> DataServiceIds { get; } =
            new Dictionary<Type, Func<object, string>>
            {
                { typeof(CardRegionGeoWaSedNew), new Func<object, string>(p=>((CardRegionGeoWaSedNew)p).Sample_No) },
                { typeof(CardRegionGeoWaSed),new Func<object, string>(p=>((CardRegionGeoWaSed)p).Sample_id) },
                { typeof(CardGeochesoilmeas),new Func<object, string>(p=>((CardGeochesoilmeas)p).Sample_id) },
                { typeof(CardGeocherockmeas),new Func<object, string>(p=>((CardGeocherockmeas)p).Sample_id) },
                { typeof(CardGeocheHMCmeas), new Func<object, string>(p=>((CardGeocheHMCmeas)p).Sample_id) },
            };

        /// <summary>
        /// Writes the confirming user's name into each field-card type's reviewer field. The first
        /// type names that field differently from the other four. It is applied to every record
        /// confirmed for cover just before its service updates it.
        /// </summary>
        private Dictionary<Type, Action<object, string>> DataServiceReviewers { get; } =
            new Dictionary<Type, Action<object, string>>
            {
                { typeof(CardRegionGeoWaSedNew), new Action<object,string>((p,s)=>((CardRegionGeoWaSedNew)p).Reviewer=s) },
                { typeof(CardRegionGeoWaSed), new Action<object,string>((p,s)=>((CardRegionGeoWaSed)p).Examiner=s) },
                { typeof(CardGeochesoilmeas), new Action<object,string>((p,s)=>((CardGeochesoilmeas)p).Examiner=s) },
                { typeof(CardGeocherockmeas), new Action<object,string>((p,s)=>((CardGeocherockmeas)p).Examiner=s) },
                { typeof(CardGeocheHMCmeas), new Action<object,string>((p,s)=>((CardGeocheHMCmeas)p).Examiner=s) },
            };
        public StorageManagementViewModel(
            IDocumentBuilder<DataTable> document,
            IDocumentBuilder<CheckGPS> gpsDocument,
            ILocalization localization,
            IProjectManagement project,
            IService<CheckGeochegrse> geochegrse,
            IService<Check3Geochewildsamp> geochewildsamp3,
            IService<Check2Geochewildsamp> geochewildsamp2,
            IService<DeliverySample> handover,
            IService<CheckGPS> gps,
            IUserManagement user, IService<DeploymentSample> taskService
            )
        {
            this.GpsDocument = gpsDocument;
            this.Document = document;
            Localization = localization;
            Project = project;
            Geochegrse = geochegrse;
            Geochewildsamp3 = geochewildsamp3;
            Geochewildsamp2 = geochewildsamp2;
            Handover = handover;
            Gps = gps;
            UserManagement = user;
            TaskService = taskService;
            // The working folder comes from the last project returned by Project.GetAll, and Last
            // throws if there is none. With an empty folder the constructor stops here, so Types
            // and all four commands stay null.
            Folder = Project.GetAll().Last().Folder ?? "";
            if (string.IsNullOrEmpty(Folder))
                return;
            // The order matters: Storage treats index 0, the CsasCardString entry, as the
            // field-card merge path, and handles every other entry by comparing names.
            Types = new List<string>()
            {
                Localization.GetString("CsasCardString"),
                Localization.GetString("CheckGeochegrseString"),
                Localization.GetString("Check2GeochewildsampString"),
                Localization.GetString("Check3GeochewildsampString"),
                Localization.GetString("DeliverySampleString"),
                Localization.GetString("GpsCheckTableString"),
            };
            // A null date runs no filter, so this only clears the field.
            Date = null;
            ClearDateCommand = new DelegateCommand(() =>
            {
                Date = null;
                // The Date setter does not filter on null, so the list is rebuilt from the group
                // alone. A group other than All becomes its path fragment, such as 3group_.
                FilterByOther(SelectedGroup == Localization.GetString("AllString") ? SelectedGroup : SelectedGroup + "group_");
            });
            SaveCommand = new DelegateCommand(() =>
            {
                if (ifChange)
                {
                    // Here a GPS file is recognized by the 3GPSVerification folder in its path,
                    // while the SelectedFile setter looks for gpsVerify_. Both tests decide which
                    // builder writes the file.
                    if (selectedFile.Content.Contains("\\3GPSVerification\\"))
                    {
                        GpsDocument.SetTemplate(selectedFile.Content).FillData(PreviewData.ToList<CheckGPS>().FirstOrDefault())
                            .Build()
                            .WriteAsync(selectedFile.Content);
                    }
                    else
                    {
                        Document.SetTemplate(selectedFile.Content)
                                .FillData(PreviewData).Build().WriteAsync(selectedFile.Content);
                    }
                }
                // The success message appears even when nothing was changed and nothing was
                // written. The write task is started without waiting for it.
                ifChange = false;
                MessageService.ShowMessage(localization.GetString("SaveSuccessString"));
            });

            StorageCommand = new DelegateCommand(() =>
            {
                Storage();
            });

            ResetCommand = new DelegateCommand(() =>
            {
                // The steps run in this order: the date is cleared, then the null type rebuilds
                // the file list through FilterByType, and only then are the groups emptied and the
                // preview dropped. The null group returns early from its setter without filtering,
                // so FileModels keeps the result of that last scan.
                Date = null;
                SelectedType = null;
                Groups.Clear();
                SelectedGroup = null;
                PreviewData = null;
                IfCover = true;
            });
        }

        private IEnumerable<string> GetFieldCardFiles()
        {
            // Searches all subfolders of 5FieldCards. If the folder does not exist, the result is
            // empty rather than an exception.
            var fieldCardFolder = Path.Combine(Folder, "5FieldCards");
            if (!Directory.Exists(fieldCardFolder))
                return Array.Empty<string>();
            return Directory.EnumerateFiles(fieldCardFolder, "*.xls", SearchOption.AllDirectories);
        }

        private void FilterByType(string type)
        {
            // Everything is rebuilt from disk on each call, so earlier check marks and groups are
            // lost.
            Groups.Clear();
            FileModels.Clear();
            string folder;
            List<string> files = new List<string>();
            WaitHelper.StartWaiting();
            // Picks out the digits before group in a path. Removing group leaves the bare number,
            // so a path with 12group_ yields 12. A path with no match gives an empty string, which
            // is then added as a group of its own.
            var groupRegex = new Regex("[0-9]{1,}group");
            // Reset to true here and turned off only for field cards below.
            CanCoverOrSkip = true;

            if (type == Localization.GetString("CheckGeochegrseString"))
            {
                folder = Folder + "\\8QualityCheck\\Selfcheck\\";
                if (Directory.Exists(folder))
                {
                    // Only the top level of the folder is read. The extension test is exact and
                    // ignores case, so .xlsx files are not listed.
                    var allFiles = Directory.GetFiles(folder)
                        .Where(f => Path.GetExtension(f).Equals(".xls", StringComparison.OrdinalIgnoreCase));
                    foreach (var file in allFiles)
                    {
                        var match = groupRegex.Match(file);
                        var groupValue = match.Value.Replace("group", "");
                        if (!Groups.Contains(groupValue))
                            Groups.Add(groupValue);
                        files.Add(file);
                    }
                }
            }
            else if (type == Localization.GetString("Check2GeochewildsampString"))
            {
                // Level-two and level-three inspection files are listed without groups, so only
                // the All entry is offered for them.
                folder = Folder + "\\8QualityCheck\\Inspection_L2\\Fd_Insp\\";
                if (Directory.Exists(folder))
                    files = files.Union(Directory.GetFiles(folder).Where(f => Path.GetExtension(f).Equals(".xls", StringComparison.OrdinalIgnoreCase))).ToList();
            }
            else if (type == Localization.GetString("Check3GeochewildsampString"))
            {
                folder = Folder + "\\8QualityCheck\\Inspection_L3\\Fd_Insp\\";
                if (Directory.Exists(folder))
                    files = files.Union(Directory.GetFiles(folder).Where(f => Path.GetExtension(f).Equals(".xls", StringComparison.OrdinalIgnoreCase))).ToList();
            }
            else if (type == Localization.GetString("DeliverySampleString"))
            {
                folder = Folder + "\\10SampleManage\\";
                if (Directory.Exists(folder))
                {
                    // Each subfolder adds one group, taken from its own path, and its top-level
                    // .xls files. Unlike the other branches, this one does not check groups for
                    // duplicates. Union drops repeated paths.
                    var allDirs = Directory.GetDirectories(folder);
                    foreach (var dir in allDirs)
                    {
                        Groups.Add(groupRegex.Match(dir).Value.Replace("group", ""));
                        files = files.Union(Directory.GetFiles(dir).Where(f => Path.GetExtension(f).Equals(".xls", StringComparison.OrdinalIgnoreCase))).ToList();
                    }
                }
            }
            else if (type == Localization.GetString("GpsCheckTableString"))
            {
                // GPS check tables carry no group, so only All is offered.
                folder = Folder + "\\3GPSVerification\\";
                if (Directory.Exists(folder))
                {
                    var allFiles = Directory.GetFiles(folder)
                        .Where(f => Path.GetExtension(f).Equals(".xls", StringComparison.OrdinalIgnoreCase));
                    foreach (var file in allFiles)
                    {
                        files.Add(file);
                    }
                }
            }
            else
            {
                // The filter is chosen by matching the type name against the card names. Names
                // that match none, including null, fall to the last choice, _HMC_. For example,
                // the CsasCardString name selects _SD_, so only card files whose path contains
                // _SD_ are listed.
                string typeFilter = type == Localization.GetString("StreamSedimentSamplingRecordCardString")
                    || type == Localization.GetString("CsasCardString")
                    ? "_SD_"
                    : type == Localization.GetString("SoilSamplingRecordCardString")
                    ? "_S_" : type == Localization.GetString("RockSamplingRecordCardString")
                    ? "_R_" : "_HMC_";
                var allFiles = GetFieldCardFiles().Where(p => p.Contains(typeFilter));
                foreach (var file in allFiles)
                {
                    var match = groupRegex.Match(file);
                    var groupValue = match.Value.Replace("group", "");
                    if (!Groups.Contains(groupValue))
                        Groups.Add(groupValue);
                    files.Add(file);
                }
                // Field cards are merged with a prompt for each file in Storage, so the cover
                // choice is fixed to true and the switch is disabled.
                IfCover = true;
                CanCoverOrSkip = false;
            }
            // A new collection replaces the old one, so FilterByOther always filters the result of
            // this scan and never files left over from an earlier type.
            AllFieldModeld = new ObservableCollection<CheckModel>();
            foreach (var file in files)
            {
                // Every file found starts out checked.
                var p = new CheckModel() { IsChecked = true, Content = file };
                FileModels.Add(p);
                AllFieldModeld.Add(p);
            }
            // The All entry is added last and selected, which runs FilterByOther with it. Because
            // All is dropped as a key, every file gets listed.
            Groups.Add(Localization.GetString("AllString"));
            SelectedGroup = Groups.LastOrDefault();
            // Selecting the first file loads its preview. If nothing was found, the preview is
            // cleared explicitly.
            SelectedFile = AllFieldModeld?.FirstOrDefault();
            if (SelectedFile == null)
                PreviewData = null;
            // A null date only resets the field and does not filter again.
            Date = null;
            WaitHelper.CloseWaiting();
        }

        private void FilterByOther(params string[] keys)
        {
            // With no scanned files, FileModels is left as it is and only the selection is
            // refreshed.
            if (AllFieldModeld?.Count > 0)
            {
                FileModels.Clear();
                // All means no restriction, so it is removed from the keys. A file stays when its
                // full path contains every remaining key as plain text, and with no keys left
                // every file stays. For example, the keys for a date's yyyyMMdd text and 3group_
                // keep only paths that contain both.
                keys = keys.Where(key => key != Localization.GetString("AllString")).ToArray();
                foreach (var file in AllFieldModeld)
                {
                    if (keys.Length == 0)
                        FileModels.Add(file);
                    else if (keys.All(key => file.Content.Contains(key)))
                        FileModels.Add(file);
                }
            }
            // The selection always moves to the first visible file, or to null. That loads or
            // clears the preview, and it may first prompt to save an edit to the file being left.
            SelectedFile = FileModels?.FirstOrDefault();
        }
        private void Storage()
        {
            // A pending edit to the previewed file is offered for saving first. Unlike the other
            // save paths, the write is waited on, so the import below reads the saved contents.
            if (ifChange)
            {
                if (MessageService.ShowQueryMessage(Localization.GetString("SaveMessageString")) ==
                MessageBoxResult.Yes)
                {
                    if (selectedFile.Content.Contains("\\3GPSVerification\\"))
                    {
                        GpsDocument.SetTemplate(selectedFile.Content).FillData(PreviewData.ToList<CheckGPS>().FirstOrDefault())
                            .Build()
                            .WriteAsync(selectedFile.Content).Wait();
                    }
                    else
                    {
                        Document.SetTemplate(selectedFile.Content)
                        .FillData(PreviewData).Build().WriteAsync(selectedFile.Content).Wait();
                    }
                }
                ifChange = false;
            }

            // This query is deferred, so it is evaluated again on each enumeration and reflects
            // the check boxes at that moment.
            var checkedFileModels = FileModels.Where(p => p.IsChecked);
            if (checkedFileModels != null && checkedFileModels.Count() == 0)
            {
                MessageService.ShowError(Localization.GetString("PleaseSelectFileInfoString"));
                return;
            }
            if (FileModels?.Count <= 0)
            {
                return;
            }
            ConfirmPasswordDialog dialog = null;
            UserInfo user = null;
            // Index 0 of Types is the CsasCardString entry. This path adds no new records: every
            // row must already exist in its service and is merged into it.
            if (Types.IndexOf(SelectedType) == 0)
            {
                // Maps card names to record types. With SelectedType at index 0, only the
                // CsasCardString entry is looked up here.
                var typeMap = new Dictionary<string, Type>
                {
                    { Localization.GetString("CsasCardString"),typeof(CardRegionGeoWaSedNew) },
                    { Localization.GetString("SoilSamplingRecordCardString"),typeof(CardGeochesoilmeas) },
                    { Localization.GetString("RockSamplingRecordCardString"),typeof(CardGeocherockmeas) },
                    { Localization.GetString("HeavySandSamplingRecordCardString"),typeof(CardGeocheHMCmeas) },
                };
                // Holds the records confirmed for overwrite, grouped by type. Every type in this
                // dictionary is passed to its service's Update below, even when its list is empty.
                var covers = new Dictionary<Type, List<object>>()
                {
                    {typeof(CardRegionGeoWaSedNew),new List<object>()},
                    {typeof(CardGeochesoilmeas),new List<object>()},
                    {typeof(CardGeocherockmeas),new List<object>()},
                    {typeof(CardGeocheHMCmeas),new List<object>()}
                };
                // Holds, for each file, the stored records that the file's rows will overwrite.
                // Each file is confirmed separately below.
                var errors = new Dictionary<string, List<object>>();
                foreach (var file in checkedFileModels)
                {
                    DataTable dt = Document.SetTemplate(file.Content).Build().ReadAsync().Result.FirstOrDefault();
                    // A file whose first table has no columns is skipped.
                    if (dt?.Columns.Count == 0)
                        continue;
                    // ToList runs on the table as read. The renaming that follows gives each
                    // column the name of its property, which the copy loop below looks up.
                    var ps = dt.ToList(typeMap[SelectedType]);
                    var header = AppHost.Current.PluginProvider.Get<ExcelOutputHeaderConverter>();
                    // A column that cannot be placed throws InvalidOperationException. This path
                    // is outside the try block, so the exception leaves Storage.
                    ChangeDataTableColumns(dt, Thread.CurrentThread.CurrentCulture, typeMap[SelectedType]);
                    var service = AppHost.Current.PluginProvider.Get(typeof(IService<>).MakeGenericType(typeMap[SelectedType]));
                    // Loads every stored record of the card type once per file.
                    var source = ((dynamic)service).GetAll() as IEnumerable<object>;
                    var saveValues = new List<object>();
                    foreach (var p in ps)
                    {
                        // Each row is paired with the first stored record that has an equal sample
                        // key.
                        var s = source.FirstOrDefault(m => DataServiceIds[typeMap[SelectedType]](m) == DataServiceIds[typeMap[SelectedType]](p));
                        // One row without a stored record ends the whole run before any prompt or
                        // update, and the error names the file.
                        if (s == null)
                        {
                            MessageService.ShowError(Localization.GetString("CardUnableStockString") + "：" + file.Content);
                            WaitHelper.CloseWaiting();
                            return;
                        }

                        // Only properties that appear as columns in the file are copied, so fields
                        // missing from the sheet keep their stored values. The stored object is
                        // changed in memory here; it is saved only through the Update call below,
                        // and only if its file is confirmed.
                        foreach (DataColumn pp in dt.Columns)
                        {
                            var sp = typeMap[SelectedType].GetProperty(pp.ColumnName);
                            if (sp != null)
                            {
                                var c = sp.GetValue(p);
                                sp.SetValue(s, c);
                            }
                        }
                        saveValues.Add(s);
                    }
                    if (saveValues.Count > 0)
                    {
                        errors[file.Content] = saveValues;
                    }
                }
                WaitHelper.CloseWaiting();

                foreach (var p in errors.ToList())
                {
                    var sb = new StringBuilder();
                    // Builds a comma-separated list of the sample keys, such as A1,A2 for two
                    // rows, and then removes the trailing comma. The list is never empty here,
                    // because only non-empty lists are added to errors.
                    p.Value.Select(v => DataServiceIds[v.GetType()](v)).ForEach(id => sb.Append(id).Append(','));
                    sb.Remove(sb.Length - 1, 1);
                    if (MessageService.ShowQueryMessage(string.Format(Localization.GetString("CardCoverString"), sb.ToString())) ==
                        MessageBoxResult.Yes)
                    {
                        // Declined files are left out of covers, although their records were
                        // already changed in memory above.
                        covers[typeMap[SelectedType]].AddRange(p.Value);
                    }
                }

                // The static Mode is set before the dialog is constructed, and field cards use 1.
                ConfirmPasswordDialog.Mode = 1;
                dialog = new ConfirmPasswordDialog(UserManagement, Localization);
                dialog.ShowDialog();
                user = dialog.User;
                // If the dialog closes without a user, the run stops here and nothing is written.
                if (user == null)
                {
                    return;
                }
                covers.ForEach(p =>
                {
                    p.Value.ForEach(v =>
                    {
                        DataServiceReviewers[p.Key](v, user.UserName);
                    });
                    // The lists hold object, so Enumerable.Cast<T> is invoked by reflection to get
                    // a sequence of the card type. The first public Update method of the service
                    // that returns int then receives that sequence.
                    var enu = typeof(Enumerable).GetMethod("Cast").MakeGenericMethod(p.Key).Invoke(null, new[] { p.Value });
                    var ser = AppHost.Current.PluginProvider.Get(typeof(IService<>).MakeGenericType(p.Key));
                    ser.GetType().GetMethods().FirstOrDefault(m => m.Name == "Update" && m.ReturnType == typeof(int)).Invoke(ser, new[] { enu });
                });
                MessageService.ShowMessage(Localization.GetString("StorageSuccessString"));
                return;
            }
            // Picks the dialog mode by type: 2 for level-two checks, 4 for level-three checks and
            // 0 for the rest.
            ConfirmPasswordDialog.Mode = SelectedType == Localization.GetString("Check2GeochewildsampString") ?
                2 : SelectedType == Localization.GetString("Check3GeochewildsampString") ? 4 : 0;
            dialog = new ConfirmPasswordDialog(UserManagement, Localization);
            dialog.ShowDialog();
            user = dialog.User;
            if (user == null)
            {
                return;
            }
            try
            {
                // Collects the GPS files whose coordinate conversion failed. Those files are
                // skipped and reported, while the other files carry on.
                var coordinateConvertFileException = new List<string>();
                WaitHelper.StartWaiting();
                if (SelectedType == Localization.GetString("CheckGeochegrseString"))
                {
                    foreach (var file in checkedFileModels)
                    {
                        DataTable dt = Document.SetTemplate(file.Content).Build().ReadAsync().Result.FirstOrDefault();
                        if (dt?.Columns.Count == 0)
                            continue;
                        var items = dt.ToList<CheckGeochegrse>();
                        var now = DateTime.Now;
                        // Rows are keyed by sample_id. A row is written when no record has its
                        // key, or when IfCover allows overwriting; otherwise it is skipped. All
                        // rows of one file share a single storage time.
                        foreach (var p in items)
                        {
                            var id = Geochegrse.Get(m => m.sample_id == p.sample_id).FirstOrDefault();
                            if (id == null || IfCover)
                            {
                                p.Storage_time = now;
                                // Map sheet and work area values are copied from the deployment
                                // task with the same sample id when one exists; otherwise the
                                // values from the file stay.
                                var task = TaskService.Get(t => t.Sample_id == p.sample_id).FirstOrDefault();
                                if (task != null)
                                {
                                    p.quadrangle_name = task.Frame_name;
                                    p.quadrangle_id = task.Quadrangle_id;
                                    p.workareaname = task.WorkareaName;
                                }
                                // A new record gets a fresh Guid. An existing one keeps its stored
                                // ID, so Update replaces that record.
                                if (id == null)
                                {
                                    p.ID = Guid.NewGuid().ToString();
                                    Geochegrse.Add(p);
                                }
                                else
                                {
                                    p.ID = id.ID;
                                    Geochegrse.Update(p);
                                }
                            }
                        }
                    }
                }
                else if (SelectedType == Localization.GetString("Check2GeochewildsampString"))
                {
                    foreach (var file in checkedFileModels)
                    {
                        DataTable dt = Document.SetTemplate(file.Content).Build().ReadAsync().Result.FirstOrDefault();
                        if (dt?.Columns.Count == 0)
                            continue;
                        // Same flow as the self-check branch, for level-two check records.
                        var items = dt.ToList<Check2Geochewildsamp>();
                        var now = DateTime.Now;
                        foreach (var p in items)
                        {
                            var id = Geochewildsamp2.Get(m => m.sample_id == p.sample_id).FirstOrDefault();
                            if (id == null || IfCover)
                            {
                                p.Storage_time = now;
                                var task = TaskService.Get(t => t.Sample_id == p.sample_id).FirstOrDefault();
                                if (task != null)
                                {
                                    p.quadrangle_name = task.Frame_name;
                                    p.quadrangle_id = task.Quadrangle_id;
                                    p.workarea_name = task.WorkareaName;
                                }
                                if (id == null)
                                {
                                    p.id = Guid.NewGuid().ToString();
                                    Geochewildsamp2.Add(p);
                                }
                                else
                                {
                                    p.id = id.id;
                                    Geochewildsamp2.Update(p);
                                }
                            }
                        }
                    }
                }
                else if (SelectedType == Localization.GetString("Check3GeochewildsampString"))
                {
                    foreach (var file in checkedFileModels)
                    {
                        DataTable dt = Document.SetTemplate(file.Content).Build().ReadAsync().Result.FirstOrDefault();
                        if (dt?.Columns.Count == 0)
                            continue;
                        // Same flow again, for level-three check records.
                        var items = dt.ToList<Check3Geochewildsamp>();
                        var now = DateTime.Now;
                        foreach (var p in items)
                        {
                            var id = Geochewildsamp3.Get(m => m.sample_id == p.sample_id).FirstOrDefault();
                            if (id == null || IfCover)
                            {
                                p.Storage_time = now;
                                var task = TaskService.Get(t => t.Sample_id == p.sample_id).FirstOrDefault();
                                if (task != null)
                                {
                                    p.quadrangle_name = task.Frame_name;
                                    p.quadrangle_id = task.Quadrangle_id;
                                    p.workarea_name = task.WorkareaName;
                                }
                                if (id == null)
                                {
                                    p.id = Guid.NewGuid().ToString();
                                    Geochewildsamp3.Add(p);
                                }
                                else
                                {
                                    p.id = id.id;
                                    Geochewildsamp3.Update(p);
                                }
                            }
                        }
                    }
                }
                else if (SelectedType == Localization.GetString("DeliverySampleString"))
                {
                    foreach (var file in checkedFileModels)
                    {
                        DataTable dt = Document.SetTemplate(file.Content).Build().ReadAsync().Result.FirstOrDefault();
                        if (dt?.Columns.Count == 0)
                            continue;
                        // Same flow, except that the confirming user is also stored as the
                        // receiver of each sample.
                        var items = dt.ToList<DeliverySample>();
                        var now = DateTime.Now;
                        foreach (var p in items)
                        {
                            var id = Handover.Get(m => m.sample_id == p.sample_id).FirstOrDefault();
                            if (id == null || IfCover)
                            {
                                p.Storage_time = now;
                                p.sampreceiver = user.UserName;
                                var task = TaskService.Get(t => t.Sample_id == p.sample_id).FirstOrDefault();
                                if (task != null)
                                {
                                    p.quadrangle_name = task.Frame_name;
                                    p.quadrangle_id = task.Quadrangle_id;
                                    p.workarea = task.WorkareaName;
                                }
                                if (id == null)
                                {
                                    p.ID = Guid.NewGuid().ToString();
                                    Handover.Add(p);
                                }
                                else
                                {
                                    p.ID = id.ID;
                                    Handover.Update(p);
                                }
                            }
                        }
                    }
                }
                else if (SelectedType == Localization.GetString("GpsCheckTableString"))
                {
                    foreach (var file in checkedFileModels)
                    {
                        var ps = GpsDocument.SetTemplate(file.Content).Build().ReadAsync().Result;
                        // The same file is read twice. Once as typed GPS rows, whose table is
                        // converted and saved, and once as plain tables, whose last table holds the
                        // coordinate settings in row 0.
                        var dtL = Document.SetTemplate(file.Content).Build().ReadAsync().Result;

                        DataTable dt = ps.ToDataTable();
                        DataTable dtInfo = dtL.LastOrDefault();
                        if (dt?.Columns.Count == 0)
                            continue;
                        try
                        {
                            // Reads row 0 of the settings table. Column 4 holds the coordinate
                            // kind, columns 1 and 3 feed the conversion, and the text 3 in column
                            // 2 turns its boolean flag on. Conversion runs only when column 4
                            // contains one of the two marker texts; otherwise coordinates are
                            // stored as read.
                            var coorType = dtInfo.Rows[0][4].ToString();
                            if (coorType.Contains("公里网") || coorType.Contains("Meters"))
                            {
                                var datum = dtInfo.Rows[0][2].ToString();
                                // dt is passed by reference, so the table stored below is whatever
                                // the converter leaves in it.
                                CoorCalculate.CovertTabToStorage(ref dt, dtInfo.Rows[0][1].ToString(), Convert.ToInt32(dtInfo.Rows[0][3]), datum == "3");
                            }
                        }
                        catch (Exception e)
                        {
                            // Any failure in the block above is logged here, including a missing
                            // settings table or row. The file is then listed as failed and
                            // skipped.
                            AppHost.Current.Logger?.Debug(Localization.GetString(
                                "CoorConvertFailString") + e.Message + e.StackTrace);

                            coordinateConvertFileException.Add(Localization.GetString("CoorConvertFailString") + file.Content);
                            continue;
                        }

                        var now = DateTime.Now;
                        var giinfo = Project.GetAll().Last();
                        // GPS rows are keyed by GpsDevice rather than by a sample id. The work
                        // area comes from the last project.
                        foreach (var p in dt.ToList<CheckGPS>())
                        {
                            var id = Gps.Get(m => m.GpsDevice == p.GpsDevice).FirstOrDefault();
                            if (id == null || IfCover)
                            {
                                p.storage_time = now;
                                p.Rechecker = user.UserName;
                                p.workarea = giinfo.Workarea_name;
                                if (id == null)
                                {
                                    p.Id = Guid.NewGuid().ToString();
                                    Gps.Add(p);
                                }
                                else
                                {
                                    p.Id = id.Id;
                                    Gps.Update(p);
                                }
                            }
                        }
                    }
                }

                // Success is shown only if no file failed its conversion. Otherwise the failing
                // files are listed, even though the other files were stored.
                WaitHelper.CloseWaiting();
                if (coordinateConvertFileException.Count > 0)
                {
                    MessageService.ShowMessage(Localization.GetString("StorageFailString") + ":\n" + string.Join("\n"
                        , coordinateConvertFileException));
                }
                else
                {
                    MessageService.ShowMessage(Localization.GetString("StorageSuccessString"));
                }
            }
            catch (Exception e)
            {
                // Any other exception stops the remaining files and rows; the indicator is closed
                // and the message is shown.
                WaitHelper.CloseWaiting();
                MessageService.ShowError(Localization.GetString("StorageFailString") + ":\n" + e.Message);
            }
        }

        /// <summary>
        /// Renames the columns of dt from sheet header text to the model's property names, so that
        /// Storage can find properties by column name.
        /// </summary>
        private static void ChangeDataTableColumns(DataTable dt, CultureInfo culture, Type model)
        {
            // Only public instance properties declared on the model itself are used, not inherited
            // ones.
            var properties = model.GetProperties(BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.Instance);
            if (properties == null)
                return;
            var converters = AppHost.Current.PluginProvider.Gets<IValueConverter>().ToList();
            // Maps header text to a property. A fixed header attribute replaces the property name.
            // A dynamic header, when present, wins: the plugin converter of the given type is
            // asked for the text in the given culture, and the property name is used if no such
            // converter exists or it returns null. Two properties with the same header make
            // ToDictionary throw ArgumentException.
            var dtCols = properties.ToDictionary(k =>
            {
                var name = k.Name;
                if (k.GetCustomAttribute(typeof(ExcelHeaderAttribute)) is ExcelHeaderAttribute ExcelHeaderAttribute)
                {
                    name = ExcelHeaderAttribute.Header;
                }
                if (k.GetCustomAttribute(typeof(ExcelDynamicHeaderAttribute)) is ExcelDynamicHeaderAttribute ExcelDynamicHeaderAttribute)
                {
                    name = converters.FirstOrDefault(p => p.GetType() == ExcelDynamicHeaderAttribute.HeaderConverter)?
                        .Convert(ExcelDynamicHeaderAttribute.Key, typeof(string), null, culture)?.ToString() ?? k.Name;
                }
                return name;
            }, v => v);
            // Lists properties by column position, for columns whose header has no match. The
            // array starts at the property count and grows to fit, so with 5 properties and an
            // index of 7 it is copied into a new array of length 8. An index of -1 means the
            // property has no position.
            var indexProperties = new PropertyInfo[properties.Length];
            for (int i = 0; i < properties.Length; i++)
            {
                if (properties[i].GetCustomAttribute(typeof(ExcelColumnIndexAttribute)) is ExcelColumnIndexAttribute excelColumnIndex && excelColumnIndex.Index != -1)
                {
                    if (indexProperties.Length < excelColumnIndex.Index + 1)
                    {
                        var copy = new PropertyInfo[excelColumnIndex.Index + 1];
                        Array.Copy(indexProperties, copy, indexProperties.Length);
                        indexProperties = copy;
                    }
                    indexProperties[excelColumnIndex.Index] = properties[i];
                }
            }
            // Each column is renamed by header first and by its position i second. A column that
            // matches neither throws InvalidOperationException.
            for (int i = 0; i < dt.Columns.Count; i++)
            {
                var name = dt.Columns[i].ColumnName;
                if (dtCols.TryGetValue(name, out var col))
                {
                    dt.Columns[i].ColumnName = col.Name;
                }
                else
                {
                    // ElementAtOrDefault returns null past the end of the array, so a column
                    // beyond the largest index also throws.
                    if ((col = indexProperties.ElementAtOrDefault(i)) != null)
                    {
                        dt.Columns[i].ColumnName = col.Name;
                    }
                    else
                    {
                        throw new InvalidOperationException();
                    }
                }
            }
        }
    }
}

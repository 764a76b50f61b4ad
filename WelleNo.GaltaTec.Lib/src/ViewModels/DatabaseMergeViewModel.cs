/*
 * Merges two SQLite sample databases into a new output file, after an optional check for sample
 * ids that occur in both. The user picks the two source files and an output path, and the conflict
 * check reads every table listed in DataServices from both files. If there are no conflicts, it
 * presets which file is kept as the base, and otherwise the merge asks the user to choose. The
 * merge copies the kept file to the output and then appends only the rows from the other file
 * whose ids are not already present. Both operations switch the shared DbHelper.DbInfo between
 * files before each read or write, and restore it afterwards.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DevExpress.Mvvm;
using PWMIS.DataMap.Entity;
using WelleNo.Controls;
using WelleNo.Plugin;
using WelleNo.Plugin.Aspect.Attributes;
using WelleNo.Plugin.Extension;
using WelleNo.GaltaTec.Lib.Api;
using WelleNo.GaltaTec.Lib.DbModels;
using WelleNo.GaltaTec.Lib.Utility;
using WelleNo.GaltaTec.Lib.Views;
using WelleNo.Utility.Db;

namespace WelleNo.GaltaTec.Lib.ViewModels
{
    [RaisePropertyChanged]
    public class DatabaseMergeViewModel : ViewModelBase
    {
        private readonly ILocalization localization;
        /// <summary>
        /// Set only after a conflict check completes, even one that finds conflicts. Picking a new
        /// source file clears it, and the merge refuses to run while it is false.
        /// </summary>
        private bool isConflictChecked;

        public virtual string DataBaseFile1 { get; set; }
        public virtual string DataBaseFile2 { get; set; }
        public virtual string OutputFile { get; set; }
        /// <summary>
        /// Each pair holds a table name and a sample id that appears in both databases. The check
        /// fills it, and the result dialog displays it.
        /// </summary>
        public ObservableCollection<KeyValuePair<string, string>> ConflictCheckResult { get; } =
            new ObservableCollection<KeyValuePair<string, string>>();

        /// <summary>
        /// Keys are the service interfaces resolved from the plugin provider. Values extract the
        /// string id that identifies the same sample in both files. Only these tables are checked
        /// and merged, in the order they are enumerated.
        /// </summary>
        private Dictionary<Type, Func<object, string>> DataServices { get; } =
            new Dictionary<Type, Func<object, string>>
            {
                {typeof(IService<CardRegionGeoWaSedNew>), p => ((CardRegionGeoWaSedNew) p).Sample_No},
                {typeof(IService<CardRegionGeoWaSed>), p => ((CardRegionGeoWaSed) p).Sample_id},
                {typeof(IService<CardGeochesoilmeas>), p => ((CardGeochesoilmeas) p).Sample_id},
                {typeof(IService<CardGeocherockmeas>), p => ((CardGeocherockmeas) p).Sample_id},
                {typeof(IService<CardGeocheHMCmeas>), p => ((CardGeocheHMCmeas) p).Sample_id},
                {typeof(IService<CheckGeochegrse>), p => ((CheckGeochegrse) p).sample_id},
                {typeof(IService<CheckGeochegrmu>), p => ((CheckGeochegrmu) p).Sample_id},
                {typeof(IService<DeliverySample>), p => ((DeliverySample) p).sample_id},
                {typeof(IService<SampleProcessing>), p => ((SampleProcessing) p).SampleId},
                {typeof(IService<Check2_lndoorgc>), p => ((Check2_lndoorgc) p).sample_id},
                {typeof(IService<Check2Geochewildsamp>), p => ((Check2Geochewildsamp) p).sample_id},
                {typeof(IService<Check3_lndoorgc>), p => ((Check3_lndoorgc) p).sample_id},
                {typeof(IService<Check3Geochewildsamp>), p => ((Check3Geochewildsamp) p).sample_id},
                {typeof(IService<DiscripAdddiscard>), p => ((DiscripAdddiscard) p).Sample_id},
            };
        
        public DatabaseMergeViewModel(ILocalization localization)
        {
            this.localization = localization;
        }

        public DelegateCommand<string> SelectDataBaseFileCommand
        {
            get
            {
                return new DelegateCommand<string>(tag =>
                {
                    // The tag tells the button apart: "1" fills the first file, and any other
                    // value fills the second.
                    var file = FileOpenPickerUtil.PickFile("sqlite|*.db", null);
                    if (string.IsNullOrEmpty(file)) return;
                    if (tag == "1")
                    {
                        DataBaseFile1 = file;
                    }
                    else
                    {
                        DataBaseFile2 = file;
                    }

                    isConflictChecked = false;
                    // A new source invalidates the earlier check and the preset base/merge choice,
                    // so a fresh check is required before merging.
                    RetainDataBaseFile = MergeDataBaseFile = null;
                });
            }
        }

        public DelegateCommand<string> SelectOutputFolderCommand
        {
            get
            {
                return new DelegateCommand<string>(tag =>
                {
                    // The dialog title follows the UI language, and the suggested name is taken
                    // from the first database's file name.
                    var file = FileSavePickerUtil.PickFile("db|*.db",localization.CurrentLanguageName.Contains("zh")? "保存" : "Save", string.IsNullOrEmpty(DataBaseFile1) ? "" : Path.GetFileName(DataBaseFile1));
                    if (string.IsNullOrEmpty(file)) return;
                    OutputFile = file;
                });
            }
        }

        public DelegateCommand ShowConflictCheckResultCommand
        {
            get
            {
                return new DelegateCommand(() => { new DataConflictCheckResult(ConflictCheckResult).ShowDialog(); });
            }
        }

        public AsyncCommand ConflictCheckAsyncCommand
        {
            get {
                return new AsyncCommand(async () =>
                {
                    // Both files are needed. Without them the command does nothing and shows no
                    // message.
                    if (string.IsNullOrEmpty(DataBaseFile1) || string.IsNullOrEmpty(DataBaseFile2)) return;
                    WaitHelper.StartWaiting();
                    isConflictChecked = false;
                    ConflictCheckResult.Clear();
                    // DbHelper.DbInfo is shared connection state that decides which file the
                    // services read. It is saved here so it can be restored on success or failure.
                    var oldDbInfo = DbHelper.DbInfo;
                    List<KeyValuePair<string, string>> checkResult;
                    try
                    {
                    checkResult = await Task.Run(() =>
                    {
                        var dbInfo1 = new DbConnectInfo {DbPath = DataBaseFile1, DbType = PWMIS.Common.DBMSType.SQLite};
                        var dbInfo2 = new DbConnectInfo {DbPath = DataBaseFile2, DbType = PWMIS.Common.DBMSType.SQLite};
                        var list = new List<KeyValuePair<string, string>>();
                        foreach (var item in DataServices)
                        {
                            // The service is dynamic, so GetAll is resolved at run time on
                            // whatever the provider returns for the interface type.
                            dynamic service = AppHost.Current.PluginProvider.Get(item.Key);
                            // The connection must be switched before each GetAll call. Otherwise
                            // both lists would come from the same file.
                            DbHelper.DbInfo = dbInfo1;
                            IEnumerable<object> list1 = service.GetAll();
                            DbHelper.DbInfo = dbInfo2;
                            IEnumerable<object> list2 = service.GetAll();
                            foreach (var entity in list1)
                            {
                                var id = item.Value(entity);
                                // The second list is scanned once per entity of the first. For
                                // example, if sample "A1" exists in both files for a table, a pair
                                // of that table name and "A1" is recorded.
                                if (list2.FirstOrDefault(p => item.Value(p) == id) != null)
                                {
                                    list.Add(new KeyValuePair<string, string>(((EntityBase)entity).GetTableName(), id));
                                }
                            }
                        }

                        DbHelper.DbInfo = oldDbInfo;
                        return list;
                    });
                    }
                    catch (Exception e)
                    {
                        // The connection is restored here as well, because the restore inside the
                        // task is skipped when it throws.
                        DbHelper.DbInfo = oldDbInfo;
                        WaitHelper.CloseWaiting();
                        AppHost.Current.Logger.Debug(e);
                        MessageService.ShowError(e.Message);
                        return;
                    }
                    isConflictChecked = true;
                    // The results are added to the bound collection after the await, outside the
                    // background task.
                    checkResult.ForEach(p => ConflictCheckResult.Add(p));
                    WaitHelper.CloseWaiting();
                    // With no conflicts, the first file is preset as the kept base and the second
                    // as the source of added rows, so the merge will not prompt for a choice.
                    if (ConflictCheckResult.Count == 0)
                    {
                        RetainDataBaseFile = DataBaseFile1;
                        MergeDataBaseFile = DataBaseFile2;
                        MessageService.ShowMessage(localization.GetString("DatabaseReadyToMergeString"));
                    }
                    else
                    {
                        MessageService.ShowError(localization.GetString("DataConflictPleaseCheckString"));
                    }
                });
            }
        }


        private string RetainDataBaseFile { get; set; }
        private string MergeDataBaseFile { get; set; }

        public AsyncCommand MergeAsyncCommand
        {
            get
            {
                return new AsyncCommand(async () =>
                {
                    // Identical paths mean there is nothing to merge. This is checked before the
                    // conflict-check requirement.
                    if (DataBaseFile1 == DataBaseFile2)
                    {
                        MessageService.ShowMessage(localization.GetString("TheTwoDatabasesConsistentNoNeedToMergeString"));
                        return;
                    }

                    if (!isConflictChecked)
                    {
                        MessageService.ShowError(localization.GetString("DoConflictCheckBeforeDatabaseMergingString"));
                        return;
                    }

                    if (string.IsNullOrWhiteSpace(OutputFile))
                    {
                        MessageService.ShowMessage(localization.GetString("SavePathNullErrorString"));
                        return;
                    }
                    // The preset is empty after a check that found conflicts. The user then picks
                    // the file whose rows win, and rows in the other file with the same id are
                    // left out.
                    if (string.IsNullOrEmpty(RetainDataBaseFile))
                    {
                        var selectPage = new ItemSelectPage(new[] {DataBaseFile1, DataBaseFile2}, localization.GetString("PleaseSelectDatabaseString"));
                        if (selectPage.ShowDialog() != true)
                        {
                            return;
                        }

                        if (selectPage.SelectedItem as string == DataBaseFile1)
                        {
                            RetainDataBaseFile = DataBaseFile1;
                            MergeDataBaseFile = DataBaseFile2;
                        }
                        else
                        {
                            RetainDataBaseFile = DataBaseFile2;
                            MergeDataBaseFile = DataBaseFile1;
                        }
                    }
                    var fileName = Path.GetFileNameWithoutExtension(OutputFile);
                    var folder = Path.GetDirectoryName(OutputFile);
                    if (!Directory.Exists(folder)) Directory.CreateDirectory(folder);
                    // Collects existing .db files in the target folder whose names contain the
                    // chosen name. For example, output "data.db" with data.db and data(2).db
                    // present gives a count of 2, so numbering starts at data(3).db.
                    var files = Directory.GetFiles(folder).Where(p => Path.GetExtension(p).Equals(".db", StringComparison.OrdinalIgnoreCase)).Where(p => Path.GetFileNameWithoutExtension(p).Contains(fileName)).ToList();
                    if (files.Count > 0)
                    {
                        // The number is raised until the name is free, because File.Copy below
                        // does not overwrite.
                        var index = files.Count + 1;
                        while (File.Exists(Path.Combine(folder, fileName + $"({index}).db"))) index++;
                        OutputFile = Path.Combine(folder, fileName + $"({index}).db");
                    }
                    WaitHelper.StartWaiting();
                    var failedTables = new List<string>();
                    await Task.Run(() =>
                    {
                        var oldDbInfo = DbHelper.DbInfo;
                        // The output starts as an exact copy of the kept database, and rows are
                        // only ever added to it.
                        File.Copy(RetainDataBaseFile, OutputFile);
                        var dbInfo1 = new DbConnectInfo {DbPath = OutputFile, DbType = PWMIS.Common.DBMSType.SQLite};
                        var dbInfo2 = new DbConnectInfo { DbPath = MergeDataBaseFile, DbType = PWMIS.Common.DBMSType.SQLite };
                        foreach (var item in DataServices)
                        {
                            try
                            {
                                dynamic service = AppHost.Current.PluginProvider.Get(item.Key);
                                DbHelper.DbInfo = dbInfo1;

                                // A List<T> of the entity type is built from the interface's
                                // generic argument, so the service's Add receives a typed list
                                // rather than a list of objects.
                                var addList = Activator.CreateInstance(typeof(List<>).MakeGenericType(item.Key.GenericTypeArguments[0])) as System.Collections.IList;

                                IEnumerable<object> list1 = service.GetAll();

                                // These are the ids already present in the output. Any row from
                                // the other file whose id is in this set is skipped.
                                var list1Id = new HashSet<string>(list1.Select(p => item.Value(p)));

                                DbHelper.DbInfo = dbInfo2;

                                IEnumerable<object> list2 = service.GetAll();
                                list2.Where(p => !list1Id.Contains(item.Value(p))).ForEach(p =>
                                {
                                    ((EntityBase) p).ResetChanges(true);
                                    addList.Add(p);
                                });

                                // The connection is pointed back at the output file before
                                // writing.
                                DbHelper.DbInfo = dbInfo1;

                                // Reflection picks the last method named Add on the service
                                // interface and passes it the whole list.
                                item.Key.GetMethods().LastOrDefault(p=>p.Name =="Add").Invoke(service, new object[]{addList });
                            }
                            catch (Exception e)
                            {
                                // A failure affects only the current table. It is logged and
                                // recorded, and the loop continues with the next service.
                                AppHost.Current.Logger.Debug(e);
                                failedTables.Add(item.Key.GenericTypeArguments[0].Name + ": " + e.Message);
                            }
                        }

                        DbHelper.DbInfo = oldDbInfo;
                        // Clearing the choice means the next merge asks again, unless a new
                        // conflict check comes back clean.
                        RetainDataBaseFile = MergeDataBaseFile = null;
                    });
                    WaitHelper.CloseWaiting();
                    // All per-table failures are shown together, one per line, in place of the
                    // success message.
                    if (failedTables.Count > 0)
                    {
                        MessageService.ShowError(string.Join(Environment.NewLine, failedTables));
                        return;
                    }
                    MessageService.ShowMessage(localization.GetString("ExportSuccessInfoString"));
                });
            }
        }
    }
}

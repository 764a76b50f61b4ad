/*
 * Builds and runs one data exchange task between a local SQLite file and the remote database, or
 * shows a stored task read-only. Each table is paired by position: ResultModels[i] matches
 * DataServices[i] and, for a new task, ExchangeTableNames[i]. A static default connection is
 * switched with SetSqliteDefault or SetRemoteDatabaseDefault before each plugin service is
 * fetched, so the same service type can point at either store. CheckCommand compares the checked
 * tables and fills the counters. UploadCommand copies the rows, writes one check record per table
 * and raises TaskChanged.
 */
using DevExpress.Mvvm;
using DevExpress.Xpf.Grid;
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
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Forms;

namespace WelleNo.GaltaTec.Lib.ViewModels
{
    public class DataExchangeTaskViewModel : ViewModelBase
    {
        /// <summary>
        /// Counter texts filled at the end of CheckCommand: checked tables, tables with
        /// differences, and tables with none.
        /// </summary>
        private string totalTabNums;
        private string passedTabNums;
        private string problemsTabNums;

        /// <summary>
        /// Parent view model that supplies the team, user, check and database services and the
        /// localization.
        /// </summary>
        private DataExchangeViewModel Vm;

        /// <summary>
        /// Raised with null on cancel and with the uploaded model after a finished upload.
        /// </summary>
        public event EventHandler<DataExchange> TaskChanged;

        public bool IsReadonly { get; }

        /// <summary>
        /// Left at its default, Visibility.Visible, for a new task; hidden when an existing task is
        /// shown.
        /// </summary>
        public Visibility IsVisivilty { get; }

        /// <summary>
        /// Stays hidden until a check runs; InitialModel hides it again on reset.
        /// </summary>
        private Visibility checkResultVisivilty = Visibility.Hidden;

        public Visibility CheckResultVisivilty
        {
            get => checkResultVisivilty;
            set => SetProperty(ref checkResultVisivilty, value, nameof(CheckResultVisivilty), () =>
            {
                RaisePropertiesChanged(nameof(CheckResultVisivilty));
            });
        }

        public string TotalTabNums
        {
            get => totalTabNums;
            set => SetProperty(ref totalTabNums, value, nameof(TotalTabNums), () =>
            {
                RaisePropertiesChanged(nameof(TotalTabNums));
            });
        }

        public string PassedTabNums
        {
            get => passedTabNums;
            set => SetProperty(ref passedTabNums, value, nameof(PassedTabNums), () =>
            {
                RaisePropertiesChanged(nameof(PassedTabNums));
            });
        }

        public string ProblemsTabNums
        {
            get => problemsTabNums;
            set => SetProperty(ref problemsTabNums, value, nameof(ProblemsTabNums), () =>
            {
                RaisePropertiesChanged(nameof(ProblemsTabNums));
            });
        }

        public List<string> Uploaders { get; set; } = new List<string>();

        public List<string> Receivers { get; set; } = new List<string>();

        private bool boolSelectAll = true;
        /// <summary>
        /// Setting this also sets IsChecked on every row, so one toggle selects or clears all
        /// tables. It starts true to match rows that are created checked.
        /// </summary>
        public bool BoolSelectAll
        {
            get => boolSelectAll;
            set
            {
                SetProperty(ref boolSelectAll, value, nameof(BoolSelectAll), () =>
                {
                    RaisePropertiesChanged(nameof(BoolSelectAll));
                });
                ResultModels?.ForEach(p => p.IsChecked = value);
            }
        }

        /// <summary>
        /// Must hold the same count and order as DataServices, because InitialModel pairs them by
        /// index.
        /// </summary>
        private List<string> ExchangeTableNames = new DataExchangeHelper().ExchangeTableNames;

        /// <summary>
        /// Service types resolved through the plugin provider; the index of each entry is the index
        /// of its row in ResultModels.
        /// </summary>
        private Type[] DataServices = new DataExchangeHelper().DataServices;

        public DataExchange DataExchangeModel { get; set; } = new DataExchange();

        public ObservableCollection<DataCheckModel> ResultModels { get; set; } = new ObservableCollection<DataCheckModel>();

        /// <summary>
        /// With a null model, a new editable task is prepared from the local database. Otherwise
        /// the stored task and its per-table check records are loaded for display only.
        /// </summary>
        public DataExchangeTaskViewModel(DataExchangeViewModel vm, DataExchange model)
        {
            Vm = vm;
            if (model is null)
            {
                InitialModel();
            }
            else
            {
                DataExchangeModel = model;
                IsVisivilty = Visibility.Hidden;
                ResultModels?.Clear();
                // The stored process_team holds a team id; it is replaced by that team's name for
                // display, or by null when no team matches.
                DataExchangeModel.process_team = vm.TeamService.Get(p => p.id == model.process_team).FirstOrDefault()?.name;

                Uploaders.Add(DataExchangeModel.upload_user);
                Receivers.Add(DataExchangeModel.process_team);
                // Numbers the loaded rows 0, 1, 2… in the order the check records are returned.
                int i = 0;
                vm.CheckService.Get(p => p.storage_id == model.id).ToObservableCollection()
                    .ForEach(p =>
                {
                    ResultModels.Add(new DataCheckModel
                    {
                        IsChecked = true,
                        XhId = i,
                        UploadTabName = p.upload_table_name,
                        DbTabName = p.table_name,
                        CheckResult = p.check_status,
                        StorageResult = p.storage_status == 1 ? Vm.Localization.GetString("UploadSucceedString") : Vm.Localization.GetString("UploadFailedString"),
                        StorageNum = p.storage_num

                    });
                    i++;
                });
                IsReadonly = true;
            }
        }
        /// <summary>
        /// Lets the user pick the SQLite file to upload; a cancelled dialog leaves DataLocation
        /// unchanged.
        /// </summary>
        public DelegateCommand SelectDbCommmand
        {
            get => new DelegateCommand(() =>
            {
                using (var openFileDialog = new OpenFileDialog())
                {
                    openFileDialog.Title = Vm.Localization.GetString("InputDbString");
                    openFileDialog.Filter = "(*.db;*.db3;*.sqlite;*.sqlite3)|*.db;*.db3;*.sqlite;*.sqlite3";
                    openFileDialog.Multiselect = false;

                    if (openFileDialog.ShowDialog() == DialogResult.OK)
                    {
                        DataExchangeModel.DataLocation = openFileDialog.FileName;
                    }
                }
            });
        }

        /// <summary>
        /// Rebuilds the task from the defaults, clearing any picked file, check results and
        /// selections.
        /// </summary>
        public DelegateCommand ResetCommand
        {
            get => new DelegateCommand(() =>
            {
                InitialModel();
            });
        }

        public DelegateCommand CancelCommand
        {
            get => new DelegateCommand(() =>
            {
                TaskChanged?.Invoke(this, null);
            });
        }

        /// <summary>
        /// Compares each checked table in the chosen SQLite file with the same table in the remote
        /// database. For example, with 3 checked tables where one shows differences, Total is 3,
        /// Problems 1 and Passed 2.
        /// </summary>
        public DelegateCommand CheckCommand
        {
            get => new DelegateCommand(() =>
            {
                CheckResultVisivilty = Visibility.Visible;
                int n = 0;
                int n1 = 0;
                int n2 = 0;
                // The index i selects the service type, so it relies on the row order matching
                // DataServices.
                for (int i = 0; i < ResultModels.Count; i++)
                {
                    if (ResultModels[i].IsChecked)
                    {
                        n++;
                        try
                        {
                            // The order matters: ss is fetched while SQLite is the default and t
                            // after switching to the remote database, so each one reads a
                            // different store.
                            DataExchangeHelper.SetSqliteDefault(DataExchangeModel.DataLocation);
                            dynamic ss = AppHost.Current.PluginProvider.Get(DataServices[i]);
                            // When the switch fails the table is still counted in n but in neither
                            // n1 nor n2.
                            if (DataExchangeHelper.SetRemoteDatabaseDefault(Vm.DbService))
                            {
                                dynamic t = AppHost.Current.PluginProvider.Get(DataServices[i]);
                                // Except returns one entry per difference, each with a description
                                // and the two compared items.
                                IReadOnlyList<ExceptModel<KeyValuePair<string, string>>> result = ss.Table.Except(t.Table) as IReadOnlyList<ExceptModel<KeyValuePair<string, string>>>;
                                if (result.Count > 0)
                                {
                                    n1++;
                                    System.Text.StringBuilder info = new System.Text.StringBuilder();
                                    for (int k = 0; k < result.Count; k++)
                                    {
                                        // Builds one numbered line per difference, for example
                                        // "(0)" for the first, listing the error text and the
                                        // SQLite and SQL Server items.
                                        var s = $"(" + k.ToString() + "）" + Vm.Localization.GetString("ErrorInfoString") + "：" + result[k].Info + ",\n" + Vm.Localization.GetString("CompareObjectsString") + "：" + $"SQLite{result[k].ItemA} {Vm.Localization.GetString("AndString")} SQL server{result[k].ItemB}\n";
                                        info.Append(s);
                                    }
                                    ResultModels[i].CheckResult = info.ToString();
                                }
                                else
                                {
                                    n2++;
                                    ResultModels[i].CheckResult = Vm.Localization.GetString("PassTheCheckString");
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // The first failure stops the whole check, so the counters keep their
                            // previous values.
                            MessageService.ShowError(ex.Message);
                            return;
                        }
                    }

                }
                TotalTabNums = n.ToString();
                ProblemsTabNums = n1.ToString();
                PassedTabNums= n2.ToString();

            });
        }

        /// <summary>
        /// Copies the rows of each checked table from SQLite to the remote database under a new
        /// storage id, then records the outcome of each table.
        /// </summary>
        public DelegateCommand UploadCommand
        {
            get => new DelegateCommand(() =>
              {
                  //判断是否已选择上传数据
                  if (ResultModels.FirstOrDefault(p => p.IsChecked) is null)
                  {
                      // Stops before any database work when no table is checked.
                      MessageService.ShowMessage(AppHost.Current.PluginProvider.Get<ILocalization>().GetString("PleaseSelectFileInfoString"));
                      return;
                  }

                  WaitHelper.StartWaiting();

                  // Every upload gets a fresh id, which ties the copied rows and the check records
                  // to this task.
                  DataExchangeModel.id = Guid.NewGuid().ToString();
                  DataExchangeModel.upload_time = DateTime.Now;
                  // Normalizes the status so that only 1 stays 1; any other value becomes 0.
                  DataExchangeModel.receive_status = DataExchangeModel.receive_status == 1 ? 1 : 0;

                  // Keeps the team name so it can be put back after process_team is set to the
                  // team id for storage.
                  string t3 = DataExchangeModel.process_team;
                  if (!DataExchangeHelper.SetRemoteDatabaseDefault(Vm.DbService))
                  {
                      return;
                  }
                  // Looks up the chosen receiving team by name among teams with team_code 1; with
                  // no match the upload ends here.
                  var team = Vm.TeamService.Get(p => p.name == DataExchangeModel.process_team && p.team_code == 1).FirstOrDefault();
                  if (team is null)
                  {
                      WaitHelper.CloseWaiting();
                      return;
                  }
                  DataExchangeModel.process_team = team.id;

                  for (int i = 0; i < ResultModels.Count; i++)
                  {
                      if (ResultModels[i].IsChecked)
                      {
                          try
                          {
                              DataExchangeHelper.SetSqliteDefault(DataExchangeModel.DataLocation);
                              dynamic ss = AppHost.Current.PluginProvider.Get(DataServices[i]);
                              // Reads all local rows while the SQLite connection is the default.
                              dynamic ssList = ss.GetAll();
                              // Finds the sample id property of the row type ignoring case and
                              // checks whether it is declared as Sample_id with a capital S.
                              // Dynamic member access is case-sensitive, so this picks which
                              // spelling the loop below uses.
                              bool isNotRepeat = ((Type)ssList.GetType()).GetGenericArguments().First().GetProperty("sample_id", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.IgnoreCase).Name.StartsWith("S", StringComparison.Ordinal);

                              //防止重复上传
                              int storageNum = 0;
                              if (DataExchangeHelper.SetRemoteDatabaseDefault(Vm.DbService))
                              {
                                  dynamic t = AppHost.Current.PluginProvider.Get(DataServices[i]);
                                  foreach (var item in ssList)
                                  {
                                      // Each row starts unreceived and takes the remote
                                      // receive_status only when a remote row has the same sample
                                      // id.
                                      item.receive_status = 0;
                                      try
                                      {
                                          foreach (var item1 in t.GetAll())
                                          {
                                              //判断样品类型
                                              if (isNotRepeat)
                                              {
                                                  if (item1.Sample_id == item.Sample_id)
                                                  {
                                                      item.receive_status = item1.receive_status;
                                                      break;
                                                  }
                                              }
                                              else if (item1.sample_id == item.sample_id)
                                              {
                                                  item.receive_status = item1.receive_status;
                                                  break;
                                              }
                                          }
                                      }
                                      catch (Exception)
                                      {
                                          // If the chosen spelling throws, the match is tried
                                          // again with the lower-case sample_id.
                                          foreach (var item1 in t.GetAll())
                                          {
                                              if (item1.sample_id == item.sample_id)
                                              {
                                                  item.receive_status = item1.receive_status;
                                                  break;
                                              }
                                          }
                                      }

                                      item.storage_id = DataExchangeModel.id;
                                      // Reset before Add so that the copied row is written to the
                                      // remote table as a whole.
                                      item.ResetChanges(true);
                                      // A failed Add is treated as an existing row. It is updated
                                      // only when BoolRepeat is false. For example, 5 rows with 3
                                      // added and 2 already present give storageNum 5 when both
                                      // updates succeed, or 3 when BoolRepeat is true.
                                      if (!t.Add(item))
                                      {
                                          if (!DataExchangeModel.BoolRepeat)
                                          {
                                              if (t.Update(item))
                                              {
                                                  storageNum++;
                                              }
                                          }
                                      }
                                      else
                                      {
                                          storageNum++;
                                      }
                                  }

                                  // One check record per uploaded table. storage_num comes from
                                  // the row's StorageNum, the local count taken in InitialModel,
                                  // not from storageNum.
                                  var a = new DataExchangeCheck
                                  {
                                      id = Guid.NewGuid().ToString(),
                                      upload_table_name = ResultModels[i].UploadTabName,
                                      table_name = ResultModels[i].DbTabName,
                                      check_status = ResultModels[i].CheckResult,
                                      storage_status = 1,
                                      storage_num = ResultModels[i].StorageNum,
                                      storage_id = DataExchangeModel.id,
                                  };
                                  Vm.CheckService.Add(a);
                                  // Chinese UI languages get a fixed message; other languages get
                                  // the localized success text. Both include storageNum.
                                  ResultModels[i].StorageResult = Vm.Localization.CurrentLanguageName.Contains("zh")
                                      ? $"上传成功，上传成功{storageNum}条数据"
                                      : $"{Vm.Localization.GetString("UploadSucceedString")}：{storageNum}";
                              }
                          }
                          catch (Exception ex)
                          {
                              // Puts the team name back before stopping on the first failed table.
                              // Tables uploaded earlier stay written.
                              DataExchangeModel.process_team = t3;
                              MessageService.ShowError(ex.Message);
                              return;
                          }

                      }
                  }
                  // Listeners receive the model while process_team still holds the team id; the
                  // name is restored right after.
                  TaskChanged?.Invoke(this, DataExchangeModel);
                  DataExchangeModel.process_team = t3;
              });
        }

        /// <summary>
        /// Writes the checked rows to an Excel file chosen by the user, using that same path as the
        /// template and the output.
        /// </summary>
        public DelegateCommand ExportCommand
        {
            get => new DelegateCommand(async () =>
            {
                using (var openFileDialog = new SaveFileDialog())
                {
                    openFileDialog.Title = Vm.Localization.GetString("SelectSavePathString");
                    openFileDialog.Filter = "(*.xls;*.xlsx;)|*.xls;*.xlsx;";

                    if (openFileDialog.ShowDialog() == DialogResult.OK)
                    {
                        string filepath = openFileDialog.FileName;
                        if (string.IsNullOrEmpty(filepath)) return;
                        var model = ResultModels.Where(p => p.IsChecked).ToObservableCollection().ToDataTable();
                        // ConfigureAwait(true) resumes on the UI thread, where the success message
                        // is shown.
                        await AppHost.Current.PluginProvider.Get<IDocumentBuilder<System.Data.DataTable>>().SetTemplate(filepath).FillData(model).Build().WriteAsync(filepath).ConfigureAwait(true);
                        MessageService.ShowMessage(Vm.Localization.GetString("SaveSuccessString"));
                    }
                }
            });
        }

        /// <summary>
        /// Resets the task to defaults: the application's own SQLite file, its users, the remote
        /// teams and one checked row per exchange table.
        /// </summary>
        private void InitialModel()
        {
            DataExchangeHelper.SetSqliteDefault(DefaultSqliteDbSourceExtension.GetDbConnectionInfo().DbPath);
            // The work area name comes from the last project returned, or null when there are
            // none.
            DataExchangeModel.workarea_name = AppHost.Current.PluginProvider.Get<IProjectManagement>().GetAll().LastOrDefault()?.Workarea_name;
            DataExchangeHelper.SetRemoteDatabaseDefault(Vm.DbService);
            CheckResultVisivilty = Visibility.Hidden;
            DataExchangeModel.DataLocation = DefaultSqliteDbSourceExtension.GetDbConnectionInfo().DbPath;
            DataExchangeHelper.SetSqliteDefault(DataExchangeModel.DataLocation);
            //获取上传人及审批队伍列表
            Uploaders?.Clear();
            // Uploaders are read while SQLite is the default connection; the first one is
            // preselected.
            Vm.UserService.GetAll().ToList().ForEach(p => { Uploaders.Add(p.UserName); });
            DataExchangeModel.upload_user = Uploaders.FirstOrDefault();
            Receivers?.Clear();
            DataExchangeHelper.SetRemoteDatabaseDefault(Vm.DbService);
            // Receivers are switched to the remote database first and limited to teams with
            // team_code 1.
            Vm.TeamService.Get(p => p.team_code == 1).ToList().ForEach(p => { Receivers.Add(p.name); });
            DataExchangeModel.process_team = Receivers.FirstOrDefault();
            DataExchangeModel.RepeatProcessing = "0";

            ResultModels?.Clear();
            // Each row gets its index as XhId so that it stays paired with DataServices[i].
            for (int i = 0; i < ExchangeTableNames.Count; i++)
            {
                string tabName = ExchangeTableNames[i];
                DataExchangeHelper.SetSqliteDefault(DataExchangeModel.DataLocation);
                // Fetched after switching to SQLite so that StorageNum is the local row count of
                // that table.
                dynamic t = AppHost.Current.PluginProvider.Get(DataServices[i]);
                ResultModels.Add(new DataCheckModel
                {
                    IsChecked = true,
                    XhId = i,
                    UploadTabName = tabName,
                    DbTabName = tabName,
                    StorageNum = (long)t.GetAll().Count

                });
            }
        }
    }
}

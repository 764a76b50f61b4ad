/*
 * Reviews point-change requests and, after a second password confirmation, commits the accepted
 * ones to the database. initial loads seven pending queues from JSON files in the application's
 * base directory: change-review rows, five kinds of sample cards and a CheckGeochegrmu list, all
 * tied to a row by sample id. ApprovedCommand stamps the selected rows with the confirmed user,
 * adoption and date. SWarehousingCommand then runs Sampling. For each stamped row it records the
 * change, moves the row's pending cards into their services, deletes check and handover records
 * where the point is dropped or the change is rejected, and sets or creates the deployment task.
 * Sampling ends by removing the processed rows and rewriting all seven files.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using WelleNo.GaltaTec.Lib.Api;
using WelleNo.GaltaTec.Lib.Models;
using WelleNo.GaltaTec.Lib.Views;
using WelleNo.Plugin;
using DevExpress.Mvvm;
using WelleNo.GaltaTec.Lib.Utility;
using WelleNo.GaltaTec.Lib.DbModels;
using DevExpress.Xpf.Grid;
using System.Threading;
using Newtonsoft.Json;
using WelleNo.Plugin.Extension;

namespace WelleNo.GaltaTec.Lib.ViewModels
{
    /// <summary>
    /// The commands read controls from page, so page must be assigned before any command runs, and
    /// initial must run before Sampling has a table to work on.
    /// </summary>
    public class ChangeReviewViewModel : DevExpress.Mvvm.ViewModelBase
    {
        private readonly IService<DeploymentSample> deploymentSample;
        private readonly IService<CheckGeochegrse> checkGeochegrse;
        private readonly IService<DeliverySample> checkHandover;
        private IService<DiscripAdddiscard> discripAdddiscard;
        private IService<CardRegionGeoWaSed> cardRegionGeoWaSed;
        private IService<CardGeochesoilmeas> cardGeochesoilmeas;
        private IService<CardGeocherockmeas> cardGeocherockmeas;
        private IService<CardGeocheHMCmeas> cardGeocheHMCmeas;
        private IService<CardRegionGeoWaSedNew> cardRegionGeoWaSedNew;
        private IService<CheckGeochegrmu> checkGeochegrmu;
        private IUserManagement UserManagement;
        private IProjectManagement projectManagement;
        private ILocalization Localization;
        private ObservableCollection<ChangeReview> _tempChangeReviewTable;
        /// <summary>
        /// The thread culture is read once, when the instance is built, to choose the Chinese or
        /// English list, so changing the culture later does not switch the lists.
        /// </summary>
        public IReadOnlyList<string> B_Reason { get; } = System.Threading.Thread.CurrentThread.CurrentCulture.Name.Contains("zh") ? new List<string>
        {
            //其他 其他选项要放到最后支持填空;
            "地形陡峻无法抵达设计点位",
            "地形图与现场不符，现场采样发现更有利采样位置",
            "设计点位处没有水系沉积物可采",
            "设计点位无法有效控制代表区，发现重要找矿线索",
            "其他"

        } : new List<string>
        {
           //其他 其他选项要放到最后支持填空;
            "Not available to get access because of the  topographic condition",
            "The real site situation does not coincide with  the topographic maps, better locations on the site found",
            "None stream sediment around the planned sampling location",
            "Significant mineralization identified, the planned location could not effectively control the corresponding area",
            "Others"
        };
        /// <summary>
        /// Sampling compares by position. Index 0 (Abolished) and index 1 (Abandoned) mark a
        /// dropped point, so reordering this list changes which rows count as dropped. Stored types
        /// are compared as text, so a row saved under the other culture matches neither entry.
        /// </summary>
        public IReadOnlyList<string> B_typeOfAlternative
        {
            get;
        } = System.Threading.Thread.CurrentThread.CurrentCulture.Name.Contains("zh") ? new List<string>
        {
            "废点",
            "弃点",
            "移点",
            "增点",
            "介质变更",
            "其他"
        } : new List<string>
        {

            "Abolished",
            "Abandoned",
            "Movement",
            "New point",
            "Media Change",
            "Others"
        };

        /// <summary>
        /// Index 0 is the only rationality that lets Sampling write a change record and commit
        /// cards. Index 1 causes the check and handover records to be deleted. A blank value
        /// matches neither.
        /// </summary>
        public IReadOnlyList<string> c_IsChangeItemSource { get; } = System.Threading.Thread.CurrentThread.CurrentCulture.Name.Contains("zh") ? new List<string>
        {
            "合理",
            "不合理"
        } : new List<string>
        {
            "Reasonable",
            "Unreasonable"
        };


        /// <summary>
        /// Assigned by the view. SelectAllCommand and ApprovedCommand read its check box and grid.
        /// </summary>
        public ChangeReviewPage page { get; set; }
        public ObservableCollection<ChangeReview> TempChangeReviewTable
        {
            get => _tempChangeReviewTable;
            set
            {
                _tempChangeReviewTable = value;
                RaisePropertyChanged(() => TempChangeReviewTable);
            }

        }

        /// <summary>
        /// Holds the rows read from the TempChangeReview file. initial copies them into
        /// TempChangeReviewTable, and Sampling reads and rewrites only that table.
        /// </summary>
        private List<ChangeReview> TempChangeReview = new List<ChangeReview>();

        /// <summary>
        /// Each pending list is loaded from a file of the same name and drained by sample id in
        /// Sampling. Whatever remains is written back to the same file.
        /// </summary>
        private List<CheckGeochegrmu> TempCheckGeochegrmu = new List<CheckGeochegrmu>();
        private List<CardRegionGeoWaSed> TempCardRegionGeoWaSed = new List<CardRegionGeoWaSed>();
        private List<CardGeochesoilmeas> TempCardGeochesoilmeas = new List<CardGeochesoilmeas>();
        private List<CardGeocherockmeas> TempCardGeocherockmeas = new List<CardGeocherockmeas>();
        private List<CardGeocheHMCmeas> TempCardGeocheHMCmeasu = new List<CardGeocheHMCmeas>();
        /// <summary>
        /// Unlike the other card kinds, this one is matched by Sample_No and keyed by ID.
        /// </summary>
        private List<CardRegionGeoWaSedNew> TempCardRegionGeoWaSedNew = new List<CardRegionGeoWaSedNew>();
        public ChangeReviewViewModel(IUserManagement UserManagement, ILocalization Localization,
            IProjectManagement projectManagement,
            IService<DiscripAdddiscard> discripAdddiscard,
            IService<CardRegionGeoWaSed> cardRegionGeoWaSed, IService<CardGeochesoilmeas> cardGeochesoilmeas,
            IService<CardGeocherockmeas> cardGeocherockmeas,
            IService<CardGeocheHMCmeas> cardGeocheHMCmeas, IService<CheckGeochegrmu> checkGeochegrmu,
            IService<DeploymentSample> deploymentSample, IService<CheckGeochegrse> checkGeochegrse, IService<DeliverySample> checkHandover,
            IService<CardRegionGeoWaSedNew> cardRegionGeoWaSedNew
            )
        {
            this.checkHandover = checkHandover;
            this.checkGeochegrse = checkGeochegrse;
            this.deploymentSample = deploymentSample;
            this.UserManagement = UserManagement;
            this.Localization = Localization;
            this.projectManagement = projectManagement;
            this.discripAdddiscard = discripAdddiscard;
            this.cardRegionGeoWaSed = cardRegionGeoWaSed;
            this.cardGeochesoilmeas = cardGeochesoilmeas;
            this.cardGeocherockmeas = cardGeocherockmeas;
            this.cardGeocheHMCmeas = cardGeocheHMCmeas;
            this.checkGeochegrmu = checkGeochegrmu;
            this.cardRegionGeoWaSedNew = cardRegionGeoWaSedNew;
        }
        /// <summary>
        /// A missing file leaves the matching list empty. Any exception ends loading silently,
        /// keeping only the lists read before the failure and leaving the table unset if the
        /// failure comes before the last step.
        /// </summary>
        public void initial()
        {
            try
            {
                string path = AppDomain.CurrentDomain.BaseDirectory;
                if (File.Exists(path + "\\TempChangeReview"))
                {
                    // Every "[]" in the text is removed before parsing, so a file holding only an
                    // empty array parses to null and no table is set.
                    TempChangeReview = JsonConvert.DeserializeObject<List<ChangeReview>>(File.ReadAllText(path + "\\TempChangeReview").Replace("[]",""));
                }

                if (File.Exists(path + "\\TempCheckGeochegrmu"))
                {
                    TempCheckGeochegrmu = JsonConvert.DeserializeObject<List<CheckGeochegrmu>>(File.ReadAllText(path + "\\TempCheckGeochegrmu"));
                }
                if (File.Exists(path + "\\TempCardRegionGeoWaSed"))
                {
                    TempCardRegionGeoWaSed = JsonConvert.DeserializeObject<List<CardRegionGeoWaSed>>(File.ReadAllText(path + "\\TempCardRegionGeoWaSed"));
                }

                if (File.Exists(path + "\\TempCardGeochesoilmeas"))
                {
                    TempCardGeochesoilmeas = JsonConvert.DeserializeObject<List<CardGeochesoilmeas>>(File.ReadAllText(path + "\\TempCardGeochesoilmeas"));
                }

                if (File.Exists(path + "\\TempCardGeocherockmeas"))
                {
                    TempCardGeocherockmeas = JsonConvert.DeserializeObject<List<CardGeocherockmeas>>(File.ReadAllText(path + "\\TempCardGeocherockmeas"));
                }

                if (File.Exists(path + "\\TempCardGeocheHMCmeasu"))
                {
                    TempCardGeocheHMCmeasu = JsonConvert.DeserializeObject<List<CardGeocheHMCmeas>>(File.ReadAllText(path + "\\TempCardGeocheHMCmeasu"));
                }

                if (File.Exists(path + "\\TempCardRegionGeoWaSedNew"))
                {
                    TempCardRegionGeoWaSedNew = JsonConvert.DeserializeObject<List<CardRegionGeoWaSedNew>>(File.ReadAllText(path + "\\TempCardRegionGeoWaSedNew"));
                }
                // Without a loaded list the table stays null, and Sampling then returns at once.
                if (TempChangeReview != null)
                {
                    TempChangeReviewTable = TempChangeReview.ToObservableCollection();
                }

            }
            catch (Exception)
            {
            }

        }
        /// <summary>
        /// A new command is built on every get. It mirrors the header check box: checked selects
        /// every grid row, unchecked clears the selection. Errors, such as page being unset, are
        /// swallowed.
        /// </summary>
        public DelegateCommand SelectAllCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    try
                    {
                        // 鼠标选择框
                        if (page.SelectAllCheckBox.IsChecked == true)
                            page.ChangeReviewTable.SelectAll();
                        else
                            page.ChangeReviewTable.SelectedItem = null;
                    }
                    catch (Exception e)
                    {

                    }
                });
            }
        }

        /// <summary>
        /// Approval only edits the bound row objects in memory. Nothing reaches the services or
        /// files until Sampling runs.
        /// </summary>
        public DelegateCommand ApprovedCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // With nothing selected, a prompt is shown and the command stops before any
                    // password is asked.
                    if (page.ChangeReviewTable.SelectedItems.Count == 0)
                    {
                        MessageService.ShowMessage(Localization.GetString("PleaseSelectDataFirsttring"));
                        return;
                    }
                    // The dialog blocks. If User is still null after it closes, no user was
                    // confirmed and no row is changed.
                    ConfirmPasswordDialog ConfirmPasswordPage = new ConfirmPasswordDialog(UserManagement, Localization);
                    ConfirmPasswordPage.ShowDialog();
                    if (ConfirmPasswordPage.User == null)
                        return;
                    bool result = true;
                    // The question is asked once for the whole selection, and only when at least
                    // one selected row has a blank rationality. Example: three rows are selected,
                    // one is blank, and the answer is No. All three get examiner, adoption and
                    // date, but the blank one stays blank, so Sampling neither records it nor
                    // commits its cards.
                    if (page.ChangeReviewTable.SelectedItems.Cast<ChangeReview>().FirstOrDefault(p => string.IsNullOrWhiteSpace(p.Reasonable_Alternative)) != null)
                        result = MessageService.ShowQueryMessage(Localization.GetString("ChangeRationalityIsBlankQueryString")) == System.Windows.MessageBoxResult.Yes;
                    page.ChangeReviewTable.SelectedItems.Cast<ChangeReview>().ForEach(p =>
                    {
                        // Sampling treats a non-empty Examiner as the sign that a row is ready to
                        // process.
                        p.Examiner = ConfirmPasswordPage.User.UserName;
                        p.ChangeAdopt = true;
                        p.ChangeDate = DateTime.Now;
                        if (result && string.IsNullOrWhiteSpace(p.Reasonable_Alternative))
                        {
                            p.Reasonable_Alternative = c_IsChangeItemSource[0];// "合理";
                        }
                    });
                });
            }
        }

        /// <summary>
        /// Each get wraps Sampling in a new command.
        /// </summary>
        public DelegateCommand SWarehousingCommand
        {
            get
            {
                return new DelegateCommand(Sampling);
            }
        }

        /// <summary>
        /// 添加采样任务
        /// </summary>
        /// <param name="data"></param>
        void AddSample(dynamic data, string status)
        {
            // A null data means no card was committed for the row, so no task is created.
            if (data != null)
            {
                DeploymentSample DS = new DeploymentSample();
                if (data is CardRegionGeoWaSedNew gsas)
                {
                    // The GSAS card names these fields as mutual inspection's task reads them.
                    DS.Sample_id = gsas.Sample_No;
                    DS.orig_id = gsas.Normal_No;
                    DS.WorkareaName = gsas.Project_Name;
                    DS.Abscissa = gsas.Longitude;
                    DS.Ordinate = gsas.Latitude;
                    DS.Quadrangle_id = gsas.Code_250K;
                    DS.Frame_name = gsas.Name_250K;
                    DS.map5_code = gsas.Code_50K;
                }
                else
                {
                    // Every other card kind is read through dynamic binding, so it must expose
                    // these exact member names. A missing member throws at run time, and
                    // Sampling's handler shows the error. map5_code is not set on this path.
                    DS.Sample_id = data.Sample_id;
                    DS.orig_id = data.Orig_id;
                    DS.WorkareaName = data.Workarea_name;
                    DS.Abscissa = data.Abscissa;
                    DS.Ordinate = data.Ordinate;
                    DS.Quadrangle_id = data.Quadrangle_id;
                    DS.Frame_name = data.Quadrangle_name;
                }
                // This is read dynamically for every kind, including CardRegionGeoWaSedNew, so
                // that card must also expose sample_team.
                DS.Sample_team = data.sample_team;
                // A new task starts with the status passed in, an empty storage id, receive status
                // 0 and storage status 1. Sampling gives existing tasks the same storage status.
                DS.Sampling_status = status;
                DS.storage_id = "";
                DS.receive_status = 0;
                DS.Storage_status = 1;
                deploymentSample.Add(DS);
            }
        }

        /// <summary>
        /// Asks for a password, then processes every stamped row in table order. All database
        /// writes happen before any queue file is saved.
        /// </summary>
        void Sampling()
        {
            // The table is null when initial did not load one.
            if (TempChangeReviewTable == null)
                return;
            ConfirmPasswordDialog ConfirmPasswordPage = new ConfirmPasswordDialog(UserManagement, Localization);
            ConfirmPasswordPage.ShowDialog();
            if (ConfirmPasswordPage.User == null)
                return;

            try
            {
                // All change records are read once, up front, and searched in memory for each row.
                // A record added earlier in this same run is not in that snapshot.
                var discripAs = discripAdddiscard.GetAll();
                foreach (ChangeReview row in TempChangeReviewTable)
                {
                    // Only rows with an examiner are processed. All other rows stay queued and are
                    // saved again unchanged.
                    if (!string.IsNullOrEmpty(row.Examiner))
                    {
                        row.Mutualtester = ConfirmPasswordPage.User.UserName;
                        // This is the default status. It stays No unless a branch below changes
                        // it, which is what happens for an Abolished point.
                        string status = TaskAllocationViewModel.collectStatus.No.GetDescription();
                        var comparer = new ChangeTypePriorityUtility();
                        // A row may list several types separated by ';', and the one the comparer
                        // sorts first decides the outcome. A null type gives "", which matches
                        // neither dropped type. Example: a null type on a reasonable, adopted row
                        // gives status End, commits the cards and deletes nothing.
                        string typeOfAlternative = row.Type_of_alternative?.Split(';').OrderBy(p => p, comparer).FirstOrDefault() ?? "";
                        object data = null;
                        // Only a reasonable change is written as a change record and can commit
                        // cards.
                        if (row.Reasonable_Alternative == c_IsChangeItemSource[0])// "合理")
                        {

                            DiscripAdddiscard DA = new DiscripAdddiscard
                            {
                                Workarea_name = row.Workarea_name,
                                Date = row.Chage_date,
                                Quadrangle_name = row.Quadrangle_name,
                                Quadrangle_id = row.Quadrangle_id,
                                Longitude_planned = row.Longitude_planned,
                                Latitude_planned = row.Latitude_planned,
                                Elevation_planned = row.Elevation_planned,
                                Longitude_alternative = row.Longitude_alternative,
                                Latitude_alternative = row.Latitude_alternative,
                                Elevation_alternative = row.Elevation_alternative,
                                Sample_id = row.Sample_id,
                                Geochemist = row.Geochemist,
                                Reason = row.Reason,
                                Type_of_alternative = row.Type_of_alternative,
                                Reasonable_Alternative = row.Reasonable_Alternative,
                                Mutualtester_Comment = row.Mutualtester_Comment,
                                Mutualtester = ConfirmPasswordPage.User.UserName,
                                Reviewer_comment = row.Reviewer_comment,
                                Examiner = row.Examiner,
                                Changedate = DateTime.Now
                            };
                            // This is an upsert by sample id. An existing record keeps its Id and
                            // is overwritten; otherwise a new GUID becomes the Id.
                            var discrip = discripAs.FirstOrDefault(pp => pp.Sample_id == row.Sample_id);//查询是否存在
                            if (discrip != null)
                            {
                                DA.Id = discrip.Id;
                                discripAdddiscard.Update(DA);
                            }
                            else
                            {
                                DA.Id = Guid.NewGuid().ToString();
                                discripAdddiscard.Add(DA);
                            }
                            // An Abandoned point gets the Abandoned status. It commits no cards,
                            // and its check and handover records are deleted further down.
                            if (typeOfAlternative.Equals(B_typeOfAlternative[1]))// "弃点")
                            {
                                status = TaskAllocationViewModel.collectStatus.Abandoned.GetDescription();
                            }
                            // 移点也要继续采样
                            if (!(typeOfAlternative.Equals(B_typeOfAlternative[0]) || typeOfAlternative.Equals(B_typeOfAlternative[1])) && row.ChangeAdopt)
                            {
                                status = TaskAllocationViewModel.collectStatus.End.GetDescription();
                                // ToList takes a snapshot of the matches, so removing records from
                                // the queue inside ForEach does not disturb the enumeration. Each
                                // record is upserted by sample id and then leaves the queue, so it
                                // is not written back to the file. A queued record with a null
                                // Sample_id throws here, and the outer handler reports the error
                                // before any file is rewritten.
                                TempCheckGeochegrmu.Where(p => p.Sample_id.Equals(row.Sample_id)).ToList().ForEach(p =>
                                {
                                    p.Mutualtester = ConfirmPasswordPage.User.UserName;
                                    var a = checkGeochegrmu.Get(pp => pp.Sample_id == p.Sample_id)?.FirstOrDefault();
                                    if (a != null)
                                    {
                                        p.Id = a.Id;
                                        checkGeochegrmu.Update(p);
                                    }
                                    else
                                    {
                                        p.Id = Guid.NewGuid().ToString();
                                        checkGeochegrmu.Add(p);
                                    }
                                    TempCheckGeochegrmu.Remove(p);
                                });

                                TempCardRegionGeoWaSed.Where(p => p.Sample_id.Equals(row.Sample_id)).ToList().ForEach(p =>
                                {
                                    // data ends up as the last card committed for this row across
                                    // all five card kinds. AddSample reads its fields dynamically
                                    // when no deployment task exists yet. If no card was
                                    // committed, data stays null and no task is created.
                                    data = p;
                                    p.Storage_time = DateTime.Now;
                                    var a = cardRegionGeoWaSed.Get(pp => pp.Sample_id == p.Sample_id)?.FirstOrDefault();
                                    if (a != null)
                                    {
                                        p.Id = a.Id;
                                        cardRegionGeoWaSed.Update(p);
                                    }
                                    else
                                    {
                                        p.Id = Guid.NewGuid().ToString();
                                        cardRegionGeoWaSed.Add(p);
                                    }
                                    TempCardRegionGeoWaSed.Remove(p);
                                });
                                TempCardGeochesoilmeas.Where(p => p.Sample_id.Equals(row.Sample_id)).ToList().ForEach(p =>
                                {
                                    data = p;
                                    p.Storage_time = DateTime.Now;
                                    var a = cardGeochesoilmeas.Get(pp => pp.Sample_id == p.Sample_id)?.FirstOrDefault();
                                    if (a != null)
                                    {
                                        p.Id = a.Id;
                                        cardGeochesoilmeas.Update(p);
                                    }
                                    else
                                    {
                                        p.Id = Guid.NewGuid().ToString();
                                        cardGeochesoilmeas.Add(p);
                                    }
                                    TempCardGeochesoilmeas.Remove(p);
                                });
                                TempCardGeocherockmeas.Where(p => p.Sample_id.Equals(row.Sample_id)).ToList().ForEach(p =>
                                {
                                    data = p;
                                    p.Storage_time = DateTime.Now;
                                    var a = cardGeocherockmeas.Get(pp => pp.Sample_id == p.Sample_id)?.FirstOrDefault();
                                    if (a != null)
                                    {
                                        p.Id = a.Id;
                                        cardGeocherockmeas.Update(p);
                                    }
                                    else
                                    {
                                        p.Id = Guid.NewGuid().ToString();
                                        cardGeocherockmeas.Add(p);
                                    }
                                    TempCardGeocherockmeas.Remove(p);
                                });
                                TempCardGeocheHMCmeasu.Where(p => p.Sample_id.Equals(row.Sample_id)).ToList().ForEach(p =>
                                {
                                    data = p;
                                    p.Storage_time = DateTime.Now;
                                    var a = cardGeocheHMCmeas.Get(pp => pp.Sample_id == p.Sample_id)?.FirstOrDefault();
                                    if (a != null)
                                    {
                                        p.Id = a.Id;
                                        cardGeocheHMCmeas.Update(p);
                                    }
                                    else
                                    {
                                        p.Id = Guid.NewGuid().ToString();
                                        cardGeocheHMCmeas.Add(p);
                                    }
                                    TempCardGeocheHMCmeasu.Remove(p);
                                });
                                // This kind is matched and upserted by Sample_No, and its key is
                                // ID rather than Id.
                                TempCardRegionGeoWaSedNew.Where(p => p.Sample_No.Equals(row.Sample_id)).ToList().ForEach(p =>
                                {
                                    data = p;
                                    p.Storage_time = DateTime.Now;
                                    var a = cardRegionGeoWaSedNew.Get(pp => pp.Sample_No == p.Sample_No)?.FirstOrDefault();
                                    if (a != null)
                                    {
                                        p.ID = a.ID;
                                        cardRegionGeoWaSedNew.Update(p);
                                    }
                                    else
                                    {
                                        p.ID = Guid.NewGuid().ToString();
                                        cardRegionGeoWaSedNew.Add(p);
                                    }
                                    TempCardRegionGeoWaSedNew.Remove(p);
                                });
                            }
                        }
                        // Dropped points (Abolished or Abandoned), unadopted changes and
                        // unreasonable changes all lose this sample's check and handover records.
                        // Example: a reasonable, adopted Movement keeps them. A row with a blank
                        // rationality keeps them unless it is dropped or unadopted.
                        if (typeOfAlternative.Equals(B_typeOfAlternative[0]) || typeOfAlternative.Equals(B_typeOfAlternative[1]) || !row.ChangeAdopt || row.Reasonable_Alternative == c_IsChangeItemSource[1])
                        {
                            // Delete receives the whole result of Get, so every matching record
                            // goes at once.
                            var data1 = checkGeochegrse.Get(m => m.sample_id == row.Sample_id);
                            checkGeochegrse.Delete(data1);
                            var data2 = checkHandover.Get(m => m.sample_id == row.Sample_id);
                            checkHandover.Delete(data2);
                        }



                        // Every existing task for the sample gets the status computed above. A
                        // task is created only when none exists, and it is built from the last
                        // committed card.
                        var ds = deploymentSample.Get(p => p.Sample_id == row.Sample_id);
                        if (ds.Count > 0)
                        {
                            ds.ForEach(p =>
                            {
                                p.Sampling_status = status;
                                p.Storage_status = 1;

                            });
                            deploymentSample.Update(ds);
                        }
                        else
                            AddSample(data, status);
                    }
                }

                // The loop runs over a copy so that rows can be removed from the bound collection.
                // Every row with an examiner is removed, whether or not it was committed.
                TempChangeReviewTable.ToList().ForEach(p =>
                {
                    if (!string.IsNullOrEmpty(p.Examiner))
                        TempChangeReviewTable.Remove(p);
                });

                RaisePropertyChanged(() => TempChangeReviewTable);
                // 保存

                string path = AppDomain.CurrentDomain.BaseDirectory;
                // One serializer writes all seven queue files, each overwritten in full (append
                // false) with the current in-memory state. Null members are omitted, and initial
                // reads these same file names back.
                JsonSerializer serializer = new JsonSerializer();
                serializer.MissingMemberHandling = MissingMemberHandling.Ignore;
                serializer.NullValueHandling = NullValueHandling.Ignore;
                using (StreamWriter sw = new StreamWriter(path + "\\TempChangeReview", false, Encoding.UTF8, 5030))
                {
                    using (JsonWriter writer = new JsonTextWriter(sw))
                    {
                        // Only the rows left after removal are saved, so initial does not reload
                        // the processed ones.
                        serializer.Serialize(writer, TempChangeReviewTable.ToList());
                    }
                }

                using (StreamWriter sw = new StreamWriter(path + "\\TempCheckGeochegrmu", false, Encoding.UTF8, 5030))
                {
                    using (JsonWriter writer = new JsonTextWriter(sw))
                    {
                        serializer.Serialize(writer, TempCheckGeochegrmu);
                    }
                }
                using (StreamWriter sw = new StreamWriter(path + "\\TempCardRegionGeoWaSed", false, Encoding.UTF8, 5030))
                {
                    using (JsonWriter writer = new JsonTextWriter(sw))
                    {
                        serializer.Serialize(writer, TempCardRegionGeoWaSed);
                    }
                }
                using (StreamWriter sw = new StreamWriter(path + "\\TempCardGeochesoilmeas", false, Encoding.UTF8, 5030))
                {
                    using (JsonWriter writer = new JsonTextWriter(sw))
                    {
                        serializer.Serialize(writer, TempCardGeochesoilmeas);
                    }
                }
                using (StreamWriter sw = new StreamWriter(path + "\\TempCardGeocherockmeas", false, Encoding.UTF8, 5030))
                {
                    using (JsonWriter writer = new JsonTextWriter(sw))
                    {
                        serializer.Serialize(writer, TempCardGeocherockmeas);
                    }
                }
                using (StreamWriter sw = new StreamWriter(path + "\\TempCardGeocheHMCmeasu", false, Encoding.UTF8, 5030))
                {
                    using (JsonWriter writer = new JsonTextWriter(sw))
                    {
                        serializer.Serialize(writer, TempCardGeocheHMCmeasu);
                    }
                }
                using (StreamWriter sw = new StreamWriter(path + "\\TempCardRegionGeoWaSedNew", false, Encoding.UTF8, 5030))
                {
                    using (JsonWriter writer = new JsonTextWriter(sw))
                    {
                        serializer.Serialize(writer, TempCardRegionGeoWaSedNew);
                    }
                }
                // This message appears only after all seven files have been written.
                MessageService.ShowMessage(Localization.GetString("StorageSuccessString"));

            }
            catch (Exception e)
            {
                // A failure from a service call, a dynamic read or a file write is shown here.
                // This method does not roll back earlier service calls or restore rows already
                // removed in memory, and files not yet written keep their old contents.
                MessageService.ShowError(e.Message);
            }
        }
    }
}

/*
 * Stores the mutual-inspection results in the database once the user confirms a password and the
 * counts of reviewed rows. The first pass walks DiscardTable. Rows with an Examiner are written
 * straight away, and every other row is collected into in-memory lists instead. The second pass
 * treats each CoordCheckTable sample with no DiscardTable row as finished, marks it End and
 * upserts its inspection and card records. Finally, the collected lists are merged with JSON files
 * in the application base directory, de-duplicated by sample id and written back. The view is then
 * reloaded and layer status refreshed.
 */
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using ESRI.ArcGIS.Carto;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Schema;
using Ookii.Dialogs.Wpf;
using PWMIS.Core.Extensions;
using WelleNo.Business;
using WelleNo.Controls;
using WelleNo.DbModels;
using WelleNo.Document;
using WelleNo.Plugin;
using WelleNo.Plugin.Extension;
using WelleNo.GaltaTec.Lib.Converters;
using WelleNo.GaltaTec.Lib.DbModels;
using WelleNo.GaltaTec.Lib.Models;
using WelleNo.GaltaTec.Lib.Utility;
using WelleNo.GaltaTec.Lib.Views;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices.ComTypes;
using System.Text;
using System.Windows;
using ESRI.ArcGIS.Geometry;
using Point = System.Windows.Point;
using System.Runtime.InteropServices;
using System.IO.Compression;
using DevExpress.Xpf.Printing;
using DevExpress.Mvvm;
using DevExpress.XtraReports.UI;
using System.Data.Common;

namespace WelleNo.GaltaTec.Lib.ViewModels
{
    public partial class MutualInspectionViewModel : DevExpress.Mvvm.ViewModelBase
    {
        private void Storage(DevExpress.Xpf.Grid.GridControl CheckResultDataGrid)
        {
            // Both tables are filled by earlier load and table-generation steps. If either is
            // missing, nothing is stored, and no dialog or waiting indicator has been shown yet.
            if (CoordCheckTable == null || CheckGeochegrmuTable == null)
            {
                MessageService.ShowError(Localization.CurrentLanguageName.Contains("zh") ? "请先加载数据并生成互检表再入库" : "Please load data and generate mutual inspection table before warehousing");
                return;
            }

            // Mode is set on the dialog type before the instance is built, so the dialog created
            // on the next line sees -1.
            Views.ConfirmPasswordDialog.Mode = -1;

            var ConfirmPasswordPage = new Views.ConfirmPasswordDialog(UserManagement, Localization);

            ConfirmPasswordPage.ShowDialog();

            // A null User after the modal dialog closes means no confirmed user, so the method
            // stops before any data is touched. The confirmed user name is stamped on every record
            // written below.
            if (ConfirmPasswordPage.User == null)
                return;

            // A row counts as reviewed only when its Examiner is non-empty. The same test decides
            // which branch each row takes in the loop below.
            int havechekeddeQty = DiscardTable.Count(p => !string.IsNullOrEmpty(p.Examiner));

            // Shows reviewed and unreviewed counts before storing. For example, 10 rows with 7
            // examiners shows 7 and 3. Any answer other than Yes cancels.
            if (MessageService.ShowQueryMessage($"{StringManagerDic["EndReviewed"]}：{ havechekeddeQty }\n" +
                                                 $"{StringManagerDic["NoReviewed"]}：{ DiscardTable.Count - havechekeddeQty }\n" +
                                                 $"{StringManagerDic["IsInto"]}",
                                                 System.Globalization.CultureInfo.CurrentCulture.Name.Contains("zh") ? "提醒" : "Warning") != MessageBoxResult.Yes)
                return;

            // The database check runs only after the user has agreed, and still before the waiting
            // indicator starts, so a failure here leaves nothing to close.
            if (!CheckDatabaseData())
                return;

            try
            {
                // Everything from here is inside the try, so the finally block closes the
                // indicator on success, on the early return in the catch, and on any exception.
                WaitHelper.StartWaiting();

                // These lists gather the records of unreviewed rows. They are not written to the
                // database; they are merged into the temp files at the end of the method.
                var ChangeReviewList = new List<WelleNo.GaltaTec.Lib.Models.ChangeReview>();
                var TempCheckGeochegrmu = new List<CheckGeochegrmu>();
                var TempCardRegionGeoWaSed = new List<CardRegionGeoWaSed>();
                var TempCardGeochesoilmeas = new List<CardGeochesoilmeas>();
                var TempCardGeocherockmeas = new List<CardGeocherockmeas>();
                var TempCardGeocheHMCmeas = new List<CardGeocheHMCmeas>();
                var TempCardRegionGeoWaSedNew = new List<CardRegionGeoWaSedNew>();
                // Collects every DiscardTable sample id, reviewed or not, so the second loop can
                // skip samples already handled here.
                var changelist = new List<string>();

                foreach (var row in DiscardTable)
                {
                    if (!string.IsNullOrEmpty(row.Examiner))
                    {
                        // The name is set on the DiscardTable row itself, as well as on the copy
                        // built below.
                        row.Mutualtester = ConfirmPasswordPage.User.UserName;
                        // Status starts as the No description and is changed only by the Abandoned
                        // or End branches below. That final value goes to the deployment sample
                        // record.
                        string status = EnumExtensions.GetDescription(TaskAllocationViewModel.collectStatus.No);

                        var typepriority = new ChangeTypePriorityUtility();
                        // A row may list several change types separated by ';'. They are sorted
                        // with the priority comparer and the first is kept, so one type drives the
                        // decisions below. A null Type_of_alternative gives "", which matches
                        // neither B_typeOfAlternative entry tested later.
                        var Typeofalternative = row.Type_of_alternative?.Split(';').OrderBy(p => p, typepriority).FirstOrDefault() ?? "";

                        // The discard record, and possibly the card data, is written only when the
                        // reasonable-alternative answer equals the first option in
                        // c_IsChangeItemSource2.
                        if(row.Reasonable_Alternative == c_IsChangeItemSource2[0])
                        {
                            var item = new DiscripAdddiscard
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
                            // Upsert by sample id: an existing record's Id is reused so Update
                            // replaces that record; otherwise a new GUID is assigned and the item
                            // is added. The same pattern repeats for every repository below.
                            var discripAdddiscard_exiting = discripAdddiscard.Get(pp => pp.Sample_id == row.Sample_id)?.FirstOrDefault();
                            if (discripAdddiscard_exiting != null)
                            {
                                item.Id = discripAdddiscard_exiting.Id;
                                discripAdddiscard.Update(item);
                            }
                            else
                            {
                                item.Id = Guid.NewGuid().ToString();
                                discripAdddiscard.Add(item);
                            }
                            // The second change type marks the sample Abandoned, and no card data
                            // is stored for it.
                            if (Typeofalternative.Equals(B_typeOfAlternative[1]))
                            {
                                status = EnumExtensions.GetDescription(TaskAllocationViewModel.collectStatus.Abandoned);
                            }
                            // Card data is stored only for change types other than the first two,
                            // and only when the change was adopted. Such a sample ends with status
                            // End.
                            if (!Typeofalternative.Equals(B_typeOfAlternative[0]) && !Typeofalternative.Equals(B_typeOfAlternative[1]) && row.ChangeAdopt)
                            {
                                status = EnumExtensions.GetDescription(TaskAllocationViewModel.collectStatus.End);

                                // Each matching in-memory inspection row is stamped with the
                                // confirming user and upserted into the inspection repository by
                                // Sample_id.
                                CheckGeochegrmuTable.Where(p => p.Sample_id.Equals(row.Sample_id)).ForEach(p =>
                                {
                                    p.Mutualtester = ConfirmPasswordPage.User.UserName;

                                    // 入库到互检表的其中总表上去
                                    var exitingItemS = checkGeochegrmu.Get(pp => pp.Sample_id == p.Sample_id)?.FirstOrDefault();
                                    if (exitingItemS != null)
                                    {
                                        p.Id = exitingItemS.Id;
                                        checkGeochegrmu.Update(p);
                                    }
                                    else
                                    {
                                        p.Id = Guid.NewGuid().ToString();
                                        checkGeochegrmu.Add(p);
                                    }
                                });

                                // When the duplicate-sample independence check is on, records come
                                // from the In_ list, are matched by Sample_No, and go to
                                // cardRegionGeoWaSedNew instead of the per-card-type repositories.
                                if (duplicateSampleIndependenceCheck)
                                {
                                    In_CardRegionGeoWaSed_ExcceldataList.Where(p => p.Sample_No.Equals(row.Sample_id)).ForEach(p =>
                                    {
                                        // In this branch the user goes into Reviewer, while the
                                        // per-card-type branch below sets Examiner.
                                        p.Reviewer = ConfirmPasswordPage.User.UserName;
                                        // Checkdate is stored as text in the current culture's
                                        // format, while Storage_time keeps the DateTime value.
                                        p.Checkdate = DateTime.Now.ToString();
                                        p.Storage_time = DateTime.Now;

                                        FillCardGroupInfo(p);
                                        FillNewWaterData(p);

                                        // 入库到独立数据库Set的其中总表上去
                                        var exitingItem = cardRegionGeoWaSedNew.Get(pp => pp.Sample_No == p.Sample_No)?.FirstOrDefault();
                                        if (exitingItem != null)
                                        {
                                            p.ID = exitingItem.ID;
                                            cardRegionGeoWaSedNew.Update(p);
                                        }
                                        else
                                        {
                                            p.ID = Guid.NewGuid().ToString();
                                            cardRegionGeoWaSedNew.Add(p);
                                        }
                                    });
                                }
                                else/* 然后再调用数据入库相关方法 */
                                {
                                    // NowCardType picks which loaded list and repository are used.
                                    // Each case calls FillCardGroupInfo. Soil records also get
                                    // FillCardGeochesoilmeas, water-sediment and HMC records share
                                    // one fill method, and rock records get only the group info. A
                                    // card type matching no case stores no card records.
                                    switch (NowCardType)
                                    {
                                        case CardType.cardRegionGeoWaSed:
                                            CardRegionGeoWaSed_ExcceldataList.Where(p => p.Sample_id.Equals(row.Sample_id)).ForEach(p =>
                                            {
                                                p.Examiner = ConfirmPasswordPage.User.UserName;
                                                p.Checkdate = DateTime.Now.ToString();
                                                p.Storage_time = DateTime.Now;
                                                FillCardGroupInfo(p);
                                                FillCardRegionGeoWaSedAndCardGeocheHMCmeas(p);

                                                var exitingItem = cardRegionGeoWaSed.Get(pp => pp.Sample_id == p.Sample_id)?.FirstOrDefault();
                                                if (exitingItem != null)
                                                {
                                                    p.Id = exitingItem.Id;
                                                    cardRegionGeoWaSed.Update(p);
                                                }
                                                else
                                                {
                                                    p.Id = Guid.NewGuid().ToString();
                                                    cardRegionGeoWaSed.Add(p);
                                                }

                                            });
                                            break;

                                        case CardType.cardGeochesoilmeas:
                                            CardGeochesoilmeas_ExcceldataList.Where(p => p.Sample_id.Equals(row.Sample_id)).ForEach(p =>
                                            {
                                                p.Examiner = ConfirmPasswordPage.User.UserName;
                                                p.Checkdate = DateTime.Now.ToString();
                                                p.Storage_time = DateTime.Now;
                                                FillCardGroupInfo(p);
                                                FillCardGeochesoilmeas(p);

                                                var exitingItem = cardGeochesoilmeas.Get(pp => pp.Sample_id == p.Sample_id)?.FirstOrDefault();
                                                if (exitingItem != null)
                                                {
                                                    p.Id = exitingItem.Id;
                                                    cardGeochesoilmeas.Update(p);
                                                }
                                                else
                                                {
                                                    p.Id = Guid.NewGuid().ToString();
                                                    cardGeochesoilmeas.Add(p);
                                                }
                                            });
                                            break;

                                        case CardType.cardGeocherockmeas:
                                            CardGeocherockmeas_ExcceldataList.Where(p => p.Sample_id.Equals(row.Sample_id)).ForEach(p =>
                                            {
                                                p.Examiner = ConfirmPasswordPage.User.UserName;
                                                p.Checkdate = DateTime.Now.ToString();
                                                p.Storage_time = DateTime.Now;
                                                FillCardGroupInfo(p);

                                                var exitingItem = cardGeocherockmeas.Get(pp => pp.Sample_id == p.Sample_id)?.FirstOrDefault();
                                                if (exitingItem != null)
                                                {
                                                    p.Id = exitingItem.Id;
                                                    cardGeocherockmeas.Update(p);
                                                }
                                                else
                                                {
                                                    p.Id = Guid.NewGuid().ToString();
                                                    cardGeocherockmeas.Add(p);
                                                }
                                            });
                                            break;

                                        case CardType.cardGeocheHMCmeas:
                                            CardGeocheHMCmeas_ExcceldataList.Where(p => p.Sample_id.Equals(row.Sample_id)).ForEach(p =>
                                            {
                                                p.Examiner = ConfirmPasswordPage.User.UserName;
                                                p.Checkdate = DateTime.Now.ToString();
                                                p.Storage_time = DateTime.Now;
                                                FillCardGroupInfo(p);
                                                FillCardRegionGeoWaSedAndCardGeocheHMCmeas(p);

                                                var exitingItem = cardGeocheHMCmeas.Get(pp => pp.Sample_id == p.Sample_id)?.FirstOrDefault();
                                                if (exitingItem != null)
                                                {
                                                    p.Id = exitingItem.Id;
                                                    cardGeocheHMCmeas.Update(p);
                                                }
                                                else
                                                {
                                                    p.Id = Guid.NewGuid().ToString();
                                                    cardGeocheHMCmeas.Add(p);
                                                }
                                            });

                                            break;
                                    }
                                }
                            }
                        }

                        // This runs for every reviewed row, whether or not the block above stored
                        // anything. A missing type, the first or second type, a rejected change,
                        // or the second reasonable-alternative option all remove the sample's
                        // records from both repositories.
                        if (Typeofalternative.Equals(B_typeOfAlternative[0]) || Typeofalternative.Equals(B_typeOfAlternative[1]) || !row.ChangeAdopt || row.Reasonable_Alternative == c_IsChangeItemSource2[1])
                        {
                            //如果变更类型是“删除样品”或“合理代用通过：否”则将互检记录删除
                            checkGeochegrse.Delete(checkGeochegrse.Get(m => m.sample_id == row.Sample_id));
                            checkHandover.Delete(checkHandover.Get(m => m.sample_id == row.Sample_id));
                        }
                        // Existing deployment records for the sample receive the status decided
                        // above and Storage_status 1. If none exist, AddSample creates one with
                        // that status.
                        var deploymentSamples = DeploymentSample.Get(p => p.Sample_id == row.Sample_id);
                        if (deploymentSamples != null && deploymentSamples.Count > 0)
                        {
                            deploymentSamples.ForEach(p => {
                                p.Sampling_status = status;
                                p.Storage_status = 1;
                            });
                            DeploymentSample.Update(deploymentSamples);
                        }
                        else
                        {
                            AddSample(row.Sample_id, status);
                        }
                    }
                    else
                    {
                        // An unreviewed row is not written to the database. It is kept with the
                        // confirming user's name so it is saved to the TempChangeReview file at
                        // the end.
                        row.Mutualtester = ConfirmPasswordPage.User.UserName;
                        ChangeReviewList.Add(row);

                        // Where is lazy, so Count and ForEach each enumerate the table again. The
                        // ForEach changes the same objects that CheckGeochegrmuTable holds.
                        var TempItem = CheckGeochegrmuTable.Where(p => p.Sample_id.Equals(row.Sample_id));
                        if (TempItem != null && TempItem.Count() > 0)
                        {
                            TempItem.ForEach(p =>
                            {
                                p.Mutualtester = ConfirmPasswordPage.User.UserName;
                                // Each run gives these pending records fresh Ids, so Ids of
                                // pending entries are not stable across runs. The temp files are
                                // de-duplicated by sample id, not by Id.
                                p.Id = Guid.NewGuid().ToString();
                                TempCheckGeochegrmu.Add(p);
                            });
                        }

                        // Same source choice as the reviewed branch. Here only Id, Storage_time
                        // and the fill methods are applied; reviewer, examiner and check date are
                        // left as they are.
                        if (duplicateSampleIndependenceCheck)
                        {
                            In_CardRegionGeoWaSed_ExcceldataList.Where(p => p.Sample_No.Equals(row.Sample_id)).ForEach(p =>
                            {
                                p.ID = Guid.NewGuid().ToString();
                                p.Storage_time = DateTime.Now;
                                FillCardGroupInfo(p);
                                FillNewWaterData(p);

                                TempCardRegionGeoWaSedNew.Add(p);
                            });
                        }
                        else

                        {
                            // The card-type selection matches the reviewed branch. Each record is
                            // only prepared and added to its temp list.
                            switch (NowCardType)
                            {
                                case CardType.cardRegionGeoWaSed:
                                    CardRegionGeoWaSed_ExcceldataList.Where(p => p.Sample_id.Equals(row.Sample_id)).ForEach(p =>
                                    {
                                        p.Id = Guid.NewGuid().ToString();
                                        p.Storage_time = DateTime.Now;
                                        FillCardGroupInfo(p);
                                        FillCardRegionGeoWaSedAndCardGeocheHMCmeas(p);

                                        TempCardRegionGeoWaSed.Add(p);
                                    });

                                    break;

                                case CardType.cardGeochesoilmeas:
                                    CardGeochesoilmeas_ExcceldataList.Where(p => p.Sample_id.Equals(row.Sample_id)).ForEach(p =>
                                    {
                                        p.Id = Guid.NewGuid().ToString();
                                        p.Storage_time = DateTime.Now;
                                        FillCardGroupInfo(p);
                                        FillCardGeochesoilmeas(p);

                                        TempCardGeochesoilmeas.Add(p);

                                    });

                                    break;

                                case CardType.cardGeocherockmeas:
                                    CardGeocherockmeas_ExcceldataList.Where(p => p.Sample_id.Equals(row.Sample_id)).ForEach(p =>
                                    {
                                        p.Id = Guid.NewGuid().ToString();
                                        p.Storage_time = DateTime.Now;
                                        FillCardGroupInfo(p);

                                        TempCardGeocherockmeas.Add(p);

                                    });

                                    break;

                                case CardType.cardGeocheHMCmeas:
                                    CardGeocheHMCmeas_ExcceldataList.Where(p => p.Sample_id.Equals(row.Sample_id)).ForEach(p =>
                                    {
                                        p.Id = Guid.NewGuid().ToString();
                                        p.Storage_time = DateTime.Now;
                                        FillCardGroupInfo(p);
                                        FillCardRegionGeoWaSedAndCardGeocheHMCmeas(p);

                                        TempCardGeocheHMCmeas.Add(p);
                                    });

                                    break;
                            }
                        }
                    }

                    // Adds the id after either branch, so a sample that appears in DiscardTable is
                    // never treated as a plain pass in the second loop.
                    changelist.Add(row.Sample_id);
                }

                // Samples in the coordinate check table with no DiscardTable row need no change
                // review. They are stored directly and marked End.
                foreach (var row in CoordCheckTable)
                {
                    // List.Contains is a linear scan of changelist for each coordinate row.
                    if (!changelist.Contains(row.SampleNumber))
                    {

                        // A sample with existing deployment records is updated in place to End
                        // with Storage_status 1; one with none is created through AddSample with
                        // the End status.
                        var deploymentSamples = DeploymentSample.Get(p => p.Sample_id == row.SampleNumber);
                        if (deploymentSamples != null && deploymentSamples.Count > 0)
                        {
                            deploymentSamples.ForEach(p =>
                            {
                                p.Sampling_status = EnumExtensions.GetDescription(TaskAllocationViewModel.collectStatus.End);
                                p.Storage_status = 1;
                            });
                            DeploymentSample.Update(deploymentSamples);
                        }
                        else
                        {
                            AddSample(row.SampleNumber, EnumExtensions.GetDescription(TaskAllocationViewModel.collectStatus.End));
                        }

                        // Stamps and upserts the sample's inspection rows by Sample_id, the same
                        // way as the adopted-change path in the first loop.
                        var items = CheckGeochegrmuTable.Where(p => p.Sample_id.Equals(row.SampleNumber));
                        if (items != null && items.Count() > 0)
                        {
                            items.ForEach(p => {
                                p.Mutualtester = ConfirmPasswordPage.User.UserName;

                                var exitingItemS = checkGeochegrmu.Get(pp => pp.Sample_id == p.Sample_id)?.FirstOrDefault();
                                if (exitingItemS != null)
                                {
                                    p.Id = exitingItemS.Id;
                                    checkGeochegrmu.Update(p);
                                }
                                else
                                {
                                    p.Id = Guid.NewGuid().ToString();
                                    checkGeochegrmu.Add(p);
                                }
                            });
                        }

                        // Storing follows the same steps as the adopted-change path in the first
                        // loop, keyed here by SampleNumber.
                        if (duplicateSampleIndependenceCheck)
                        {
                            In_CardRegionGeoWaSed_ExcceldataList.Where(p => p.Sample_No.Equals(row.SampleNumber)).ForEach(p =>
                            {
                                p.Reviewer = ConfirmPasswordPage.User.UserName;
                                p.Checkdate = DateTime.Now.ToString();
                                p.Storage_time = DateTime.Now;
                                FillCardGroupInfo(p);
                                FillNewWaterData(p);

                                var exitingItem = cardRegionGeoWaSedNew.Get(pp => pp.Sample_No == p.Sample_No)?.FirstOrDefault();
                                if (exitingItem != null)
                                {
                                    p.ID = exitingItem.ID;
                                    cardRegionGeoWaSedNew.Update(p);
                                }
                                else
                                {
                                    p.ID = Guid.NewGuid().ToString();
                                    cardRegionGeoWaSedNew.Add(p);
                                }
                            });
                        }
                        else
                        {
                            switch (NowCardType)
                            {
                                case CardType.cardRegionGeoWaSed:
                                    CardRegionGeoWaSed_ExcceldataList.Where(p => p.Sample_id.Equals(row.SampleNumber)).ForEach(p =>
                                    {
                                        p.Examiner = ConfirmPasswordPage.User.UserName;
                                        p.Checkdate = DateTime.Now.ToString();
                                        p.Storage_time = DateTime.Now;
                                        FillCardGroupInfo(p);
                                        FillCardRegionGeoWaSedAndCardGeocheHMCmeas(p);

                                        var exitingItem = cardRegionGeoWaSed.Get(pp => pp.Sample_id == p.Sample_id)?.FirstOrDefault();
                                        if (exitingItem != null)
                                        {
                                            p.Id = exitingItem.Id;
                                            cardRegionGeoWaSed.Update(p);
                                        }
                                        else
                                        {
                                            p.Id = Guid.NewGuid().ToString();
                                            cardRegionGeoWaSed.Add(p);
                                        }
                                    });
                                    break;

                                case CardType.cardGeochesoilmeas:
                                    CardGeochesoilmeas_ExcceldataList.Where(p => p.Sample_id.Equals(row.SampleNumber)).ForEach(p =>
                                    {
                                        p.Examiner = ConfirmPasswordPage.User.UserName;
                                        p.Checkdate = DateTime.Now.ToString();
                                        p.Storage_time = DateTime.Now;
                                        FillCardGroupInfo(p);
                                        FillCardGeochesoilmeas(p);

                                        var exitingItem = cardGeochesoilmeas.Get(pp => pp.Sample_id == p.Sample_id)?.FirstOrDefault();
                                        if (exitingItem != null)
                                        {
                                            p.Id = exitingItem.Id;
                                            cardGeochesoilmeas.Update(p);
                                        }
                                        else
                                        {
                                            p.Id = Guid.NewGuid().ToString();
                                            cardGeochesoilmeas.Add(p);
                                        }
                                    });
                                    break;

                                case CardType.cardGeocherockmeas:
                                    CardGeocherockmeas_ExcceldataList.Where(p => p.Sample_id.Equals(row.SampleNumber)).ForEach(p =>
                                    {
                                        p.Examiner = ConfirmPasswordPage.User.UserName;
                                        p.Checkdate = DateTime.Now.ToString();
                                        p.Storage_time = DateTime.Now;
                                        FillCardGroupInfo(p);

                                        var exitingItem = cardGeocherockmeas.Get(pp => pp.Sample_id == p.Sample_id)?.FirstOrDefault();
                                        if (exitingItem != null)
                                        {
                                            p.Id = exitingItem.Id;
                                            cardGeocherockmeas.Update(p);
                                        }
                                        else
                                        {
                                            p.Id = Guid.NewGuid().ToString();
                                            cardGeocherockmeas.Add(p);
                                        }
                                    });
                                    break;

                                case CardType.cardGeocheHMCmeas:
                                    CardGeocheHMCmeas_ExcceldataList.Where(p => p.Sample_id.Equals(row.SampleNumber)).ForEach(p =>
                                    {
                                        p.Examiner = ConfirmPasswordPage.User.UserName;
                                        p.Checkdate = DateTime.Now.ToString();
                                        p.Storage_time = DateTime.Now;
                                        FillCardGroupInfo(p);
                                        FillCardRegionGeoWaSedAndCardGeocheHMCmeas(p);

                                        var exitingItem = cardGeocheHMCmeas.Get(pp => pp.Sample_id == p.Sample_id)?.FirstOrDefault();
                                        if (exitingItem != null)
                                        {
                                            p.Id = exitingItem.Id;
                                            cardGeocheHMCmeas.Update(p);
                                        }
                                        else
                                        {
                                            p.Id = Guid.NewGuid().ToString();
                                            cardGeocheHMCmeas.Add(p);
                                        }
                                    });

                                    break;
                            }
                        }

                    }
                }

                // The pending lists are persisted as JSON files without extensions in the
                // application base directory. The file names read here must match those written
                // below.
                string dirPath = AppDomain.CurrentDomain.BaseDirectory;
                JsonSerializer serializer = new JsonSerializer();
                serializer.MissingMemberHandling = MissingMemberHandling.Ignore;
                // NullValueHandling.Ignore leaves out null properties from the JSON written by
                // this serializer.
                serializer.NullValueHandling = NullValueHandling.Ignore;

                // These start empty, so a missing file means no earlier pending entries for that
                // list.
                var ChangeReviewList2 = new List<WelleNo.GaltaTec.Lib.Models.ChangeReview>();
                var TempCheckGeochegrmu2 = new List<CheckGeochegrmu>();
                var TempCardRegionGeoWaSed2 = new List<CardRegionGeoWaSed>();
                var TempCardGeochesoilmeas2 = new List<CardGeochesoilmeas>();
                var TempCardGeocherockmeas2 = new List<CardGeocherockmeas>();
                var TempCardGeocheHMCmeasu2 = new List<CardGeocheHMCmeas>();
                var TempCardRegionGeoWaSedNew2 = new List<CardRegionGeoWaSedNew>();

                if (File.Exists(dirPath + "\\TempChangeReview"))
                {
                    // Every "[]" in the file text is removed before parsing, so a file holding
                    // only an empty array parses from an empty string. Any null result from these
                    // reads is handled in the merge below.
                    ChangeReviewList2 = Newtonsoft.Json.JsonConvert.DeserializeObject<List<WelleNo.GaltaTec.Lib.Models.ChangeReview>>(File.ReadAllText(dirPath + "\\TempChangeReview").Replace("[]", ""));
                }
                if (File.Exists(dirPath + "\\TempCheckGeochegrmu"))
                {
                    TempCheckGeochegrmu2 = Newtonsoft.Json.JsonConvert.DeserializeObject<List<CheckGeochegrmu>>(File.ReadAllText(dirPath + "\\TempCheckGeochegrmu"));
                }
                if (File.Exists(dirPath + "\\TempCardRegionGeoWaSed"))
                {
                    TempCardRegionGeoWaSed2 = Newtonsoft.Json.JsonConvert.DeserializeObject<List<CardRegionGeoWaSed>>(File.ReadAllText(dirPath + "\\TempCardRegionGeoWaSed"));
                }
                if (File.Exists(dirPath + "\\TempCardGeochesoilmeas"))
                {
                    TempCardGeochesoilmeas2 = Newtonsoft.Json.JsonConvert.DeserializeObject<List<CardGeochesoilmeas>>(File.ReadAllText(dirPath + "\\TempCardGeochesoilmeas"));
                }
                if (File.Exists(dirPath + "\\TempCardGeocherockmeas"))
                {
                    TempCardGeocherockmeas2 = Newtonsoft.Json.JsonConvert.DeserializeObject<List<CardGeocherockmeas>>(File.ReadAllText(dirPath + "\\TempCardGeocherockmeas"));
                }
                // Uses the same file name as the writer for HMC records below.
                if (File.Exists(dirPath + "\\TempCardGeocheHMCmeasu"))
                {
                    TempCardGeocheHMCmeasu2 = Newtonsoft.Json.JsonConvert.DeserializeObject<List<CardGeocheHMCmeas>>(File.ReadAllText(dirPath + "\\TempCardGeocheHMCmeasu"));
                }

                if (File.Exists(dirPath + "\\TempCardRegionGeoWaSedNew"))
                {
                    TempCardRegionGeoWaSedNew2 = Newtonsoft.Json.JsonConvert.DeserializeObject<List<CardRegionGeoWaSedNew>>(File.ReadAllText(dirPath + "\\TempCardRegionGeoWaSedNew"));
                }

                // append is false, so each file is rewritten in full from the merged list. The
                // buffer size is 5030 characters.
                using (StreamWriter sw = new StreamWriter(dirPath + "\\TempChangeReview", false, Encoding.UTF8, 5030))
                {
                    using (JsonWriter writer = new JsonTextWriter(sw))
                    {
                        // Union puts this run's entries first, then the file's entries, dropping
                        // duplicates by the type's own equality. GroupBy keeps the first entry per
                        // Sample_id in order of first appearance. For example, a new S1 plus a
                        // file holding an old S1 and S2 is written as the new S1, then S2.
                        var templist = (ChangeReviewList2 != null ? ChangeReviewList.Union(ChangeReviewList2).ToList() : ChangeReviewList);
                        // Entries already in the file stay in it unless replaced by a same-sample
                        // entry from this run. Rows stored in the database during this run are not
                        // removed from the file here.
                        templist = templist.GroupBy(p => p.Sample_id).Select(p => p.First()).ToList();
                        serializer.Serialize(writer, templist);
                    }
                }

                using (StreamWriter sw = new StreamWriter(dirPath + "\\TempCheckGeochegrmu", false, Encoding.UTF8, 5030))
                {
                    using (JsonWriter writer = new JsonTextWriter(sw))
                    {
                        // The same merge applies: pending inspection rows from this run take
                        // precedence over earlier ones for the same Sample_id.
                        var templist = (TempCheckGeochegrmu2 != null ? TempCheckGeochegrmu.Union(TempCheckGeochegrmu2).ToList() : TempCheckGeochegrmu);
                        templist = templist.GroupBy(p => p.Sample_id).Select(p => p.First()).ToList();
                        serializer.Serialize(writer, templist);
                    }
                }

                using (StreamWriter sw = new StreamWriter(dirPath + "\\TempCardRegionGeoWaSed", false, Encoding.UTF8, 5030))
                {
                    using (JsonWriter writer = new JsonTextWriter(sw))
                    {
                        var templist = (TempCardRegionGeoWaSed2 != null ? TempCardRegionGeoWaSed.Union(TempCardRegionGeoWaSed2).ToList() : TempCardRegionGeoWaSed);
                        templist = templist.GroupBy(p => p.Sample_id).Select(p => p.First()).ToList();
                        serializer.Serialize(writer, templist);
                    }
                }

                using (StreamWriter sw = new StreamWriter(dirPath + "\\TempCardGeochesoilmeas", false, Encoding.UTF8, 5030))
                {
                    using (JsonWriter writer = new JsonTextWriter(sw))
                    {
                        var templist = (TempCardGeochesoilmeas2 != null ? TempCardGeochesoilmeas.Union(TempCardGeochesoilmeas2).ToList() : TempCardGeochesoilmeas);
                        templist = templist.GroupBy(p => p.Sample_id).Select(p => p.First()).ToList();
                        serializer.Serialize(writer, templist);
                    }
                }

                using (StreamWriter sw = new StreamWriter(dirPath + "\\TempCardGeocherockmeas", false, Encoding.UTF8, 5030))
                {
                    using (JsonWriter writer = new JsonTextWriter(sw))
                    {
                        var templist = (TempCardGeocherockmeas2 != null ? TempCardGeocherockmeas.Union(TempCardGeocherockmeas2).ToList() : TempCardGeocherockmeas);
                        templist = templist.GroupBy(p => p.Sample_id).Select(p => p.First()).ToList();
                        serializer.Serialize(writer, templist);
                    }
                }

                // The file name ends in "measu", matching the existence check and read above.
                using (StreamWriter sw = new StreamWriter(dirPath + "\\TempCardGeocheHMCmeasu", false, Encoding.UTF8, 5030))
                {
                    using (JsonWriter writer = new JsonTextWriter(sw))
                    {
                        var templist = (TempCardGeocheHMCmeasu2 != null ? TempCardGeocheHMCmeas.Union(TempCardGeocheHMCmeasu2).ToList() : TempCardGeocheHMCmeas);
                        templist = templist.GroupBy(p => p.Sample_id).Select(p => p.First()).ToList();
                        serializer.Serialize(writer, templist);
                    }
                }

                using (StreamWriter sw = new StreamWriter(dirPath + "\\TempCardRegionGeoWaSedNew", false, Encoding.UTF8, 5030))
                {
                    using (JsonWriter writer = new JsonTextWriter(sw))
                    {
                        var templist = (TempCardRegionGeoWaSedNew2 != null ? TempCardRegionGeoWaSedNew.Union(TempCardRegionGeoWaSedNew2).ToList() : TempCardRegionGeoWaSedNew);
                        // This record type is keyed by Sample_No, so de-duplication uses that
                        // field rather than Sample_id.
                        templist = templist.GroupBy(p => p.Sample_No  ).Select(p => p.First()).ToList();
                        serializer.Serialize(writer, templist);
                    }
                }

                // Reached only when every database write and file write above succeeded.
                MessageService.ShowMessage(Localization.GetString("StorageCompletedString"));

                // Reloading runs after the temp files are rewritten, so anything it reads from
                // them sees the merged lists.
                ReLoad();

                ChangeLayerStatus();
            }
            catch (Exception ex)
            {
                // The exception is logged and the method returns without a message to the user.
                // This method does not undo database writes made before the failure, and ReLoad
                // and ChangeLayerStatus are skipped.
                AppHost.Current.PluginProvider.Get<ILogger<MutualInspectionViewModel>>().Error(ex);
                return;
            }
            finally
            {
                // Runs on every path after the indicator was started, including the return inside
                // the catch.
                WaitHelper.CloseWaiting();
            }
        }
    }
}

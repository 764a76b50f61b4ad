/*
 * Runs an automatic mutual check over the coordinate-check rows, and backs the storage command,
 * its overwrite prompt and a group-number helper. For each row in CoordCheckTable, the check
 * command matches the card data by sample id and looks up the stored self-check record. It builds
 * one mutual-check record per row, prefilled from the self-check or from the first option of each
 * choice list. It also queues change reviews in DiscardTable and replaces CheckGeochegrmuTable in
 * one step. CheckDatabaseData asks before existing stored records are overwritten, and
 * FillCardGroupInfo takes a group number from the sampling-information path.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using Microsoft.Win32;
using DevExpress.Mvvm;
using DevExpress.Xpf.Grid;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Output;
using Newtonsoft.Json;
using WelleNo.Controls;
using WelleNo.Plugin;
using WelleNo.GaltaTec.Lib.Api;
using WelleNo.GaltaTec.Lib.DbModels;
using WelleNo.GaltaTec.Lib.Models;
using WelleNo.GaltaTec.Lib.Utility;
using WelleNo.GaltaTec.Lib.Views;
using Point = ESRI.ArcGIS.Geometry.Point;
using WelleNo.Arcgis.Core;
using WelleNo.Utility;
using WelleNo.Business;
using System.Text.RegularExpressions;

namespace WelleNo.GaltaTec.Lib.ViewModels
{
    public partial class MutualInspectionViewModel : ViewModelBase
    {
        /// <summary>
        /// 自动核查Command
        /// </summary>
        public DelegateCommand<GridControl> CheckGeochegrmuCommand
        {
            get
            {
                // A new command is built on every get. The grid argument is not read by the body.
                return new DelegateCommand<GridControl>(grid =>
                {
                    // With no coordinate-check rows there is nothing to check, so the user is told
                    // and no table is built.
                    if (CoordCheckTable == null || CoordCheckTable.Count == 0)
                    {
                        MessageService.ShowMessage(Localization.GetString("CoordinateCheckResultNoDataString"));
                        return;
                    }

                    // All self-check records are loaded once before the loop, so the lookup for
                    // each row runs in memory.
                    var checkGeochegrses=checkGeochegrse.GetAll();
                    var checkGeochegrmuTable = new ObservableCollection<CheckGeochegrmu>();
                    try
                    {
                        WaitHelper.StartWaiting();

                        // The work-area name comes from the last project record. It is used only
                        // on the change reviews created below.
                        var workareaName = this.projectManagement.GetAll().LastOrDefault().Workarea_name;
                        // Counts rows that have no matching self-check record. Any nonzero count
                        // raises the error after the loop.
                        int c = 0;
                        foreach (var row in CoordCheckTable)
                        {
                            // Card data is matched by comparing the sample id as a string with the
                            // row's sample number. If several match, the last one wins. If none
                            // match, cardDataValue is null and every field read from it through ?.
                            // becomes null.
                            var cardDataValue = CardModel_ExcceldataList.Where(p => p.Sample_id.ToString().Equals(row.SampleNumber)).LastOrDefault();
                            
                            CheckGeochegrmu checkGeochegrmuSample = new CheckGeochegrmu();
                            checkGeochegrmuSample.Sample_id = cardDataValue?.Sample_id.ToString();
                            var checkGeochegrseValue = checkGeochegrses.FirstOrDefault(p => p.sample_id == checkGeochegrmuSample.Sample_id);
                            if(checkGeochegrseValue==null)
                            {
                                c++;
                            }
                            checkGeochegrmuSample.Workareaname = cardDataValue?.Workarea_name?.ToString();
                            checkGeochegrmuSample.Checkdate = DateTime.Now;
                            checkGeochegrmuSample.Quadrangle_name = cardDataValue?.Quadrangle_name.ToString();
                            checkGeochegrmuSample.Quadrangle_id = cardDataValue?.Quadrangle_id.ToString();
                            // Each assessment field falls back to the first entry of its choice
                            // list when there is no self-check record, or when the self-check
                            // value is null.
                            checkGeochegrmuSample.Track = checkGeochegrseValue?.track??c_TracksItemsSource[0];
                            checkGeochegrmuSample.Photos = checkGeochegrseValue?.photos ?? c_PhotoItemsSource[0];
                            checkGeochegrmuSample.Rationality_sampoint = checkGeochegrseValue?.rationality_sampoint ?? c_RationalityItemsSource[0];
                            string sampleChangeStatus = cardDataValue?.ChangeStats;
                            string changedChangeStatus = c_IsChangeItemSource[2];
                            // The sample counts as changed only when the card's ChangeStats equals
                            // the third entry of c_IsChangeItemSource. For example, ChangeStats
                            // equal to entry [2] gives entry [2], and any other value, including
                            // null, gives entry [0].
                            checkGeochegrmuSample.Synchange_Sampoint = (sampleChangeStatus == changedChangeStatus) ? changedChangeStatus : c_IsChangeItemSource[0];
                            checkGeochegrmuSample.Bedrock = checkGeochegrseValue?.bedrock ?? c_GeologicalConstructionlithologyItemsSource[0];
                            checkGeochegrmuSample.Mineralization = checkGeochegrseValue?.mineralization?? c_MineralizationAlterationItemsSource[0];
                            checkGeochegrmuSample.Sample_medium = checkGeochegrseValue?.sample_medium ?? c_SamplingMediumItemsSource[0];
                            checkGeochegrmuSample.Sample_composition = checkGeochegrseValue?.Sample_composition ?? c_CompositionOfMatterItemsSource[0];
                            checkGeochegrmuSample.Sample_weight = checkGeochegrseValue?.Sample_weight ?? c_WeightItemsSource[0];
                            // Evaluation always starts at the first rectification option, whatever
                            // the self-check record holds.
                            checkGeochegrmuSample.Evaluation = c_RectificationOpinionsItemsSource[0];
                            checkGeochegrmuSample.Selftester = cardDataValue?.Sampler;
                            checkGeochegrmuSample.Mutualtester = "";

                            // The record is added even when no card data matched, so the new table
                            // has one entry per coordinate-check row.
                            checkGeochegrmuTable.Add(checkGeochegrmuSample);
                            // A change review is queued only for samples with card data whose sync
                            // status is set and differs from the changed entry.
                            if (cardDataValue != null && checkGeochegrmuSample.Synchange_Sampoint != null && !checkGeochegrmuSample.Synchange_Sampoint.Equals(changedChangeStatus))
                            {
                                // Skipping sample ids already in DiscardTable keeps repeated runs
                                // from adding duplicate reviews.
                                if (DiscardTable.FirstOrDefault(i => i.Sample_id == row.SampleNumber) == null)
                                {
                                    // The planned position is read from the target layer feature
                                    // whose sample_no equals the row's sample number.
                                    var temFeat = FeatureUtil.GetFeature(targetLayer, $"sample_no = '{row.SampleNumber}'");
                                    ChangeReview changeReview = new ChangeReview();
                                    changeReview.Workarea_name = workareaName;
                                    changeReview.Chage_date = DateTime.Now;
                                    changeReview.Quadrangle_name = cardDataValue.Quadrangle_name;
                                    changeReview.Quadrangle_id = cardDataValue.Quadrangle_id.ToString();

                                    if (temFeat != null)
                                    {
                                        var plannedPoint = temFeat.Shape as IPoint;
                                        changeReview.Longitude_planned = plannedPoint.X;
                                        changeReview.Latitude_planned = plannedPoint.Y;
                                    }
                                    else
                                    {
                                        // With no matching feature, the planned coordinates are
                                        // set to 0.
                                        changeReview.Longitude_planned = 0;
                                        changeReview.Latitude_planned = 0;
                                    }
                                    // The planned elevation is always 0. The alternative
                                    // coordinates come from the card data's Abscissa, Ordinate and
                                    // Elevation.
                                    changeReview.Elevation_planned = 0;
                                    changeReview.Longitude_alternative = cardDataValue.Abscissa;
                                    changeReview.Latitude_alternative = cardDataValue.Ordinate;
                                    changeReview.Elevation_alternative = cardDataValue.Elevation;
                                    changeReview.Sample_id = row.SampleNumber;
                                    changeReview.Geochemist = cardDataValue.Sampler;
                                    changeReview.Reason = "";
                                    changeReview.Type_of_alternative = cardDataValue.ChangeStats;
                                    changeReview.Reasonable_Alternative = checkGeochegrmuSample.Synchange_Sampoint;
                                    changeReview.Mutualtester_Comment = "";
                                    changeReview.Mutualtester = "";
                                    changeReview.Reviewer_comment = "";
                                    changeReview.Examiner = "";
                                    changeReview.ChangeAdopt = false;
                                    DiscardTable.Add(changeReview);
                                    // Stores the review's starting Type_of_alternative, keyed by
                                    // the review instance itself.
                                    changeReviewOldValue[changeReview] = changeReview.Type_of_alternative;
                                }
                            }
                        }
                        // The table is assigned once, after the loop. If an exception stops the
                        // loop, the previous table stays, but reviews already added to
                        // DiscardTable remain.
                        CheckGeochegrmuTable = checkGeochegrmuTable;

                        // The language is chosen from Localization.CurrentLanguageName, whereas
                        // CheckDatabaseData uses CultureInfo.CurrentCulture.
                        if (c>0)
                        {
                            MessageService.ShowError(Localization.CurrentLanguageName.Contains("zh") ? "存在自检记录未入库" 
                                                                                                     : "There are self inspection records that are not stored in the warehouse");
                        }
                    }
                    catch (Exception ex)
                    {
                        // Exceptions are only logged, so the user sees no error message for them.
                        AppHost.Current.PluginProvider.Get<ILogger<MutualInspectionViewModel>>().Error(ex);
                    }
                    finally
                    {
                        // Closing the wait indicator in finally stops it from staying open after
                        // an exception.
                        WaitHelper.CloseWaiting();
                    }
                });
            }
        }

        /// <summary>
        /// 入库commond
        /// </summary>
        public DelegateCommand<GridControl> IntoDatabaseCommand
        {
            get
            {
                // Storage receives the grid passed to the command.
                return new DelegateCommand<GridControl>(Storage);
            }
        }

        /// <summary>
        /// Returns false only when stored records already exist for the current table's sample ids
        /// and the user declines to overwrite them.
        /// </summary>
        private bool CheckDatabaseData()
        {
            if (CheckGeochegrmuTable?.Count != 0)
            {
                // Distinct ids keep the stored-record query from repeating the same value.
                var nos = CheckGeochegrmuTable.Select(s => s.Sample_id).Distinct().ToList();
                List<CheckGeochegrmu> checkGeochegrmus = checkGeochegrmu.Get(p => nos.Contains(p.Sample_id)).ToList();

                if (checkGeochegrmus != null && checkGeochegrmus.Count > 0)
                {
                    var sample_ids = checkGeochegrmus.Select(s => s.Sample_id).Distinct().ToList();
                    // For example, stored ids A1 and A2 give "A1,A2" in the prompt.
                    string newsample_ids = string.Join(",", sample_ids);

                    string msg = CultureInfo.CurrentCulture.Name.Contains("zh") ? $"检测到{newsample_ids}样点已存在，是否覆盖？" : $"Whether to overwrite the sample {newsample_ids} detected? ";
                    string tip = CultureInfo.CurrentCulture.Name.Contains("zh") ? "提醒" : "Warning";

                    // Any answer other than Yes, including closing the dialog, cancels and asks
                    // the user to edit the sample information.
                    if (MessageService.ShowQueryMessage(msg, tip) != System.Windows.MessageBoxResult.Yes)
                    {
                        string messageInfo = CultureInfo.CurrentCulture.Name.Contains("zh") ? "请修改样点信息" : "Please modify the sample information ";
                        MessageService.ShowMessage(messageInfo);
                        return false;
                    }
                }
            }
            // Also reached when nothing is stored yet for these ids, or when the table is empty.
            return true;
        }

        private void FillCardGroupInfo(dynamic item)
        {
            // The source path is kept in the text box's Tag, not in its displayed text.
            var srcpath = page.SamplingInformationPathTextBox.Tag as string;
            int group;
            // zhGroupRegex is tried first. enGroupRegex is tried only when it finds no match.
            Match match = zhGroupRegex.Match(srcpath);
            if (match.Success)
            {
                // Every "组" in the match is removed before parsing, so a match of "3组" gives 3.
                // int.Parse throws if the remaining text is not an integer.
                group = int.Parse(match.Value.Replace("组", ""));
            }
            else
            {
                match = enGroupRegex.Match(srcpath);
                if (match.Success)
                {
                    group = int.Parse(match.Value.Replace("group", ""));
                }
                else
                {
                    // With no group found in the path, item is left unchanged.
                    return;
                }
            }
            // sample_team is bound at run time on the dynamic item. This throws if the item's type
            // has no member of that name that can take an int.
            item.sample_team = group;
        }
    }
}

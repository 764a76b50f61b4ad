/*
 * Records mutual-inspection sign-off for sample data held in six stores, and writes it back.
 * CommitData works from a grid of ChangeReview rows. It rejects selections whose LayerId is
 * outside six known layers, asks for confirmation and a password, builds one record per sample in
 * the matching store with the confirming user's name, saves them with Update or BatchAdd, reloads,
 * and can queue a check-and-evaluate task per data kind. The six per-store handlers work on grids
 * bound directly to one record type, and each upserts the selected records by sample id inside a
 * SQL session on a background task started from the password dialog's Closing event. All of them
 * read the user name from the confirmed ConfirmPasswordDialog and share the class's store fields
 * and fill helpers.
 */
using WelleNo.DbModels;
using WelleNo.GaltaTec.Lib.DbModels;
using WelleNo.GaltaTec.Lib.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Data;
using WelleNo.Business;
using WelleNo.Controls.PopupEdits;
using WelleNo.Controls.Utilitys;
using WelleNo.GaltaTec.Lib.Utilitys;
using WelleNo.GaltaTec.Lib.Views;
using WelleNo.Utility;
using static WelleNo.GaltaTec.Lib.ViewModels.TaskAllocationViewModel;
using Window = System.Windows.Window;
using DevExpress.Xpf.Grid;
using DevExpress.Mvvm;
using System.Windows.Controls.Primitives;
using WelleNo.GaltaTec.Lib.CallBack;
using DevExpress.Xpf.Core;
using WelleNo.GaltaTec.Lib.Extensions;
using WelleNo.GaltaTec.Lib.Helpers;

namespace WelleNo.GaltaTec.Lib.ViewModels
{
    public partial class MutualInspectionViewModel : ViewModelBase
    {


        /// <summary>
        /// Command handler for the ChangeReview grid. obj must be the GridControl; otherwise
        /// gridControl is null and the first SelectedItems access throws. Being async void, it is
        /// not awaited by its caller, so an exception after the await is raised on the calling
        /// synchronization context rather than returned to the command.
        /// </summary>
        private async void CommitData(object obj)
        {
            var gridControl = obj as GridControl;
            // These six layer names are exactly the cases the switch below handles. Any other
            // LayerId among the unexamined selected rows blocks the whole submission.
            var allData = new List<string>()
            {
                 "checkgeochegrmu", "cardregiongeowasedtable_new", "cardregiongeowasedtable", "cardgeochesoilmeas", "cardgeocherockmeas", "cardgeochehmcmeas"
            };

            // Only rows with an empty or null Examiner are checked, and each layer is listed once.
            // Example: selected rows with LayerIds "cardgeochesoilmeas", "cardgeochesoilmeas" and
            // "foo" give arr = ["cardgeochesoilmeas", "foo"]. A row whose Examiner is already set
            // never blocks submission, whatever its layer.
            var arr = gridControl.SelectedItems.OfType<ChangeReview>().Where(p => string.IsNullOrEmpty(p.Examiner)).Select(p => p.LayerId).Distinct().ToArray();

            List<string> importFail = new List<string>();
            foreach (var boundName in arr)
            {
                // The comparison is case-sensitive against the same lower-case names that the
                // switch below matches, such as "checkgeochegrmu" and
                // "cardregiongeowasedtable_new".
                if (!allData.Contains(boundName))
                {
                    importFail.Add(boundName);
                }
            }
            // A single unknown layer aborts everything, before the database check or any dialog.
            // For example, importFail ["foo", "bar"] is shown as "foo、bar" at the start of the
            // message.
            if (importFail.Count > 0)
            {
                var failString = string.Join("、", importFail);
                DXMessageBoxHelper.Show($"{failString}不属于{"质检要素要求"}的数据不能提交");
                return;
            }
            // When the database is not connected, the method ends here without a message.
            if (GlobalVariable.IsConectDB)
            {
                //判断数据分类是否可以修改 
                var deploymentSample = sampleLayerLoctionStatus;
                // The extra prompt is asked only when the sample layer status exists, its
                // Sampling_status text equals the description of collectStatus.End, and
                // Storage_status equals 1. In every other case the commit continues without
                // asking.
                if (deploymentSample != null && deploymentSample.Sampling_status.Equals(EnumExtensions.GetDescription(collectStatus.End)) && deploymentSample.Storage_status.Equals(1))
                {
                    // If the prompt returns false, HadChanged is reset and the method returns
                    // before any record is touched.
                    if (!await sampleLayerLoctionStatus.PromptUserIfAlreadyChangedDateStyle())
                    {
                        //保存原始状态下的设计
                        GlobalVariable.HadChanged = false;
                        return;
                    }
                }
                Console.WriteLine($"PanelClient.GetDataDictionary {DateTime.Now}");
                // Runs on every commit that gets past the checks above, before the selection is
                // read.
                AppHelper.GetDataDictionary();
                //获取选中的样品列表
                var selectedItems = gridControl.SelectedItems as IList<ChangeReview>;
                if (selectedItems != null)
                {
                    // An empty selection only shows this warning. Execution then still falls
                    // through to the completion message and reload after this if/else.
                    if (selectedItems.Count == 0)
                    {
                        WindowHelper.MessageAlertCoordinate("请先选择要提交的数据！", "warning");
                    }
                    else
                    {
                        // Keeps only unexamined rows, and only the first row per Sample_id in
                        // selection order. Example: rows (S1, soil), (S1, rock) and (S2, soil)
                        // with empty Examiner become (S1, soil) and (S2, soil). A sample selected
                        // under two layers is therefore committed only under the first one.
                        selectedItems = selectedItems.Where(p => string.IsNullOrEmpty(p.Examiner)).GroupBy(p => p.Sample_id).Select(p => p.First()).ToList();
                        if (selectedItems.Count == 0)
                        {
                            LoggerHelper.LoggerHelper.LogError("没有符合互检条件的互检数据。");
                            return;
                        }
                        // The count in the question comes from the SelectItems member, not from
                        // the filtered selectedItems list built just above.
                        var title = $"确定对{SelectItems.Count}个数据进行互检？";
                        // Cancel is the default button. Any answer other than OK ends the commit
                        // silently.
                        if (DXMessageBoxHelper.Show(title, MessageBoxButton.OKCancel, MessageBoxImage.Question, MessageBoxResult.Cancel) != MessageBoxResult.OK)
                        {
                            return;
                        }
                        var ConfirmPasswordPage = new ConfirmPasswordDialog("互检人员密码确认");
                        // If the password dialog is not confirmed, no record is written, but the
                        // completion message and reload after this block still run.
                        if (ConfirmPasswordPage.ShowDialog() == true)
                        {
                            // The Temp lists collect the records passed to each store's BatchAdd.
                            // The Items lists below collect one candidate record per selected row
                            // for each store.
                            var TempCheckGeochegrmu = new List<DbModels.CheckGeochegrmu>();
                            var TempCardRegionGeoWaSedNew = new List<DbModels.CardRegionGeoWaSedNew>();
                            var TempCardRegionGeoWaSed = new List<DbModels.CardRegionGeoWaSed>();
                            var TempCardGeochesoilmeas = new List<DbModels.CardGeochesoilmeas>();
                            var TempCardGeocherockmeas = new List<DbModels.CardGeocherockmeas>();
                            var TempCardGeocheHMCmeasu = new List<DbModels.CardGeocheHMCmeas>();
                            var checkGeochegrmuItems = new List<DbModels.CheckGeochegrmu>();
                            var cardRegionGeoWaSedNewItems = new List<DbModels.CardRegionGeoWaSedNew>();
                            var cardRegionGeoWaSedItems = new List<DbModels.CardRegionGeoWaSed>();
                            var cardGeochesoilmeasItems = new List<DbModels.CardGeochesoilmeas>();
                            var cardGeocherockmeasItems = new List<DbModels.CardGeocherockmeas>();
                            var cardGeocheHMCmeasItems = new List<DbModels.CardGeocheHMCmeas>();
                            Console.WriteLine($"foreach {DateTime.Now}");
                            // Each row is routed by its LayerId to exactly one store. The default
                            // case drops anything else, although the layer check at the top has
                            // already rejected unknown layers.
                            foreach (var row in selectedItems)
                            {
                                string storeName = row.LayerId;
                                switch (storeName)
                                {
                                    case "checkgeochegrmu":
                                        {
                                            var data = row;
                                            // The store is queried by sample id for every row.
                                            // When a record exists, the first match is reused so
                                            // its stored fields are kept; otherwise a new record
                                            // is built carrying only Sample_id and the row's Id.
                                            var result = checkGeochegrmu.Get(pp => pp.Sample_id == data.Sample_id);
                                            DbModels.CheckGeochegrmu? dataEntity;
                                            if (!result.Any())
                                            {
                                                dataEntity = new DbModels.CheckGeochegrmu()
                                                {
                                                    Sample_id = data.Sample_id,
                                                    Id = data.Id
                                                };
                                                // In this case and in the
                                                // cardregiongeowasedtable_new case, the user name
                                                // goes into Mutualtester. The other four cases write
                                                // it into Examiner.
                                                dataEntity.Mutualtester = ConfirmPasswordPage.User.UserName;
                                            }
                                            else
                                            {
                                                dataEntity = result.FirstOrDefault();
                                                dataEntity.Mutualtester = ConfirmPasswordPage.User.UserName;
                                            }

                                            checkGeochegrmuItems.Add(dataEntity);

                                        }
                                        break;
                                    case "cardregiongeowasedtable_new":
                                        {
                                            var data = row;
                                            // This table is keyed by Sample_No and ID rather than
                                            // Sample_id and Id, so the row's Sample_id is matched
                                            // against Sample_No.
                                            var result = cardRegionGeoWaSedNew.Get(pp => pp.Sample_No == data.Sample_id);
                                            DbModels.CardRegionGeoWaSedNew? dataEntity;
                                            if (!result.Any())
                                            {
                                                dataEntity = new DbModels.CardRegionGeoWaSedNew()
                                                {
                                                    Sample_No = data.Sample_id,
                                                    ID = data.Id,
                                                };
                                            }
                                            else
                                            {
                                                dataEntity = result.FirstOrDefault();
                                            }

                                            // Set once after the branch, because both a newly
                                            // built record and a fetched one need it.
                                            dataEntity.Mutualtester = ConfirmPasswordPage.User.UserName;
                                            cardRegionGeoWaSedNewItems.Add(dataEntity);
                                        }
                                        break;
                                    case "cardregiongeowasedtable":
                                        {

                                            var data = row;
                                            // Same lookup-or-create pattern as above, against
                                            // cardRegionGeoWaSed by Sample_id. This case and the
                                            // three below store the user name in Examiner.
                                            var result = cardRegionGeoWaSed.Get(pp => pp.Sample_id == data.Sample_id);
                                            DbModels.CardRegionGeoWaSed? dataEntity;
                                            if (!result.Any())
                                            {
                                                dataEntity = new DbModels.CardRegionGeoWaSed()
                                                {
                                                    Sample_id = data.Sample_id,
                                                    Id = data.Id,
                                                };
                                                dataEntity.Examiner = ConfirmPasswordPage.User.UserName;
                                            }
                                            else
                                            {
                                                dataEntity = result.FirstOrDefault();
                                                dataEntity.Examiner = ConfirmPasswordPage.User.UserName;
                                            }

                                            cardRegionGeoWaSedItems.Add(dataEntity);

                                        }
                                        break;
                                    case "cardgeochesoilmeas":
                                        {
                                            var data = row;
                                            // Same lookup-or-create pattern, against
                                            // cardGeochesoilmeas by Sample_id.
                                            var result = cardGeochesoilmeas.Get(pp => pp.Sample_id == data.Sample_id);
                                            DbModels.CardGeochesoilmeas? dataEntity;
                                            if (!result.Any())
                                            {
                                                dataEntity = new DbModels.CardGeochesoilmeas()
                                                {
                                                    Sample_id = data.Sample_id,
                                                    Id = data.Id
                                                };
                                                dataEntity.Examiner = ConfirmPasswordPage.User.UserName;
                                            }
                                            else
                                            {
                                                dataEntity = result.FirstOrDefault();
                                                dataEntity.Examiner = ConfirmPasswordPage.User.UserName;
                                            }

                                            cardGeochesoilmeasItems.Add(dataEntity);

                                        }
                                        break;
                                    case "cardgeocherockmeas":
                                        {
                                            var data = row;
                                            // Same lookup-or-create pattern, against
                                            // cardGeocherockmeas by Sample_id.
                                            var result = cardGeocherockmeas.Get(pp => pp.Sample_id == data.Sample_id);
                                            DbModels.CardGeocherockmeas? dataEntity;
                                            if (!result.Any())
                                            {
                                                dataEntity = new DbModels.CardGeocherockmeas()
                                                {
                                                    Sample_id = data.Sample_id,
                                                    Id = data.Id
                                                };
                                                dataEntity.Examiner = ConfirmPasswordPage.User.UserName;
                                            }
                                            else
                                            {
                                                dataEntity = result.FirstOrDefault();
                                                dataEntity.Examiner = ConfirmPasswordPage.User.UserName;
                                            }

                                            cardGeocherockmeasItems.Add(dataEntity);

                                        }
                                        break;
                                    case "cardgeochehmcmeas":
                                        {
                                            var data = row;
                                            // Same lookup-or-create pattern, against
                                            // cardGeocheHMCmeas by Sample_id.
                                            var result = cardGeocheHMCmeas.Get(pp => pp.Sample_id == data.Sample_id);
                                            DbModels.CardGeocheHMCmeas? dataEntity;
                                            if (!result.Any())
                                            {
                                                dataEntity = new DbModels.CardGeocheHMCmeas()
                                                {
                                                    Sample_id = data.Sample_id,
                                                    Id = data.Id
                                                };
                                                dataEntity.Examiner = ConfirmPasswordPage.User.UserName;
                                            }
                                            else
                                            {
                                                dataEntity = result.FirstOrDefault();
                                                dataEntity.Examiner = ConfirmPasswordPage.User.UserName;
                                            }

                                            cardGeocheHMCmeasItems.Add(dataEntity);

                                        }
                                        break;
                                    default:
                                        break;
                                }
                            }
                            Console.WriteLine($"TempCheckGeochegrmu forEach{DateTime.Now}");
                            // Records are de-duplicated per sample again. Records for samples
                            // already stored are updated in place; the rest get a fresh Guid Id
                            // and BatchAdd receives them as new rows.
                            checkGeochegrmuItems.GroupBy(p => p.Sample_id).Select(p => p.First()).ToList().ForEach(p =>
                            {
                                p.Mutualtester = ConfirmPasswordPage.User.UserName;
                                // A second query per record decides between Update and insertion.
                                // The return inside ForEach only ends this record's lambda, not
                                // the loop, so the remaining records are still processed.
                                if (checkGeochegrmu.Get(pp => pp.Sample_id == p.Sample_id).Any())
                                {
                                    checkGeochegrmu.Update(p);
                                    return;
                                }
                                // The fresh Guid string replaces the Id that was copied from the
                                // ChangeReview row in the switch.
                                p.Id = Guid.NewGuid().ToString();
                                TempCheckGeochegrmu.Add(p);
                            });
                            Console.WriteLine($"checkGeochegrmu.BatchAdd{DateTime.Now}");
                            // BatchAdd receives only records that had no stored match, and it is
                            // called even when that list is empty.
                            checkGeochegrmu.BatchAdd(TempCheckGeochegrmu);
                            // For this table and the four below, every record gets a new ID and
                            // Storage_time and goes to BatchAdd. That includes records fetched
                            // from the store in the switch; no Update is called for these tables.
                            cardRegionGeoWaSedNewItems.GroupBy(p => p.Sample_No).Select(p => p.First()).ToList().ForEach(p =>
                            {
                                p.ID = Guid.NewGuid().ToString();
                                p.Storage_time = DateTime.Now;
                                //表是合表所以根据配置判断是哪种类型所以要通过代码实现
                                FillCardGroupInfo(p);
                                FillNewWaterData(p);
                                TempCardRegionGeoWaSedNew.Add(p);
                            });
                            Console.WriteLine($"cardRegionGeoWaSedNew.BatchAdd{DateTime.Now}");

                            // Each store is written by its own BatchAdd call in this fixed order.
                            // No SQL session is opened here, unlike in the per-store handlers
                            // further down.
                            cardRegionGeoWaSedNew.BatchAdd(TempCardRegionGeoWaSedNew);

                            cardRegionGeoWaSedItems.GroupBy(p => p.Sample_id).Select(p => p.First()).ToList().ForEach(p =>
                            {
                                p.Id = Guid.NewGuid().ToString();
                                p.Storage_time = DateTime.Now;
                                // FillCardGroupInfo runs first, then the fill that is also applied
                                // to cardGeocheHMCmeas records below.
                                FillCardGroupInfo(p);

                                //表是合表所以根据配置判断是哪种类型所以要通过代码实现
                                FillCardRegionGeoWaSedAndCardGeocheHMCmeas(p);
                                TempCardRegionGeoWaSed.Add(p);
                            });
                            Console.WriteLine($"cardRegionGeoWaSed.BatchAdd{DateTime.Now}");

                            cardRegionGeoWaSed.BatchAdd(TempCardRegionGeoWaSed);
                            cardGeochesoilmeasItems.GroupBy(p => p.Sample_id).Select(p => p.First()).ToList().ForEach(p =>
                            {
                                p.Id = Guid.NewGuid().ToString();
                                p.Storage_time = DateTime.Now;
                                // Group info first, then the fill used only for cardGeochesoilmeas
                                // records; the CardGeochesoilmeas handler below applies the same
                                // two calls.
                                FillCardGroupInfo(p);
                                //表是合表所以根据配置判断是哪种类型所以要通过代码实现
                                FillCardGeochesoilmeas(p);
                                TempCardGeochesoilmeas.Add(p);
                            });
                            Console.WriteLine($"cardGeochesoilmeas.BatchAdd{DateTime.Now}");

                            cardGeochesoilmeas.BatchAdd(TempCardGeochesoilmeas);
                            // Rock records only receive the group info. There is no table-specific
                            // fill for them, here or in the CardGeocherockmeas handler below.
                            cardGeocherockmeasItems.GroupBy(p => p.Sample_id).Select(p => p.First()).ToList().ForEach(p =>
                            {
                                p.Id = Guid.NewGuid().ToString();
                                p.Storage_time = DateTime.Now;
                                FillCardGroupInfo(p);
                                TempCardGeocherockmeas.Add(p);
                            });
                            Console.WriteLine($"cardGeocherockmeas.BatchAdd{DateTime.Now}");

                            cardGeocherockmeas.BatchAdd(TempCardGeocherockmeas);
                            cardGeocheHMCmeasItems.GroupBy(p => p.Sample_id).Select(p => p.First()).ToList().ForEach(p =>
                            {
                                p.Id = Guid.NewGuid().ToString();
                                p.Storage_time = DateTime.Now;
                                // Same pair of fills as the cardRegionGeoWaSed records above.
                                FillCardGroupInfo(p);
                                //表是合表所以根据配置判断是哪种类型所以要通过代码实现
                                FillCardRegionGeoWaSedAndCardGeocheHMCmeas(p);
                                TempCardGeocheHMCmeasu.Add(p);
                            });
                            Console.WriteLine($"cardGeocheHMCmeas.BatchAdd{DateTime.Now}");

                            cardGeocheHMCmeas.BatchAdd(TempCardGeocheHMCmeasu);
                            // Reloads right after the writes, so the grid reflects the new
                            // sign-offs even when no evaluation tasks follow.
                            LoadData();

                            //互检结束后根据配置信息立即执行粗检判断
                            if (GlobalGeneralBaseSampleConfig.Instance.JudgeImmediatelyAfterMutualInspection)
                            {
                                // Five tasks, one per data kind. Each pairs a display name with a
                                // check function and an evaluation function, both built from the
                                // class's cached sample, material and threshold collections. The
                                // first, third and fourth checks share sampleListNeworg; the
                                // second and fifth use sampledatas.
                                var taskEntity = new List<TaskEntity> {
                                         //实时水、中低体积
                                         new TaskEntity("水系沉积物（水）分析结果", p=> CheckGeochecheDepo(p,sampleListNeworg,ChemicalDataMaterial), p=>EvaluationGeochecheDepo(p, tzysd))
                                        //中低流域
                                        , new TaskEntity("水系沉积物（1:20万）分析结果", p => CheckCardRegionGeoWaSed(p,sampledatas,ChemicalDataMaterial ), p =>EvaluationCardRegionGeoWaSed(p, tzysd))
                                        ,new TaskEntity("水系沉积物（大比例尺）分析结果", p=> CheckCardGeochesoilmeas(p,sampleListNeworg,ChemicalDataMaterial), p=>EvaluationCardGeochesoilmeas(p, tfhfcyp))//土壤测量
                                        ,new TaskEntity("岩石测量", p=> CheckCardGeocherockmeas(p,sampleListNeworg,ChemicalDataMaterial), p =>EvaluationCardGeocherockmeas(p, trqjbjcyp))
                                        ,new TaskEntity("重砂分析", p => CheckCardGeocheHMCmeas(p,HMCmeasList,HMCmeasSampledataList,sampledatas,ChemicalDataMaterial), p =>EvaluationCardGeocheHMCmeas(p, tjcq))
                                    };
                                // refresh reloads once more, from the alert's completion callback,
                                // before the review-finished message is shown.
                                Action refresh = () =>
                                {
                                    LoadData();

                                };
                                // The task count and the task array are both passed to the
                                // countdown alert. The review-finished message comes from the
                                // callback given here, not from this method.
                                WindowHelper.MessageAlertCountDownClose($"互检评审中...", taskEntity.Count, delegate
                                {
                                    refresh();
                                    DXMessageBoxHelper.Show("互检评审完毕");
                                }, taskEntity.ToArray());

                            }
                        }
                    }

                    // Reached whenever selectedItems is not null and no earlier return happened.
                    // That includes an empty selection and an unconfirmed password dialog.
                    Console.WriteLine($"提交完成{DateTime.Now}");
                    DXMessageBoxHelper.Show("提交完成");
                    // LoadDataCommand reloads again after the direct LoadData call. The grid
                    // selection is then cleared so the next commit starts from nothing.
                    LoadDataCommand.ExecuteAction(null);
                    gridControl.DeselectAll();

                }
                else
                {
                    // A failed cast is only logged. The user sees no message.
                    LoggerHelper.LoggerHelper.LogError("请选择评审的行！");
                }
            }
        }
        #region CheckGeochegrmu
        /// <summary>
        /// Handler for a grid bound directly to CheckGeochegrmu records. It confirms the count,
        /// asks for the inspector's password, and upserts every selected record with Mutualtester
        /// set. Unlike CommitData, it does not skip records that were already inspected or that
        /// share a Sample_id. The save runs in the dialog's Closing handler, and this handler
        /// refreshes the child grids only after that save.
        /// </summary>
        private void CheckGeochegrmu(object obj)
        {
            var gridControl = obj as GridControl;
            //获取选中的样品列表
            var selectedItems = gridControl.SelectedItems.OfType<DbModels.CheckGeochegrmu>().ToList();
            // An empty selection still reaches the confirmation with a count of 0.
            if (selectedItems != null)
            {
                var title = $"确定对{selectedItems.Count}个数据进行互检？";
                if (!DXMessageBoxHelper.Confirm(title)) return;

                var ConfirmPasswordPage = new ConfirmPasswordDialog("互检人员密码确认");
                // Setting Owner ties the password dialog to the window that contains the grid.
                ConfirmPasswordPage.Owner = Window.GetWindow(gridControl);
                // Closing fires however the dialog is closed, so the DialogResult check keeps a
                // cancel from saving. The lambda is async: at its first await it returns to the
                // dialog, which finishes closing while the save continues.
                ConfirmPasswordPage.Closing += async (s, arg) =>
                {
                    if (ConfirmPasswordPage.DialogResult == true)
                    {
                        // The overlay service comes from ServiceContainer. When
                        // ShowOverlayWaitIndicator returns null, both the text step and the hide
                        // step are skipped.
                        IOverlayService overlayService = ServiceContainer.GetService<IOverlayService>();
                        IOverlayWaitIndicator service = overlayService.ShowOverlayWaitIndicator();
                        if (service != null)
                        {
                            service.Text = "正在保存...";
                        }
                        // The session spans the whole background loop and is disposed only after
                        // the awaited task completes, so every Get, Update and Add of this batch
                        // runs while it is open.
                        using (var session = checkGeochegrmu.BeginSqlSession())
                        {

                            // The loop runs on a thread-pool thread. The code after the await
                            // resumes on the UI context captured in the Closing handler, which is
                            // why the grid refresh and message can touch controls.
                            await Task.Factory.StartNew(() =>
                            {
                                selectedItems.ForEach(p =>
                                {
                                    p.Mutualtester = ConfirmPasswordPage.User.UserName;

                                    // Upsert by Sample_id. Example: S1 stored with Id "a" gives
                                    // p.Id = "a" and an Update of that row; S2 not stored gets a
                                    // new Guid and is added.
                                    var result = checkGeochegrmu.Get(pp => pp.Sample_id == p.Sample_id);
                                    var entity = result?.FirstOrDefault();
                                    if (entity != null)
                                    {
                                        p.Id = entity.Id;
                                        checkGeochegrmu.Update(p);
                                    }
                                    else
                                    {
                                        p.Id = Guid.NewGuid().ToString();
                                        checkGeochegrmu.Add(p);
                                    }
                                });
                            });
                        }
                        // Child grids are refreshed inside the handler after the save. The other
                        // handlers in this file refresh after ShowDialog instead.
                        foreach (TableView gridOption in ChildGridOptions)
                        {
                            var childGrid = OptionsViewBase.TryGetGrid(gridOption);
                            childGrid.RefreshData();
                        }
                        if (service != null)
                        {
                            overlayService.HideOverlayWaitIndicator();
                        }
                        var message = $"互检完成";
                        DXMessageBoxHelper.Show(message);
                    }
                };
                // ShowDialog blocks until the dialog has closed. The save started in Closing may
                // still be running when it returns.
                ConfirmPasswordPage.ShowDialog();

            }
        }
        #endregion


        #region CardRegionGeoWaSedNew
        /// <summary>
        /// Same confirm, password, session and upsert flow as above, for CardRegionGeoWaSedNew
        /// records keyed by Sample_No and ID. The user name goes into Reviewer; Checkdate and
        /// Storage_time are stamped, and group info and FillNewWaterData are applied before the
        /// lookup.
        /// </summary>
        private void CardRegionGeoWaSedNew(object obj)
        {
            var gridControl = obj as GridControl;
            //获取选中的样品列表
            var selectedItems = gridControl.SelectedItems.OfType<DbModels.CardRegionGeoWaSedNew>().ToList();
            if (selectedItems != null)
            {
                var title = $"确定对{selectedItems.Count}个数据进行互检？";
                if (!DXMessageBoxHelper.Confirm(title)) return;

                var ConfirmPasswordPage = new ConfirmPasswordDialog("互检人员密码确认");
                ConfirmPasswordPage.Owner = Window.GetWindow(gridControl);
                // Saving happens only when the dialog closes with DialogResult true. A cancel
                // closes the dialog, yet the grid refreshes after ShowDialog still run.
                ConfirmPasswordPage.Closing += async (s, arg) =>
                {
                    if (ConfirmPasswordPage.DialogResult == true)
                    {
                        IOverlayService overlayService = ServiceContainer.GetService<IOverlayService>();
                        IOverlayWaitIndicator service = overlayService.ShowOverlayWaitIndicator();
                        if (service != null)
                        {
                            service.Text = "正在保存...";
                        }
                        using (var session = cardRegionGeoWaSedNew.BeginSqlSession())
                        {

                            await Task.Factory.StartNew(() =>
                            {
                                selectedItems.ForEach(p =>
                                {
                                    p.Reviewer = ConfirmPasswordPage.User.UserName;
                                    // Checkdate is stored as text from DateTime.Now.ToString(), so
                                    // its format follows the current culture.
                                    p.Checkdate = DateTime.Now.ToString();
                                    p.Storage_time = DateTime.Now;
                                    //表是合表所以根据配置判断是哪种类型所以要通过代码实现
                                    FillCardGroupInfo(p);
                                    FillNewWaterData(p);

                                    // The lookup comes after the fills, so both Update and Add
                                    // receive the filled fields. An existing row lends its ID so
                                    // that Update targets it.
                                    var result = cardRegionGeoWaSedNew.Get(pp => pp.Sample_No == p.Sample_No);
                                    var entity = result?.FirstOrDefault();
                                    if (entity != null)
                                    {
                                        p.ID = entity.ID;
                                        cardRegionGeoWaSedNew.Update(p);
                                    }
                                    else
                                    {
                                        p.ID = Guid.NewGuid().ToString();
                                        cardRegionGeoWaSedNew.Add(p);
                                    }
                                });
                            });
                        }
                        // The wait indicator is hidden only after the awaited save finishes, since
                        // this code runs after the using block.
                        if (service != null)
                        {
                            service.Text = "完成";
                            overlayService.HideOverlayWaitIndicator();
                        }
                        var message = $"互检完成";
                        DXMessageBoxHelper.Show(message);
                    }
                };
                // ShowDialog returns once the Closing handler reaches its await. The refreshes
                // below can therefore run before the background save has finished.
                ConfirmPasswordPage.ShowDialog();
                foreach (TableView gridOption in ChildGridOptions)
                {
                    var childGrid = OptionsViewBase.TryGetGrid(gridOption);
                    childGrid.RefreshData();
                }
                // Grid is the class's own grid member, refreshed in addition to the child grids;
                // it is not the gridControl passed in.
                Grid.RefreshData();

            }
        }
        #endregion
        #region CardRegionGeoWaSed
        /// <summary>
        /// Same flow for CardRegionGeoWaSed records keyed by Sample_id and Id. The user name goes
        /// into Examiner, and the fill shared with CardGeocheHMCmeas is applied after the group
        /// info.
        /// </summary>
        private void CardRegionGeoWaSed(object obj)
        {
            var gridControl = obj as GridControl;
            //获取选中的样品列表
            var selectedItems = gridControl.SelectedItems.OfType<DbModels.CardRegionGeoWaSed>().ToList();
            if (selectedItems != null)
            {
                var title = $"确定对{selectedItems.Count}个数据进行互检？";
                if (!DXMessageBoxHelper.Confirm(title)) return;

                var ConfirmPasswordPage = new ConfirmPasswordDialog("互检人员密码确认");
                ConfirmPasswordPage.Owner = Window.GetWindow(gridControl);
                ConfirmPasswordPage.Closing += async (s, arg) =>
                {
                    if (ConfirmPasswordPage.DialogResult == true)
                    {
                        IOverlayService overlayService = ServiceContainer.GetService<IOverlayService>();
                        IOverlayWaitIndicator service = overlayService.ShowOverlayWaitIndicator();
                        if (service != null)
                        {
                            service.Text = "正在保存...";
                        }
                        using (var session = cardRegionGeoWaSed.BeginSqlSession())
                        {

                            await Task.Factory.StartNew(() =>
                            {
                                selectedItems.ForEach(p =>
                                {
                                    // Examiner, Checkdate and Storage_time are set on the selected
                                    // record itself, so an Update overwrites the stored row with
                                    // the grid's copy of all its fields.
                                    p.Examiner = ConfirmPasswordPage.User.UserName;
                                    p.Checkdate = DateTime.Now.ToString();
                                    p.Storage_time = DateTime.Now;
                                    FillCardGroupInfo(p);


                                    //表是合表所以根据配置判断是哪种类型所以要通过代码实现
                                    FillCardRegionGeoWaSedAndCardGeocheHMCmeas(p);
                                    // Existing row found by Sample_id: its Id is reused and the
                                    // row is updated. Otherwise the record gets a new Guid and is
                                    // added.
                                    var result = cardRegionGeoWaSed.Get(pp => pp.Sample_id == p.Sample_id);
                                    var entity = result?.FirstOrDefault();
                                    if (entity != null)
                                    {
                                        p.Id = entity.Id;
                                        cardRegionGeoWaSed.Update(p);
                                    }
                                    else
                                    {
                                        p.Id = Guid.NewGuid().ToString();
                                        cardRegionGeoWaSed.Add(p);
                                    }
                                });
                            });
                        }
                        if (service != null)
                        {
                            service.Text = "完成";
                            overlayService.HideOverlayWaitIndicator();
                        }
                        var message = $"互检完成";
                        DXMessageBoxHelper.Show(message);
                    }
                };
                // As in the handlers above, the refreshes after this call may run while the
                // Closing handler is still awaiting the save.
                ConfirmPasswordPage.ShowDialog();
                foreach (TableView gridOption in ChildGridOptions)
                {
                    var childGrid = OptionsViewBase.TryGetGrid(gridOption);
                    childGrid.RefreshData();
                }
                Grid.RefreshData();

            }
        }
        #endregion
        #region CardGeochesoilmeas
        /// <summary>
        /// Same flow for CardGeochesoilmeas records keyed by Sample_id and Id. The user name goes
        /// into Examiner, and FillCardGeochesoilmeas runs after the group info.
        /// </summary>
        private void CardGeochesoilmeas(object obj)
        {
            var gridControl = obj as GridControl;
            //获取选中的样品列表
            var selectedItems = gridControl.SelectedItems.OfType<DbModels.CardGeochesoilmeas>().ToList();
            if (selectedItems != null)
            {
                var title = $"确定对{selectedItems.Count}个数据进行互检？";
                if (!DXMessageBoxHelper.Confirm(title)) return;

                var ConfirmPasswordPage = new ConfirmPasswordDialog("互检人员密码确认");
                ConfirmPasswordPage.Owner = Window.GetWindow(gridControl);
                ConfirmPasswordPage.Closing += async (s, arg) =>
                {
                    if (ConfirmPasswordPage.DialogResult == true)
                    {
                        IOverlayService overlayService = ServiceContainer.GetService<IOverlayService>();
                        IOverlayWaitIndicator service = overlayService.ShowOverlayWaitIndicator();
                        if (service != null)
                        {
                            service.Text = "正在保存...";
                        }
                        using (var session = cardGeochesoilmeas.BeginSqlSession())
                        {

                            await Task.Factory.StartNew(() =>
                            {
                                selectedItems.ForEach(p =>
                                {
                                    // The confirming user's name is read from the dialog on the
                                    // background thread for each record.
                                    p.Examiner = ConfirmPasswordPage.User.UserName;
                                    p.Checkdate = DateTime.Now.ToString();
                                    p.Storage_time = DateTime.Now;
                                    FillCardGroupInfo(p);

                                    //表是合表所以根据配置判断是哪种类型所以要通过代码实现
                                    FillCardGeochesoilmeas(p);
                                    // Upsert by Sample_id, reusing the stored Id when a row
                                    // exists, otherwise assigning a new Guid and adding.
                                    var result = cardGeochesoilmeas.Get(pp => pp.Sample_id == p.Sample_id);
                                    var entity = result?.FirstOrDefault();
                                    if (entity != null)
                                    {
                                        p.Id = entity.Id;
                                        cardGeochesoilmeas.Update(p);
                                    }
                                    else
                                    {
                                        p.Id = Guid.NewGuid().ToString();
                                        cardGeochesoilmeas.Add(p);
                                    }
                                });
                            });
                        }
                        if (service != null)
                        {
                            service.Text = "完成";
                            overlayService.HideOverlayWaitIndicator();
                        }
                        var message = $"互检完成";
                        DXMessageBoxHelper.Show(message);
                    }
                };
                ConfirmPasswordPage.ShowDialog();
                foreach (TableView gridOption in ChildGridOptions)
                {
                    var childGrid = OptionsViewBase.TryGetGrid(gridOption);
                    childGrid.RefreshData();
                }
                Grid.RefreshData();
            }
        }
        #endregion

        #region CardGeocherockmeas
        /// <summary>
        /// Same flow for CardGeocherockmeas records keyed by Sample_id and Id. The user name goes
        /// into Examiner, and only the group info is filled.
        /// </summary>
        private void CardGeocherockmeas(object obj)
        {
            var gridControl = obj as GridControl;
            //获取选中的样品列表
            var selectedItems = gridControl.SelectedItems.OfType<DbModels.CardGeocherockmeas>().ToList();
            if (selectedItems != null)
            {
                var title = $"确定对{selectedItems.Count}个数据进行互检？";
                if (!DXMessageBoxHelper.Confirm(title)) return;

                var ConfirmPasswordPage = new ConfirmPasswordDialog("互检人员密码确认");
                ConfirmPasswordPage.Owner = Window.GetWindow(gridControl);
                ConfirmPasswordPage.Closing += async (s, arg) =>
                {
                    if (ConfirmPasswordPage.DialogResult == true)
                    {
                        IOverlayService overlayService = ServiceContainer.GetService<IOverlayService>();
                        IOverlayWaitIndicator service = overlayService.ShowOverlayWaitIndicator();
                        if (service != null)
                        {
                            service.Text = "正在保存...";
                        }
                        using (var session = cardGeocherockmeas.BeginSqlSession())
                        {

                            await Task.Factory.StartNew(() =>
                            {
                                selectedItems.ForEach(p =>
                                {
                                    p.Examiner = ConfirmPasswordPage.User.UserName;
                                    p.Checkdate = DateTime.Now.ToString();
                                    p.Storage_time = DateTime.Now;
                                    FillCardGroupInfo(p);

                                    // The lookup runs after Checkdate and Storage_time are
                                    // stamped, so updated and added rows carry the same
                                    // timestamps.
                                    var result = cardGeocherockmeas.Get(pp => pp.Sample_id == p.Sample_id);
                                    var entity = result?.FirstOrDefault();
                                    if (entity != null)
                                    {
                                        p.Id = entity.Id;
                                        cardGeocherockmeas.Update(p);
                                    }
                                    else
                                    {
                                        p.Id = Guid.NewGuid().ToString();
                                        cardGeocherockmeas.Add(p);
                                    }
                                });
                            });
                        }
                        if (service != null)
                        {
                            service.Text = "完成";
                            overlayService.HideOverlayWaitIndicator();
                        }
                        var message = $"互检完成";
                        DXMessageBoxHelper.Show(message);
                    }
                };
                // Grid refreshes follow ShowDialog here too, not the completion of the save.
                ConfirmPasswordPage.ShowDialog();
                foreach (TableView gridOption in ChildGridOptions)
                {
                    var childGrid = OptionsViewBase.TryGetGrid(gridOption);
                    childGrid.RefreshData();
                }
                Grid.RefreshData();

            }
        }
        #endregion

        #region CardGeocheHMCmeas
        /// <summary>
        /// Same flow for CardGeocheHMCmeas records keyed by Sample_id and Id. The user name goes
        /// into Examiner, and the fill shared with CardRegionGeoWaSed runs after the group info.
        /// </summary>
        private void CardGeocheHMCmeas(object obj)
        {
            var gridControl = obj as GridControl;
            //获取选中的样品列表
            var selectedItems = gridControl.SelectedItems.OfType<DbModels.CardGeocheHMCmeas>().ToList();
            if (selectedItems != null)
            {
                var title = $"确定对{selectedItems.Count}个数据进行互检？";
                if (!DXMessageBoxHelper.Confirm(title)) return;

                var ConfirmPasswordPage = new ConfirmPasswordDialog("互检人员密码确认");
                ConfirmPasswordPage.Owner = Window.GetWindow(gridControl);
                ConfirmPasswordPage.Closing += async (s, arg) =>
                {
                    if (ConfirmPasswordPage.DialogResult == true)
                    {
                        IOverlayService overlayService = ServiceContainer.GetService<IOverlayService>();
                        IOverlayWaitIndicator service = overlayService.ShowOverlayWaitIndicator();
                        if (service != null)
                        {
                            service.Text = "正在保存...";
                        }
                        using (var session = cardGeocheHMCmeas.BeginSqlSession())
                        {

                            await Task.Factory.StartNew(() =>
                            {
                                selectedItems.ForEach(p =>
                                {
                                    p.Examiner = ConfirmPasswordPage.User.UserName;
                                    p.Checkdate = DateTime.Now.ToString();
                                    p.Storage_time = DateTime.Now;
                                    FillCardGroupInfo(p);
                                    //表是合表所以根据配置判断是哪种类型所以要通过代码实现
                                    FillCardRegionGeoWaSedAndCardGeocheHMCmeas(p);

                                    // Upsert by Sample_id: an existing row's Id is reused for
                                    // Update, otherwise a new Guid is assigned and the record
                                    // added.
                                    var result = cardGeocheHMCmeas.Get(pp => pp.Sample_id == p.Sample_id);
                                    var entity = result?.FirstOrDefault();
                                    if (entity != null)
                                    {
                                        p.Id = entity.Id;
                                        cardGeocheHMCmeas.Update(p);
                                    }
                                    else
                                    {
                                        p.Id = Guid.NewGuid().ToString();
                                        cardGeocheHMCmeas.Add(p);
                                    }

                                });
                            });
                        }
                        if (service != null)
                        {
                            service.Text = "完成";
                            overlayService.HideOverlayWaitIndicator();
                        }
                        var message = $"互检完成";
                        DXMessageBoxHelper.Show(message);
                    }
                };
                // Returns when the dialog has closed. The refreshes below are not ordered after
                // the background save.
                ConfirmPasswordPage.ShowDialog();

                foreach (TableView gridOption in ChildGridOptions)
                {
                    var childGrid = OptionsViewBase.TryGetGrid(gridOption);
                    childGrid.RefreshData();
                }
                Grid.RefreshData();

            }
        } 
        #endregion
    }
}

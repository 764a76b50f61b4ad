/*
 * Loads the inputs for mutual inspection and runs the coordinate check with its undo and picture
 * lookups. The date and group pickers build the path to a sample card workbook and a GPX track,
 * and the manual open commands load the same things from any file. CoordCheck matches each card
 * row in CardModel_ExcceldataList to a point in targetLayer and fills CoordCheckTable.
 * CollectAgainCommand moves the selected results into DiscardTable as ChangeReview rows and
 * records each move in RollbackList. RollbackCollectCommand undoes those moves one at a time,
 * newest first. The command properties build a new DelegateCommand on every get, so they keep no
 * state of their own; all shared state lives in the view model's fields.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Controls;

using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using DevExpress.Mvvm;
using DevExpress.Xpf.Grid;

using WelleNo.Controls;
using WelleNo.Plugin;
using WelleNo.GaltaTec.Lib.DbModels;
using WelleNo.GaltaTec.Lib.Models;
using WelleNo.GaltaTec.Lib.Utility;
using WelleNo.GaltaTec.Lib.Views;
using WelleNo.GaltaTec.Lib.Api;

namespace WelleNo.GaltaTec.Lib.ViewModels
{
    public partial class MutualInspectionViewModel : ViewModelBase                                
    {
        /// <summary>
        /// Builds the card and track paths from the chosen date, group and type, loads both, and
        /// then clears the results of any earlier check. Nothing happens unless a date and a group
        /// are picked and the type control is present.
        /// </summary>
        public DelegateCommand inputExcel
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    if (!page.ExcleExport_Date.SelectedDate.HasValue)
                        return;
                    if (page.ExcleExport_Group.SelectedItem == null)
                        return;
                    if (page.ExcleExport_Type==null)
                        return;

                    #region  读取样本信息卡
                    //读取样本信息卡数据
                    try
                    {
                        WaitHelper.StartWaiting();

                        // The date becomes an eight-digit key such as 20240315. It is used both as
                        // a folder name and as the text that file names must contain.
                        string YYdata = page.ExcleExport_Date.SelectedDate.Value.ToString("yyyyMMdd");
                        string groupName = page.ExcleExport_Group.SelectedItem.ToString();
                        string groupMatche = page.ExcleExport_Group.SelectedItem.ToString().Replace("组", "").Replace("group", "");
                        string idms = page.ExcleExport_Type.SelectedItem.ToString();

                        // Picks the first file whose value equals the date key and whose name
                        // contains the type's groupMapping code between underscores. If nothing
                        // matches, the default pair's Key is null, and dataPath then ends at the
                        // date folder with no file name.
                        string dataName = FileDic.Where(p => p.Value == YYdata && p.Key.Contains("_" + groupMapping[page.ExcleExport_Type.SelectedIndex] + "_"))
                                                 .FirstOrDefault().Key;
                        var dataPath = StringManagerDic["workspaceFolder"] + "\\" + StringManagerDic["cardPathString"] + "\\" + groupName + "\\" + YYdata + "\\"
                               + dataName?.Replace("\\", "");
                        // Same convention as OpenFieldCardsCommand: the text box shows only the
                        // file name and its Tag keeps the full path.
                        page.SamplingInformationPathTextBox.Text = Path.GetFileName(dataPath);
                        page.SamplingInformationPathTextBox.Tag = dataPath;
                        ExcelWaterReadExcelAsync(dataPath);

                        #region 轨迹文件路径
                        // Removes the previous track layers from the map before new ones are
                        // loaded. A failure on one layer is swallowed so that the others are still
                        // removed.
                        if (MapLayers != null)
                        {
                            foreach (var item in MapLayers)
                            {
                                try
                                {
                                    mapControl.Map.DeleteLayer(item);
                                }
                                catch { }
                            }
                            MapLayers.Clear();
                        }
                        MapLayers = new List<IFeatureLayer>();

                        // With group "3" this gives workspaceFolder\tracksString\3group\.
                        string trackPath = StringManagerDic["workspaceFolder"] + "\\" + StringManagerDic["tracksString"] + "\\" + groupMatche + "group\\";
                        if (Directory.Exists(trackPath))
                        {
                            // trackPath is replaced by the first .gpx file in that folder whose
                            // name contains the date key. It is null if there is none, and it is
                            // passed to Loadtracks in either case.
                            trackPath = Directory.GetFiles(trackPath).FirstOrDefault(f => Path.GetExtension(f).Equals(".gpx", StringComparison.OrdinalIgnoreCase) && Path.GetFileNameWithoutExtension(f).Contains(YYdata));
                            page.tracksPathTextBox.Text = Path.GetFileName(trackPath);
                            Loadtracks(trackPath);
                            // Adds to the map whatever layers MapLayers holds after Loadtracks has
                            // run.
                            foreach (var item in MapLayers)
                            {
                                mapControl.AddLayer(item);
                            }
                        }
                        #endregion

                    }
                    catch (Exception ex)
                    {
                        // Errors are only logged; the user sees no message here.
                        AppHost.Current.PluginProvider.Get<ILogger<MutualInspectionViewModel>>().Error(ex);
                    }
                    finally
                    {
                        // Closes the wait indicator whether or not loading failed.
                        WaitHelper.CloseWaiting();
                    }
                    #endregion

                    //清除之后的缓存
                    CoordCheckTable?.Clear();
                    // These lines run after the finally block, on success or failure. Results from
                    // an earlier check are dropped so they cannot be mixed with the newly loaded
                    // card data.
                    SamplingCardInfoTable = null;
                    CheckGeochegrmuTable?.Clear();
                    DiscardTable?.Clear();

                },
                () => true);
            }
        }

        /// <summary>
        /// Lets the user load a sample card workbook by hand. The text box gets the file name and
        /// its Tag the full path, as the date-driven load does, and then the workbook is read.
        /// </summary>
        public DelegateCommand<TextBox> OpenFieldCardsCommand
        {
            get
            {
                return new DelegateCommand<TextBox>(c =>
                {
                    var dialog = new Microsoft.Win32.OpenFileDialog();
                    dialog.Filter = @"xls|*.xls|xlsx|*.xlsx";
                    if (dialog.ShowDialog() == true)
                    {
                        c.Text = Path.GetFileName(dialog.FileName);
                        c.Tag = dialog.FileName;
                        ExcelWaterReadExcelAsync(dialog.FileName);

                    }
                });
            }
        }

        /// <summary>
        /// Lets the user replace the track layers with a chosen GPX file. Unlike the card commands,
        /// this one sets only the text box's Text and not its Tag.
        /// </summary>
        public DelegateCommand<TextBox> OpenTrackCommand
        {
            get
            {
                return new DelegateCommand<TextBox>(c =>
                {
                    var dialog = new Microsoft.Win32.OpenFileDialog();
                    dialog.Filter = @"gpx|*.gpx";

                    if (dialog.ShowDialog() == true)
                    {
                        c.Text = Path.GetFileName(dialog.FileName);
                        
                        //移除之前图层
                        if (MapLayers != null)
                        {
                            // Same removal as in inputExcel: old layers are taken off the map one
                            // by one, and a failed delete is skipped.
                            foreach (var item in MapLayers)
                            {
                                try
                                {
                                    mapControl.Map.DeleteLayer(item);
                                }
                                catch { }
                            }
                            MapLayers.Clear();
                        }
                        MapLayers = new List<IFeatureLayer>();
                        // MapLayers is a fresh list here, so the loop below adds only the layers
                        // produced for this file.
                        Loadtracks(dialog.FileName);
                        foreach (var item in MapLayers)
                        {
                            mapControl.AddLayer(item);
                        }
                    }
                });
            }
        }

        //选择依据文件
        public DelegateCommand<TextBox> OpenGeoFileCommand
        {
            // Stores the full path in Text, because ViewGeoFileCommand opens whatever Text holds.
            // Cancelling the dialog empties the box.
            get
            {
                return new DelegateCommand<TextBox>(c =>
                {
                    var dialog = new Microsoft.Win32.OpenFileDialog();
                    dialog.Filter = @"xls|*.xls|xlsx|*.xlsx";
                    if (dialog.ShowDialog() == true)
                    {
                        c.Text = dialog.FileName;
                    }
                    else
                    {
                        c.Text = "";
                    }
                });
            }
        }
        //查看依据文件
        public DelegateCommand<TextBox> ViewGeoFileCommand
        {
            get
            {
                // An empty Text, as left by a cancelled selection, shows an error instead of
                // trying to launch a file.
                return new DelegateCommand<TextBox>(c =>
                {
                    if (string.IsNullOrEmpty(c.Text))
                    {
                        MessageService.ShowError(Localization.GetString("PleaseSelectFileStr"));
                        return;
                    }
                    else
                        FileUtility.LaunchFile(c.Text);
                });
            }
        }

        //坐标核对
        public DelegateCommand<GridControl> CoordCheck
        {
            // Checks every card row against the layout layer and shows the result in
            // CoordCheckTable. It needs the card table and targetLayer to be loaded, and it
            // reports an error and stops if either is missing.
            get
            {
                return new DelegateCommand<GridControl>(grid =>
                {
                    try
                    {
                        if (ExcceldataTable == null)
                        {
                            MessageService.ShowError(StringManagerDic["ExcceldataTableIsNull"]);
                            return;
                        }
  
                        if (targetLayer == null)
                        {
                            MessageService.ShowError(StringManagerDic["FeaturelistIsNull"]);
                            return;
                        }

                        // A new check starts from scratch. The discard list and the undo history
                        // point at old result objects, so they are cleared together with the check
                        // tables.
                        CheckGeochegrmuTable?.Clear();
                        DiscardTable?.Clear();

                        RollbackList.Clear();

                        // originCoords keeps the raw card values and the layout coordinates in
                        // six-decimal form, before any conversion done for display.
                        originCoords = new List<CoordCheckResult>();
                        ObservableCollection<CoordCheckResult> table = new ObservableCollection<CoordCheckResult>();

                        //表格数据的颜色标注
                        FormatCondition conditionYellow = new FormatCondition()
                        {
                            Expression = string.Format("[RowData.Row.AbscissaDifference]>{0}", CoordinateThreshold),
                            FieldName = "RowData.Row.AbscissaDifference",
                            PredefinedFormatName = "LightRedFillWithDarkRedText"
                        };
                        //表格数据的颜色标注
                        FormatCondition conditionYellow2 = new FormatCondition()
                        {
                            Expression = string.Format("[RowData.Row.OrdinateDifference]>{0}", CoordinateThreshold),
                            FieldName = "RowData.Row.OrdinateDifference",
                            PredefinedFormatName = "LightRedFillWithDarkRedText"
                        };

                        // Highlights a difference cell in red when it is larger than
                        // CoordinateThreshold. The same threshold is used in every unit mode,
                        // although the differences are in different units (see below).
                        page.DBTableView.FormatConditions.Clear();
                        page.DBTableView.FormatConditions.Add(conditionYellow);
                        page.DBTableView.FormatConditions.Add(conditionYellow2);

                        // Started only after the early returns. The finally block closes it on
                        // every path, those returns included.
                        WaitHelper.StartWaiting();
                        foreach (var item in CardModel_ExcceldataList)
                        {
                            // Matches on sample_no first. If that fails and the row has an OrigId,
                            // the OrigId is tried next. The Normal_NO lookup runs only when there
                            // is no OrigId and duplicateSampleIndependenceCheck is on, because the
                            // two fallbacks are joined by else-if.
                            var feature = FeatureUtil.GetFeature(targetLayer, "sample_no = '" + EscapeWhereValue(item.Sample_id) + "'");
                            //兼容原始编号独立采集将原始编号作为采样点编号录入进数据库采集表的形式
                            if (feature == null && !string.IsNullOrEmpty(item.OrigId))
                            {
                                feature = FeatureUtil.GetFeature(targetLayer, "sample_no = '" + EscapeWhereValue(item.OrigId) + "'");
                            }
                            else if (duplicateSampleIndependenceCheck && feature == null) //启用单录重复样的筛选匹配重复样功能  
                            {
                                feature = FeatureUtil.GetFeature(targetLayer, "Normal_NO = '" + EscapeWhereValue(item.Sample_id) + "'");
                            }

                            CoordCheckResult coordCheckResult = new CoordCheckResult();
                            bool IsNull = false;
                            // A missing feature and a feature with an empty shape are handled the
                            // same way: only the actual coordinates are filled, and no layout
                            // point or difference is set.
                            if (feature == null)
                            {
                                IsNull = true;
                            }
                            else if (feature.Shape.IsEmpty)//为空则表示有少量样点坐标未采集
                            {
                                IsNull = true;
                            }
                            if (IsNull)
                            {
                                // Unit mode 0 converts the card point with GCStoPRJ before showing
                                // it. Mode 2 formats it with TransDegreeToDMs. Any other mode
                                // shows the raw values.
                                if(page.UnitKey.SelectedIndex == 0)
                                {
                                    IPoint tempPoint = new PointClass()
                                    {
                                        X = item.Abscissa,
                                        Y = item.Ordinate,
                                    };

                                    tempPoint = GCStoPRJ(tempPoint, 4326, PRJSelect(tempPoint.X) + 32600, false);
                                    coordCheckResult.SampleNumber = item.Sample_id;
                                    coordCheckResult.AbscissaActualPoint = tempPoint.X.ToString();
                                    coordCheckResult.OrdinateActualPoint = tempPoint.Y.ToString();
                                }
                                else if (page.UnitKey.SelectedIndex == 2)
                                {
                                    coordCheckResult.SampleNumber = item.Sample_id;
                                    coordCheckResult.AbscissaActualPoint = CoorCalculate.TransDegreeToDMs(item.Abscissa);
                                    coordCheckResult.OrdinateActualPoint = CoorCalculate.TransDegreeToDMs(item.Ordinate);
                                }
                                else
                                {
                                    coordCheckResult.SampleNumber = item.Sample_id;
                                    coordCheckResult.AbscissaActualPoint = item.Abscissa.ToString();
                                    coordCheckResult.OrdinateActualPoint = item.Ordinate.ToString();
                                }
                                    

                                #region 样本卡为空时，必然没有数据
                                // originCoords always gets the raw card values, whatever unit mode
                                // is shown in the grid.
                                originCoords.Add(new CoordCheckResult()
                                {
                                    SampleNumber = item.Sample_id,
                                    AbscissaActualPoint = item.Abscissa.ToString(),
                                    OrdinateActualPoint = item.Ordinate.ToString()
                                });
                                #endregion

                                //样本卡为空时，必然没有数据
                                table.Add(coordCheckResult);
                            }
                            else
                            {
                                var point = feature.Shape as IPoint;
                                originCoords.Add(new CoordCheckResult()
                                {
                                    SampleNumber = item.Sample_id,
                                    AbscissaActualPoint = item.Abscissa.ToString(),
                                    OrdinateActualPoint = item.Ordinate.ToString(),
                                    AbscissaLayoutPoint = point.X.ToString("F6"),
                                    OrdinateLayoutPoint = point.Y.ToString("F6")
                                });

                                if (page.UnitKey.SelectedIndex == 0)
                                {
                                    // In mode 0 both points go through GCStoPRJ with the same
                                    // arguments. The difference is then measured in the projected
                                    // units, with no scaling.
                                    point = GCStoPRJ(point, 4326, PRJSelect(point.X) + 32600, false);
                                    IPoint tempPoint = new PointClass()
                                    {
                                        X = item.Abscissa,
                                        Y = item.Ordinate,
                                    };

                                    tempPoint = GCStoPRJ(tempPoint, 4326, PRJSelect(tempPoint.X) + 32600, false);
                                    coordCheckResult.SampleNumber = item.Sample_id;
                                    coordCheckResult.AbscissaLayoutPoint = point.X.ToString();
                                    coordCheckResult.AbscissaActualPoint = tempPoint.X.ToString();
                                    coordCheckResult.OrdinateLayoutPoint = point.Y.ToString();
                                    coordCheckResult.OrdinateActualPoint = tempPoint.Y.ToString();
                                    coordCheckResult.AbscissaDifference = Convert.ToDecimal(Math.Abs(point.X - tempPoint.X));
                                    coordCheckResult.OrdinateDifference = Convert.ToDecimal(Math.Abs(point.Y - tempPoint.Y));

                                }
                                else if (page.UnitKey.SelectedIndex == 2)
                                {
                                    coordCheckResult.SampleNumber = item.Sample_id;
                                    coordCheckResult.AbscissaLayoutPoint = CoorCalculate.TransDegreeToDMs(point.X);
                                    coordCheckResult.OrdinateLayoutPoint = CoorCalculate.TransDegreeToDMs(point.Y);
                                    coordCheckResult.AbscissaActualPoint = CoorCalculate.TransDegreeToDMs(item.Abscissa);
                                    coordCheckResult.OrdinateActualPoint = CoorCalculate.TransDegreeToDMs(item.Ordinate);
                                    // In mode 2 the difference is taken on the raw values and
                                    // multiplied by 3600. For example, a gap of 0.001 becomes 3.6.
                                    coordCheckResult.AbscissaDifference = Convert.ToDecimal(Math.Abs(point.X - item.Abscissa) * 3600);
                                    coordCheckResult.OrdinateDifference = Convert.ToDecimal(Math.Abs(point.Y - item.Ordinate)*3600);
                                }
                                else
                                {
                                    coordCheckResult.SampleNumber = item.Sample_id;
                                    coordCheckResult.AbscissaLayoutPoint = point.X.ToString("F6");
                                    coordCheckResult.AbscissaActualPoint =  item.Abscissa.ToString();
                                    coordCheckResult.OrdinateLayoutPoint = point.Y.ToString("F6");
                                    coordCheckResult.OrdinateActualPoint = item.Ordinate.ToString();
                                    // The default mode uses the same ×3600 scaling as mode 2. Only
                                    // the layout values are rounded to six decimals for display.
                                    coordCheckResult.AbscissaDifference = Convert.ToDecimal(Math.Abs(point.X - item.Abscissa)*3600);
                                    coordCheckResult.OrdinateDifference = Convert.ToDecimal(Math.Abs(point.Y - item.Ordinate)*3600);
                                }


                                table.Add(coordCheckResult);

                            }

                        }
                        // The table is assigned once, after it is complete, so the bound grid
                        // receives the whole result in one change.
                        CoordCheckTable = table;

                    }
                    catch (Exception ex)
                    {
                        AppHost.Current.PluginProvider.Get<ILogger<MutualInspectionViewModel>>().Error(ex);
                        // Every error is logged. Only an error whose message contains this code
                        // also shows a localized message about the point file.
                        if (ex.Message.Contains("0x80040653"))
                        {
                            MessageService.ShowError(Localization.GetString("PointFileErrorString"));
                        }

                    }
                    finally
                    {
                        WaitHelper.CloseWaiting();
                    }
                });
            }
        }

        //重新采集
        /// <summary>
        /// 坐标核对的数据采集
        /// </summary>
        public DelegateCommand<GridControl> CollectAgainCommand
        {
            // Moves the selected check results into DiscardTable as ChangeReview rows to be
            // collected again. A result whose sample_no has no feature in targetLayer counts as a
            // new field point; it stays in the grid and is only counted for the final message.
            get
            {
                return new DelegateCommand<GridControl>(grid =>
                {
                    try
                    {
                        var item = grid.SelectedItems;
                        if (item.Count == 0)
                        {
                            MessageService.ShowMessage(Localization.GetString("SelectedCoordinateCheckResultNoDataString"));
                            return;
                        }
                        // The work area name comes from the last project that projectManagement
                        // returns.
                        string workarea = projectManagement.GetAll().LastOrDefault().Workarea_name;
                        
                        List<KeyValuePair<ChangeReview, CoordCheckResult>> kvs = new List<KeyValuePair<ChangeReview, CoordCheckResult>>(item.Count);
                        List<string> newSamples = new List<string>();

                        foreach (var sampleId in item)
                        {
                            string id = (sampleId as CoordCheckResult).SampleNumber;
                            // Only sample_no is queried here, without the OrigId or Normal_NO
                            // fallbacks used by CoordCheck. A result that CoordCheck matched
                            // through a fallback therefore counts as new at this point.
                            var feat = FeatureUtil.GetFeature(targetLayer, "sample_no = '" + EscapeWhereValue(id) + "'");
                            //新增的野外点 无需核查
                            if (feat == null)
                            {
                                newSamples.Add(id);
                                continue;
                            }              
                            // If several card rows share the same Sample_id, the last one supplies
                            // the quadrangle, the alternative coordinates and the sampler. If none
                            // match, Last() throws, and the catch below logs the error.
                            var cardModel = CardModel_ExcceldataList.Where(p1 => p1.Sample_id.ToString().Equals((sampleId as CoordCheckResult).SampleNumber)).Last();
                            var row = new ChangeReview();
                            row.Workarea_name = workarea;
                            row.Chage_date = DateTime.Now;
                            row.Quadrangle_name = cardModel.Quadrangle_name;
                            row.Quadrangle_id = cardModel.Quadrangle_id.ToString();
                            var pi = feat.Shape as IPoint;
                            // A feature with an empty shape is recorded with planned coordinates
                            // 0, 0.
                            if (!pi.IsEmpty)
                            {
                                row.Longitude_planned =pi.X;
                                row.Latitude_planned = pi.Y;
                            }
                            else
                            {
                                row.Longitude_planned = 0;
                                row.Latitude_planned = 0;
                            }                      
                            row.Elevation_planned = 0;
                            row.Longitude_alternative = cardModel.Abscissa;
                            row.Latitude_alternative = cardModel.Ordinate;
                            row.Elevation_alternative = cardModel.Elevation;
                            row.Sample_id = (sampleId as CoordCheckResult).SampleNumber;
                            row.Geochemist = cardModel.Sampler;
                            row.Reason = "";
                            // Every row is marked with the first entry of B_typeOfAlternative. A
                            // row that is already present only has this field reset (see below).
                            row.Type_of_alternative = B_typeOfAlternative[0];
                            row.Reasonable_Alternative = "";
                            row.Mutualtester_Comment = "";
                            row.Mutualtester = "";
                            row.Reviewer_comment = "";
                            row.Examiner = "";
                            row.ChangeAdopt = false;
                            // Rows are keyed by Sample_id, so selecting the same sample again does
                            // not add a second row. Each pass still records one undo entry,
                            // whether for a new row or the existing one.
                            var record = DiscardTable.FirstOrDefault(p => p.Sample_id.Equals(row.Sample_id));
                            if (record == null)
                            {                              
                                DiscardTable.Add(row);
                                kvs.Add(new KeyValuePair<ChangeReview, CoordCheckResult>(row, sampleId as CoordCheckResult));
                            }
                            else
                            {                          
                                record.Type_of_alternative = B_typeOfAlternative[0];
                                kvs.Add(new KeyValuePair<ChangeReview, CoordCheckResult>(record, sampleId as CoordCheckResult));
                            }

                        }

                        // The selection is copied first, and removal happens after the loop.
                        // Removing rows from the bound table therefore cannot change the
                        // collection being walked.
                        var coords = item.Cast<CoordCheckResult>().ToList();
                        for (int i = 0; i < coords.Count; i++)
                        {
                            //新增野外点保留在grid，其余项移除
                            if (!newSamples.Contains(coords[i].SampleNumber))
                                CoordCheckTable.Remove(coords[i]);
                        }

                        // Undo entries are pushed in selection order. RollbackCollectCommand pops
                        // the last one, so it undoes a single sample per call.
                        kvs.ForEach(p => RollbackList.Add(p));

                        RaisePropertyChanged(() => CoordCheckTable);
                        RaisePropertyChanged(() => DiscardTable);

                        //放弃和新增类型的提示记录
                        if (newSamples.Count > 0)
                        {
                            // The message text is chosen by whether the current language name
                            // contains "zh".
                            MessageService.ShowMessage(Localization.CurrentLanguageName.Contains("zh") ?
                                 $"有{newSamples.Count}个数据是新增采样点，无需重新采集" : $"There is {newSamples.Count} new sampling point, which does not need to be collected again");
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
        /// 历史坐标核对撤销
        /// </summary>
        public DelegateCommand RollbackCollectCommand
        {
            // Undoes the newest entry in RollbackList. Calling it again undoes the one before,
            // until the list is empty.
            get
            {
                return new DelegateCommand(() =>
                {
                    if (RollbackList.Count == 0) return;

                    // Key is the ChangeReview row and Value is the check result it was made from.
                    var kv = RollbackList[RollbackList.Count - 1];

                    //如果类型存储信息
                    if (changeReviewOldValue.TryGetValue(kv.Key, out var type))
                    {
                        // If changeReviewOldValue holds a type for this row, that type is restored
                        // and the row stays. Otherwise the row is taken out of DiscardTable.
                        kv.Key.Type_of_alternative = type;
                    }
                    else//否则移除记录
                    {
                        DiscardTable.Remove(kv.Key);
                    }

                    // The result is appended to the end of the grid, not at its old position. It
                    // is added only if no row with that sample number is already there, which
                    // avoids duplicates.
                    if (CoordCheckTable.FirstOrDefault(p => p.SampleNumber == kv.Value.SampleNumber) == null)
                        CoordCheckTable.Add(kv.Value);

                    //弹出记录
                    RollbackList.RemoveAt(RollbackList.Count - 1);
                });
            }
        }

        /// <summary>
        /// 实物图片的查看
        /// </summary>
        public DelegateCommand pictureOpenCommand
        {
            // Opens the photo viewer for the selected check result. The folder is built the same
            // way as the track folder, followed by a date subfolder.
            get
            {
                return new DelegateCommand(() =>
                {
                    if (page.CheckResultDataGrid.SelectedItem == null)
                    {
                        return;
                    }
                    // With no date picked, the date segment is empty, so the path ends at the
                    // group folder followed by a separator.
                    string dateString = page.ExcleExport_Date.SelectedDate.HasValue ? page.ExcleExport_Date.SelectedDate.GetValueOrDefault().ToString("yyyyMMdd") : "";
                    string path = StringManagerDic["workspaceFolder"] + "\\" + StringManagerDic["pictureSting"] + "\\" +
                        page.ExcleExport_Group.SelectedItem?.ToString().Replace("组", "").Replace("group", "") + "group\\" + dateString;
                    try
                    {
                        if (IsExistDirectoriesOrFile(path, false, true))
                        {
                            // The viewer is given the selected result's sample number as Key. It
                            // is shown only if init() returns true.
                            PicturePage picturePage = new PicturePage(path)
                            {
                                Key = (page.CheckResultDataGrid.SelectedItem as CoordCheckResult)?.SampleNumber
                            };
                            picturePage.Topmost = true;
                            if (picturePage.init())
                                picturePage.ShowDialog();
                        }
                        else
                        {
                            MessageService.ShowError(StringManagerDic["erroFilePathString"]);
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
        /// Doubles single quotes so that the value can sit inside a quoted WHERE literal. For
        /// example, O'B becomes O''B. A null value stays null.
        /// </summary>
        private static string EscapeWhereValue(string value)
        {
            return value?.Replace("'", "''");
        }
    }
}

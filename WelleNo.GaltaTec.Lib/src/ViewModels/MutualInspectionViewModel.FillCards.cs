/*
 * Derives coded fields on sampling cards and backs the mutual-inspection page's grids, map and
 * review buttons. Composition digits become substance entries, and semicolon-separated names
 * become symbol codes. The unit code comes from a geology spreadsheet when one is given, otherwise
 * from the matching feature in targetLayer. Grid selection keeps two grids, each linked to the
 * other through its Tag, on the same sample. It flashes that sample's points on the map and turns
 * the sample's row in ExcceldataTable[0] into name/value pairs. Cell edits and approval build and
 * sign off ChangeReview records held in DiscardTable and the ChangeReviewTable selection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using DevExpress.Mvvm;
using DevExpress.Xpf.Grid;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using WelleNo.Arcgis.Core.Utility;
using WelleNo.Document.Abstractions;
using WelleNo.Plugin;
using WelleNo.Plugin.Extension;
using WelleNo.GaltaTec.Lib.Api;
using WelleNo.GaltaTec.Lib.DbModels;
using WelleNo.GaltaTec.Lib.Models;
using WelleNo.GaltaTec.Lib.Utility;
using WelleNo.GaltaTec.Lib.Views;
using System.Windows;
using DataTable = System.Data.DataTable;
using Exception = System.Exception;

namespace WelleNo.GaltaTec.Lib.ViewModels
{
    public partial class MutualInspectionViewModel : ViewModelBase
    {
        /// <summary>
        /// Reads a three-character composition code digit by digit, each digit indexing
        /// cardRegionGeoWaSedSampsubstances. For example "102" sets Gravel to element 1, Sand to
        /// element 0 and Clay to element 2. An index past the end gives the element type's default
        /// value.
        /// </summary>
        private void FillCardGeochesoilmeas(CardGeochesoilmeas item)
        {
            // A null card or an empty code leaves all three properties unchanged.
            if (string.IsNullOrEmpty(item?.Sample_composition))
            {
                return;
            }

            // Any other length is ignored as a whole, so "12" or "1023" changes nothing.
            if (item.Sample_composition.Length != 3)
            {
                return;
            }

            int contationsIndex;
            // A non-digit character skips only its own property; the shared index variable is
            // overwritten by each TryParse.
            if (int.TryParse(item.Sample_composition[0].ToString(),out contationsIndex))
            {
                item.Gravel = cardRegionGeoWaSedSampsubstances.ElementAtOrDefault(contationsIndex);
            }

            if (int.TryParse(item.Sample_composition[1].ToString(), out contationsIndex))
            {
                item.Sand = cardRegionGeoWaSedSampsubstances.ElementAtOrDefault(contationsIndex);
            }

            if (int.TryParse(item.Sample_composition[2].ToString(), out contationsIndex))
            {
                item.Clay = cardRegionGeoWaSedSampsubstances.ElementAtOrDefault(contationsIndex);
            }
        }

        /// <summary>
        /// Fills symbol codes from their names: lithology, medium and alteration through the data
        /// dictionary, and the unit code from either a spreadsheet or the map.
        /// </summary>
        private void FillNewWaterData(CardRegionGeoWaSedNew waSedNew)
        {
            // 岩石单位单词拆分替换
            var dic = AppHost.Current.PluginProvider.Get<IDataDictionaryOther>().GetAll();
            // 岩性代码
            waSedNew.Litho_Sym = GetSymCode(waSedNew.Litho_Name, dic);
            // 采样介质
            waSedNew.Min_Sym = GetSymCode(waSedNew.Min_Name,dic);
            // 围岩蚀变
            waSedNew.Alte_Sym = GetSymCode(waSedNew.Alte_Name, dic);

            // 区测码
            if (!string.IsNullOrEmpty(page.GeoContrastTextBox.Text))
            {
                // When a spreadsheet template path is typed in, it is read synchronously through
                // .Result, so the caller waits for the whole read.
                var geoexcels = AppHost.Current.PluginProvider.Get<IDocumentBuilder<GeoExcel>>()
                    .SetTemplate(page.GeoContrastTextBox.Text).Build().ReadAsync().Result;
                // With no rows read, Unit_Sym keeps its earlier value; in both cases the method
                // returns and the map lookup below is skipped.
                if (geoexcels!=null)
                {
                    waSedNew.Unit_Sym = GetSymCode(waSedNew.Unit_Name, geoexcels);
                }
                return;
            }
            // 查询样品
            IFeature f = FeatureUtil.GetFeature(targetLayer, "Sample_No = '" + waSedNew.Sample_No?.Replace("'", "''") + "'");
            // 查询对照样
            if (f == null && !string.IsNullOrEmpty(waSedNew.Normal_No))
            {
                // A missing sample is looked up under its control-sample number. When that lookup
                // also fails, the reverse lookup below is not tried, because it sits in the else
                // branch.
                f = FeatureUtil.GetFeature(targetLayer, "Sample_No = '" + waSedNew.Normal_No.Replace("'", "''") + "'");
            }
            // 反向接续查询
            else if (f == null)
            {
                // With no control number, it looks for a feature whose Normal_No names this
                // sample.
                f = FeatureUtil.GetFeature(targetLayer, "Normal_No = '" + waSedNew.Sample_No?.Replace("'", "''") + "'");
            }
            if (f != null)
            {
                // 区测码
                int index = f.Fields.FindField("Unit_SYM");
                // FindField gives -1 when the layer has no Unit_SYM field, and Unit_Sym then stays
                // as it was.
                if(index!=-1)
                {
                    waSedNew.Unit_Sym = f.get_Value(index)?.ToString();
                }
            }
        }
        /// <summary>
        /// Splits the source on ';' and matches each part, case-insensitively, against Field or
        /// EN_Field. It takes the Explain of the first matching entry, drops parts with no match or
        /// an empty Explain, and rejoins the rest with ';'. For example "a;b;c", where only a and c
        /// match, with Explains X and Y, gives "X;Y". A null result becomes "".
        /// </summary>
        private string GetSymCode(string sourceStr, IReadOnlyList<DataDictionaryOther> dic)
        {
            return sourceStr?.Split(';')
                .Select(o => dic.FirstOrDefault(p =>
                    (p.Field != null
                     && p.Field.Equals(o, StringComparison.OrdinalIgnoreCase))
                    || (p.EN_Field != null
                        && p.EN_Field.Equals(o, StringComparison.OrdinalIgnoreCase))
                ))
                .Select(p => p?.Explain)
                .Where(p => !string.IsNullOrEmpty(p))
                .AggregateOrDefault((x, y) => x + ";" + y) ?? "";
        }
        /// <summary>
        /// Same split-match-join as above, but it matches Unit_Name and returns Unit_SYM. It calls
        /// Equals on each row's Unit_Name it compares, so those names must be non-null.
        /// </summary>
        private string GetSymCode(string sourceStr, IReadOnlyList<GeoExcel> dic)
        {
            return sourceStr?.Split(';')
                .Select(o => dic.FirstOrDefault(p =>p.Unit_Name
                            .Equals(o,StringComparison.OrdinalIgnoreCase)))
                .Select(p => p?.Unit_SYM)
                .Where(p => !string.IsNullOrEmpty(p))
                .AggregateOrDefault((x, y) => x + ";" + y) ?? "";
        }
        /// <summary>
        /// Each read of the property builds a new command. It serves both linked grids: a
        /// CoordCheckResult selection drives the geochemistry grid, and a CheckGeochegrmu selection
        /// drives the coordinate grid.
        /// </summary>
        public DelegateCommand<GridControl> OnSelctionChanged
        {
            get
            {
                return new DelegateCommand<GridControl>((GridControl grid) =>
                {
                    // With nothing selected, the first coordinate-check result is selected,
                    // provided there is one.
                    if (grid.SelectedItem == null)
                    {
                        if (CoordCheckTable.Count == 0)
                        {
                            return;
                        }

                        grid.SelectedItem = CoordCheckTable.First();
                    }

                    try
                    {
                        // With no card table loaded, nothing else happens, including the grid
                        // sync.
                        if (ExcceldataTable.Count == 0)
                        {
                            return;
                        }
                        ObservableCollection<SamplingCardInfo> observableCollection = new ObservableCollection<SamplingCardInfo>();
                        // A null here means the selected item is not a CoordCheckResult, so the
                        // other grid raised the command.
                        string ItemSampleNumber = (grid.SelectedItem as CoordCheckResult)?.SampleNumber;
                        // 如果为空就是坐标差异值的表格选中的
                        if (ItemSampleNumber == null)
                        {
                            ItemSampleNumber = (grid.SelectedItem as CheckGeochegrmu)?.Sample_id;
                            // From here on, grid is the partner grid from Tag, and its ItemsSource
                            // must hold CoordCheckResult items for the cast.
                            grid = (grid.Tag as GridControl);
                            grid.SelectedItem=((IEnumerable<CoordCheckResult>)grid.ItemsSource).FirstOrDefault(p => p.SampleNumber == ItemSampleNumber);
                            grid.CurrentItem = grid.SelectedItem;
                        }
                        // 地理化学测量记录的切换
                        else
                        {
                            grid = (grid.Tag as GridControl);
                            // The matching row is also made current, so the partner grid focuses
                            // it as well as selecting it.
                            grid.SelectedItem = ((IEnumerable<CheckGeochegrmu>)grid.ItemsSource)?.FirstOrDefault(p => p.Sample_id == ItemSampleNumber);
                            grid.CurrentItem = grid.SelectedItem;
                        }
                        //根据 原始点的样品id 找到 对应的核查卡信息 并填充
                        DataRow dataRow = ExcceldataTable[0].Rows.Find(ItemSampleNumber);

                        #region 在地图上闪烁计划点坐标

                        // Builds a multipoint from the actual point and, when both parts exist,
                        // the layout point, all in WGS 84 (WKID 4326).
                        if (originCoords.Count != 0)
                        {
                            var cord = originCoords.FirstOrDefault(c => c.SampleNumber == ItemSampleNumber);
                            var multi = new MultipointClass();
                            var iPoint = new PointClass();
                            // double.Parse follows the current culture, and a failure is caught
                            // below and only logged, so the card list is not refreshed.
                            iPoint.PutCoords(double.Parse(cord.AbscissaActualPoint), double.Parse(cord.OrdinateActualPoint));
                            iPoint.SpatialReference = CoorTransformUtility.GetSpatialReferenceByWkid(4326);
                            multi.AddPoint(iPoint);
                            if (!string.IsNullOrEmpty(cord.AbscissaLayoutPoint) && !string.IsNullOrEmpty(cord.OrdinateLayoutPoint))
                            {
                                iPoint = new PointClass();
                                iPoint.PutCoords(double.Parse(cord.AbscissaLayoutPoint), double.Parse(cord.OrdinateLayoutPoint));
                                iPoint.SpatialReference = CoorTransformUtility.GetSpatialReferenceByWkid(4326);
                                multi.AddPoint(iPoint);
                            }
                            AxMapControl mapControl = GlobalUI.MapControlPage.MapControl;
                            (mapControl.Map as IGraphicsContainer).DeleteAllElements();
                            //用计划点作为地图显示的中心
                            mapControl.CenterAt(iPoint);
                            IEnvelope envelope = multi.Envelope;
                            // With asRatio true, the one- or two-point envelope is scaled five
                            // times in width and height around its centre.
                            envelope.Expand(5, 5, true);
                            mapControl.ActiveView.Extent = envelope;
                            // Redraws the graphics phase and pushes it to the window before
                            // flashing, so the flash appears over the new extent.
                            mapControl.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, mapControl.ActiveView.Extent);
                            mapControl.ActiveView.ScreenDisplay.UpdateWindow();
                            mapControl.FlashShape(multi);
                        }

                        #endregion

                        // One entry per column, in column order, so index i also addresses
                        // ItemArray.
                        for (int i = 0; i < ExcceldataTable[0].Columns.Count; i++)
                        {
                            SamplingCardInfo samplingCardInfo = new SamplingCardInfo();
                            //从过滤的数据中拆出 列的名称 和 值
                            var columnName= ExcceldataTable[0].Columns[i].ToString();
                            // Headers of the form "A(B)" show A under zh-CN and B in other
                            // cultures, e.g. "Depth(D)" gives "Depth" or "D". Only the first
                            // parenthesised part counts.
                            if (Thread.CurrentThread.CurrentCulture.Name.Equals("zh-CN"))
                            {
                                if (columnName.Contains('('))
                                {
                                    samplingCardInfo.FeidName = columnName.Split('(')[0];
                                }
                            }
                            else
                            {
                                var pattern = @"\(([^)]*)\)";

                                var match = Regex.Match(columnName, pattern);
                                if (match.Success)
                                {
                                    samplingCardInfo.FeidName = match.Value.TrimStart('(').TrimEnd(')');
                                }
                            }
                            // Headers without parentheses, or with an empty part such as "(X)"
                            // under zh-CN, fall back to the full column name.
                            samplingCardInfo.FeidName = string.IsNullOrEmpty(samplingCardInfo.FeidName)
                                ? columnName
                                : samplingCardInfo.FeidName;
                            samplingCardInfo.FeidValue = dataRow?.ItemArray[i]?.ToString();
                            observableCollection.Add(samplingCardInfo);
                        }
                        // Replaces the whole collection rather than editing it in place.
                        SamplingCardInfoTable = observableCollection;
                    }
                    catch (Exception e)
                    {
                        // Errors are only logged; the user sees the previous card contents.
                        AppHost.Current.PluginProvider.Get<ILogger<MutualInspectionViewModel>>().Error(e);
                    }
                });
            }
        }

        /// <summary>
        /// Shows the card for the last selected change review, using raw column names and not
        /// reading culture-specific headers.
        /// </summary>
        public DelegateCommand<GridControl> OnSelctionChanged1
        {
            get
            {
                return new DelegateCommand<GridControl>((GridControl grid) =>
                {
                    if (grid.SelectedItems.Count == 0)
                    {
                        return;
                    }

                        try
                        {
                            if (ExcceldataTable.Count == 0)
                            {
                                return;
                            }

                            ObservableCollection<SamplingCardInfo> observableCollection =
                                new ObservableCollection<SamplingCardInfo>();
                            // The last item in SelectedItems decides which card is shown.
                            string SampleNumber = (grid.SelectedItems[grid.SelectedItems.Count - 1] as ChangeReview)
                                ?.Sample_id;
                            DataRow dataRow = ExcceldataTable[0].Rows.Find(SampleNumber);
                            for (int i = 0; i < ExcceldataTable[0].Columns.Count; i++)
                            {
                                SamplingCardInfo samplingCardInfo = new SamplingCardInfo();
                                samplingCardInfo.FeidName = ExcceldataTable[0].Columns[i].ToString();
                                // dataRow is used without a null check, so a sample with no row
                                // throws. The catch then logs it, and SamplingCardInfoTable1 keeps
                                // its old value.
                                samplingCardInfo.FeidValue = dataRow[i].ToString();
                                observableCollection.Add(samplingCardInfo);
                            }

                            SamplingCardInfoTable1 = observableCollection;
                        }
                        catch (Exception e)
                        {
                            AppHost.Current.PluginProvider.Get<ILogger<MutualInspectionViewModel>>().Error(e);
                        }
                });
            }
        }

        public DelegateCommand TextChangedCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    try
                    {
                        // TryParse writes straight into CoordinateThreshold, which becomes 0 when
                        // the text is not a number.
                        if (!double.TryParse(page.UnitValue.Text, out CoordinateThreshold))
                        {
                            MessageService.ShowError(Localization.GetString("ThresholdMustBeAnIntegerString"));
                        }
                    }
                    catch (Exception e)
                    {
                        AppHost.Current.PluginProvider.Get<ILogger<MutualInspectionViewModel>>().Error(e);
                    }
                });

            }
        }

        public DelegateCommand UnitComboBoxSelectionChanged 
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // 判断是否选择了某一项，或者加载 ComboBox 时如何设置默认选择项  0是距离 1是角度
                    if (page.UnitKey.SelectedIndex == 0)
                    {
                        page.UnitValue.Text = "30";
                    }
                    else
                    {
                        page.UnitValue.Text = "1";
                    }
                });
            }
        }

        public DelegateCommand ApprovedCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // Approval needs at least one selected change review.
                    if (page.ChangeReviewTable.SelectedItems.Count==0)
                    {
                        MessageService.ShowMessage(Localization.GetString("PleaseSelectDataFirsttring"));
                        return;
                    }
                    // Mode is static and is set before the dialog is built; only an explicit true
                    // from ShowDialog continues.
                    ConfirmPasswordDialog.Mode = 2;
                    ConfirmPasswordDialog ConfirmPasswordPage = new ConfirmPasswordDialog(this.UserManagement, this.Localization);
                    if (ConfirmPasswordPage.ShowDialog() != true)
                    {
                        return;
                    }
                    var defaultValue = true;
                    // The question is asked once, and only if some selected record has a blank
                    // rationality. Yes fills those blanks with c_IsChangeItemSource[0]; No
                    // approves them but leaves them blank.
                    if (page.ChangeReviewTable.SelectedItems.Cast<ChangeReview>()
                        .FirstOrDefault(p => string.IsNullOrWhiteSpace(p.Reasonable_Alternative)) != null)
                    {
                        defaultValue = MessageService.ShowQueryMessage(Localization.GetString("ChangeRationalityIsBlankQueryString"),
                            (Action<QueryMessageOption>)null) == MessageBoxResult.Yes;
                    }
                    page.ChangeReviewTable.SelectedItems.Cast<ChangeReview>().ForEach(p =>
                    {
                        // Every selected record is signed with the confirmed user's name and the
                        // current time.
                        p.Examiner = ConfirmPasswordPage.User.UserName;
                        p.ChangeAdopt = true;
                        p.ChangeDate= DateTime.Now;
                        if (defaultValue&& string.IsNullOrWhiteSpace(p.Reasonable_Alternative))
                        {
                            p.Reasonable_Alternative = c_IsChangeItemSource[0];
                        }
                    });
                 });
            }
        }

        /// <summary>
        /// Handles edits to the Synchange_Sampoint column only. Choosing either of the first two
        /// c_IsChangeItemSource values adds a change record for the sample, and any other value
        /// removes it.
        /// </summary>
        public DelegateCommand<CellValueChangedEventArgs> CheckGeochegrmuDataGrid_CellValueChangedCommand
        {
            get
            {
                return new DelegateCommand<CellValueChangedEventArgs>((CellValueChangedEventArgs e) =>
                {
                    if(!e.Column.FieldName.Equals("Synchange_Sampoint"))
                    {
                        return;
                    }
                    var value = e.Value.ToString();
                    bool condition1 = value.Equals(c_IsChangeItemSource[1]);
                    bool condition2 = value.Equals(c_IsChangeItemSource[0]);

                    if (condition1 || condition2)
                    {
                        // A sample already in DiscardTable gets no second record.
                        if (DiscardTable.FirstOrDefault(p => p.Sample_id == (e.Row as CheckGeochegrmu)?.Sample_id) != null)
                        {
                            return;
                        }
                        // 提取并检查CoordCheckTable中的匹配项
                        var coordCheckResultItem = CoordCheckTable.Where(p => p.SampleNumber.Equals((e.Row as CheckGeochegrmu).Sample_id)).FirstOrDefault();
                        if (coordCheckResultItem == null)
                        {
                            return; // 如果没有找到匹配项，直接返回
                        }

                        // 准备添加到DiscardTable的变更记录
                        var lastCopy = CardModel_ExcceldataList
                            .Where(p1 => p1.Sample_id.ToString().Equals(coordCheckResultItem.SampleNumber))
                            .Last();
                        // The planned point comes from the sample's feature in targetLayer,
                        // queried with quotes escaped.
                        var feature = FeatureUtil.GetFeature(targetLayer, "sample_no = '" + coordCheckResultItem.SampleNumber?.Replace("'", "''") + "'");
                        // The work-area name comes from the last project record.
                        string str1 = projectManagement.GetAll().LastOrDefault().Workarea_name;
                        // 确保feature存在并且Shape可用
                        if (!(feature?.Shape is IPoint plannedPoint))
                        {
                            return; // 如果没有形状或者形状不是点，直接返回
                        }

                        ChangeReview cr = new ChangeReview
                        {
                            Workarea_name = str1,
                            Chage_date = DateTime.Now,
                            Quadrangle_name = lastCopy.Quadrangle_name,
                            Quadrangle_id = lastCopy.Quadrangle_id.ToString(),
                            Longitude_planned = plannedPoint == null || plannedPoint.IsEmpty ? 0 : plannedPoint.X,
                            Latitude_planned = plannedPoint == null || plannedPoint.IsEmpty ? 0 : plannedPoint.Y,
                            Elevation_planned = 0,
                            Longitude_alternative = lastCopy.Abscissa,
                            Latitude_alternative = lastCopy.Ordinate,
                            Elevation_alternative = lastCopy.Elevation ,
                            Sample_id = coordCheckResultItem.SampleNumber,
                            Geochemist = lastCopy.Sampler,
                            Reason = "",
                            Type_of_alternative = B_typeOfAlternative[0],
                            Reasonable_Alternative = value,
                            Mutualtester_Comment = "",
                            Mutualtester = "",
                            Reviewer_comment = "",
                            Examiner = "",
                            ChangeAdopt = false,
                        };

                        // 将新变更记录添加到DiscardTable
                        DiscardTable.Add(cr);
                    }
                    else
                    {
                        // 找到DiscardTable中匹配的项并移除
                        var changeReview = DiscardTable.Where(p => p.Sample_id.Equals((e.Row as CheckGeochegrmu).Sample_id)).FirstOrDefault();
                        // Removal raises the change notification for DiscardTable so bindings
                        // re-read it.
                        if (changeReview != null)
                        {
                            DiscardTable.Remove(changeReview);
                            RaisePropertyChanged(() => DiscardTable);
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Walks every layer in the map, including those inside group layers, because of the null
        /// type filter and recursive true. It returns the first layer whose name matches exactly
        /// and case-sensitively, or null.
        /// </summary>
        private ILayer GetLayerByName(AxMapControl control,string name)
        {
            var layers = control.Map.Layers[null, true];
            var layer = layers.Next();
            while (layer != null)
            {
                if (layer.Name == name)
                {
                    return layer;
                }
                layer = layers.Next();
            }

            return null;
        }

    }
}

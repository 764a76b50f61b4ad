/*
 * Runs a field quality-inspection page. The user picks an inspection level, one of five sample
 * card types and a date window, and DateSelet loads the matching cards, marks each one as checked
 * or unchecked, and fills the grid and its counters. NowCardType is set when the card combo
 * changes, and it decides which service, entity type and grid columns the later steps use. Other
 * commands select a random share of rows, draw the selected samples on the map or as a point
 * layer, and export the selection to a per-level workbook and merged Word cards. Exported sample
 * ids are kept per level, so later queries count them as checked.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using DevExpress.Mvvm;
using DevExpress.Spreadsheet;
using DevExpress.Xpf.Grid;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using Newtonsoft.Json;
using PWMIS.DataMap.Entity;
using WelleNo.Arcgis.Controls;
using WelleNo.Arcgis.Core.Utility;
using WelleNo.Controls;
using WelleNo.Document;
using WelleNo.Document.Abstractions;
using WelleNo.Document.Utility;
using WelleNo.Plugin;
using WelleNo.Plugin.Extension;
using WelleNo.GaltaTec.Lib.Api;
using WelleNo.GaltaTec.Lib.DbModels;
using WelleNo.GaltaTec.Lib.Models;
using WelleNo.GaltaTec.Lib.Utility;
using WelleNo.GaltaTec.Lib.Views;
using WelleNo.Utility.Common;
using Path = System.IO.Path;

namespace WelleNo.GaltaTec.Lib.ViewModels
{
    /// <summary>
    /// Every member reaches the UI through page, so page must be assigned before init or any
    /// command runs. Each command getter builds a new DelegateCommand on every access, and no
    /// command holds state of its own beyond the fields below.
    /// </summary>
    public class QualityOutdoorViewModel : ViewModelBase
    {
        /// <summary>
        /// Card type of the rows in the grid. It is set by casting the table combo's index, so the
        /// enum's numeric values must follow the combo order. Until the combo first changes, it
        /// holds the enum's default value.
        /// </summary>
        private  CardType NowCardType; 
        /// <summary>
        /// The view this model drives. Combos, date pickers, grid and counter text blocks are all
        /// read and written through it.
        /// </summary>
        public QualityOutdoor page { get; set; }

        /// <summary>
        /// Chinese level labels, used only under the zh-CN culture. Position 0 is level 2 and
        /// position 1 is level 3, which matches every SelectedIndex == 0 test in this class and the
        /// keys of outputSampleIdsDic.
        /// </summary>
        private string[] QualityInspectionLevelStrings { get; set; } = new string[]         {
                "二级质量检查",
                "三级质量检查"
        };

        /// <summary>
        /// English level labels, used under any other culture. They keep the same order as the
        /// Chinese array, so index tests work in both languages.
        /// </summary>
        private string[] QualityInspectionLevelStringsEN { get; set; } = new string[]
        {
                "Level 2",
                "Level 3"
        };
        /// <summary>
        /// Chinese card labels. Position i becomes (CardType)i. Position 4 is the new
        /// stream-sediment card, whose entity uses Longitude/Latitude and Sample_No instead of
        /// Abscissa/Ordinate and Sample_id.
        /// </summary>
        private string[] TableSelectionComboBoxStrings { get; set; } = new string[]
        {
                "水系沉积物采样记录卡",
                "土壤采样记录卡",
                "岩石采样记录卡",
                "重砂采样记录卡",
                "水系沉积物（GSAS）采样记录卡"
        };

        /// <summary>
        /// English card labels, in the same order as the Chinese array, so the index-to-CardType
        /// mapping is the same in both languages.
        /// </summary>
        private string[] TableSelectionComboBoxStringsEN { get; set; } = new string[]
        {
                "Stream Sediment",
                "Soil",
                "Rock",
                "HMC",
                "GSAS Stream Sediment"
        };

        /// <summary>
        /// Points for the shapefile layer. DisplayCommand replaces this list on every run, so it
        /// only ever holds the current selection.
        /// </summary>
        List<GpxModel> gpxModels=new List<GpxModel>();
        /// <summary>
        /// Layers added to the map by DisplayCommand. DeleteLayers removes exactly these layers, so
        /// the next display replaces the previous layer instead of stacking on it.
        /// </summary>
        List<IFeatureLayer> pointsLayers = new List<IFeatureLayer>();
        /// <summary>
        /// One data service per card type. DateSelet queries them by date, and the table-change
        /// command passes them all to LastTimeJsonHelper to restore the begin date.
        /// </summary>
        readonly IService<CardRegionGeoWaSed> cardRegionGeoWaSed;
        readonly IService<CardGeochesoilmeas> cardGeochesoilmeas;
        readonly IService<CardGeocherockmeas> cardGeocherockmeas;
        readonly IService<CardGeocheHMCmeas> cardGeocheHMCmeas;
        readonly IService<CardRegionGeoWaSedNew> cardRegionGeoWaSed_New;
        /// <summary>
        /// Path under the application root that LastTimeJsonHelper reads to restore the begin date
        /// for a card type and check level.
        /// </summary>
        string jsonPath = PathHelper.GetCurrentRootPath() + @"QualityOutdoorJson";

        /// <summary>
        /// Services holding the sample ids already recorded as level 2 and level 3 checks.
        /// DateSelet reads every row of the one for the current level on each run.
        /// </summary>
        readonly IService<Check2Geochewildsamp> check2Geochewildsamp;
        readonly IService<Check3Geochewildsamp> check3Geochewildsamp;
        readonly ILocalization localization;
        private readonly ILogger<QualityOutdoorViewModel> logger;
        /// <summary>
        /// Sample ids exported in this session, keyed by level combo index (0 for level 2, 1 for
        /// level 3). The sets live only in memory for this view model's lifetime. Because they are
        /// HashSets, exporting a sample again does not add a duplicate.
        /// </summary>
        readonly Dictionary<int, HashSet<string>> outputSampleIdsDic = new Dictionary<int, HashSet<string>> { { 0, new HashSet<string>() }, { 1, new HashSet<string>() } };
        int statusSelectedIndex;
        /// <summary>
        /// Full date-window result of the last DateSelet run, before the status filter. Export maps
        /// its data-table rows back to these entity instances by sample id, so it relies on
        /// DateSelet having run for the same card type.
        /// </summary>
        IEnumerable<dynamic> querySource;
        /// <summary>
        /// Status filter index: 0 shows all rows, 1 only unchecked rows, and 2 only checked rows.
        /// Setting it requeries at once, so the grid always follows the filter.
        /// </summary>
        public int StatusSelectedIndex
        {
            get
            {
                return statusSelectedIndex;
            }
            set
            {
                statusSelectedIndex = value;
                RaisePropertyChanged(() => StatusSelectedIndex);
                DateSelet();
            }
        } //切换样点状态
        /// <summary>
        /// Only stores the injected services and logger. No UI is touched here, because page is
        /// assigned afterwards.
        /// </summary>
        public QualityOutdoorViewModel(IService<CardRegionGeoWaSed> cardRegionGeoWaSed,
            IService<CardGeochesoilmeas> cardGeochesoilmeas,
            IService<CardGeocherockmeas> cardGeocherockmeas,
            IService<CardGeocheHMCmeas> cardGeocheHMCmeas,
            IService<CardRegionGeoWaSedNew> cardRegionGeoWaSed_New,
            IService<Check2Geochewildsamp> check2Geochewildsamp,IService<Check3Geochewildsamp> check3Geochewildsamp,
            ILogger<QualityOutdoorViewModel> logger,ILocalization localization)
        {
            this.cardRegionGeoWaSed = cardRegionGeoWaSed;
            this.cardGeochesoilmeas = cardGeochesoilmeas;
            this.cardGeocherockmeas = cardGeocherockmeas;
            this.cardGeocheHMCmeas = cardGeocheHMCmeas;
            this.cardRegionGeoWaSed_New = cardRegionGeoWaSed_New;
            this.check2Geochewildsamp = check2Geochewildsamp;
            this.check3Geochewildsamp = check3Geochewildsamp;
            this.logger = logger;
            this.localization = localization;
        }



        /// <summary>
        /// 显示所有记录
        /// </summary>
        public DelegateCommand ShowAllSamplesCommand
        {
            get
            {
                // Reruns the query with the current dates, status filter and search text. It does
                // not reset any of them itself.
                return new DelegateCommand(() =>
                {
                    DateSelet();
                });
            }
        }

        /// <summary>
        /// Fills both combos with labels in the current language and selects their defaults. Errors
        /// are logged and not rethrown.
        /// </summary>
        public void init()
        {
            try
            {
                // The test is an exact match on "zh-CN", so any other culture, including other
                // Chinese ones, gets English labels. Template selection during export uses a
                // looser Contains("zh") test on the localization service.
                if (Thread.CurrentThread.CurrentCulture.Name.Equals("zh-CN"))
                {
                    page.QualityInspectionLevelComboBox.ItemsSource = QualityInspectionLevelStrings;
                    page.TableSelectionComboBox.ItemsSource = TableSelectionComboBoxStrings;
                }
                else
                {
                    page.QualityInspectionLevelComboBox.ItemsSource = QualityInspectionLevelStringsEN;
                    page.TableSelectionComboBox.ItemsSource = TableSelectionComboBoxStringsEN;
                }
                page.QualityInspectionLevelComboBox.SelectedIndex = 0;
                // Index 4 makes the new stream-sediment card the default table.
                page.TableSelectionComboBox.SelectedIndex = 4;
            }
            catch (Exception e)
            {
                logger.Error(e);
            }
        }
     
        /// <summary>
        /// 切换检查级别
        /// </summary>
        public DelegateCommand<GridControl> QualityInspectionLevelComboBox_ComoBoxOnSelctionChanged
        {
            get
            {
                // On a level change, resets the suggested sampling percentage and requeries. The
                // checked marks then come from the new level's check table and its own set of
                // exported ids.
                return new DelegateCommand<GridControl>(CardGridControl =>
                {
                    try
                    {
                        // The default is skipped while the text box is null. Level 2 suggests 5
                        // percent and level 3 suggests 3 percent, which PercentageSelectionCommand
                        // later reads.
                        if (page.PercentageSelectionTextBox != null)
                        {
                            if (page.QualityInspectionLevelComboBox.SelectedIndex == 0)
                            {
                                page.PercentageSelectionTextBox.Text = "5";
                            }
                            else
                            {
                                page.PercentageSelectionTextBox.Text = "3";
                            }
                        }
                        DateSelet();
                    }
                    catch (Exception e)
                    {
                        logger.Error(e);
                    }

                });
            }
        }
        

        public DelegateCommand<GridControl> TableSelectionComboBox_ComoBoxOnSelctionChanged
        {
            get
            {
                // On a card-type change, this handler updates NowCardType, restores the date
                // window for that card and level, and requeries. It is the only place NowCardType
                // is assigned.
                return new DelegateCommand<GridControl>(CardGridControl =>
                {
                    try
                    {
                        // Only index 0 maps to the level 2 check, and any other index maps to
                        // level 3.
                        var checkType = page.QualityInspectionLevelComboBox.SelectedIndex == 0 ? CheckType.二级检查 : CheckType.三级检查;
                        NowCardType = (CardType)page.TableSelectionComboBox.SelectedIndex;
                        // The begin date is restored from the time saved in the JSON file for this
                        // card type and check level. The end date becomes now, so the window runs
                        // to the end of today.
                        page.beginDate.SelectedDate = LastTimeJsonHelper.ReadTimeFromJson(jsonPath,
                            NowCardType,
                            checkType,
                            cardRegionGeoWaSed,
                            cardGeochesoilmeas,
                            cardGeocherockmeas,
                            cardGeocheHMCmeas,
                            cardRegionGeoWaSed_New);
                        page.endDate.SelectedDate = DateTime.Now;
                        // Requeries after both dates are set, so the grid reflects the restored
                        // window.
                        DateSelet();
                    }
                    catch (Exception e)
                    {
                        logger.Error(e); 
                    }

                });
            }
        }
        public DelegateCommand endDateLostFocusCommand
        {
            get
            {
                // Requeries when the end date loses focus, so typed dates take effect without
                // pressing search.
                return new DelegateCommand(() =>
                {
                    try
                        {
                            DateSelet();
                        }
                    catch (Exception e)
                    {
                        logger.Error(e);
                    }

                });
            }
        }
        public DelegateCommand beginDateLostFocusCommand
        {
            get
            {
                // Requeries when the begin date loses focus, for the same reason as the end date.
                return new DelegateCommand(() =>
                {
                    try
                    {
                        DateSelet();
                    }
                    catch (Exception e)
                    {
                        logger.Error(e);
                    }
                });
            }
        }
        public DelegateCommand DisplayCommand
        {
            get
            {
                // Replaces the previous sample layer with a point layer built from the selected
                // rows and zooms the map to it. It does nothing when no rows are selected.
                return new DelegateCommand(() =>
                {

                    if (page.CardGridControl.SelectedItems == null || page.CardGridControl.SelectedItems.Count == 0)
                    {
                        return;
                    }
                    // Starts from an empty list, so points from an earlier display never carry
                    // over.
                    gpxModels = new List<GpxModel>();
                    switch (NowCardType)
                    {
                        case CardType.cardRegionGeoWaSed:
                            // The cast holds because DateSelet filled the grid from the service
                            // for the same NowCardType. Ordinate is stored as latitude and
                            // Abscissa as longitude.
                            page.CardGridControl.SelectedItems.Cast<CardRegionGeoWaSed>().ToList().ForEach(p =>
                            {
                                gpxModels.Add(new GpxModel
                                {
                                    SampleId = p.Sample_id,
                                    Lat = p.Ordinate,
                                    Lon = p.Abscissa
                                });
                            });
                            break;
                        case CardType.cardGeochesoilmeas:
                            page.CardGridControl.SelectedItems.Cast<CardGeochesoilmeas>().ToList().ForEach(p =>
                            {
                                gpxModels.Add(new GpxModel
                                {
                                    SampleId = p.Sample_id,
                                    Lat = p.Ordinate,
                                    Lon = p.Abscissa
                                });
                            });
                            break;
                        case CardType.cardGeocherockmeas:
                            page.CardGridControl.SelectedItems.Cast<CardGeocherockmeas>().ToList().ForEach(p =>
                            {
                                gpxModels.Add(new GpxModel
                                {
                                    SampleId = p.Sample_id,
                                    Lat = p.Ordinate,
                                    Lon = p.Abscissa
                                });
                            });
                            break;
                        case CardType.cardGeocheHMCmeas:
                            page.CardGridControl.SelectedItems.Cast<CardGeocheHMCmeas>().ToList().ForEach(p =>
                            {
                                gpxModels.Add(new GpxModel
                                {
                                    SampleId = p.Sample_id,
                                    Lat = p.Ordinate,
                                    Lon = p.Abscissa
                                });
                            });
                            break;
                        // The new stream-sediment card names its fields differently: Sample_No is
                        // the id, and Latitude/Longitude are the coordinates.
                        case CardType.cardRegionGeoWaSed_New:
                            page.CardGridControl.SelectedItems.Cast<CardRegionGeoWaSedNew>().ToList().ForEach(p =>
                            {
                                gpxModels.Add(new GpxModel
                                {
                                    SampleId = p.Sample_No,
                                    Lat = p.Latitude,
                                    Lon = p.Longitude
                                });
                            });
                            break;
                        default:
                             break;
                    }
                    WaitHelper.StartWaiting();
                    // Removes the previously added sample layers before the new one is created.
                    DeleteLayers();
                    var axMapControl = AppHost.Current.PluginProvider.Get<MapControlPage>().MapControl;
                    // WKID 4326 is WGS 84 geographic coordinates, so the card coordinates are
                    // treated as degrees of longitude and latitude.
                    ISpatialReference spt = CoorTransformUtility.GetSpatialReferenceByWkid(4326);
                    IFeatureLayer sampleLayer = null;
                    // The layer name depends only on the level, so repeated displays at one level
                    // reuse the same name.
                    string sampleLayerName = page.QualityInspectionLevelComboBox.SelectedIndex == 0 ? "field inspection2" : "field inspection3";
                    sampleLayer =DocumentUtility.CreateShpByList(gpxModels, sampleLayerName, spt);
                    // The map only changes when a layer was created. The layer is tracked in
                    // pointsLayers so the next display or DeleteLayers can remove it.
                    if (sampleLayer != null)
                    {
                        pointsLayers?.Clear();
                        pointsLayers = new List<IFeatureLayer>();
                        pointsLayers.Add(sampleLayer);
                        axMapControl.AddLayer(sampleLayer);
                        // Zooms to the new layer's extent and then redraws every phase so the
                        // layer appears at once.
                        axMapControl.ActiveView.Extent = (sampleLayer as IGeoDataset).Extent;
                        axMapControl.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewAll, null, null);
                    }


                    
                    WaitHelper.CloseWaiting();
                });
            }
        }
        //查询命令
        public DelegateCommand SearchCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    try
                    {
                        DateSelet();
                    }
                    catch (Exception e)
                    {
                        logger.Error(e);
                    }


                });
            }
        }
        //随机抽取按钮
        public DelegateCommand PercentageSelectionCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    try
                    {
                        // Randomly selects a share of the grid rows. The share is the whole-number
                        // percentage typed in the text box. Text that does not parse leaves the
                        // selection unchanged.
                        int percentage = 0;
                        if (int.TryParse(page.PercentageSelectionTextBox.Text, out percentage))
                        {
                            var rows = (IReadOnlyList<object>)page.CardGridControl.ItemsSource;
                            // Clears first, so repeated picks replace each other instead of piling
                            // up. Because of this, a percentage of 0 or less ends with nothing
                            // selected.
                            page.CardGridControl.SelectedItems.Clear();
                            if (percentage >= 100)
                            {
                                page.CardGridControl.SelectAll();
                            }
                            else
                            {           
                                if (percentage <= 0)
                                {
                                    return;
                                }
                                if (rows != null && rows.Count > 0)
                                {
                                    Random ran = new Random();
                                   // The count rounds up. For example, 37 visible rows at 5
                                   // percent gives 185 / 100.0 = 1.85, which becomes 2 rows, so
                                   // any positive percentage selects at least one row when rows
                                   // exist.
                                   int sum = (int)Math.Ceiling((page.CardGridControl.VisibleRowCount * percentage) / 100.0) ;
                                    // Draws sum random indices in the range 0 to rows.Count - 1.
                                    // Distinct can leave fewer than sum, so the loop below keeps
                                    // drawing until there are sum different indices.
                                    List<int> selectedIndex = Enumerable.Range(0, sum).Select(p => ran.Next(0,rows.Count)).Distinct().ToList();
                                    while (selectedIndex.Count<sum)
                                    {
                                        var y = ran.Next(0,rows.Count);
                                        if (!selectedIndex.Contains(y))
                                        {
                                            selectedIndex.Add(y);
                                        }
                                    }
                                    // Each chosen index is passed to the grid's SelectItem, which
                                    // adds that row to the current selection.
                                    selectedIndex.ForEach(p =>
                                    {
                                        page.CardGridControl.SelectItem(p);
                                    });

                                }
                            }

                        }
                    }
                    catch (Exception e)
                    {
                        logger.Error(e);
                    }

                });
            }
        }

        /// <summary>
        /// 表格勾选改变命令
        /// </summary>
        public DelegateCommand GridControlSelectionChangedCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    try
                    {
                        // Redraws a red marker for each selected row whenever the grid selection
                        // changes. Markers from the previous selection are removed first.
                        var axMap = GlobalUI.MapControlPage.MapControl;
                        var graphics = axMap.Map as IGraphicsContainer;
                        // DeleteAllElements empties the map's whole graphics container, including
                        // any elements placed there by other code.
                        graphics.DeleteAllElements();
                        // The selected items are the card entity objects shown in the grid. Any
                        // error is swallowed by the empty catch, and only the selected count below
                        // gets updated.
                        var dataRows = page.CardGridControl.SelectedItems.Cast<dynamic>().ToList();
                       
                        // Marker points are tagged as WGS 84 (WKID 4326), the same reference
                        // DisplayCommand uses for its layer.
                        ISpatialReference spt = CoorCalculate.GetRefByWkid(4326, true);
                        RgbColorClass red = new RgbColorClass() { Red = 255 };
                      
                        foreach (var item in dataRows)
                        {
                            // Coordinates are read from the entity properties. Longitude and
                            // Latitude are used for the new stream-sediment card, and Abscissa
                            // and Ordinate for all other cards.
                            double x = page.TableSelectionComboBox.SelectedIndex==4 ?Convert.ToDouble(item.Longitude) : Convert.ToDouble(item.Abscissa);
                            double y = page.TableSelectionComboBox.SelectedIndex == 4 ? Convert.ToDouble(item.Latitude) : Convert.ToDouble(item.Ordinate);
                            IPoint point = new PointClass();
                            point.PutCoords(x, y);
                            point.SpatialReference = spt;
                            MarkerElementClass markerElement = new MarkerElementClass();
                            (markerElement as IMarkerElement).Symbol.Color = red;

                            IElement pointElement = markerElement as IElement;
                            pointElement.Geometry = point as IGeometry;
                            // Each marker is added to the graphics container at index 0.
                            graphics.AddElement(pointElement, 0);
                        }

                        // Only the graphics phase is redrawn, within the current extent, so
                        // feature layers are not redrawn.
                        axMap.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null,
                            axMap.ActiveView.Extent);

                    }
                    catch
                    { }

                    // This runs outside the try, so the selected count updates even when drawing
                    // fails.
                    page.SelectedNumText.Text = page.CardGridControl.SelectedItems.Count.ToString();


                });
            }
        }
        //全选行命令
        public DelegateCommand SelectAllCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    try
                    {
                        // IsChecked is a nullable bool. Comparing it with == true treats the
                        // indeterminate state as unchecked.
                        if (page.SelectAllCheckBox.IsChecked == true)
                        {
                            page.CardGridControl.SelectAll();
                        }
                        else
                        {
                            page.CardGridControl.UnselectAll();
                            // After unselecting all rows, the grid's SelectedItem is set to the
                            // row object at list index 0.
                            page.CardGridControl.SelectedItem = page.CardGridControl.GetRowByListIndex(0);
                        }
                        page.SelectedNumText.Text = page.CardGridControl.SelectedItems.Count.ToString();
                    }
                    catch (Exception e)
                    {
                        logger.Error(e);
                    }

                });
            }
        }


        /// <summary>
        /// 表格导出命令
        /// </summary>
        public DelegateCommand exportCommand
        {
            get
            {
                // Exports the selected rows. They go into the sheet for their card type in a
                // per-level workbook, and one filled Word card per row is merged into a single
                // document. The exported ids are then recorded as checked and the grid is
                // refreshed.
                return new DelegateCommand(async () =>
                {
                    try
                    {
                        if (page.CardGridControl.SelectedItems.Count == 0)
                        {
                            return;
                        }
                        IProjectManagement projectManagement= AppHost.Current.PluginProvider.Get<IProjectManagement>();
                        // The folder of the last project returned by the project service is the
                        // export root. If there is no project or it has no folder, the command
                        // returns before the wait indicator starts.
                        var lastInfo = projectManagement.GetAll().LastOrDefault();
                        var prjFolder = lastInfo?.Folder;
                        if (string.IsNullOrEmpty(prjFolder))
                        {
                            return;
                        }
                        WaitHelper.StartWaiting();
                        string level = page.QualityInspectionLevelComboBox.SelectedIndex == 0 ? "QualityCheckL2" : "QualityCheckL3";
                        // Workbook path for the level, for example
                        // <project>\4Tasks\QualityCheckL2.xls. Every export at a level reuses this
                        // one file.
                        var excelFile = Path.Combine(prjFolder, $@"4Tasks\{level}.xls");
                        // Builds Enumerable.Cast<T> through reflection, with T taken from the
                        // runtime type of the first selected row, so the generic conversion gets a
                        // typed sequence without a switch on card type.
                        var enumerable = typeof(Enumerable).GetMethod(nameof(Enumerable.Cast), BindingFlags.Public | BindingFlags.Static)?
                            .MakeGenericMethod(page.CardGridControl.SelectedItems[0].GetType())?.Invoke(null, new[] { page.CardGridControl.SelectedItems });
                        // Calls the first public static ToDataTable method on DataTableExtension,
                        // made generic for the same row type, and turns the selected rows into a
                        // DataTable whose rows follow the grid selection order.
                        DataTable dataTable =typeof(DataTableExtension).GetMethods(BindingFlags.Public | BindingFlags.Static).FirstOrDefault(p=>p.Name=="ToDataTable")?
                            .MakeGenericMethod(page.CardGridControl.SelectedItems[0].GetType())?.Invoke(null, new[] { enumerable }) as DataTable;
                        // level is reused with a new value for the Word paths. level.Last() is its
                        // final character, '2' or '3', which goes into each card's file name.
                        level = page.QualityInspectionLevelComboBox.SelectedIndex == 0 ? "Inspection_L2" : "Inspection_L3";
                        // Date stamp in yyyyMMdd form with the invariant culture, so file names do
                        // not depend on the user's calendar settings.
                        string time = DateTime.Now.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
                        // This local shadows the field and reads the combo directly, so the switch
                        // below follows the combo as it is at export time.
                        var NowCardType = (CardType)page.TableSelectionComboBox.SelectedIndex;

                          Workbook workbook = new Workbook();

                        // An existing workbook is topped up to at least five sheets, so
                        // WriteDataTableToExcel can address sheet indices 0 to 4.
                        if (File.Exists(excelFile))
                        {
                            await workbook.LoadDocumentAsync(excelFile).ConfigureAwait(true);
                            while (workbook.Worksheets.Count < 5)
                            {
                                workbook.Worksheets.Add();
                            }
                            
                        }
                        else
                        {
                            // A new workbook gets five sheets in index order: 0 stream sediment, 1
                            // rock, 2 HMC, 3 soil, 4 new stream sediment. The workbook's initial
                            // sheet is then removed so these start at index 0.
                            workbook.Worksheets.Add("Card_RgSd");
                            workbook.Worksheets.Add("Card_RgRock");
                            workbook.Worksheets.Add("Card_RgHMC");
                            workbook.Worksheets.Add("Card_RgSoil");
                            workbook.Worksheets.Add("Card_RgSd_New");
                            workbook.Worksheets.RemoveAt(0);
                        }

                        // Paths of the single-card documents. They are merged and then deleted
                        // after the switch.
                        var wordFiles = new List<string>();
                        switch (NowCardType)
                        {
                            case  CardType.cardRegionGeoWaSed:
                                // The table name becomes the sheet name. Sheet index 0 matches the
                                // stream-sediment position in the five-sheet layout.
                                dataTable.TableName = "Card_RgSd";
                                WriteDataTableToExcel<CardRegionGeoWaSed>(0, dataTable, workbook);
                                var builder = AppHost.Current.PluginProvider.Get<IDocumentBuilder<CardRegionGeoWaSed>>();
                                {
                                    // Round-trips each exported row to the entity object in
                                    // querySource with the same Sample_id, so the Word template is
                                    // filled from the object the grid displayed.
                                    var list = dataTable.ToList<CardRegionGeoWaSed>()
                                        .Select(p => querySource.FirstOrDefault(q => q.Sample_id == p.Sample_id))
                                        .Cast<CardRegionGeoWaSed>().ToList();
                                    for (var i = 0; i < list.Count; i++)
                                    {
                                        // The file name numbers the cards from 1 in export order,
                                        // for example FieldCards2_<yyyyMMdd>(1).docx under
                                        // 8QualityCheck\Inspection_L2\Fd_Insp\Tasks.
                                        string f1 = Path.Combine(prjFolder,
                                            $@"8QualityCheck\{level}\Fd_Insp\Tasks\FieldCards{level.Last()}_{time}({i + 1}).docx");
                                        wordFiles.Add(f1);
                                        // Adding the id to the current level's set makes later
                                        // queries count this sample as checked before it appears
                                        // in the check table.
                                        outputSampleIds.Add(list[i].Sample_id);
                                        // The template is picked from the application's templates
                                        // folder. Chinese UI languages get the Chinese card file,
                                        // and other languages get the file under the en subfolder.
                                        // Each card is awaited in turn, so the files are written
                                        // one after another.
                                        await builder.SetTemplate(
                                            Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                                                @"templates\" + (localization.CurrentLanguageName.Contains("zh") ?"水系沉积物采样记录卡":"en\\Streamsediment card") + @".docx"))
                                            .FillData(list[i]).Build().WriteAsync(f1).ConfigureAwait(true);
                                    }
                                }
                                break;
                            case CardType.cardGeochesoilmeas:
                                // Soil goes to sheet index 3, matching its position in the
                                // five-sheet layout.
                                dataTable.TableName = "Card_RgSoil";
                                WriteDataTableToExcel<CardGeochesoilmeas>(3, dataTable, workbook);
                                var builder2 = AppHost.Current.PluginProvider.Get<IDocumentBuilder<CardGeochesoilmeas>>();
                                {
                                    // Soil entities are resolved from querySource by Sample_id, in
                                    // the same way as the stream-sediment case.
                                    var list = dataTable.ToList<CardGeochesoilmeas>()
                                        .Select(p => querySource.FirstOrDefault(q => q.Sample_id == p.Sample_id))
                                        .Cast<CardGeochesoilmeas>().ToList();
                                    for (var i = 0; i < list.Count; i++)
                                    {
                                        string f1 = Path.Combine(prjFolder,
                                            $@"8QualityCheck\{level}\Fd_Insp\Tasks\FieldCards{level.Last()}_{time}({i + 1}).docx");
                                        wordFiles.Add(f1);
                                        outputSampleIds.Add(list[i].Sample_id);
                                        await builder2.SetTemplate(
                                            Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                                                @"templates\" + (localization.CurrentLanguageName.Contains("zh") ? "土壤采样记录卡" : "en\\Soil Card") + @".docx"))
                                            .FillData(list[i]).Build().WriteAsync(f1).ConfigureAwait(true);
                                    }
                                }
                                break;
                            case CardType.cardGeocherockmeas:
                                // Rock goes to sheet index 1.
                                dataTable.TableName = "Card_RgRock";
                                WriteDataTableToExcel<CardGeocherockmeas>(1, dataTable, workbook);
                                 var builder3 = AppHost.Current.PluginProvider.Get<IDocumentBuilder<CardGeocherockmeas>>();
                                 {
                                    // Rock entities are resolved from querySource by Sample_id.
                                    var list = dataTable.ToList<CardGeocherockmeas>()
                                        .Select(p => querySource.FirstOrDefault(q => q.Sample_id == p.Sample_id))
                                        .Cast<CardGeocherockmeas>().ToList();
                                     for (var i = 0; i < list.Count; i++)
                                     {
                                         string f1 = Path.Combine(prjFolder,
                                             $@"8QualityCheck\{level}\Fd_Insp\Tasks\FieldCards{level.Last()}_{time}({i + 1}).docx");
                                         wordFiles.Add(f1);
                                         outputSampleIds.Add(list[i].Sample_id);
                                         await builder3.SetTemplate(
                                             Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                                                 @"templates\" + (localization.CurrentLanguageName.Contains("zh") ?"岩石采样记录卡":"en\\Rock card") + @".docx"))
                                             .FillData(list[i]).Build().WriteAsync(f1).ConfigureAwait(true);
                                     }
                                 }
                                break;
                            case CardType.cardGeocheHMCmeas:
                                // HMC goes to sheet index 2.
                                dataTable.TableName = "Card_RgHMC";
                                WriteDataTableToExcel<CardGeocheHMCmeas>(2, dataTable, workbook);
                                var builder4 = AppHost.Current.PluginProvider.Get<IDocumentBuilder<CardGeocheHMCmeas>>();
                                {
                                    // HMC entities are resolved from querySource by Sample_id.
                                    var list = dataTable.ToList<CardGeocheHMCmeas>()
                                        .Select(p => querySource.FirstOrDefault(q => q.Sample_id == p.Sample_id))
                                        .Cast<CardGeocheHMCmeas>().ToList();
                                    for (var i = 0; i < list.Count; i++)
                                    {
                                        string f1 = Path.Combine(prjFolder,
                                            $@"8QualityCheck\{level}\Fd_Insp\Tasks\FieldCards{level.Last()}_{time}({i + 1}).docx");
                                        wordFiles.Add(f1);
                                        outputSampleIds.Add(list[i].Sample_id);
                                        await builder4.SetTemplate(
                                            Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                                                @"templates\" + (localization.CurrentLanguageName.Contains("zh") ? "重砂采样记录卡" : "en\\HMC Card") + @".docx"))
                                            .FillData(list[i]).Build().WriteAsync(f1).ConfigureAwait(true);
                                    }
                                }
                                break;
                            case CardType.cardRegionGeoWaSed_New:
                                // The new stream-sediment card goes to sheet index 4.
                                dataTable.TableName = "Card_RgSd_New";
                                WriteDataTableToExcel<CardRegionGeoWaSedNew>(4, dataTable, workbook);
                                var builder5 = AppHost.Current.PluginProvider.Get<IDocumentBuilder<CardRegionGeoWaSedNew>>();
                                {
                                    // The new card is matched on Sample_No instead of Sample_id,
                                    // both when resolving entities and when recording exported
                                    // ids.
                                    var list = dataTable.ToList<CardRegionGeoWaSedNew>()
                                        .Select(p => querySource.FirstOrDefault(q => q.Sample_No == p.Sample_No))
                                        .Cast<CardRegionGeoWaSedNew>().ToList();
                                    for (var i = 0; i < list.Count; i++)
                                    {
                                        string f1 = Path.Combine(prjFolder,
                                            $@"8QualityCheck\{level}\Fd_Insp\Tasks\FieldCards{level.Last()}_{time}({i + 1}).docx");
                                        wordFiles.Add(f1);
                                        outputSampleIds.Add(list[i].Sample_No);
                                        await builder5.SetTemplate(
                                             Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                                                 @"templates\" + (localization.CurrentLanguageName.Contains("zh") ? "新水系沉积物采样记录卡" : "en\\Streamsediment_new card") + @".docx"))
                                            .FillData(list[i]).Build().WriteAsync(f1).ConfigureAwait(true);
                                    }
                                }
                                break;
                        }

                        // If saving raises an IOException, DocumentSaveUtility.SaveErrorHandler
                        // decides whether to try again, and the save is retried once only when it
                        // returns true.
                        try
                        {
                            await workbook.SaveDocumentAsync(excelFile).ConfigureAwait(true);
                        }
                        catch (IOException)
                        {
                            if(DocumentSaveUtility.SaveErrorHandler(excelFile))
                            await workbook.SaveDocumentAsync(excelFile).ConfigureAwait(true);
                        }
                        workbook.Dispose();
                        // Clears the grid selection, so the exported rows are no longer selected
                        // after the export.
                        page.CardGridControl.SelectedItem = null;
                        page.CardGridControl.SelectedItems.Clear();

                        // Merged document name, without a card number, for example
                        // FieldCards2_<yyyyMMdd>.docx, passed through GetSaveFileNameIfExits
                        // before the merge.
                        string f = Path.Combine(prjFolder, $@"8QualityCheck\{level}\Fd_Insp\Tasks\FieldCards{level.Last()}_{time}.docx");
                        f = DocumentSaveUtility.GetSaveFileNameIfExits(f);

                        // The single-card files are deleted and the merged file opened only when
                        // the merge reports success. Otherwise the single files stay on disk.
                        if (WordUtil.Merge(wordFiles, f))
                        {
                            //删除单个文件
                            wordFiles.ForEach(p => File.Delete(p));
                            FileUtility.LaunchFile(f);
                        }

                        // Requeries so the just-exported samples, now in outputSampleIds, show as
                        // checked and count toward the checked percentage.
                        DateSelet();

                        // The project info file is rebuilt after export, before the success
                        // message is shown and the workbook is opened.
                        await AppHost.Current.PluginProvider.Get<IProjectManagement>().BuildProjectInfoFileAsync(false);
                        WaitHelper.CloseWaiting();
                        MessageService.ShowMessage(AppHost.Current.PluginProvider.Get<ILocalization>().GetString("ExportSuccessInfoString"));
                        FileUtility.LaunchFile(excelFile);
                    }
                    catch (Exception e)
                    {
                        // Any failure is logged and the wait indicator is closed, so the UI is not
                        // left blocked.
                        logger.Error(e);
                    WaitHelper.CloseWaiting();
                    }
                });
            }
        }
        /// <summary>
        /// Writes header names into row 0 of the sheet, taken from a DataTable built from one
        /// default instance of T with the invariant culture. This overwrites the header that
        /// WriteDataTableToExcel first wrote from the exported table.
        /// </summary>
        void ReplaceExcelHeader<T>(Worksheet sheet) where T : EntityBase
        {
            var list=new List<T>(1);
            list.Add(Activator.CreateInstance<T>());
            using (var dataTable=list.ToDataTable(CultureInfo.InvariantCulture))
            {
                for (int i = 0; i < dataTable.Columns.Count; i++)
                {
                   sheet[0,i].Value=dataTable.Columns[i].ColumnName;
                }
            }
        }

        /// <summary>
        /// Writes the table into a sheet at index, named after the table. The header goes in row 0,
        /// the data from row 1, and an extra inspection-group column at the end. Errors are logged,
        /// not rethrown.
        /// </summary>
        void WriteDataTableToExcel<T>(int index, DataTable dataTable, Workbook workbook) where T:EntityBase
        {
            try
            {
                // A sheet whose last used column index is 0 is treated as empty and removed before
                // the new sheet is inserted. Otherwise the existing sheet moves one place to the
                // right.
                if (workbook.Worksheets[index].Columns.LastUsedIndex == 0)
                {
                    workbook.Worksheets.RemoveAt(index);
                }
                // A fresh sheet is always inserted, so each export replaces the earlier sheet
                // content for this card type instead of appending rows.
                var sheet = workbook.Worksheets.Insert(index);
                try
                {
                    sheet.Name = dataTable.TableName;

                }
                catch (InvalidOperationException)
                {
                    // If the sheet name already exists, the old sheet with that name is found and
                    // removed, and the new sheet is inserted at that sheet's position.
                    index = workbook.Worksheets.IndexOf(p => p.Name == dataTable.TableName);
                    workbook.Worksheets.RemoveAt(index);
                    sheet = workbook.Worksheets.Insert(index);
                    sheet.Name = dataTable.TableName;
                }
                // Column i of the table goes to column i of the sheet, and its name goes in row 0.
                dataTable.Columns.Cast<DataColumn>().ForEach((c, i) =>
                {
                        sheet[0, i].Value = c.ColumnName;
                    
                });
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    for (int j = 0; j < dataTable.Columns.Count; j++)
                    {
                            // Table row i goes to sheet row i + 1, below the header. Each value is
                            // written as text, and null becomes an empty string.
                            sheet[i + 1, j].Value = dataTable.Rows[i][j]?.ToString() ?? "";
                        
                    }
                }

                  // Header names from a default T replace the ones from the exported table. Where
                  // the two tables list the same columns, only the header text changes.
                  ReplaceExcelHeader<T>(sheet);
            //add "Inspection group" column
            sheet[0,dataTable.Columns.Count].Value = "Inpection group";
            // The group column sits just after the last data column, for example sheet column
            // index 20 for a 20-column table. Every row gets "0" for level 2 and "-1" for level 3.
            string inspectionGroupValue = page.QualityInspectionLevelComboBox.SelectedIndex == 0 ? "0" : "-1"; 
            for (int i = 0; i < dataTable.Rows.Count; i++)
            {
                sheet[i+1,dataTable.Columns.Count].Value =inspectionGroupValue;
            }
            }
            catch (Exception e)
            {
                logger.Error(e);
            }
        }
        //本页面密码验证命令
        public DelegateCommand ConfirmPasswordStringCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {

                });
            }
        }
        //关闭窗口
        public DelegateCommand cancelCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    page.Close();
                });
            }
        }

        /// <summary>
        /// Exported-id set for the current level. It reads the level combo on each access, so
        /// switching level switches sets.
        /// </summary>
        HashSet<string> outputSampleIds => outputSampleIdsDic[page.QualityInspectionLevelComboBox.SelectedIndex];
        /// <summary>
        /// Loads the cards in the date window for NowCardType, and marks a card as checked when its
        /// id is in the level's check table or among ids exported at that level in this session. It
        /// fills the grid after the status filter, then the total, checked count and checked
        /// percentage, and finally sets column order. Both dates must be set for the query to run.
        /// </summary>
        void DateSelet()
        {

            string searchText = page.SampleNoText.Text;
            // With either date empty, the grid and counters keep their previous contents, but the
            // column layout below is still applied.
            if (page.beginDate.SelectedDate != null)
            {
                if (page.endDate.SelectedDate != null)
                {
                    // Selection is cleared before the data is replaced, so no stale rows remain
                    // selected.
                    page.CardGridControl.SelectedItem = null;
                    page.CardGridControl.SelectedItems.Clear();
                    var beginDate = page.beginDate.SelectedDate;
                    // The upper bound is exclusive: the day after the end date at 00:00. For an
                    // end date of day D at any time, the bound is D + 1 at midnight.
                    var endDate = page.endDate.SelectedDate?.Date.AddDays(1);
                    // Ids already checked at this level are read from the whole check table, not
                    // only those in the window. An id counts as checked if it appears there at
                    // all.
                    List<string> checkedsampleIdList = page.QualityInspectionLevelComboBox.SelectedIndex == 0
                        ? check2Geochewildsamp.GetAll().Select(p => p.sample_id).ToList()
                        : check3Geochewildsamp.GetAll().Select(p => p.sample_id).ToList();
                    // This list is rebuilt on every run, so adding session exports never changes
                    // the check table or the stored sets.
                    checkedsampleIdList.AddRange(outputSampleIds);
                    try
                    {
                        switch (NowCardType)
                        {
                            case CardType.cardRegionGeoWaSed:
                                // The date window includes the begin date and the whole end
                                // day. The same rule applies to every card type below.
                                var query1 = cardRegionGeoWaSed.Get(
                                    p => DateTime.Compare(p.Samdete, (DateTime) beginDate) >= 0
                                         && DateTime.Compare(p.Samdete, (DateTime) endDate) < 0);
                                // Saved before any filtering, so export can resolve entities
                                // against every card in the window.
                                querySource = query1;
                                // The checked count always covers the whole window, whatever
                                // status filter is chosen.
                                var count = query1.Count(p => checkedsampleIdList.Contains(p.Sample_id));
                                page.QuantityCheckedTextBlock.Text = $"{count}";
                                var query11 = query1.ToObservableCollection();
                                // Index 0 keeps every row. Any value other than 0, 1 or 2 also
                                // keeps every row, because no case changes the collection.
                                switch (StatusSelectedIndex)
                                {
                                    case 0 :
                                        break;
                                    case 1:
                                       query11= query1.Where(p => !checkedsampleIdList.Contains(p.Sample_id)).ToObservableCollection();
                                        break;
                                    case 2:
                                        query11= query1.Where(p => checkedsampleIdList.Contains(p.Sample_id)).ToObservableCollection();
                                        break;
                                }
                                // Only the first row whose id contains the trimmed search text is
                                // moved to the top. Other rows keep their order and none are
                                // removed.
                                if (!string.IsNullOrEmpty(searchText))
                                {
                                    var three = query11.Where(p => p.Sample_id.Contains(searchText.Trim())).FirstOrDefault();
                                    if (three != null)
                                    {
                                        query11.Move(query11.IndexOf(three), 0);
                                    }
                                }

                                // The count shown as the total is the filtered row count, while
                                // the percentage below is based on the full window.
                                page.CardGridControl.ItemsSource = query11;
                                page.SumNumText.Text = query11.Count.ToString();
                                // Integer division truncates. For example, 3 checked of 40 gives
                                // 300 / 40 = 7, shown as "7%". An empty window divides by zero,
                                // which the catch below turns into "0%" after the grid is already
                                // filled.
                                page.ProportionCheckedTextBlock.Text =
                                    $"{count * 100 / query1.Count}%";//回掺率
                                break;
                            case CardType.cardGeochesoilmeas:
                                // Soil cards use the same window, counting, filter and search
                                // steps as the stream-sediment case.
                                var query2 = cardGeochesoilmeas.Get(
                                    p => DateTime.Compare(p.Samdete, (DateTime) beginDate) >= 0
                                         && DateTime.Compare(p.Samdete, (DateTime) endDate) < 0);
                                querySource = query2;
                                var count2 = query2.Count(p => checkedsampleIdList.Contains(p.Sample_id));
                                page.QuantityCheckedTextBlock.Text = $"{count2}";
                                var query22 = query2.ToObservableCollection();
                                switch (StatusSelectedIndex)
                                {
                                    case 0 :
                                        break;
                                    case 1:
                                        query22 = query2.Where(p => !checkedsampleIdList.Contains(p.Sample_id)).ToObservableCollection();
                                        break;
                                    case 2:
                                        query22= query2.Where(p => checkedsampleIdList.Contains(p.Sample_id)).ToObservableCollection();
                                        break;
                                }
                                if (!string.IsNullOrEmpty(searchText))
                                {
                                    var three = query22.Where(p => p.Sample_id.Contains(searchText.Trim())).FirstOrDefault();
                                    if (three != null)
                                    {
                                        query22.Move(query22.IndexOf(three), 0);
                                    }
                                }
                                page.CardGridControl.ItemsSource = query22;
                                page.SumNumText.Text = query22.Count.ToString();
                                page.ProportionCheckedTextBlock.Text =
                                    $"{count2 * 100 / query2.Count}%";//回掺率
                                break;
                            case CardType.cardGeocherockmeas:
                                // Rock cards follow the same steps, again matched on Sample_id and
                                // filtered on Samdete.
                                var query3 = cardGeocherockmeas.Get(
                                    p => DateTime.Compare(p.Samdete, (DateTime) beginDate) >= 0
                                         && DateTime.Compare(p.Samdete, (DateTime) endDate) < 0);
                                querySource = query3;
                                var count3 = query3.Count(p => checkedsampleIdList.Contains(p.Sample_id));
                                page.QuantityCheckedTextBlock.Text = $"{count3}";
                                var query33 = query3.ToObservableCollection();
                                switch (StatusSelectedIndex)
                                {
                                    case 0 :
                                        break;
                                    case 1:
                                        query33 = query3.Where(p => !checkedsampleIdList.Contains(p.Sample_id)).ToObservableCollection();
                                        break;
                                    case 2:
                                        query33 = query3.Where(p => checkedsampleIdList.Contains(p.Sample_id)).ToObservableCollection();
                                        break;
                                }
                                if (!string.IsNullOrEmpty(searchText))
                                {
                                    var three = query33.Where(p => p.Sample_id.Contains(searchText.Trim())).FirstOrDefault();
                                    if (three != null)
                                    {
                                        query33.Move(query33.IndexOf(three), 0);
                                    }
                                }
                                page.CardGridControl.ItemsSource = query33;
                                page.SumNumText.Text = query33.Count.ToString();
                                page.ProportionCheckedTextBlock.Text =
                                    $"{count3 * 100 / query3.Count}%";//回掺率
                                break;
                            case CardType.cardGeocheHMCmeas:
                                // HMC cards follow the same steps, matched on Sample_id and
                                // filtered on Samdete.
                                var query4 = cardGeocheHMCmeas.Get(
                                    p => DateTime.Compare(p.Samdete, (DateTime) beginDate) >= 0
                                         && DateTime.Compare(p.Samdete, (DateTime) endDate) < 0);
                                querySource = query4;
                                var count4 = query4.Count(p => checkedsampleIdList.Contains(p.Sample_id));
                                page.QuantityCheckedTextBlock.Text = $"{count4}";
                                var query44 = query4.ToObservableCollection();
                                switch (StatusSelectedIndex)
                                {
                                    case 0 :
                                        break;
                                    case 1:
                                        query44 = query4.Where(p => !checkedsampleIdList.Contains(p.Sample_id)).ToObservableCollection();
                                        break;
                                    case 2:
                                        query44 = query4.Where(p => checkedsampleIdList.Contains(p.Sample_id)).ToObservableCollection();
                                        break;
                                }
                                if (!string.IsNullOrEmpty(searchText))
                                {
                                    var three = query44.Where(p => p.Sample_id.Contains(searchText.Trim())).FirstOrDefault();
                                    if (three != null)
                                    {
                                        query44.Move(query44.IndexOf(three), 0);
                                    }
                                }
                                page.CardGridControl.ItemsSource = query44;
                                page.SumNumText.Text = query44.Count.ToString();
                                page.ProportionCheckedTextBlock.Text =
                                    $"{count4 * 100 / query4.Count}%";//回掺率
                                break;
                            case CardType.cardRegionGeoWaSed_New:
                                // The new stream-sediment card filters on its Date field and
                                // matches ids on Sample_No.
                                var query5 = cardRegionGeoWaSed_New.Get(p=>DateTime.Compare(p.Date, (DateTime)beginDate) >= 0
                                                                              && DateTime.Compare(p.Date, (DateTime)endDate) < 0);
                                querySource = query5;
                                var count5 = query5.Count(p => checkedsampleIdList.Contains(p.Sample_No));
                                page.QuantityCheckedTextBlock.Text = $"{count5}";
                                var query55 = query5.ToObservableCollection();
                                switch (StatusSelectedIndex)
                                {
                                    case 0:
                                        break;
                                    case 1:
                                        query55 = query5.Where(p => !checkedsampleIdList.Contains(p.Sample_No)).ToObservableCollection();
                                        break;
                                    case 2:
                                        query55 = query5.Where(p => checkedsampleIdList.Contains(p.Sample_No)).ToObservableCollection();
                                        break;
                                }
                                if (!string.IsNullOrEmpty(searchText))
                                {
                                    var three = query55.Where(p => p.Sample_No.Contains(searchText.Trim())).FirstOrDefault();
                                    if (three != null)
                                    {
                                        query55.Move(query55.IndexOf(three), 0);
                                    }
                                }
                                page.CardGridControl.ItemsSource = query55;
                                page.SumNumText.Text = query55.Count.ToString();
                                page.ProportionCheckedTextBlock.Text =
                                     $"{count5 * 100 / query5.Count}%";//回掺率
                                break;
                        }
                    }
                    catch (DivideByZeroException)
                    {
                        // Only the percentage is reset. The grid, total and checked count set
                        // before the division keep their new values.
                        page.ProportionCheckedTextBlock.Text = "0%";
                    }

                }
            }
            // Runs on every call, even without a query. It hides the first grid column and moves
            // one data column to the second visible place, by fixed column index for each card
            // type.
            if (page.CardGridControl.Columns.Count != 0)
            {
                page.CardGridControl.Columns[0].Visible = false;
                switch (NowCardType)
                {
                    case CardType.cardRegionGeoWaSed:
                    case CardType.cardGeochesoilmeas:
                    case CardType.cardGeocherockmeas:
                    case CardType.cardGeocheHMCmeas:
                        // The four older card types share one column layout, so the same column
                        // index (8) is moved for all of them.
                        page.CardGridControl.Columns[8].VisibleIndex = 1;
                        break;
                    case CardType.cardRegionGeoWaSed_New:
                        // The new stream-sediment card has its own layout, so column 11 is moved
                        // instead.
                        page.CardGridControl.Columns[11].VisibleIndex = 1;
                        break;
                }
            }
        }

        /// <summary>
        /// Removes the tracked sample layers from the map and resets the list. It is called before
        /// DisplayCommand adds a new layer.
        /// </summary>
        public void DeleteLayers()
        {
            AxMapControl axMapControl = AppHost.Current.PluginProvider.Get<MapControlPage>().MapControl;
            foreach (var layer in pointsLayers)
            {
                try
                {
                    // Each deletion is tried on its own, so a failure on one layer does not stop
                    // the rest from being removed.
                    axMapControl.Map.DeleteLayer(layer);
                }
                catch { }
            }
            // The list is cleared and then replaced, so pointsLayers is empty and never null after
            // this call.
            pointsLayers?.Clear();
            pointsLayers = new List<IFeatureLayer>();
        }

      
    }

}

/*
 * Loads a sample-card Excel workbook, turns each sample's coordinates into longitude/latitude, and
 * checks the samples against a point feature layer, which can be on the map already or added from
 * a shapefile. SelectSampleCardCommand fills the shared state that RewriteCommand needs: datas,
 * searchCoords, currentTableName and currentCoorDataTable. It must therefore run first.
 * searchCoords is index-aligned with datas. RewriteCommand queries the selected layer at each
 * sample point and writes a before/after report next to the card. It then writes the updated card
 * and the coordinate sheet back over the card workbook. Layers are tracked by name in
 * LayerItemsSource and WorkLayers. Selecting a name refreshes the layer's field list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using DevExpress.Mvvm;
using WelleNo.Arcgis.Core.DataServer;
using WelleNo.Document;
using WelleNo.Document.Abstractions;
using WelleNo.Plugin;
using WelleNo.GaltaTec.Lib.DbModels;
using WelleNo.GaltaTec.Lib.Models;
using WelleNo.GaltaTec.Lib.Utility;
using WelleNo.GaltaTec.Lib.Views;
using WelleNo.Plugin.Aspect;
using WelleNo.Plugin.Aspect.Attributes;
using DataServer = WelleNo.Arcgis.Core.DataServer;
namespace WelleNo.GaltaTec.Lib.ViewModels
{
    [RaisePropertyChanged]
    public class GeologyVerificationViewModel : ViewModelBase
    {
        //导入的点位excel模板
        public virtual string SampleCardPath { get; set; }

        //选中的点位excel字段
        public virtual string SelectedShpfileField { get; set; }

        //图斑样品卡字段
        public virtual string SelectedCardField { get; set; }

        //导入的图斑层
        public System.Collections.ObjectModel.ObservableCollection<string> LayerItemsSource { get; set; } = new System.Collections.ObjectModel.ObservableCollection<string>();

        /// <summary>
        /// 选中图层名称
        /// </summary>
        private string selectedLayerName;

        /// <summary>
        /// Raises the change first and then, only for a non-empty name, rebuilds ShpfileFieldSource
        /// from the matching entry in WorkLayers. Setting null or empty leaves the field list as it
        /// was. The name must already exist in WorkLayers, because SelectLayer looks it up there.
        /// </summary>
        public string SelectedLayerName
        {
            get { return selectedLayerName; }
            set
            {
                selectedLayerName = value;
                this.RaisePropertiesChanged(nameof(SelectedLayerName));
                if (!string.IsNullOrEmpty(value))
                {
                    SelectLayer();
                }
            }
        }

        //点位模板字段数据源
        public System.Collections.ObjectModel.ObservableCollection<string> ShpfileFieldSource { get; set; } = new System.Collections.ObjectModel.ObservableCollection<string>();

        //样品卡字段数据源
        public System.Collections.ObjectModel.ObservableCollection<string> CardFieldSource { get; set; } = new System.Collections.ObjectModel.ObservableCollection<string>();

        //加载的图层
        private List<IFeatureLayer> WorkLayers = new List<IFeatureLayer>();

        //是否选中符号表配准
        private bool lyrChecked;

        //已加载的图层名
        public ObservableCollection<string> LyrsSource { get; set; } = new ObservableCollection<string>();

        //符号表名
        private string selectedLyr;

        /// <summary>
        /// Clearing the check also clears SelectedLyr, which raises its own change. Setting it to
        /// true leaves the current symbol table selection alone.
        /// </summary>
        public bool LyrChecked
        {
            get { return lyrChecked; }
            set
            {
                lyrChecked = value;
                if (!value)
                {
                    SelectedLyr = null;
                }
            }
        }

        public string SelectedLyr
        {
            get { return selectedLyr; }
            set
            {
                selectedLyr = value;
                this.RaisePropertiesChanged(nameof(SelectedLyr));
            }
        }

        /// <summary>
        /// Writes the per-hit comparison report built in RewriteCommand.
        /// </summary>
        private readonly IDocumentBuilder<List<GeoInfoModel>> geoInfoModelDocBuilder;

        private readonly ILocalization Localization;

        private readonly IDocumentBuilder<DataTable> Document;

        /// <summary>
        /// Writes the updated card workbook: the rebuilt card sheet followed by the untouched
        /// coordinate sheet.
        /// </summary>
        private readonly IDocumentBuilder<List<DataTable>> dtdocument;

        private string symStr = "Unit_sym";
        /// <summary>
        /// Unit-name field looked for in the selected layer. SelectLayer and the RewriteCommand
        /// check compare it case-insensitively, while the per-feature FindField lookup uses it as
        /// written.
        /// </summary>
        private string nameStr = "Unit_name";
        /// <summary>
        /// Card column name that becomes the preselected card field after a workbook is loaded.
        /// </summary>
        private string excelGeoStr = "Site geology";

        /// <summary>
        /// datas[i] and searchCoords[i] describe the same sample. Both are rebuilt together on each
        /// card load.
        /// </summary>
        private List<CardRegionGeoWaSedNew> datas = new List<CardRegionGeoWaSedNew>();
        private List<double[]> searchCoords = new List<double[]>();
        /// <summary>
        /// Kept from the last load so the rewrite can restore the sheet name and re-emit the
        /// coordinate sheet unchanged.
        /// </summary>
        private string currentTableName;
        private DataTable currentCoorDataTable;

        public GeologyVerificationPage page { get; set; }
        /// <summary>
        /// Init runs here, so the layer lists reflect the map's point layers at construction time
        /// only; later layers arrive through SelectShpFileCommand.
        /// </summary>
        public GeologyVerificationViewModel(IDocumentBuilder<DataTable> document, IDocumentBuilder<List<GeoInfoModel>> geoInfoModelDocBuilder, IDocumentBuilder<List<DataTable>> dtdocument, ILocalization localization)
        {
            this.dtdocument = dtdocument;
            Document = document;
            this.geoInfoModelDocBuilder = geoInfoModelDocBuilder;
            Localization = localization;
            Init();
        }

        public DelegateCommand SelectSampleCardCommand
        {
            get
            {
                return new DelegateCommand(async () =>
                {
                    // Cleared before the dialog opens, so cancelling leaves the field list empty
                    // while datas from an earlier load stays in place.
                    CardFieldSource.Clear();

                    using (System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog())
                    {
                        dialog.Title = Localization.GetString("SelectFiletStr");
                        dialog.Filter = "(*.xls;*.xlsx)|*.xls;*.xlsx";
                        dialog.Multiselect = false;  //设置此对话框是否允许选择多文件（允许True 不允许False）
                        if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            SampleCardPath = dialog.FileName;
                            //清除字段值
                            CardFieldSource.Clear();
                            // Reads every sheet through the plugin-provided builder. The first
                            // sheet is taken as the sample data and the last as the
                            // coordinate-system sheet; with a single sheet both are the same
                            // table.
                            IReadOnlyList<DataTable> tableFromExcel = await AppHost.Current.PluginProvider.Get<IDocumentBuilder<DataTable>>().SetTemplate(SampleCardPath).Build().ReadAsync().ConfigureAwait(continueOnCapturedContext: true);
                            if (tableFromExcel != null)
                            {
                                // Converts the first sheet's rows into CardRegionGeoWaSedNew
                                // items, replacing any earlier samples.
                                currentTableName = tableFromExcel[0].TableName;
                                datas = tableFromExcel[0].ToList<CardRegionGeoWaSedNew>();
                                searchCoords.Clear();
                                foreach (var item in tableFromExcel[0].Columns)
                                {
                                    CardFieldSource.Add(item.ToString());
                                    // Set once per column, so any sheet with columns ends with
                                    // excelGeoStr selected, whether or not a column of that name
                                    // exists.
                                    SelectedCardField = excelGeoStr;
                                }

                                var tableOfCoor = tableFromExcel.LastOrDefault();
                                currentCoorDataTable = tableOfCoor;
                                //获得本图的坐标系
                                var currentCoorType = tableOfCoor.Rows[0][4].ToString();
                                var projectedCoordinateSystem = tableOfCoor.Rows[0][1].ToString();
                                //依据所选择的坐标系，来修正数据格式
                                var zone = Convert.ToInt32(string.IsNullOrWhiteSpace(tableOfCoor.Rows[0][3].ToString()) ? 0 : tableOfCoor.Rows[0][3]);//分带
                                // True only when the mode cell reads exactly "3"; any other value,
                                // including blank, gives false.
                                var type = tableOfCoor.Rows[0][2].ToString() == "3" ? true : false;//分带方式，1：6度带；3：3度带
                                for (int i = 0; i < datas.Count; i++)
                                {
                                    CardRegionGeoWaSedNew data = datas[i];

                                    double x = data.Longitude, y = data.Latitude;
                                    // Projection conversion happens only when the coordinate type
                                    // contains one of the two projected markers. Otherwise
                                    // Longitude and Latitude are used unchanged.
                                    if (currentCoorType.Contains("公里网") || currentCoorType.Contains("Meters"))
                                    {
                                        CoorCalculate.ConvertProjetToGeo(ref x, ref y, projectedCoordinateSystem, zone, type);
                                    }
                                    // Exactly one pair is added per sample, which keeps
                                    // searchCoords aligned with datas for RewriteCommand.
                                    searchCoords.Add(new[] { x, y });
                                }
                            }
                        }
                    }
                });
            }
        }

        public DelegateCommand SelectShpFileCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    using (System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog())
                    {
                        dialog.Title = Localization.GetString("SelectFiletStr");
                        dialog.Filter = "(*.shp)|*.shp"; //设置要选择的文件的类型
                        dialog.Multiselect = false;
                        if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            var mapControl = AppHost.Current.FindControl<MapControlPage>().MapControl;

                            // The layer name is the file name up to its first dot, so "geo.v2.shp"
                            // gives "geo".
                            var lyrName = dialog.SafeFileName.Split('.')[0];
                            var name = lyrName;
                            int i = 1;
                            // Picks the first free suffix. If "geo" and "geo_1" are already
                            // listed, the loop ends with "geo_2".
                            while (LayerItemsSource.Contains(name))
                            {
                                name = lyrName + "_" + i;
                                i++;
                            }
                            var item = MapDataServer.FromPath(dialog.FileName).Layer;
                            item.Name = name;
                            mapControl.AddLayer(item);

                            LayerItemsSource.Add(name);
                            WorkLayers.Add(item as IFeatureLayer);

                            // Must come after the WorkLayers.Add, because this setter runs
                            // SelectLayer, which finds the layer by name in WorkLayers.
                            SelectedLayerName = name;

                        }
                    }
                });
            }
        }

        public DelegateCommand SelectLyrCommand
        {
            get { return new DelegateCommand(SelcLyrFile); }
        }

        //查看样品卡
        public DelegateCommand ViewExcelCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // The card path is empty until a workbook has been chosen, so there is nothing
                    // to open yet.
                    if (string.IsNullOrEmpty(SampleCardPath))
                    {
                        MessageService.ShowError(Localization.GetString("PleaseSelectFileStr"));
                        return;
                    }
                    FileUtility.LaunchFile(SampleCardPath);
                });
            }
        }

        public AsyncCommand RewriteCommand
        {
            get
            {
                return new AsyncCommand(async () =>
                {
                    // Requires both a loaded card with at least one sample and a selected layer.
                    if (datas.Count == 0 || string.IsNullOrEmpty(selectedLayerName))
                    {
                        MessageService.ShowError(Localization.GetString("PleaseSelectFileStr"));
                        return;
                    }

                    //判断是否匹配
                    var layer = WorkLayers.Find(p => p.Name == SelectedLayerName.ToString());

                    // Scans the layer's fields for the unit-name field, ignoring case.
                    bool isRegist = false;
                    var fields = layer.FeatureClass.Fields;
                    for (int i = 0; i < fields.FieldCount; i++)
                    {
                        if (fields.get_Field(i).Name.Equals(nameStr, StringComparison.InvariantCultureIgnoreCase))
                        {
                            isRegist = true;
                            break;
                        }
                    }

                    if (!isRegist)
                    {
                        // Without a unit-name field the user may still continue; the card's
                        // unit names are then kept as they are.
                        MessageBoxResult dr = MessageService.ShowQueryMessage(Localization.GetString("AskIfContinueVerification"));
                        if (dr != MessageBoxResult.Yes)
                            return;
                    }

                    // The report is written beside the card workbook, in the same folder, as
                    // rewriteFile.xlsx.
                    string fileName = System.IO.Path.GetDirectoryName(this.SampleCardPath) + "\\rewriteFile.xlsx";

                    List<GeoInfoModel> geoInfoList = new List<GeoInfoModel>();
                    // Report IDs run across all samples, not per sample.
                    int id = 1;
                    IFeatureClass featureClass = layer.FeatureClass;
                    IFeature feature = null;
                    IFeatureCursor pFeatureCursor = null;
                    ISpatialFilter filter = null;
                    int k = 0;
                    foreach (CardRegionGeoWaSedNew data in datas)
                    {
                        #region  点要素查找

                        // k advances once per sample, so the third sample reads searchCoords[2],
                        // matching its position in datas.
                        double x = searchCoords[k][0], y = searchCoords[k++][1];

                        IPoint geo = new PointClass();
                        geo.PutCoords(x, y);

                        // Finds features whose geometry intersects the sample point.
                        filter = new SpatialFilterClass();
                        filter.Geometry = geo;
                        filter.SpatialRel = esriSpatialRelEnum.esriSpatialRelIntersects;
                        //单独指定表或图层查询时,该语句可省略
                        filter.GeometryField = featureClass.ShapeFieldName;

                        pFeatureCursor = featureClass.Search(filter, false);
                        feature = pFeatureCursor.NextFeature();
                        // When nothing intersects, the error is shown, no report row is added and
                        // the sample's unit name stays as it was. The loop then continues with the
                        // next sample.
                        if (feature == null)
                        {
                            MessageService.ShowError(Thread.CurrentThread.Name == "en" ? $"The coordinates of the data are not within the scope of the geological map!" : "数据的坐标不在地质图范围内!");
                        }

                        // Every intersecting feature adds a row and overwrites the unit name, so
                        // the last hit wins. For example, a card value "A" with hits "B" then "C"
                        // gives rows A→B and B→C, and the final value is "C".
                        while (feature != null)
                        {
                            int fieldIndex = feature.Fields.FindField(nameStr);
                            // FindField returns -1 when the feature lacks the field, and the
                            // card's current unit name is then kept as the new value.
                            string newValue = fieldIndex < 0 ? data.Unit_Name : feature.get_Value(fieldIndex).ToString();
                            geoInfoList.Add(new GeoInfoModel()
                            {
                                ID = id++,
                                SampleNo = data.Sample_No,
                                Pre_Site_Geology = data.Unit_Name,
                                Post_Site_Geology = newValue,

                            });
                            data.Unit_Name = newValue;

                            feature = pFeatureCursor.NextFeature();
                        }
                        #endregion
                    }

                    // Releases the COM references still held after the loop: the last feature and
                    // cursor, the last filter, and the feature class.
                    if (feature != null)
                    {
                        Marshal.ReleaseComObject(feature);
                    }
                    if (pFeatureCursor != null)
                    {
                        Marshal.ReleaseComObject(pFeatureCursor);
                    }
                    if (filter != null)
                    {
                        Marshal.ReleaseComObject(filter);
                    }
                    if (featureClass != null)
                    {
                        Marshal.ReleaseComObject(featureClass);
                    }
                    // Both writes below share these options, which round numbers to 8 decimal
                    // places.
                    var docOptions = DocumentOptions.CreateByGlobal()
                            .AddMathRound(8);

                    bool result1 = await geoInfoModelDocBuilder.FillData(geoInfoList)
                        .SetOptions(docOptions)
                        .SetTemplate(".xlsx")
                        .Build()
                        .WriteAsync(fileName)
                        .ConfigureAwait(true);

                    // Rebuilds the card sheet from the updated samples under its original sheet
                    // name. Columns.Remove throws if any of these four columns is absent from the
                    // generated table.
                    DataTable dt = datas.ToDataTable();
                    dt.TableName = currentTableName;
                    dt.Columns.Remove("Litho_Sym");
                    dt.Columns.Remove("Min_Sym");
                    dt.Columns.Remove("Unit_Sym");
                    dt.Columns.Remove("Alte_Sym");

                    // Overwrites the loaded workbook with just these two sheets: the card data
                    // first, then the original coordinate sheet.
                    bool resultw2 = await dtdocument.FillData(new List<DataTable>()
                        {
                            dt,
                            currentCoorDataTable,
                        })
                        .SetOptions(docOptions)
                        .SetTemplate(".xlsx")
                        .Build()
                        .WriteAsync(SampleCardPath)
                        .ConfigureAwait(true);

                    // Opens the report and then the rewritten card.
                    FileUtility.LaunchFile(fileName);
                    FileUtility.LaunchFile(this.SampleCardPath);
                });
            }
        }

        /// <summary>
        /// 初始化数据源
        /// </summary>
        private void Init()
        {
            // Only layers whose feature class has point geometry are listed. A layer with no
            // feature class fails the test through the null-conditional and is skipped.
            var lyrs = GlobalUI.GetAllLayers();

            foreach (var item in lyrs)
            {
                if (item != null)
                {
                    var layer = item;
                    if (layer != null)
                    {
                        if (layer.FeatureClass?.ShapeType is esriGeometryType.esriGeometryPoint)
                        {
                            LayerItemsSource.Add(item.Name);
                            WorkLayers.Add(layer);
                        }
                    }
                }
            }

            // The base map layer, when present, is offered as a symbol table choice.
            if (BaseMapHelper.baseMapLayer != null)
            {
                LyrsSource.Add(BaseMapHelper.baseMapLayer.Name);
            }
        }

        /// <summary>
        /// 根据图层获取图层属性字段
        /// </summary>
        private void SelectLayer()
        {

            ///清除字段值
            ShpfileFieldSource.Clear();
            // Finds the layer by name and lists the alias of each field.
            var level = WorkLayers.Find(p => p.Name == SelectedLayerName.ToString());
            IFields fields = level.FeatureClass.Fields;
            for (int i = 0; i < fields.FieldCount; i++)
            {
                IField field = fields.get_Field(i);
                // Matching uses the field's Name, but the alias is what gets selected. If no field
                // matches, the previous SelectedShpfileField stays.
                if (field.Name.Equals(nameStr, StringComparison.InvariantCultureIgnoreCase))
                {
                    SelectedShpfileField = field.AliasName;
                }
                ShpfileFieldSource.Add(field.AliasName);
            }
        }

        private void SelcLyrFile()
        {
            using (System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog())
            {
                dialog.Title = Localization.GetString("SelectFiletStr");
                dialog.Filter = "(*.lyr)|*.lyr"; //设置要选择的文件的类型
                dialog.Multiselect = false;
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    var mapControl = AppHost.Current.FindControl<MapControlPage>()
                        .MapControl;
                    // Inserting at LayerCount appends the layer at the end of the map, so index
                    // LayerCount - 1 reads that same layer back to get its name.
                    mapControl.AddLayerFromFile(dialog.FileName, mapControl.Map.LayerCount);
                    var layer = mapControl.get_Layer(mapControl.Map.LayerCount - 1);

                    LyrsSource.Add(layer.Name);
                    // Sets the backing field directly, so no change notification is raised for
                    // SelectedLyr here.
                    selectedLyr = layer.Name;
                }
            }
        }

        public class OutData
        {
            public string FieldOne { get; set; }

            public string FieldTwo { get; set; }
        }

    }
}

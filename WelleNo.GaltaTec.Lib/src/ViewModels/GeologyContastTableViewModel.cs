/*
 * Builds a two-column spreadsheet of the distinct value pairs found in two fields of a layer. Init
 * lists the map's point feature layers in LayerItemsSource and WorkLayers, and shapefiles opened
 * through SelectShpFileCommand are added to the map and to both lists. Setting SelectedLayerName
 * runs SelectLayer, which fills both field lists with alias names and preselects the Unit_sym and
 * Unit_name fields when present. OkCommand then reads every feature of the chosen layer, keeps
 * each trimmed pair once, writes the table to an .xls file in TargetPath through a document
 * builder and opens it. SelectLyrCommand adds a layer file to the map and records its name in
 * LyrsSource.
 */
using DevExpress.Mvvm;
using ESRI.ArcGIS.Geodatabase;
using WelleNo.Arcgis.Core.DataServer;
using WelleNo.Document.Abstractions;
using WelleNo.Plugin;
using WelleNo.Plugin.Aspect.Attributes;
using WelleNo.GaltaTec.Lib.Api;
using WelleNo.GaltaTec.Lib.Utility;
using WelleNo.GaltaTec.Lib.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace WelleNo.GaltaTec.Lib.ViewModels
{
    [RaisePropertyChanged]
    public class GeologyContastTableViewModel : ViewModelBase
    {
        public GeologyContrastTablePage page { get; set; }
        public virtual string SelectedFieldOne { get; set; }
        public virtual string SelectedFieldTwo { get; set; }

        /// <summary>
        /// Names of layers added by SelectLyrCommand, plus the base map layer found by Init.
        /// </summary>
        public ObservableCollection<string> LyrsSource { get; set; } = new ObservableCollection<string>();

        bool lyrChecked;

        public bool LyrChecked
        {
            get { return lyrChecked; }
            set
            {
                lyrChecked = value;
                // Unchecking clears the chosen layer-file name.
                if (!value) SelectedLyr = null;
            }
        }
        string selectedLyr;

        public string SelectedLyr
        {
            get { return selectedLyr; }
            set
            {
                selectedLyr = value;
                RaisePropertiesChanged("SelectedLyr");
            }
        }

        public virtual string TargetPath { get; set; }
        public DelegateCommand ClearOutputPathTextCommand => new DelegateCommand(() => TargetPath = "");

        string selectedLayerName;

        public string SelectedLayerName
        {
            get { return selectedLayerName; }
            set
            {
                selectedLayerName = value;
                RaisePropertiesChanged("SelectedLayerName");
                // Field lists are rebuilt only for a non-empty name; SelectLayer expects that name
                // in WorkLayers.
                if (!string.IsNullOrEmpty(value))
                {
                    SelectLayer();
                }
            }
        }
        /// <summary>
        /// 本地化
        /// </summary>
        private ILocalization Localization { get; }
        /// <summary>
        /// 文档生产者
        /// </summary>
        private IDocumentBuilder<DataTable> Document { get; }
        public ObservableCollection<string> LayerItemsSource { get; set; } = new ObservableCollection<string>();
        public ObservableCollection<string> FieldOneSource { get; set; } = new ObservableCollection<string>();
        public ObservableCollection<string> FieldTwoSource { get; set; } = new ObservableCollection<string>();




        /// <summary>
        /// Layers matched by name in SelectLayer and OkCommand; every add also puts the name in
        /// LayerItemsSource, so both lists stay in the same order.
        /// </summary>
        List<ESRI.ArcGIS.Carto.IFeatureLayer> WorkLayers = new List<ESRI.ArcGIS.Carto.IFeatureLayer>();
        /// <summary>
        /// Field names, compared case-insensitively, that SelectLayer preselects as the first and
        /// second field.
        /// </summary>
        string symStr = "Unit_sym";
        string nameStr = "Unit_name";
        public GeologyContastTableViewModel(IDocumentBuilder<DataTable> document, ILocalization localization)
        {
            //加载文档
            this.Document = document;
            Localization = localization;
            // Defaults the output folder to the last project's folder; when no project exists
            // the folder is left unset.
            var folder = AppHost.Current.PluginProvider.Get<IProjectManagement>().GetAll().LastOrDefault()?.Folder;
            TargetPath = folder;
            Init();
        }
        /// <summary>
        /// 添加文件
        /// </summary>
        public DelegateCommand SelectSaveFolderCommand => new DelegateCommand(() =>
        {
            var folder = FolderPickerUtil.PickFolder();
            // An empty or null result leaves TargetPath unchanged.
            if (!string.IsNullOrEmpty(folder))
            {
                TargetPath = folder;
            }
        });
        /// <summary>
        /// 添加Shp文件
        /// </summary>
        public DelegateCommand SelectShpFileCommand => new DelegateCommand(() =>
        {
            using (OpenFileDialog folderBrowser = new OpenFileDialog())
            {
                folderBrowser.Title = Localization.GetString("SelectFiletStr");
                folderBrowser.Filter = "(*.shp)|*.shp";
                folderBrowser.Multiselect = false;
                if (folderBrowser.ShowDialog() == DialogResult.OK)
                {
                    var application = IHostExtension.FindControl<MapControlPage>(AppHost.Current).MapControl;


                    // The layer name is the file name up to its first dot: "geo.units.shp" gives
                    // "geo".
                    string strFeature = folderBrowser.SafeFileName.Split('.')[0];
                    var layerName = strFeature;

                    //重复命名
                    int i = 1;
                    // Names already listed get a counter: if "geo" and "geo_1" exist, the loop
                    // tries "geo_1", then settles on "geo_2".
                    while (LayerItemsSource.Contains(layerName))
                    {
                        layerName = strFeature + "_" + i;
                        i++;
                    }

                    var layer = MapDataServer.FromPath(folderBrowser.FileName).Layer;
                    layer.Name = layerName;
                    application.AddLayer(layer);
                    LayerItemsSource.Add(layerName);
                    // Shapefiles are added whatever their shape type, while Init keeps point
                    // layers only.
                    WorkLayers.Add(layer as ESRI.ArcGIS.Carto.IFeatureLayer);
                    // Selecting the new name runs SelectLayer for it.
                    SelectedLayerName = layerName;


                }
            }
        });
        /// <summary>
        /// 选择lyr
        /// </summary>
        public DelegateCommand SelectLyrCommand => new DelegateCommand(() =>
        {
            using (OpenFileDialog folderBrowser = new OpenFileDialog())
            {
                folderBrowser.Title = Localization.GetString("SelectFiletStr");
                folderBrowser.Filter = "(*.lyr)|*.lyr";
                folderBrowser.Multiselect = false;
                if (folderBrowser.ShowDialog() == DialogResult.OK)
                {
                    var application = IHostExtension.FindControl<MapControlPage>(AppHost.Current).MapControl;
                    // The file is added at index LayerCount, and the layer at LayerCount - 1 is
                    // then read back as the one just loaded.
                    application.AddLayerFromFile(folderBrowser.FileName, application.Map.LayerCount);
                    var layer = application.get_Layer(application.Map.LayerCount - 1);
                    LyrsSource.Add(layer.Name);
                    SelectedLyr = layer.Name;
                }
            }
        });
        public DelegateCommand OkCommand => new DelegateCommand(async () =>
        {
            // A layer and both fields are required before any reading starts.
            if (string.IsNullOrEmpty(SelectedLayerName) || string.IsNullOrEmpty(SelectedFieldOne) || string.IsNullOrEmpty(SelectedFieldTwo))
            {
                MessageService.ShowError(Localization.GetString("PleaseSelectFileStr"));
                return;
            }
            // Layer "Rocks" gives the file name "RocksGeo-contrast_Tab.xls" inside TargetPath.
            var outPath = Path.Combine(TargetPath, SelectedLayerName + "Geo-contrast_Tab.xls");
            var layer = WorkLayers.Find(p => p.Name == SelectedLayerName.ToString());
            if (layer != null)
            {
                List<OutData> outData = new List<OutData>();
                // The combo boxes list alias names, so the fields are looked up by alias name
                // here.
                var indexOne = layer.FeatureClass.Fields.FindFieldByAliasName(SelectedFieldOne);
                var indexTwo = layer.FeatureClass.Fields.FindFieldByAliasName(SelectedFieldTwo);
                // A null filter reads every feature of the layer, not only selected ones.
                var curcor = layer.Search(null, false);
                if (curcor == null)
                {
                    return;
                }

                var curFeature = curcor.NextFeature();

                while (curFeature != null)
                {
                    OutData curData = new OutData();
                    // Values are trimmed so pairs differing only in surrounding spaces count as
                    // one.
                    curData.FieldOne = curFeature.Value[indexOne].ToString().Trim();
                    curData.FieldTwo = curFeature.Value[indexTwo].ToString().Trim();
                    // Each new pair is checked against all pairs kept so far, so only the first
                    // occurrence of a pair is kept, in read order, and the scan grows with the
                    // number of distinct pairs.
                    if (!outData.Where(p => p.FieldOne.Trim() == curData.FieldOne && p.FieldTwo.Trim() == curData.FieldTwo).Any())
                    {
                        outData.Add(curData);
                    }
                    //取下一个要素
                    curFeature = curcor.NextFeature();

                }
                Marshal.ReleaseComObject(curcor);
                // Column headers are the chosen alias names.
                var dataTable = Uility.CreateDataTable(new string[] { SelectedFieldOne, SelectedFieldTwo });
                outData.ForEach((p) => dataTable.Rows.Add(p.FieldOne, p.FieldTwo));


                // A builder from the plugin provider uses outPath as both template and output;
                // ConfigureAwait(true) resumes on the UI context, so the message and file launch
                // run there.
                await AppHost.Current.PluginProvider
                .Get<IDocumentBuilder<DataTable>>()
                .SetTemplate(outPath)
                .FillData(dataTable)
                .Build()
                .WriteAsync(outPath)
                .ConfigureAwait(true);

                MessageService.ShowMessage(Localization.GetString("SaveSuccessString"));
                FileUtility.LaunchFile(outPath);
            }
        });

        private void Init()
        {
            // Only non-null feature layers whose feature class holds points are offered; the base
            // map layer, when set, is listed among the layer files.
            foreach (var item in GlobalUI.GetAllLayers())
                if (item != null)
                    if (item is ESRI.ArcGIS.Carto.IFeatureLayer temp)
                        if (temp?.FeatureClass?.ShapeType == ESRI.ArcGIS.Geometry.esriGeometryType.esriGeometryPoint)
                        {
                            LayerItemsSource.Add(item.Name);
                            WorkLayers.Add(temp);
                        }
            if (BaseMapHelper.baseMapLayer != null)
                LyrsSource.Add(BaseMapHelper.baseMapLayer.Name);

        }
        private void SelectLayer()
        {
            FieldOneSource.Clear();
            FieldTwoSource.Clear();
            var featureClass = WorkLayers.Find((p) => p.Name == SelectedLayerName.ToString()).FeatureClass;
            var fields = featureClass.Fields;
            for (int i = 0; i < fields.FieldCount; i++)
            {
                var item = fields.get_Field(i);
                //默认条件
                if (item.Name.Equals(symStr, StringComparison.InvariantCultureIgnoreCase))
                {
                    SelectedFieldOne = item.AliasName;
                }
                if (item.Name.Equals(nameStr, StringComparison.InvariantCultureIgnoreCase))
                {
                    SelectedFieldTwo = item.AliasName;
                }
                // Every field, geometry included, is listed by alias in both lists.
                FieldOneSource.Add(item.AliasName);
                FieldTwoSource.Add(item.AliasName);
            }
        }
        /// <summary>
        /// One distinct pair of trimmed field values, written as one output row.
        /// </summary>
        public class OutData
        {
            public string FieldOne { get; set; }
            public string FieldTwo { get; set; }
        }
    }
}

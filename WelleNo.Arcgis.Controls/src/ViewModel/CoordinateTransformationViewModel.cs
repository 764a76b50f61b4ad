/*
 * Backs a coordinate-transformation page: it lists the coordinate systems found as files under a
 * CoordinateSystems folder, offers the map's layers or a picked file as input, and binds the
 * transform settings. On finish it builds a four-parameter, seven-parameter or empty parameter
 * string and passes the input, the source and target .prj paths and the output path to
 * CoordinateTransformHelper. A shapefile, tif or personal geodatabase path is opened as a file;
 * anything else is a map layer name, resolved through layerIDs at the same index as in InputPaths.
 * When the run succeeds the window closes and the outputs can be added to the map through
 * AddLayerToMap. Static helpers build projected coordinate systems from four or seven parameters,
 * run the Project geoprocessing tool and describe output feature class names.
 */
using DevExpress.Mvvm;
using DevExpress.Spreadsheet;
using Microsoft.SqlServer.Server;
using WelleNo.Arcgis.Controls.Model;
using WelleNo.Arcgis.Controls.View;
using WelleNo.Plugin;
using WelleNo.Utility.Common;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Media.Media3D;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.DataManagementTools;
using ESRI.ArcGIS.DataSourcesFile;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.DataSourcesRaster;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geoprocessor;
using ESRI.ArcGIS.esriSystem;
using IPoint = ESRI.ArcGIS.Geometry.IPoint;
using System.Windows.Forms;
using System.IO;
using ESRI.ArcGIS.ADF;
using MessageBox = System.Windows.MessageBox;
using Path = System.IO.Path;
using ESRI.ArcGIS.Controls;
using WelleNo.Controls;
using ISpatialReference = ESRI.ArcGIS.Geometry.ISpatialReference;
using IWorkspace = ESRI.ArcGIS.Geodatabase.IWorkspace;
using IPointCollection = ESRI.ArcGIS.Geometry.IPointCollection;
using System.Windows.Interop;

namespace WelleNo.Arcgis.Controls.ViewModel
{
    /// <summary>
    /// The commands are built in the constructor and capture the page window and the map control,
    /// so every action they take works on that one map.
    /// </summary>
    internal class CoordinateTransformationViewModel : ViewModelBase
    {
        /// <summary>
        /// Holds the result of the most recent file-pick dialog and is replaced on each pick.
        /// </summary>
        public OriginPath originPath = new OriginPath();
        /// <summary>
        /// Holds the result of the save dialog for inputs that are not .mdb; only its FullPath is
        /// copied into SavePath.
        /// </summary>
        public OriginPath AllSavePath = new OriginPath();
        /// <summary>
        /// For .mdb input this is a folder that receives one shapefile per feature class; for other
        /// inputs it is a full output file path. FinishCommand does nothing but show a message
        /// while it is null or empty.
        /// </summary>
        private string savePath;
        /// <summary>
        /// The first entries are map layer names in layer order, and the full paths of picked files
        /// are appended after them.
        /// </summary>
        private List<string> inputPaths = new();
        /// <summary>
        /// Entry i holds the map layer index for InputPaths[i]. Only GetFilterLayer fills it, so it
        /// covers just the entries that came from the map.
        /// </summary>
        private readonly List<int> layerIDs = new();
        /// <summary>
        /// The selected input. A backslash in the value marks it as a file path; without one it is
        /// treated as a map layer name.
        /// </summary>
        private string? inputPath;
        private bool isFourParameterSelected;

        /// <summary>
        /// Order matters here: the temp file is cleared, the coordinate system list and the
        /// defaults are set, the layer lists are filled, and then the three commands are built.
        /// </summary>
        public CoordinateTransformationViewModel(CoordinateTransformationPage window, AxMapControl mapControl)
        {
            // Any leftover file with this name in the user's temp folder is deleted each time the
            // page is opened.
            var messagePath = Path.GetTempPath() + "MelreRia_GPMessage.txt";
            if (File.Exists(messagePath))
            {
                File.Delete(messagePath);
            }
            // Keeps the name without extension of every file in the CoordinateSystems folder, so
            // "X.prj" is listed as "X". FinishCommand rebuilds the path by appending ".prj", so
            // only .prj files there give usable choices. Directory.GetFiles throws if the folder
            // does not exist.
            Coosyses = new List<string>(Directory.GetFiles(Path.Combine(PathHelper.GetCurrentRootPath(), "CoordinateSystems")).Select(p => Path.GetFileNameWithoutExtension(p)));
            // The first listed system is the default target; this is null when the folder is
            // empty.
            TargetCoosys = Coosyses.FirstOrDefault();

            // Four-parameter mode is the default unless NoParameterMode is set.
            IsFourParameterSelected = true;
            // layerIDs is filled through the ref argument in step with the returned names, so
            // index i of both lists refers to the same map layer.
            InputPaths = GetFilterLayer(mapControl, ref layerIDs);
            // The first map layer is preselected; this is null when the map has no layers.
            InputPath = InputPaths.FirstOrDefault();
            SelectDataSourceFileCommand = new DelegateCommand(() =>
            {
                // When the dialog is cancelled, the returned OriginPath keeps all its fields null,
                // and nothing is added to the list.
                originPath = ShowFilePickDialog();
                if (originPath.FullPath == null) return;
                // The picked full path contains a backslash, so FinishCommand handles it as a file
                // and never looks it up in layerIDs.
                InputPaths.Add(originPath.FullPath);
                InputPath = InputPaths.LastOrDefault();
            });
            // Picks where output goes; the kind of dialog depends on the selected input.
            SelectFolderCommand = new DelegateCommand(() =>
            {
                // Nothing can be chosen until an input is selected.
                if (string.IsNullOrEmpty(InputPath)) return;
                // A personal geodatabase can yield several outputs, so a folder is chosen and each
                // output file is named later from its feature class.
                if (InputPath.EndsWith("mdb"))
                {
                    FolderBrowserDialog mesDia = new();
                    if (mesDia.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        SavePath = mesDia.SelectedPath;
                    }
                    // The folder dialog is disposed whether or not the user confirmed.
                    mesDia.Dispose();
                }
                else
                {
                    // Other inputs get a single output file from the save dialog. If it is
                    // cancelled, FullPath is null, so SavePath becomes null and FinishCommand will
                    // ask again.
                    AllSavePath = ShowFolderPickDialog();
                    SavePath = AllSavePath.FullPath;
                }
            });

            // Runs the whole transformation: it checks the save path, builds the parameters, picks
            // a branch by input kind, and then offers to load the results onto the map.
            FinishCommand = new DelegateCommand(() =>
            {
                // The message asks the user to choose a save path.
                if (string.IsNullOrEmpty(SavePath))
                {
                    MessageService.ShowMessage("请选择保存路径");
                    return;
                }
                // Stays null in no-parameter mode; only the two parameter modes fill it.
                string transferParameter = null;
                PrjTransType transferType = PrjTransType.None;

                // The root path is joined directly with "CoordinateSystems\\", so it must end with
                // a separator. For example, root "D:\\App\\" and target "Foo" give
                // "D:\\App\\CoordinateSystems\\Foo.prj". The source path below is built the same
                // way from OriginCoosys.
                object newPrjPath = PathHelper.GetCurrentRootPath() + "CoordinateSystems\\" + TargetCoosys + ".prj";
                object oldPrjPath = PathHelper.GetCurrentRootPath() + "CoordinateSystems\\" + OriginCoosys + ".prj";

                CoordinateTransformHelper coordinateTransform = new CoordinateTransformHelper();
                // Only the .mdb branch fills this list, one entry per converted feature class, and
                // the list is later used to load each output.
                var outPaths = new List<string>();
                // NoParameterMode takes priority over IsFourParameterSelected, so the radio choice
                // is ignored when it is set.
                if (NoParameterMode)
                {
                    transferType = PrjTransType.None;
                }
                else if (IsFourParameterSelected)
                {
                    transferType = PrjTransType.FourPara;
                    // The bound strings are joined as typed, with no parsing here. For example,
                    // "500", "20", "0.5" and "1.0001" give "500,20,0.5,1.0001"; an unset field
                    // leaves an empty slot between commas.
                    transferParameter = EastwardTranslation + "," + NorthTranslation + "," + RotationAngle + "," + Scale;
                }
                else
                {
                    transferType = PrjTransType.SevenPara;
                    // The seven values are joined in the order X, Y, Z, A, B, Y1, K.
                    transferParameter = X + "," + Y + "," + Z + "," + A + "," + B + "," + Y1 + "," + K;
                }

                try
                {
                    object obj;
                    // A backslash marks a file path; map layer names fall through to the branches
                    // further below.
                    if (this.InputPath.Contains("\\"))
                    {
                        obj = InputPath;
                        // The test has no dot, so any path ending in the letters "shp" is taken as
                        // a shapefile.
                        if (InputPath.EndsWith("shp"))
                        {
                            WaitHelper.StartWaiting();
                            // The whole path string is passed as the input, and SavePath is the
                            // single output file.
                            coordinateTransform.ExcuteVectorProject(obj, oldPrjPath, newPrjPath, SavePath, transferType,
                                transferParameter);
                            WaitHelper.CloseWaiting();
                        }
                        else if (InputPath.EndsWith("tif"))
                        {
                            WaitHelper.StartWaiting();
                            // A raster file path follows the same pattern, with the raster
                            // projection call.
                            coordinateTransform.ExcuteRasterProject(obj, oldPrjPath, newPrjPath, SavePath, transferType,
                                transferParameter);
                            WaitHelper.CloseWaiting();
                        }
                        else if (InputPath.EndsWith("mdb"))
                        {
                            // A personal geodatabase is opened as a workspace, and each feature
                            // class in it is projected to its own shapefile in the SavePath
                            // folder.
                            WaitHelper.StartWaiting();
                            //注意 jpg、tif和shp、mdb的打开方式不一样
                            string pathRoot = InputPath.Substring(0, InputPath.LastIndexOf("\\"));
                            string fullFileName = InputPath.Substring(InputPath.LastIndexOf("\\") + 1);
                            string shortFileName = fullFileName.Substring(0, fullFileName.LastIndexOf("."));
                            //FeatureWorkspaceManager自带释放功能，iworkspace用完后会自动释放，mdb数据源仍然被占用，所以需要手动释放
                            IWorkspaceFactory workspaceFactory = new AccessWorkspaceFactoryClass();
                            // FileGDB 用 FileGDBWorkspaceFactory
                            // SDE 用 SdeWorkspaceFactory
                            // PDGB 用 AccessWorkspaceFactory
                            // SHP 用 ShapefileWorkspaceFactory
                            if (InputPath == "") return;
                            //获取工作空间下的所有数据集
                            IWorkspace pIWorkspace = workspaceFactory.OpenFromFile(InputPath, 0);
                            // Lists datasets of every type at the top level of the geodatabase.
                            IEnumDataset pIEnumDataset = pIWorkspace.get_Datasets(esriDatasetType.esriDTAny);
                            pIEnumDataset.Reset();
                            // Only this first dataset decides the branch. If it is a feature
                            // dataset, only that dataset's members are processed; otherwise every
                            // top-level dataset is opened as a feature class.
                            IDataset pIDataset = pIEnumDataset.Next();
                            if (pIDataset is IFeatureDataset)
                            {
                                IFeatureWorkspace pIFWS = (IFeatureWorkspace)pIWorkspace;
                                //注意 jpg、tif和shp、mdb的打开方式不一样
                                //比如在mdb中打开shp
                                IFeatureLayer pLayer = null;
                                // Opens the first feature dataset by name and enumerates the
                                // datasets it contains.
                                IEnumDataset pIEnumDataset1 = pIFWS
                                    .OpenFeatureDataset(pIDataset.Name)
                                    .Subsets;
                                pIEnumDataset1.Reset();
                                IDataset pIDataset1;
                                while ((pIDataset1 = pIEnumDataset1.Next()) != null)
                                {
                                    // Only feature classes are converted; any other member only
                                    // triggers the message below, and the loop goes on.
                                    if (pIDataset1 is IFeatureClass)
                                    {
                                        pLayer = new FeatureLayerClass();
                                        // The feature class is opened by name through the
                                        // workspace, and its alias becomes the layer name that is
                                        // used in the output file name.
                                        pLayer.FeatureClass = pIFWS.OpenFeatureClass(pIDataset1.Name);
                                        pLayer.Name = pLayer.FeatureClass.AliasName;
                                        //将图层进行转换
                                        var outPath = SavePath + "\\" + pLayer.Name + "-" + TargetCoosys + ".shp";
                                        // For example, SavePath "D:\\out", alias "Roads" and
                                        // target "Foo" give "D:\\out\\Roads-Foo.shp". Two classes
                                        // with the same alias would map to the same output path.
                                        outPaths.Add(outPath);
                                        // Unlike the file branches, this passes a layer object,
                                        // and each call gets its own output path instead of
                                        // SavePath.
                                        coordinateTransform.ExcuteVectorProject(pLayer, oldPrjPath, newPrjPath, outPath,
                                            transferType, transferParameter);
                                    }
                                    else
                                    {
                                        // Shows one message box for each member that is not a
                                        // feature class.
                                        MessageBox.Show("NO FeatureLayer");
                                    }
                                }
                            }
                            else
                            {
                                // Every top-level dataset is opened as a feature class, so a
                                // dataset of another type makes OpenFeatureClass throw, and the
                                // catch below reports it.
                                while (pIDataset != null)
                                {
                                    IFeatureWorkspace pIFWS = (IFeatureWorkspace)pIWorkspace;
                                    IFeatureLayer pLayer = new FeatureLayerClass();
                                    pLayer.FeatureClass =
                                        pIFWS.OpenFeatureClass(pIDataset.Name); //注意 jpg、tif和shp、mdb的打开方式不一样
                                    pLayer.Name = pLayer.FeatureClass.AliasName;
                                    // Output is named the same way as in the feature dataset
                                    // branch: folder, alias, a dash, the target name and ".shp".
                                    var outPath = SavePath + "\\" + pLayer.Name + "-" + TargetCoosys + ".shp";
                                    outPaths.Add(outPath);
                                    //将图层进行转换
                                    coordinateTransform.ExcuteVectorProject(pLayer, oldPrjPath, newPrjPath, outPath,
                                        transferType, transferParameter);
                                    // Moves on to the next top-level dataset; the loop ends when
                                    // Next returns null.
                                    pIDataset = pIEnumDataset.Next();
                                }
                            }

                            // Releases the workspace factory; the comment above says the .mdb
                            // source stays locked otherwise.
                            Marshal.ReleaseComObject(workspaceFactory);
                            WaitHelper.CloseWaiting();
                        }
                    }
                    else if (InputPath.EndsWith("tif"))
                    {
                        // Without a backslash the value is a map layer name. Its position in
                        // InputPaths selects the layer index, and IndexOf returns the first match,
                        // so two layers with the same name both resolve to the first. The "as"
                        // cast yields null if the layer is not a raster layer.
                        var layer = mapControl.get_Layer(layerIDs[InputPaths.IndexOf(InputPath)]) as IRasterLayer;
                        WaitHelper.StartWaiting();
                        coordinateTransform.ExcuteRasterProject(layer as object, oldPrjPath, newPrjPath, SavePath,
                            transferType, transferParameter);
                        WaitHelper.CloseWaiting();
                    }
                    else
                    {
                        // Any other layer name is treated as a feature layer and written to
                        // SavePath.
                        var layer = mapControl.get_Layer(layerIDs[InputPaths.IndexOf(InputPath)]) as IFeatureLayer;
                        WaitHelper.StartWaiting();
                        coordinateTransform.ExcuteVectorProject(layer as object, oldPrjPath, newPrjPath, SavePath,
                            transferType, transferParameter);
                        WaitHelper.CloseWaiting();
                    }

                    // The page closes before the question about loading the output is shown.
                    window.Close();
                    //判断是否将输出结果加载到地图上
                    var result = MessageService.ShowQueryMessage("坐标转换完成，是否加载图层到当前地图？");
                    if (result == MessageBoxResult.Yes)
                    {
                        // A .mdb run produced several shapefiles named in outPaths; any other run
                        // wrote only to SavePath.
                        if (InputPath.EndsWith("mdb"))
                        {
                            foreach (var item in outPaths)
                            {
                                AddLayerToMap(mapControl, item);
                            }
                        }
                        else
                        {
                            // AddLayerToMap picks a loader from the extension of SavePath, so a
                            // path with any other extension adds nothing.
                            AddLayerToMap(mapControl, SavePath);
                        }
                    }
                }
                catch (Exception e)
                {
                    // Closes the waiting indicator that was opened before the failure, then shows
                    // the error text followed by a prompt to check the coordinate systems and
                    // parameters.
                    WaitHelper.CloseWaiting();
                    MessageService.ShowError(e.Message + "请检查您的坐标系选择与参数填写是否正确！");
                }
            });
        }

        /// <summary>
        /// Takes every layer in the map without filtering, adding its name and its index
        /// 0..LayerCount-1. Because it appends to layerIds, the list must be empty on entry for the
        /// indices to line up with the returned names.
        /// </summary>
        private List<string> GetFilterLayer(AxMapControl mapControl, ref List<int> layerIds)
        {
            var layerNames = new List<string>();
            for (var i = 0; i < mapControl.LayerCount; i++)
            {
                var layer = mapControl.Map.get_Layer(i);
                layerNames.Add(layer.Name);
                layerIds.Add(i);
            }

            return layerNames;
        }


        /// <summary>
        /// 获取要进行转换图层的空间参考
        /// </summary>
        /// <param name="Inputdata"></param>
        /// <returns></returns>
        public ISpatialReference GetInputCooys(object Inputdata)
        {
            // Stays null for a string path that is neither .shp nor .tif, and when opening a
            // shapefile fails.
            ISpatialReference inputCooys = null;

            if (Inputdata is string)
            {
                string InputPath = Inputdata as string;
                // For example, "D:\\data\\roads.shp" gives root "D:\\data", "roads.shp" and
                // "roads". A path without a backslash or without a dot makes Substring throw
                // outside the try block.
                string pathRoot = InputPath.Substring(0, InputPath.LastIndexOf("\\"));
                string fullFileName = InputPath.Substring(InputPath.LastIndexOf("\\") + 1);
                string shortFileName = fullFileName.Substring(0, fullFileName.LastIndexOf("."));
                IWorkspaceFactory workspaceFactory;
                // This check includes the dot, unlike the checks in the constructor.
                if (InputPath.EndsWith(".shp"))
                {
                    workspaceFactory = new ShapefileWorkspaceFactoryClass();
                    // FileGDB 用 FileGDBWorkspaceFactory
                    // SDE 用 SdeWorkspaceFactory
                    // PDGB 用 AccessWorkspaceFactory
                    // SHP 用 ShapefileWorkspaceFactory
                    IPropertySet connInfo = new PropertySetClass();
                    // A shapefile workspace is its folder; the feature class inside it is the file
                    // name without extension.
                    connInfo.SetProperty("DATABASE", pathRoot);
                    try
                    {
                        IWorkspace workspace = workspaceFactory.Open(connInfo, 0);
                        // 获取该工作空间的IFeatureWorkspace接口
                        IFeatureWorkspace iFeatureWorkspace = (IFeatureWorkspace)workspace;
                        // 打开想要读取的Feature Class
                        IFeatureClass pFClass =
                            iFeatureWorkspace.OpenFeatureClass(shortFileName); //注意 jpg、tif和shp、mdb的打开方式不一样

                        FeatureLayerClass pLayer = new FeatureLayerClass();
                        pLayer.FeatureClass = pFClass;
                        pLayer.Name = pFClass.AliasName;
                        // The spatial reference is read through IGeoDataset on the layer that
                        // wraps the feature class.
                        inputCooys = (pLayer as IGeoDataset).SpatialReference;
                        Marshal.ReleaseComObject(workspaceFactory);
                    }
                    catch (Exception e)
                    {
                        // The error is shown and the method returns null.
                        MessageBox.Show(e.Message + "\r\n" + e.Source + "\r\n" + e.StackTrace);
                    }
                }
                else if (InputPath.EndsWith(".tif"))
                {
                    // 栅格数据用 RasterWorkspace
                    //一个数据集里存放多个栅格
                    workspaceFactory = new RasterWorkspaceFactoryClass();
                    //注意 jpg、tif和shp、mdb的打开方式不一样
                    //这里为tif打开方式，通过OpenRasterDataset打开
                    IRasterDataset pRaserDataset =
                        ((IRasterWorkspace)workspaceFactory.OpenFromFile(pathRoot, 0))
                        .OpenRasterDataset(fullFileName);
                    //将打开的pRaserDataset转化为图层
                    RasterLayerClass pRLayer = new RasterLayerClass();
                    // The raster workspace is the folder, and the dataset is opened by its full
                    // file name, extension included.
                    pRLayer.CreateFromDataset(pRaserDataset);
                    inputCooys = (pRLayer as IGeoDataset).SpatialReference;
                    Marshal.ReleaseComObject(workspaceFactory);
                }
            }
            else
            {
                // Any non-string input is read as an IGeoDataset; an object that is not one makes
                // the "as" cast give null and the property access throw.
                inputCooys = (Inputdata as IGeoDataset).SpatialReference;
            }

            return inputCooys;
        }

        /// <summary>
        /// 添加文件到地图
        /// </summary>
        /// <param name="mapControl"></param>
        /// <param name="lFullPath"></param>
        private void AddLayerToMap(AxMapControl mapControl, string lFullPath)
        {
            // Splits the path as in GetInputCooys; a path without a backslash or a dot throws
            // here.
            string pathRoot = lFullPath.Substring(0, lFullPath.LastIndexOf("\\"));
            string fullFileName = lFullPath.Substring(lFullPath.LastIndexOf("\\") + 1);
            string shortFileName = fullFileName.Substring(0, fullFileName.LastIndexOf("."));

            // The loader is chosen by the file extension, with no dot in the checks.
            if (fullFileName.EndsWith("shp"))
            {
                // FileGDB 用 FileGDBWorkspaceFactory
                // SDE 用 SdeWorkspaceFactory
                // PDGB 用 AccessWorkspaceFactory
                // SHP 用 ShapefileWorkspaceFactory
                IWorkspaceFactory workspaceFactory = new ShapefileWorkspaceFactoryClass();
                IPropertySet connInfo = new PropertySetClass();
                // The shapefile workspace is opened on the folder, and the class is opened by file
                // name without extension.
                connInfo.SetProperty("DATABASE", pathRoot);
                try
                {
                    IWorkspace workspace = workspaceFactory.Open(connInfo, 0);
                    // 获取该工作空间的IFeatureWorkspace接口
                    IFeatureWorkspace iFeatureWorkspace = (IFeatureWorkspace)workspace;
                    // 打开想要读取的Feature Class
                    IFeatureClass pFClass =
                        iFeatureWorkspace.OpenFeatureClass(shortFileName); //注意 jpg、tif和shp、mdb的打开方式不一样
                    IFeatureLayer pLayer = new FeatureLayerClass();
                    pLayer.FeatureClass = pFClass;
                    pLayer.Name = pFClass.AliasName;
                    mapControl.AddLayer(pLayer);
                    // The view is refreshed after each layer is added.
                    mapControl.ActiveView.Refresh();
                    Marshal.ReleaseComObject(workspaceFactory);
                }
                catch (Exception e)
                {
                    // The error is shown and no layer is added.
                    MessageBox.Show(e.Message + "\r\n" + e.Source + "\r\n" + e.StackTrace);
                }
            }
            else if (fullFileName.EndsWith("tif") || fullFileName.EndsWith("jpg") || fullFileName.EndsWith("bmp") ||
                     fullFileName.EndsWith("tiff") || fullFileName.EndsWith("grd"))
            {
                //注意 jpg、tif和shp、mdb的打开方式不一样
                //这里为tif打开方式，通过OpenRasterDataset打开
                // 栅格数据用 RasterWorkspace
                //一个数据集里存放多个栅格
                IWorkspaceFactory workspaceFactory = new RasterWorkspaceFactoryClass();
                // Opens the folder as a raster workspace and the file by its full name.
                IRasterDataset pRaserDataset =
                    ((IRasterWorkspace)workspaceFactory.OpenFromFile(pathRoot, 0))
                    .OpenRasterDataset(fullFileName);
                //将打开的pRaserDataset转化为图层
                IRasterLayer pRLayer = new RasterLayerClass();
                pRLayer.CreateFromDataset(pRaserDataset);
                mapControl.AddLayer(pRLayer);
                mapControl.ActiveView.Refresh();
                // Releases the raster workspace factory after the layer is added.
                Marshal.ReleaseComObject(workspaceFactory);
            }
            else if (fullFileName.EndsWith("mdb"))
            {
                if (lFullPath == "") return;
                // The personal geodatabase branch follows the same first-dataset rule as
                // FinishCommand, but adds the layers to the map directly instead of projecting
                // them.
                IWorkspaceFactory workspaceFactory = new AccessWorkspaceFactoryClass();
                // FileGDB 用 FileGDBWorkspaceFactory
                // SDE 用 SdeWorkspaceFactory
                // PDGB 用 AccessWorkspaceFactory
                // SHP 用 ShapefileWorkspaceFactory
                IWorkspace pWks = workspaceFactory.OpenFromFile(lFullPath, 0);
                //获取工作空间下的所有数据集
                IEnumDataset pIEnumDataset = pWks.get_Datasets(esriDatasetType.esriDTAny);
                // Resets the enumerator so that Next starts from the first dataset.
                pIEnumDataset.Reset();
                IDataset pIDataset = pIEnumDataset.Next();
                // If the first dataset is a feature dataset, only its members are added; otherwise
                // every top-level dataset is added as a feature class.
                if (pIDataset is IFeatureDataset)
                {
                    IFeatureWorkspace pIFWS = (IFeatureWorkspace)pWks;
                    //注意 jpg、tif和shp、mdb的打开方式不一样
                    //比如在mdb中打开shp
                    IFeatureLayer pLayer;
                    IEnumDataset pIEnumDataset1 = pIFWS.OpenFeatureDataset(pIDataset.Name)
                        .Subsets;
                    pIEnumDataset1.Reset();
                    IDataset pIDataset1;
                    // Each member feature class becomes a layer, with a refresh after each one.
                    while ((pIDataset1 = pIEnumDataset1.Next()) != null)
                    {
                        if (pIDataset1 is IFeatureClass)
                        {
                            pLayer = new FeatureLayerClass();
                            pLayer.FeatureClass = pIFWS.OpenFeatureClass(pIDataset1.Name);
                            pLayer.Name = pLayer.FeatureClass.AliasName;
                            mapControl.AddLayer(pLayer);
                            mapControl.ActiveView.Refresh();
                        }
                        else
                        {
                            // One message box per member that is not a feature class; the loop
                            // goes on.
                            MessageBox.Show("NO FeatureLayer");
                        }
                    }
                }
                else
                {
                    while (pIDataset != null)
                    {
                        IFeatureWorkspace pIFWS = (IFeatureWorkspace)pWks;
                        IFeatureLayer pLayer = new FeatureLayerClass();
                        //注意 jpg、tif和shp、mdb的打开方式不一样
                        pLayer.FeatureClass = pIFWS
                            .OpenFeatureClass(pIDataset.Name); //注意 jpg、tif和shp、mdb的打开方式不一样
                        pLayer.Name = pLayer.FeatureClass.AliasName;
                        mapControl.AddLayer(pLayer);
                        mapControl.ActiveView.Refresh();

                        // Moves on to the next top-level dataset until Next returns null.
                        pIDataset = pIEnumDataset.Next();
                    }
                }

                // Releases the factory once all layers have been added.
                Marshal.ReleaseComObject(workspaceFactory);
            }
        }

        //打开文件
        private OriginPath ShowFilePickDialog()
        {
            // Single-file picker; its result is what SelectDataSourceFileCommand appends to
            // InputPaths.
            OpenFileDialog fileDialog = new OpenFileDialog();
            fileDialog.Title = "选择文件";
            // The filter lists .shp, .tif, .mdb and .gdb together under one entry.
            fileDialog.Filter = "选择数据源|*.shp;*.tif;*.mdb;*.gdb"; //设置要选择的文件的类型
            fileDialog.Multiselect = false; //是否可以选择多个文件
            // On cancel, all four fields of the result stay null, and callers test FullPath for
            // that.
            OriginPath result = new OriginPath();
            if (fileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                result.FullPath = fileDialog.FileName;
                result.DirPath = System.IO.Path.GetDirectoryName(fileDialog.FileName);
                result.FileName = System.IO.Path.GetFileName(fileDialog.FileName);
                // For example, "D:\\a\\b.shp" gives DirPath "D:\\a", FileName "b.shp" and name
                // without extension "b".
                result.FileNameWithoutExtension = System.IO.Path.GetFileNameWithoutExtension(result.FullPath);
            }

            return result;
        }

        /// <summary>
        /// 根据文件类型打开不同的文件数据对象
        /// </summary>
        /// <param name="pOriginPath">完整的文件名称</param>
        /// <returns></returns>
        public object ReadDataSource(OriginPath pOriginPath)
        {
            // Returns a feature layer for .shp, a dataset enumerator for .mdb or .gdb, and null
            // for any other extension. A null FileName makes the first EndsWith call throw.
            object pDataset = null;
            string fullPath = pOriginPath.FullPath;
            string dirPath = pOriginPath.DirPath;
            string fileName = pOriginPath.FileName;
            string fileNameWithoutExtension = pOriginPath.FileNameWithoutExtension;
            if (fileName.EndsWith(".shp"))
            {
                //定义工作空间为shp格式
                var workspaceFactory = new ShapefileWorkspaceFactoryClass();
                IPropertySet connInfo = new PropertySetClass();
                // The folder is the shapefile workspace, and the class is opened by the name
                // without extension.
                connInfo.SetProperty("DATABASE", dirPath);
                IWorkspace workspace = workspaceFactory.Open(connInfo, 0);
                // 获取该工作空间的IFeatureWorkspace接口
                IFeatureWorkspace iFeatureWorkspace = (IFeatureWorkspace)workspace;
                // 打开想要读取的Feature Class
                IFeatureClass pFClass = iFeatureWorkspace.OpenFeatureClass(fileNameWithoutExtension);

                FeatureLayerClass pLayer = new FeatureLayerClass();
                pLayer.FeatureClass = pFClass;
                pLayer.Name = pFClass.AliasName;
                // The result is a layer object, not the feature class, so callers must handle both
                // kinds.
                pDataset = pLayer;
            }
            else if (fileName.EndsWith(".mdb"))
            {
                //定义工作空间为mdb格式
                var workspaceFactory = new AccessWorkspaceFactoryClass();
                // FileGDB 用 FileGDBWorkspaceFactory
                // SDE 用 SdeWorkspaceFactory
                // PDGB 用 AccessWorkspaceFactory
                // SHP 用 ShapefileWorkspaceFactory
                IWorkspace pWks = workspaceFactory.OpenFromFile(fullPath, 0);
                //获取工作空间下的所有数据集
                IEnumDataset pEnumDataset = pWks.get_Datasets(esriDatasetType.esriDTAny);
                // For a personal geodatabase the caller gets the enumerator of every top-level
                // dataset; nothing has been opened as a layer yet.
                pDataset = pEnumDataset;
            }
            else if (fileName.EndsWith(".gdb"))
            {
                //定义工作空间为gdb格式
                var workspaceFactory = new FileGDBWorkspaceFactoryClass();
                // FileGDB 用 FileGDBWorkspaceFactory
                // SDE 用 SdeWorkspaceFactory
                // PDGB 用 AccessWorkspaceFactory
                // SHP 用 ShapefileWorkspaceFactory
                IWorkspace pWks = workspaceFactory.OpenFromFile(fullPath, 0);
                //获取工作空间下的所有数据集
                IEnumDataset pEnumDataset = pWks.get_Datasets(esriDatasetType.esriDTAny);
                // A file geodatabase is opened by its full path, the same way as .mdb, but through
                // the FileGDB factory.
                pDataset = pEnumDataset;
            }


            return pDataset;
        }


        /// <summary>
        /// Copies a feature class into a new shapefile workspace. The workspace is created under
        /// DirPath with the name FileNameWithoutExtension, and the output class takes the input's
        /// alias.
        /// </summary>
        public void SaveToShp(OriginPath CompleteSavePath, IFeatureClass pInFeatureClass)
        {
            string shortPath = CompleteSavePath.FileNameWithoutExtension;
            string dirPath = CompleteSavePath.DirPath;
            //定义工作空间为shp格式
            var workspaceFactory = new ShapefileWorkspaceFactoryClass();

            IWorkspace workspace =
                (IWorkspace)((IName)workspaceFactory.Create(dirPath, shortPath, null, 0)).Open();

            IDataset inDataset = pInFeatureClass as IDataset;
            IFeatureClassName inClassName = inDataset.FullName as IFeatureClassName;
            IWorkspace inWorkspace = inDataset.Workspace;

            IFeatureClassName outClassName = new FeatureClassNameClass();
            // The output name points into the new workspace and is named after the input class
            // alias.
            IWorkspaceName workspaceName = (IWorkspaceName)((IDataset)workspace).FullName;
            ((IDatasetName)outClassName).WorkspaceName = workspaceName;
            ((IDatasetName)outClassName).Name = pInFeatureClass.AliasName;

            IFieldChecker fieldChecker = new FieldCheckerClass();
            fieldChecker.InputWorkspace = inWorkspace;
            fieldChecker.ValidateWorkspace = workspace;
            IFields infields = pInFeatureClass.Fields;
            IFields outfields;
            IEnumFieldError outEnumFieldError;
            // The field checker adjusts the input fields to what the target workspace accepts,
            // giving the field set used for the output.
            fieldChecker.Validate(infields, out outEnumFieldError, out outfields);

            IFeatureDataConverter convert = new FeatureDataConverterClass() as IFeatureDataConverter;
            // Converts every feature, with no query filter, no target feature dataset and no
            // geometry definition, flushing every 100 features.
            convert.ConvertFeatureClass(inClassName, null, null, outClassName, null, outfields, "",
                100, 0);
        }

        /// <summary>
        /// 要素类的投影变换
        /// </summary>
        /// <param name="pInputFeatureClass">输入的要素类</param>
        /// <param name="savePath">输出路径</param>
        /// <param name="transferRef">源坐标系与目标坐标系</param>
        public static void ProjectFeatureClass(IFeatureClass pInputFeatureClass, string savePath, Ref transferRef)
        {
            // Projects a feature class with the Project tool, using the source and target systems
            // held in a Ref.
            string dirPath = Path.GetDirectoryName(savePath);
            string fileName = Path.GetFileNameWithoutExtension(savePath);

            CreateFeatureName(savePath, pInputFeatureClass.ShapeType);

            try
            {
                // The tool reads in_coor_system and out_coor_system from the Ref, so a Ref left
                // empty by a failed build hands null systems to the tool.
                Geoprocessor gp = new Geoprocessor();
                Project projection = new Project();
                projection.in_coor_system = transferRef.originRef;
                projection.out_coor_system = transferRef.TargetRef;
                projection.in_dataset = pInputFeatureClass;
                projection.out_dataset = savePath;
                // An existing output at savePath is overwritten.
                gp.OverwriteOutput = true;
                gp.Execute(projection, null);
            }
            catch (Exception e)
            {
                // Failures are shown in a message box and not rethrown, so callers cannot tell
                // success from failure.
                MessageBox.Show(e.Message + "\r\n" + e.Source + "\r\n" + e.StackTrace);
            }
        }


        /// <summary>
        /// Only describes an output feature class name and creates no data. For example,
        /// "D:\\out\\roads.shp" gives workspace path "D:\\out", the shapefile factory and the name
        /// "roads". Other extensions leave the factory ProgID unset.
        /// </summary>
        public static IFeatureClassName CreateFeatureName(string outPath, esriGeometryType geometryType)
        {
            string dirPath = Path.GetDirectoryName(outPath);
            string fileName = Path.GetFileNameWithoutExtension(outPath);

            var outClassName = new FeatureClassNameClass();
            outClassName.FeatureType = esriFeatureType.esriFTSimple;
            // Simple features with a shape field named "Shape" and the given geometry type.
            outClassName.ShapeFieldName = "Shape";
            outClassName.ShapeType = geometryType;
            IWorkspaceName inWorkspaceName = new WorkspaceNameClass();
            inWorkspaceName.PathName = dirPath;
            if (outPath.EndsWith(".shp"))
            {
                inWorkspaceName.WorkspaceFactoryProgID = "esriDataSourcesFile.ShapefileWorkspaceFactory";
            }
            else if (outPath.EndsWith(".mdb"))
            {
                inWorkspaceName.WorkspaceFactoryProgID = "esriDataSourcesGDB.AccessWorkspaceFactory";
            }
            else if (outPath.EndsWith(".gdb"))
            {
                inWorkspaceName.WorkspaceFactoryProgID = "esriDataSourcesGDB.FileGDBWorkspaceFactory";
            }

            IDatasetName datasetName = outClassName as IDatasetName;
            datasetName.Name = fileName;
            datasetName.WorkspaceName = inWorkspaceName;
            return outClassName;
        }

        /// <summary>
        /// Builds a Gauss-Kruger projected system on top of OriRef. False easting and northing take
        /// the two translations, azimuth takes the rotation and scale difference takes the scale.
        /// The result has OriRef as origin and the new system as target; if anything throws, both
        /// fields stay null after the message box.
        /// </summary>
        public static Ref TansferFourParam(ISpatialReference OriRef, ISpatialReference TargetRef, double pFlashEast,
            double pFlashNorth, double pRotateAngle, double pScale)
        {
            Ref refRes = new Ref();
            try
            {
                ISpatialReferenceFactory2 pSpatialRefFact2;
                IProjectedCoordinateSystem pPRJ;
                IProjectedCoordinateSystemEdit pPRJED;
                IProjection pColProjection;
                ILinearUnit pLineUnit;
                // Eight slots, filled in order: false easting, false northing, azimuth, scale
                // difference, central meridian, two standard parallels, latitude of origin.
                IParameter[] parms = new IParameter[8];

                pSpatialRefFact2 = new SpatialReferenceEnvironmentClass();
                ISpatialReference SpatialRef;
                SpatialRef = OriRef;
                //建立一个名为"Transfer_four_parameter"的投影坐标系
                pPRJ = new ProjectedCoordinateSystemClass();
                pPRJED = pPRJ as IProjectedCoordinateSystemEdit;
                //设置坐标系的投影
                pColProjection = new ProjectionClass();
                pColProjection = pSpatialRefFact2.CreateProjection((int)esriSRProjectionType
                    .esriSRProjection_GaussKruger); //  高斯-克吕格投影
                //设置坐标系的线型单位为"米"，其子系统定义上默认也是"米"
                pLineUnit = new LinearUnitClass();
                // The linear unit is metres, created from the factory code of the metre unit type.
                pLineUnit = pSpatialRefFact2.CreateUnit((int)esriSRUnitType.esriSRUnit_Meter) as
                    ILinearUnit; //esriSRUnit_Meter=9001
                //设置底图的子系统参数
                //定义投影变换的相关参数
                parms[0] = pSpatialRefFact2.CreateParameter((int)esriSRParameterType.esriSRParameter_FalseEasting);
                parms[0].Value = pFlashEast;

                parms[1] = pSpatialRefFact2.CreateParameter((int)esriSRParameterType.esriSRParameter_FalseNorthing);
                parms[1].Value = pFlashNorth;
                parms[2] = pSpatialRefFact2.CreateParameter((int)esriSRParameterType.esriSRParameter_Azimuth);
                parms[2].Value = pRotateAngle;
                parms[3] = pSpatialRefFact2.CreateParameter((int)esriSRParameterType.esriSRParameter_ScaleDifference);
                parms[3].Value = pScale;
                parms[4] = pSpatialRefFact2.CreateParameter((int)esriSRParameterType.esriSRParameter_CentralMeridian);
                // The central meridian, the two standard parallels and the latitude of origin are
                // fixed values and do not come from the arguments.
                parms[4].Value = 117;
                parms[5] = pSpatialRefFact2.CreateParameter((int)esriSRParameterType.esriSRParameter_StandardParallel1);
                parms[5].Value = 25;
                parms[6] = pSpatialRefFact2.CreateParameter((int)esriSRParameterType.esriSRParameter_StandardParallel2);
                parms[6].Value = 47;
                parms[7] = pSpatialRefFact2.CreateParameter((int)esriSRParameterType.esriSRParameter_LatitudeOfOrigin);
                parms[7].Value = 0;
                //从几何坐标系和定义的投影坐标系得到结果坐标系（结果坐标系即这些参数得作用结果，作为SpatialRef的参数输入）

                object name = "Transfer_four_parameter";
                object Alias = "Transfer4factor";
                object abbreviation = "Tran4";
                object remarks = "four parameter";
                object usage = "";
                // OriRef is used as the geographic system of the new projected system.
                object geogCS = SpatialRef;
                object linearUnit = pLineUnit;
                object projection = pColProjection;
                object parameters = parms;

                // Define takes every argument as an object passed by ref, which is why each value
                // above is boxed into a local.
                pPRJED.Define(ref name,
                    ref Alias,
                    ref abbreviation,
                    ref remarks,
                    ref usage,
                    ref geogCS,
                    ref linearUnit,
                    ref projection,
                    ref parameters);
                ISpatialReference destinationSpatialRef = pPRJ;
                refRes.originRef = SpatialRef;
                refRes.TargetRef = destinationSpatialRef;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message + "\r\n" + e.Source + "\r\n" + e.StackTrace);
            }
            return refRes;
        }

        /// <summary>
        /// 7参数法投影位移
        /// </summary>
        /// <param name="OriRef"></param>
        /// <param name="TargetRef"></param>
        /// <param name="dx"></param>
        /// <param name="dy"></param>
        /// <param name="dz"></param>
        /// <param name="dalpha"></param>
        /// <param name="dbelta"></param>
        /// <param name="dgama"></param>
        /// <param name="dk"></param>
        public static Ref TansferSevenParam(ISpatialReference OriRef, ISpatialReference TargetRef, double dx,
            double dy, double dz, double dalpha, double dbelta, double dgama, double dk)
        {
            // Builds a projected system from seven datum parameters, reusing the projection of
            // TargetRef. The origin in the result is a geographic system recreated from OriRef's
            // factory code, not OriRef itself.
            Ref refRes = new Ref();
            try
            {
                ISpatialReferenceFactory2 pSpatialRefFact2 = new SpatialReferenceEnvironmentClass();
                IGeographicCoordinateSystem ogcs = new GeographicCoordinateSystemClass();
                // Recreating from FactoryCode works only when OriRef carries a code that names a
                // geographic system; otherwise the call throws and the catch shows the error.
                ogcs = pSpatialRefFact2.CreateGeographicCoordinateSystem(OriRef.FactoryCode);

                //建立一个名为"Transfer_seven_parameter"的投影坐标系
                IProjectedCoordinateSystem pPRJ = new ProjectedCoordinateSystemClass();
                IProjectedCoordinateSystemEdit pPRJed =
                    pPRJ as IProjectedCoordinateSystemEdit;
                //设置坐标系的投影
                IProjection pColProjection = new ProjectionClass();
                // TargetRef must be a projected system; a geographic one makes this cast throw,
                // which the catch reports.
                pColProjection = ((IProjectedCoordinateSystem)TargetRef).Projection;
                //设置坐标系的线型单位为"米"，其子系统定义上默认也是"米"
                ILinearUnit lu = new LinearUnitClass();
                lu = pSpatialRefFact2.CreateUnit((int)esriSRUnitType.esriSRUnit_Meter) as ILinearUnit;

                //设置底图的子系统参数
                IParameter[] parms = new IParameter[7];
                // Slots hold the X, Y and Z translations, then the X, Y and Z rotations, then the
                // scale difference, in the order of the arguments.
                parms[0] = pSpatialRefFact2.CreateParameter((int)esriSRParameterType.esriSRParameter_XAxisTranslation);
                parms[0].Value = dx;
                parms[1] = pSpatialRefFact2.CreateParameter((int)esriSRParameterType.esriSRParameter_YAxisTranslation);
                parms[1].Value = dy;
                parms[2] = pSpatialRefFact2.CreateParameter((int)esriSRParameterType.esriSRParameter_ZAxisTranslation);
                parms[2].Value = dz;
                parms[3] = pSpatialRefFact2.CreateParameter((int)esriSRParameterType.esriSRParameter_XAxisRotation);
                parms[3].Value = dalpha;
                parms[4] = pSpatialRefFact2.CreateParameter((int)esriSRParameterType.esriSRParameter_YAxisRotation);
                parms[4].Value = dbelta;
                parms[5] = pSpatialRefFact2.CreateParameter((int)esriSRParameterType.esriSRParameter_ZAxisRotation);
                parms[5].Value = dgama;
                parms[6] = pSpatialRefFact2.CreateParameter((int)esriSRParameterType.esriSRParameter_ScaleDifference);
                parms[6].Value = dk;
                //从几何坐标系和定义的投影坐标系得到结果坐标系（结果坐标系即这些参数得作用结果，作为FramClass的参数输入）

                object name = "Transfer_seven_parameter";
                object Alias = "Transfer7factor";
                object abbreviation = "Tran7";
                object remarks = "七参数坐标转换";
                object usage = "";
                object geogCS = ogcs;
                object linearUnit = lu;
                object projection = pColProjection;
                object parameters = parms;

                // The new system takes the recreated geographic system, metres, the target's
                // projection and the seven parameters.
                pPRJed.Define(ref name,
                    ref Alias,
                    ref abbreviation,
                    ref remarks,
                    ref usage,
                    ref geogCS,
                    ref linearUnit,
                    ref projection,
                    ref parameters);
                ISpatialReference destinationSpatialRef = pPRJ;
                refRes.originRef = ogcs;
                refRes.TargetRef = destinationSpatialRef;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message + "\r\n" + e.Source + "\r\n" + e.StackTrace);
            }
            return refRes;
        }

        /// <summary>
        /// 从一个选定的表格类型的dt数据源导出到excel表格
        /// </summary>
        /// <param name="path"></param>
        /// <param name="dt"></param>
        /// <returns></returns>
        private bool DatatableToExcel(string path, DataTable dt)
        {
            // Writes column names to row 0, and data row i to sheet row i+1 as strings. For
            // example, 2 columns and 3 rows fill sheet rows 0 to 3.
            try
            {
                // An empty table shows a message, but the header row is still written and saved.
                if (dt.Rows.Count == 0)
                {
                    MessageService.ShowMessage("未选择待导出的数据！");
                }

                var workbook = new Workbook();
                var worksheet = workbook.Worksheets[0];
                for (int i = 0; i < dt.Columns.Count; i++)
                {
                    worksheet.Cells[0, i].Value = dt.Columns[i].ColumnName;
                }

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    for (int j = 0; j < dt.Columns.Count; j++)
                    {
                        worksheet.Cells[i + 1, j].Value = dt.Rows[i][j].ToString();
                    }
                }

                // ".xlsx" is tested first because ".xls" also occurs in every ".xlsx" path. A path
                // with neither extension saves nothing but still returns true.
                if (path.IndexOf(".xlsx") > 0) //2007格式
                {
                    workbook.SaveDocument(path, DocumentFormat.Xlsx);
                }
                else if (path.IndexOf(".xls") > 0) //2003格式
                {
                    workbook.SaveDocument(path, DocumentFormat.Xls);
                }

                return true;
            }
            catch (Exception ex)
            {
                // Any exception is logged, and false is returned.
                LogHelper.Debug("DatatableToExcel报错：", ex);
                return false;
            }
        }

        //保存文件
        public OriginPath ShowFolderPickDialog()
        {
            // Uses a save-file dialog, so the result names a file to create, not a folder. It is
            // used for every input kind except .mdb.
            SaveFileDialog folderDialog = new SaveFileDialog();
            folderDialog.Title = "选择输出路径";
            folderDialog.Filter = "保存文件|*.shp;*.tif;"; //设置要选择的文件的类型
            // On cancel, all fields stay null, and SavePath then becomes null.
            OriginPath result = new OriginPath();
            if (folderDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                result.FullPath = folderDialog.FileName;
                result.DirPath = System.IO.Path.GetDirectoryName(folderDialog.FileName);
                result.FileName = System.IO.Path.GetFileName(folderDialog.FileName);
                result.FileNameWithoutExtension = System.IO.Path.GetFileNameWithoutExtension(result.FullPath);
            }


            return result;
        }

        /// <summary>
        /// Four views of one chosen path, filled together by the dialogs; all are null when the
        /// dialog was cancelled.
        /// </summary>
        public class OriginPath
        {
            public string DirPath;
            public string FileName;
            public string FileNameWithoutExtension;
            public string FullPath;
        }

        /// <summary>
        /// The pair of source and target systems handed to the Project tool; both are null when
        /// building them failed.
        /// </summary>
        public class Ref
        {
            public ISpatialReference originRef;
            public ISpatialReference TargetRef;
        }

        #region 绑定属性

        /// <summary>
        /// Bound properties follow one pattern: SetProperty stores the value and notifies, and the
        /// callback runs only when the value changed.
        /// </summary>
        public string SavePath
        {
            get => savePath;
            set => this.SetProperty(ref savePath, value, nameof(SavePath), () => { RaisePropertyChanged("SavePath"); });
        }

        /// <summary>
        /// List&lt;string&gt; does not raise change events, so adding a picked file shows up only
        /// through the InputPath change that follows it.
        /// </summary>
        public List<string> InputPaths
        {
            get => inputPaths;
            set => this.SetProperty(ref inputPaths, value, nameof(InputPaths),
                () => { RaisePropertyChanged("InputPaths"); });
        }

        /// <summary>
        /// Null when there are no layers and no file has been picked; both selection commands check
        /// for that.
        /// </summary>
        public string? InputPath
        {
            get => inputPath;
            set => this.SetProperty(ref inputPath, value, nameof(InputPath), () => { RaisePropertyChanged("InputPath"); });
        }

        /// <summary>
        /// Ignored when NoParameterMode is set; when false, seven-parameter mode is used.
        /// </summary>
        public bool IsFourParameterSelected
        {
            get => isFourParameterSelected;
            set => this.SetProperty(ref isFourParameterSelected, value, nameof(IsFourParameterSelected),
                () => { RaisePropertyChanged("IsFourParameterSelected"); });
        }

        /// <summary>
        /// The four-parameter fields are kept as text and joined verbatim in the order east, north,
        /// angle, scale.
        /// </summary>
        public string? EastwardTranslation
        {
            get => eastwardTranslation;
            set => this.SetProperty(ref eastwardTranslation, value, nameof(EastwardTranslation),
                () => { RaisePropertyChanged("EastwardTranslation"); });
        }

        public string? RotationAngle
        {
            get => rotationAngle;
            set => this.SetProperty(ref rotationAngle, value, nameof(RotationAngle),
                () => { RaisePropertyChanged("RotationAngle"); });
        }

        public string? NorthTranslation
        {
            get => northTranslation;
            set => this.SetProperty(ref northTranslation, value, nameof(NorthTranslation),
                () => { RaisePropertyChanged("NorthTranslation"); });
        }

        public string? Scale
        {
            get => scale;
            set => this.SetProperty(ref scale, value, nameof(Scale), () => { RaisePropertyChanged("Scale"); });
        }

        /// <summary>
        /// The seven-parameter fields are joined in the order X, Y, Z, A, B, Y1, K.
        /// </summary>
        public string? X
        {
            get => x;
            set => this.SetProperty(ref x, value, nameof(X), () => { RaisePropertyChanged("X"); });
        }

        public string? Y
        {
            get => y;
            set => this.SetProperty(ref y, value, nameof(Y), () => { RaisePropertyChanged("Y"); });
        }

        public string? Z
        {
            get => z;
            set => this.SetProperty(ref z, value, nameof(Z), () => { RaisePropertyChanged("Z"); });
        }

        public string? K
        {
            get => k;
            set => this.SetProperty(ref k, value, nameof(K), () => { RaisePropertyChanged("K"); });
        }

        public string? A
        {
            get => a;
            set => this.SetProperty(ref a, value, nameof(A), () => { RaisePropertyChanged("A"); });
        }

        public string? B
        {
            get => b;
            set => this.SetProperty(ref b, value, nameof(B), () => { RaisePropertyChanged("B"); });
        }

        public string? Y1
        {
            get => y1;
            set => this.SetProperty(ref y1, value, nameof(Y1), () => { RaisePropertyChanged("Y1"); });
        }

        /// <summary>
        /// Source system name, joined into a .prj path under CoordinateSystems. The constructor
        /// does not set it, so it stays null until the view sets it.
        /// </summary>
        public string? OriginCoosys
        {
            get => originCoosys;
            set => this.SetProperty(ref originCoosys, value, nameof(OriginCoosys),
                () => { RaisePropertyChanged("OriginCoosys"); });
        }



        /// <summary>
        /// Target system name; it starts as the first listed system and is also used in .mdb output
        /// file names.
        /// </summary>
        public string? TargetCoosys
        {
            get => targetCoosys;
            set => this.SetProperty(ref targetCoosys, value, nameof(TargetCoosys),
                () => { RaisePropertyChanged("TargetCoosys"); });
        }

        /// <summary>
        /// A plain auto-property with no change notification; when true, no parameter string is
        /// built.
        /// </summary>
        public bool NoParameterMode { get; set; }

        /// <summary>
        /// Set once in the constructor from the coordinate system folder.
        /// </summary>
        public List<string> Coosyses { get; }
        public DevExpress.Mvvm.DelegateCommand SelectDataSourceFileCommand { get; }
        public DevExpress.Mvvm.DelegateCommand SelectFolderCommand { get; }
        public DevExpress.Mvvm.DelegateCommand FinishCommand { get; }
        private string? targetCoosys;
        private string? originCoosys;
        private string? y1;
        private string? b;
        private string? a;
        private string? k;
        private string? z;
        private string? y;
        private string? x;
        private string? scale;
        private string? northTranslation;
        private string? rotationAngle;
        private string? eastwardTranslation;

        #endregion
    }
}

/*
 * Helpers for the view model: path listing and existence checks, point projection between
 * geographic and projected systems, mirroring the main window's state onto page, and loading a
 * track file into map layers. Loadtracks drives the main path: it checks the file without creating
 * it, parses it and splits records into samples and track points. It appends point layers from
 * CardModel_ExcceldataList, a track line, track points and a symbolized sample layer to MapLayers.
 * The sample layer is styled through setSymbol and labelled through LabelLayer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using DevExpress.Mvvm;
using WelleNo.Plugin;
using WelleNo.GaltaTec.Lib.Models;
using WelleNo.GaltaTec.Lib.Utility;
using WelleNo.GaltaTec.Lib.Views;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geometry;
using WelleNo.Arcgis.Core.Utility;
using ESRI.ArcGIS.Display;

namespace WelleNo.GaltaTec.Lib.ViewModels
{
    public partial class MutualInspectionViewModel : ViewModelBase
    {
        /// <summary>
        /// Returns an empty array when the directory is missing; otherwise it lists files or
        /// subdirectories and strips every occurrence of path from each entry. For example, path
        /// "C:\data" and entry "C:\data\a" gives "\a", because the separator stays unless path ends
        /// with one.
        /// </summary>
        public string[] GetDirectoriesOrFile(string path, bool isfile = false)
        {
            if (!Directory.Exists(path))
            {
                return Array.Empty<string>();
            }
            string[] files;
            if (isfile)
            {
                files = Directory.GetFiles(path);
            }
            else
            {
                files = Directory.GetDirectories(path);
            }
            for (int i = 0; i < files.Length; i++)
            {
                files[i] = files[i].Replace(path, "");
            }
            return files;
        }
        /// <summary>
        /// True only when the file or directory already existed. When it is missing and isCreate is
        /// set, it is created but false is still returned. A failed creation is swallowed and also
        /// falls through to the final false.
        /// </summary>
        public bool IsExistDirectoriesOrFile(string path, bool isfile = false, bool isCreate = true)
        {
            if (isfile)
            {
                if (!File.Exists(path))
                {
                    try
                    {
                        if (isCreate)
                        {
                            // Disposing the stream from File.Create closes the handle, leaving
                            // only an empty file behind.
                            File.Create(path).Dispose();
                        }
                        return false;
                    }
                    catch (Exception)
                    {

                    }
                }
                else
                {
                    return true;
                }
            }
            else
            {
                if (!Directory.Exists(path))
                {
                    try
                    {
                        if (isCreate)
                        {
                            Directory.CreateDirectory(path);
                        }
                        return false;
                    }
                    catch (Exception)
                    {
                    }
                }
                else
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Changes and returns the same point object. By default it stamps the point as geographic
        /// GCSType and projects it to PRJType. With ToGCSType it keeps any existing reference,
        /// assuming PRJType only when none is set, and projects back to GCSType.
        /// </summary>
        private IPoint GCStoPRJ(IPoint pPoint, int GCSType, int PRJType, bool ToGCSType = false)
        {
            if (ToGCSType)
            {
                ISpatialReferenceFactory pSpatialReferenceFactory = new SpatialReferenceEnvironmentClass();
                if (pPoint.SpatialReference == null)
                {
                    pPoint.SpatialReference = pSpatialReferenceFactory.CreateProjectedCoordinateSystem(PRJType);
                }
                pPoint.Project(pSpatialReferenceFactory.CreateGeographicCoordinateSystem(GCSType));
                return pPoint;
            }
            else
            {
                ISpatialReferenceFactory pSpatialReferenceFactory = new SpatialReferenceEnvironmentClass();
                pPoint.SpatialReference = pSpatialReferenceFactory.CreateGeographicCoordinateSystem(GCSType);
                pPoint.Project(pSpatialReferenceFactory.CreateProjectedCoordinateSystem(PRJType));
                return pPoint;
            }
        }
        /// <summary>
        /// Floors x, divides by six, floors again and adds 31. For example, x = 116.4 gives
        /// floor(116 / 6) = 19, so the result is 50. For x = -0.5, floor(-1 / 6) = -1, so the
        /// result is 30.
        /// </summary>
        private int PRJSelect(double x)
        {
            return (int)(Math.Floor(Math.Floor(x) / 6) + 31);
        }
        /// <summary>
        /// Copies the main window's state onto page, except that Maximized becomes Normal, so page
        /// is never maximized from here.
        /// </summary>
        private void MainWindow_StateChanged(object sender, EventArgs e)
        {
            switch (Application.Current.MainWindow.WindowState)
            {
                case WindowState.Normal:
                    {
                        page.WindowState = WindowState.Normal;
                        break;
                    }
                case WindowState.Minimized:
                    {
                        page.WindowState = WindowState.Minimized;
                        break;
                    }
                case WindowState.Maximized:
                    {
                        page.WindowState = WindowState.Normal;
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }
        /// <summary>
        /// The layer must implement IGeoFeatureLayer. Its renderer is replaced by a simple renderer
        /// that draws every feature with the given symbol, and the same layer is returned.
        /// </summary>
        private ILayer setSymbol(ILayer feature, ISymbol symbol)
        {
            IGeoFeatureLayer temp_feature = feature as IGeoFeatureLayer;
            ISimpleRenderer pSimpleRender = new SimpleRendererClass();
            pSimpleRender.Symbol = symbol;
            temp_feature.Renderer = pSimpleRender as IFeatureRenderer;
            return temp_feature;
        }
        private bool Loadtracks(string tracksPathString)
        {
            bool returvalue;
            // isCreate is false so that a missing track path is reported instead of being created
            // as an empty file.
            if (IsExistDirectoriesOrFile(tracksPathString, true, false))
            {
                try
                {
                    //读取经纬度数据
                    var temp = DocumentUtility.GpxToList(tracksPathString, out var _);
                    // The parsed records are split on IfSample; the two lists cover every record
                    // between them.
                    List<GpxModel> list_Sample = temp.FindAll(p => p.IfSample == true);
                    List<GpxModel> list_Track = temp.FindAll(p => p.IfSample == false);
                    //获取空间参考
                    var SpatialReference = CoorTransformUtility.GetSpatialReferenceByWkid((int)esriSRGeoCSType.esriSRGeoCS_WGS1984);
                    //生成shp
                    List<PointClass> TmepPointClasses = new List<PointClass>();
                    //采样点
                    CardModel_ExcceldataList.ForEach(p => TmepPointClasses.Add(new PointClass { X = p.Abscissa, Y = p.Ordinate, SpatialReference = SpatialReference }));

                    // This layer is built from the loaded card data rather than the track file,
                    // and it is skipped when there are no rows.
                    if (TmepPointClasses.Count != 0)
                    {
                        MapLayers.Add(DocumentUtility.CreateShpByPointList(TmepPointClasses, "采样点", esriGeometryType.esriGeometryPoint));
                    }
                    // Sample records become a point layer drawn with a size-18 orange character
                    // marker, then cast back to IFeatureLayer for labelling.
                    var SamplePoint = setSymbol(DocumentUtility.CreateShpByList(list_Sample, "Sample", SpatialReference, esriGeometryType.esriGeometryPoint, true), new CharacterMarkerSymbolClass { Color = new RgbColorClass { Red = 255, Green = 97, Blue = 0 }, Size = 18, CharacterIndex = 35 }) as IFeatureLayer;
                    MapLayers.Add(DocumentUtility.CreateShpByList(list_Track, "TrackLine", SpatialReference, esriGeometryType.esriGeometryPolyline, true));
                    MapLayers.Add(DocumentUtility.CreateShpByList(list_Track, "TackPoint", SpatialReference, esriGeometryType.esriGeometryPoint, true));
                    MapLayers.Add(SamplePoint);
                    // Labels the sample layer with its Sid field in red 8-point text.
                    LabelLayer(SamplePoint, new TextElementClass { Symbol = new TextSymbolClass { Size = 8, Color = new RgbColorClass { Red = 255 } }, FontName = "宋体" });
                    returvalue = true;
                }
                catch (FormatException)
                {
                    // Only FormatException from parsing is turned into an error message; any other
                    // exception propagates to the caller.
                    MessageService.ShowError(Localization.GetString("TrackFileFormatErrorString"));
                    returvalue = false;
                }
            }
            else
            {
                // A missing track file shows the configured error and returns false without
                // touching MapLayers.
                MessageService.ShowError(StringManagerDic["erroTracksPathString"]);
                return false;
            }
            return returvalue;
        }
        // 对图层进行标注
        /// <summary>
        /// 对图层进行标注
        /// </summary>
        public void LabelLayer(IFeatureLayer pFeaturelayer, ITextElement text)
        {
            // A null layer, such as a failed cast from the caller, is ignored.
            if (pFeaturelayer == null)
            {
                return;
            }
            IGeoFeatureLayer pGeoLayer = (IGeoFeatureLayer)pFeaturelayer;
            IAnnotateLayerPropertiesCollection pLabelProps = pGeoLayer.AnnotationProperties;
            //Clear the label list
            pLabelProps.Clear();
            IBasicOverposterLayerProperties4 pBasicOverposterLayerProperties = new BasicOverposterLayerPropertiesClass();//标注的属性
            // Shape types other than polygon, point and polyline keep the default overposter
            // feature type.
            switch (pFeaturelayer.FeatureClass.ShapeType)
            {
                case esriGeometryType.esriGeometryPolygon: //面
                    pBasicOverposterLayerProperties.FeatureType = ESRI.ArcGIS.Carto.esriBasicOverposterFeatureType.esriOverposterPolygon;
                    break;
                case esriGeometryType.esriGeometryPoint://点
                    pBasicOverposterLayerProperties.FeatureType = ESRI.ArcGIS.Carto.esriBasicOverposterFeatureType.esriOverposterPoint;
                    break;
                case esriGeometryType.esriGeometryPolyline://线
                    pBasicOverposterLayerProperties.FeatureType = ESRI.ArcGIS.Carto.esriBasicOverposterFeatureType.esriOverposterPolyline;
                    break;
            }
            pBasicOverposterLayerProperties.PointPlacementMethod = esriOverposterPointPlacementMethod.esriCenteredOnPoint;
            ILabelEngineLayerProperties pLableEngine = new LabelEngineLayerPropertiesClass();//标注的具体实现
            // Labels come from the Sid field, so the layer's feature class needs that field.
            pLableEngine.Expression = "[Sid]";
            text.ScaleText = true;
            pLableEngine.Symbol = text.Symbol;
            pLableEngine.BasicOverposterLayerProperties = pBasicOverposterLayerProperties as IBasicOverposterLayerProperties;
            pLabelProps.Add((IAnnotateLayerProperties)pLableEngine);
            // Annotation is switched on so the new label class is actually drawn.
            pGeoLayer.DisplayAnnotation = true;
        }
    }
}

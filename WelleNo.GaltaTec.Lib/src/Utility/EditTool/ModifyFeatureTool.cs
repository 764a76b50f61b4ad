/*
 * Selects features of the editor's target layer by rectangle or click and loads them into the
 * feature attribute panel. It follows the same steps as the delete tool's mouse handler but
 * deletes nothing. OnCreate fetches the shared editor and edit layers from EditManager and clears
 * the panel, so it must run before the first click.
 */
namespace WelleNo.GaltaTec.Lib.Utility.EditTool
{
    using ESRI.ArcGIS.ADF.BaseClasses;
    using ESRI.ArcGIS.Carto;
    using ESRI.ArcGIS.Controls;
    using ESRI.ArcGIS.Geodatabase;
    using ESRI.ArcGIS.Geometry;
    using WelleNo.Plugin;
    using WelleNo.Plugin.Models;
    using WelleNo.GaltaTec.Lib.ViewModels;
    using WelleNo.GaltaTec.Lib.Views;
    using System;

    class ModifyFeatureTool : BaseTool
    {
        public AxMapControl MapControl;
        private IEngineEditor engineEditor = null;
        private IEngineEditLayers engineEditLayers = null;

        public ModifyFeatureTool(AxMapControl mapControl)
        {
            MapControl = mapControl;
        }

        public override string Name//工具名称
        {
            get
            {
                return "ModifyTool";
            }
        }

        public override void OnCreate(object hook)
        {
            engineEditor = EditManager.EngineEditor;
            engineEditLayers = EditManager.pEngineEditLayers;
            var pWindow = IHostExtension.FindControl<FeatureAttributePage>(AppHost.Current).DataContext as FeatureAttributeViewModel;
            pWindow.Clear();
            GlobalUI.ChangeRightPanel("Right_FeatureAttributeView");
        }

        public override void OnMouseDown(int Button, int Shift, int X, int Y)
        {
            if (Button == 1)
            {
                // A click without dragging gives an empty rectangle, which is replaced by the
                // click point buffered by 4 screen pixels in map units.
                IGeometry geo = MapControl.TrackRectangle();
                if (geo.IsEmpty)
                {
                    ITopologicalOperator pTopo = MapControl.ActiveView.ScreenDisplay.DisplayTransformation.ToMapPoint(X, Y) as ITopologicalOperator;
                    double length = EditManager.ConvertPixelsToMapUnits(MapControl.ActiveView, 4);
                    geo = pTopo.Buffer(length);
                }

                IFeatureLayer pFeatureLayer;
                pFeatureLayer = engineEditLayers.TargetLayer;
                IFeatureSelection pFeatureSelection = pFeatureLayer as IFeatureSelection;
                // Stops quietly when the target layer yields no selection interface, which is also
                // the case when no target layer is set.
                if (pFeatureSelection == null) return;
                ISpatialFilter pSpatialFilter = new SpatialFilter();
                pSpatialFilter.Geometry = geo;
                pSpatialFilter.WhereClause = "";
                pSpatialFilter.SpatialRel = esriSpatialRelEnum.esriSpatialRelIntersects;
                // Replaces the previous selection with every feature intersecting the search
                // geometry.
                pFeatureSelection.SelectFeatures(pSpatialFilter, esriSelectionResultEnum.esriSelectionResultNew, false);

                GlobalUI.Refresh(pFeatureLayer, geo.Envelope);

                var pWindow = IHostExtension.FindControl<FeatureAttributePage>(AppHost.Current).DataContext as FeatureAttributeViewModel;
                // Passes false here, where the delete tool passes true for the same call.
                pWindow.GetSelectedFeatures(pFeatureLayer, engineEditor, MapControl, false);
            }
        }
    }
}

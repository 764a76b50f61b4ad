/*
 * Selects features of the editor's target layer by dragging a rectangle or clicking, shows them in
 * the feature attribute panel, and deletes the whole selection when key code 46 is pressed.
 * OnCreate must run before the mouse and key handlers, because it copies the shared engine editor
 * and edit layers from EditManager, which are only set while an edit session is started there.
 * Deletion runs inside one editor operation, so it forms a single undo step. Afterwards the
 * attribute panel is reloaded from the changed selection.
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
    using System.Runtime.InteropServices;

    public class DeleteFeatureTool : BaseTool
    {
        public AxMapControl MapControl { get; private set; }
        /// <summary>
        /// Copied from EditManager.EngineEditor in OnCreate and null until then; the key handler
        /// uses it to bracket deletions.
        /// </summary>
        private IEngineEditor engineEditor = null;
        private IEngineEditLayers engineEditLayers = null;
        private ILocalization Localization = null;

        public DeleteFeatureTool(AxMapControl mapControl, ILocalization localization)
        {
            MapControl = mapControl;
            Localization = localization;
        }

        public override string Name//工具名称
        {
            get
            {
                return "DeleteTool";
            }
        }

        public override void OnCreate(object hook)
        {
            engineEditor = EditManager.EngineEditor;
            engineEditLayers = EditManager.pEngineEditLayers;
            // Clears the attribute view model and switches the right panel so that, when the tool
            // becomes active, the page holds nothing from an earlier selection.
            var pWindow = IHostExtension.FindControl<FeatureAttributePage>(AppHost.Current).DataContext as FeatureAttributeViewModel;
            pWindow.Clear();
            GlobalUI.ChangeRightPanel("Right_FeatureAttributeView");
        }

        public override void OnMouseDown(int Button, int Shift, int X, int Y)
        {
            if (Button == 1)
            {
                // TrackRectangle returns an empty geometry when the user clicks without dragging,
                // and that case is turned into a small search area around the click point.
                IGeometry geo = MapControl.TrackRectangle();
                if (geo.IsEmpty)
                {
                    ITopologicalOperator pTopo = MapControl.ActiveView.ScreenDisplay.DisplayTransformation.ToMapPoint(X, Y) as ITopologicalOperator;
                    // The click is buffered by 4 screen pixels converted to map units, so the hit
                    // tolerance looks the same at every zoom; at 2 map units per pixel the buffer
                    // radius is 8 units.
                    double length = EditManager.ConvertPixelsToMapUnits(MapControl.ActiveView, 4);
                    geo = pTopo.Buffer(length);
                }

                IFeatureLayer pFeatureLayer;
                pFeatureLayer = engineEditLayers.TargetLayer;
                IFeatureSelection pFeatureSelection = pFeatureLayer as IFeatureSelection;
                ISpatialFilter pSpatialFilter = new SpatialFilter();
                pSpatialFilter.Geometry = geo;
                pSpatialFilter.WhereClause = "";
                pSpatialFilter.SpatialRel = esriSpatialRelEnum.esriSpatialRelIntersects;
                // esriSelectionResultNew replaces the layer's previous selection instead of adding
                // to it, and false selects every intersecting feature rather than just one.
                pFeatureSelection.SelectFeatures(pSpatialFilter, esriSelectionResultEnum.esriSelectionResultNew, false);

                GlobalUI.Refresh(pFeatureLayer, geo.Envelope);

                var pWindow = IHostExtension.FindControl<FeatureAttributePage>(AppHost.Current).DataContext as FeatureAttributeViewModel;
                // Passes true here and after a deletion, whereas the modify tool passes false for
                // the same call.
                pWindow.GetSelectedFeatures(pFeatureLayer, engineEditor, MapControl, true);
            }
        }

        public override void OnKeyDown(int keyCode, int Shift)
        {
            if (keyCode == 46)
            {
                IFeatureLayer pFeatureLayer;
                pFeatureLayer = engineEditLayers.TargetLayer;
                IFeatureSelection pFeatureSelection = pFeatureLayer as IFeatureSelection;
                // With an empty selection nothing is deleted and an error is shown, but the map is
                // still redrawn and the panel reloaded below.
                if (pFeatureSelection.SelectionSet.Count > 0)
                {
                    IWorkspaceEdit pWorkspaceEdit = engineEditor.EditWorkspace as IWorkspaceEdit;
                    // StartOperation and StopOperation wrap every delete in the loop, so the
                    // engine editor records them as one undoable step.
                    engineEditor.StartOperation();

                    ICursor pCursor;
                    // A null filter returns every selected row, and recycling false gives each row
                    // its own feature object while rows are deleted during the loop.
                    pFeatureSelection.SelectionSet.Search(null, false, out pCursor);
                    IFeatureCursor pFeatureCursor = pCursor as IFeatureCursor;
                    var pFeature = pFeatureCursor.NextFeature();
                    while (pFeature != null)
                    {
                        pFeature.Delete();
                        pFeature = pFeatureCursor.NextFeature();
                    }
                    // Releases the COM cursor right away rather than leaving it to garbage
                    // collection.
                    Marshal.ReleaseComObject(pFeatureCursor);

                    // Closes the operation on the engine editor with "DeleteTool" as its label.
                    engineEditor.StopOperation("DeleteTool");
                }
                else
                {
                    MessageService.ShowError(Localization.GetString("PleaseSelectFeatureFirstString"));
                }
                // Redraws the background and selection phases over the visible extent, so deleted
                // features and their highlight are cleared from the map.
                MapControl.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewBackground | esriViewDrawPhase.esriViewGeoSelection, pFeatureSelection, MapControl.ActiveView.Extent);

                var pWindow = IHostExtension.FindControl<FeatureAttributePage>(AppHost.Current).DataContext as FeatureAttributeViewModel;
                pWindow.GetSelectedFeatures(pFeatureLayer, engineEditor, MapControl, true);
            }
        }
    }
}

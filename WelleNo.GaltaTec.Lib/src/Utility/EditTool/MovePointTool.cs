/*
 * Drags a single point feature of the editor's target layer to a new location. Mouse down picks
 * the feature under the click and starts a move feedback, mouse move drags the feedback, and mouse
 * up stores the new shape in one editor operation and redraws small areas around the old and new
 * positions. The handlers share state through fields: mouse down sets startPoint, feature and
 * movePointFeedBack, and mouse up reads them. A null movePointFeedBack tells the move and up
 * handlers that no drag is in progress.
 */
namespace WelleNo.GaltaTec.Lib.Utility.EditTool
{
    using ESRI.ArcGIS.ADF.BaseClasses;
    using ESRI.ArcGIS.Carto;
    using ESRI.ArcGIS.Controls;
    using ESRI.ArcGIS.Display;
    using ESRI.ArcGIS.Geodatabase;
    using ESRI.ArcGIS.Geometry;
    using ESRI.ArcGIS.Output;
    using ESRI.ArcGIS.SystemUI;
    using System;
    using WelleNo.Plugin;
    using WelleNo.Plugin.Models;
    using DevExpress.Xpf.Bars;
    using DevExpress.Xpf.Ribbon;
    using System.Runtime.InteropServices;
    using WelleNo.Arcgis.Core.Tool;

    class MovePointTool : BaseTool
    {
        public AxMapControl MapControl;
        /// <summary>
        /// Non-null only between a mouse down that found a feature and the following mouse up.
        /// </summary>
        IMovePointFeedback movePointFeedBack;
        private IEngineEditor engineEditor;
        private IEngineEditLayers engineEditLayers;
        IPoint startPoint;
        IPoint endPoint;
        /// <summary>
        /// Feature hit on the last mouse down, or null when that press found nothing.
        /// </summary>
        IFeature feature;

        public override string Name//工具名称
        {
            get
            {
                return "MoveTool";
            }
        }

        public MovePointTool(AxMapControl map)
        {
            MapControl = map;
        }

        public override void OnCreate(object hook)
        {
            engineEditor = EditManager.EngineEditor;
            engineEditLayers = EditManager.pEngineEditLayers;
        }

        public override void OnMouseDown(int button, int shift, int x, int y)
        {
            if (button == 1)
            {
                // Clears the map selection and records the press point before the edit checks, so
                // startPoint changes even when no move starts.
                MapControl.Map.ClearSelection();
                startPoint = MapControl.ActiveView.ScreenDisplay.DisplayTransformation.ToMapPoint(x, y);
                // A move starts only when an edit session is active, a target layer is set, and
                // that layer holds points.
                if (engineEditor?.EditState != esriEngineEditState.esriEngineStateEditing || engineEditLayers == null)
                {
                    return;
                }
                IFeatureLayer lyr = engineEditLayers.TargetLayer;
                if (lyr == null)
                {
                    return;
                }
                if (lyr.FeatureClass.ShapeType != esriGeometryType.esriGeometryPoint)
                {
                    return;
                }
                ITopologicalOperator topo = startPoint as ITopologicalOperator;
                double length = EditManager.ConvertPixelsToMapUnits(MapControl.ActiveView, 4);
                ISpatialFilter spatialFilter = new SpatialFilter();
                // The search area is the press point buffered by 4 screen pixels converted to map
                // units.
                spatialFilter.Geometry = topo.Buffer(length);
                // Contains keeps features whose shape lies inside the buffer, and only the first
                // one returned is moved.
                spatialFilter.SpatialRel = esriSpatialRelEnum.esriSpatialRelContains;
                IFeatureCursor featureCursor = lyr.Search(spatialFilter, false);
                feature = featureCursor.NextFeature();
                if (feature != null)
                {
                    //开始移动
                    if (movePointFeedBack == null)
                    {
                        // Created on demand; mouse up sets it back to null, so each drag gets a
                        // new feedback object.
                        movePointFeedBack = new MovePointFeedbackClass();
                    }
                    movePointFeedBack.Display = MapControl.ActiveView.ScreenDisplay;
                    MapControl.Map.SelectFeature(lyr, feature);
                    GlobalUI.Refresh(lyr, null);
                    // Starts the feedback display from the press point and the feature's own
                    // point.
                    movePointFeedBack.Start(startPoint, feature.Shape as IPoint);
                    Marshal.ReleaseComObject(featureCursor);
                }
            }
        }

        public override void OnMouseMove(int Button, int Shift, int X, int Y)
        {
            IPoint movePoint = MapControl.ActiveView.ScreenDisplay.DisplayTransformation.ToMapPoint(X, Y);
            if (movePointFeedBack == null)
            {
                return;
            }
            // Moves the feedback only while a drag started on mouse down is in progress.
            movePointFeedBack.MoveTo(movePoint);
        }

        public override void OnMouseUp(int Button, int Shift, int X, int Y)
        {
            endPoint = MapControl.ActiveView.ScreenDisplay.DisplayTransformation.ToMapPoint(X, Y);
            if (movePointFeedBack == null)
            {
                return;
            }
            // The feature is given the release point itself, not its old point shifted by the drag
            // distance.
            movePointFeedBack.MoveTo(endPoint);
            if (feature != null)
            {
                IWorkspaceEdit pWorkspaceEdit = engineEditor.EditWorkspace as IWorkspaceEdit;
                // Storing the new shape between StartOperation and StopOperation records the move
                // as one undo step labelled MoveTool.
                engineEditor.StartOperation();
                feature.Shape = endPoint as IGeometry;
                feature.Store();
                engineEditor.StopOperation("MoveTool");
            }
            // Resetting the feedback ends the drag, so mouse moves do nothing until the next hit.
            movePointFeedBack = null;
            MapControl.Map.SelectFeature(engineEditLayers.TargetLayer, feature);
            // Uses a margin of 10 pixels in map units around each point; at 2 units per pixel,
            // each redraw box is 40 by 40 units.
            double pixCount = MapControl.ConvertPixelsToMapUnits(10);
            // The envelope taken from startPoint is reset with PutCoords for each of the two
            // partial refreshes, first around the old position and then around the new one.
            IEnvelope pRefreshEnv = startPoint.Envelope;
            pRefreshEnv.PutCoords(startPoint.X - pixCount, startPoint.Y - pixCount, startPoint.X + pixCount, startPoint.Y + pixCount);
            MapControl.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewAll, engineEditLayers.TargetLayer, pRefreshEnv);
            pRefreshEnv.PutCoords(endPoint.X - pixCount, endPoint.Y - pixCount, endPoint.X + pixCount, endPoint.Y + pixCount);
            MapControl.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewAll, engineEditLayers.TargetLayer, pRefreshEnv);
        }
    }
}

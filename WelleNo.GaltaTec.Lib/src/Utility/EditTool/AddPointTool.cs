namespace WelleNo.GaltaTec.Lib.Utility.EditTool
{
    using ESRI.ArcGIS.ADF.BaseClasses;
    using ESRI.ArcGIS.Carto;
    using ESRI.ArcGIS.Controls;
    using ESRI.ArcGIS.Geodatabase;
    using ESRI.ArcGIS.Geometry;
    using WelleNo.Arcgis.Core.Tool;
    using WelleNo.Plugin;
    using WelleNo.GaltaTec.Lib.ViewModels;
    using WelleNo.GaltaTec.Lib.Views;

    /// <summary>
    /// Adds a point feature to the edit target layer where the map is clicked, and writes the
    /// click's X and Y into the chosen longitude and latitude columns.
    /// </summary>
    class AddPointTool : BaseTool
    {
        public AxMapControl MapControl;
        private IEngineEditor engineEditor;
        private IEngineEditLayers engineEditLayers;
        /// <summary>
        /// Alias names of the columns that receive the X and Y of a new point; null or unknown
        /// names leave those columns unset.
        /// </summary>
        private readonly string xField;
        private readonly string yField;

        public override string Name//工具名称
        {
            get
            {
                return "AddPointTool";
            }
        }

        public AddPointTool(AxMapControl map, string x, string y)
        {
            MapControl = map;
            xField = x;
            yField = y;
        }

        public override void OnCreate(object hook)
        {
            engineEditor = EditManager.EngineEditor;
            engineEditLayers = EditManager.pEngineEditLayers;
        }

        public override void OnMouseDown(int button, int shift, int x, int y)
        {
            if (button != 1)
            {
                return;
            }
            if (engineEditor?.EditState != esriEngineEditState.esriEngineStateEditing || engineEditLayers == null)
            {
                return;
            }
            IFeatureLayer lyr = engineEditLayers.TargetLayer;
            if (lyr == null || lyr.FeatureClass.ShapeType != esriGeometryType.esriGeometryPoint)
            {
                return;
            }
            IPoint point = MapControl.ActiveView.ScreenDisplay.DisplayTransformation.ToMapPoint(x, y);
            // The new point is one edit operation, so undo removes it again.
            IWorkspaceEdit pWorkspaceEdit = engineEditor.EditWorkspace as IWorkspaceEdit;
            engineEditor.StartOperation();
            IFeature feature = lyr.FeatureClass.CreateFeature();
            feature.Shape = point;
            SetValueByAlias(feature, xField, point.X);
            SetValueByAlias(feature, yField, point.Y);
            feature.Store();
            engineEditor.StopOperation("AddPointTool");

            MapControl.Map.ClearSelection();
            MapControl.Map.SelectFeature(lyr, feature);
            double pixCount = MapControl.ConvertPixelsToMapUnits(10);
            IEnvelope pRefreshEnv = point.Envelope;
            pRefreshEnv.PutCoords(point.X - pixCount, point.Y - pixCount, point.X + pixCount, point.Y + pixCount);
            MapControl.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewAll, lyr, pRefreshEnv);

            // The new feature's attributes are shown for editing, as after a pick with the modify tool.
            var pWindow = IHostExtension.FindControl<FeatureAttributePage>(AppHost.Current)?.DataContext as FeatureAttributeViewModel;
            pWindow?.GetSelectedFeatures(lyr, engineEditor, MapControl, false);
        }

        /// <summary>
        /// The edit menu lists columns by alias name, so the column is looked up by alias.
        /// </summary>
        private static void SetValueByAlias(IFeature feature, string alias, double value)
        {
            if (string.IsNullOrEmpty(alias))
            {
                return;
            }
            IFields fields = feature.Fields;
            for (int i = 0; i < fields.FieldCount; i++)
            {
                if (fields.get_Field(i).AliasName == alias)
                {
                    feature.set_Value(i, value);
                    return;
                }
            }
        }
    }
}

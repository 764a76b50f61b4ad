/*
 * Lets the user pick features of the project's tufu layer on the map and reports them as
 * "code(name)" strings. On each mouse-down the tool re-reads the layer and its code and name field
 * aliases from the project view model and turns both aliases into field indexes. It shows an error
 * and does nothing if any of them is missing. A left click toggles the selection under the point.
 * ReadTufu then rebuilds the static TufuCodes list from the layer's whole selection set, and
 * FinishSelectEvent hands that list to subscribers. A double click, or a direct call to the static
 * Clear, empties the map selection and the list.
 */
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using WelleNo.Plugin;
using WelleNo.GaltaTec.Lib.Utility;
using WelleNo.GaltaTec.Lib.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using Rectangle = System.Drawing.Rectangle;
using Application = System.Windows.Application;
using DataGrid = System.Windows.Controls.DataGrid;

namespace WelleNo.GaltaTec.Lib.Utility
{
    internal class SelectTufuTool : ESRI.ArcGIS.ADF.BaseClasses.BaseTool
    {
        private AxMapControl MapControl;
        /// <summary>
        /// Static, so every instance and every subscriber sees the same list. The constructor,
        /// ReadTufu and Clear each replace it with a new instance after clearing the old one, so a
        /// handler that kept the list from an earlier event finds it emptied.
        /// </summary>
        public static List<string> TufuCodes;
        public static event EventHandler<List<string>> FinishSelectEvent;
        private IFeatureLayer tufuLayer=null;
        /// <summary>
        /// Field positions resolved from aliases. A value of -1 means not resolved, and it blocks
        /// selection in OnMouseDown.
        /// </summary>
        int codeIndex = -1;
        int nameIndex = -1;
        ILocalization Localization;
        public SelectTufuTool(AxMapControl mapControl,ILocalization localization)
        {
            this.MapControl = mapControl;
            Localization = localization;
            TufuCodes= new List<string>();
        }
        public override void OnCreate(object hook)
        {
        }
        public override void OnMouseDown(int button, int shift, int x, int y)
        {
            // The layer and field aliases are read from the project view model on each click, so
            // changes there take effect without re-creating the tool.
            WelleNo.GaltaTec.Lib.ViewModels.ProjectManagementViewModel prjviewmodel = WelleNo.Plugin.AppHost.Current.PluginProvider.Get<WelleNo.GaltaTec.Lib.ViewModels.ProjectManagementViewModel>();
            tufuLayer = prjviewmodel.tufuLayer;
            if (tufuLayer != null && !string.IsNullOrEmpty(prjviewmodel.TufuCodeField) && !string.IsNullOrEmpty(prjviewmodel.TufuNameField))
            {
                // FindFieldByAliasName matches the alias, not the field name, and returns -1 when
                // no field has it. For example, if the code alias is absent from the layer,
                // codeIndex stays -1 and the error below is shown.
                this.codeIndex = tufuLayer.FeatureClass.Fields.FindFieldByAliasName(prjviewmodel.TufuCodeField);
                this.nameIndex = tufuLayer.FeatureClass.Fields.FindFieldByAliasName(prjviewmodel.TufuNameField);
            }
            else
            {
                codeIndex = -1;
                nameIndex = -1;
            }

            if (tufuLayer == null||codeIndex==-1||nameIndex==-1)
            {
                MessageService.ShowError(Localization.GetString("TufuInfoErrorString"));
                return;
            }
            // Only button 1 (the left button) selects; other buttons pass the checks above and
            // then do nothing.
            if (button == 1)
            {
                IPoint point = MapControl.ActiveView.ScreenDisplay.DisplayTransformation.ToMapPoint(x, y);
                IFeatureSelection tempSelection = (IFeatureSelection)tufuLayer;

                ISpatialFilter spatialFilter = new SpatialFilterClass();
                spatialFilter.Geometry = point;
                spatialFilter.WhereClause = "";
                spatialFilter.SpatialRel = esriSpatialRelEnum.esriSpatialRelIntersects;
                // XOR toggles: a feature under the point that was selected is dropped, an
                // unselected one is added, and features elsewhere keep their state. Clicking the
                // same feature twice therefore selects it and then deselects it.
                tempSelection.SelectFeatures(spatialFilter, esriSelectionResultEnum.esriSelectionResultXOR, false);
                GlobalUI.Refresh(tufuLayer); 
                // When the toggle leaves nothing selected, the geography and selection phases of
                // the layer are redrawn within the point's envelope.
                if (tempSelection.SelectionSet.Count == 0)
                {
                    MapControl.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeography | esriViewDrawPhase.esriViewGeoSelection, tufuLayer, point.Envelope);
                }
                // Listeners receive the list built from the full selection set, not just the
                // feature under this click.
                ReadTufu();
                FinishSelectEvent?.Invoke(this,TufuCodes);
            }
        }
        void ReadTufu()
        {
            
            TufuCodes?.Clear();
            TufuCodes = new List<string>();
            IFeatureSelection tempSelection = (IFeatureSelection)tufuLayer;
            // With no selected features, TufuCodes stays empty and the event in OnMouseDown still
            // fires with it.
            if (tempSelection.SelectionSet?.Count == 0) { return; };
            ICursor ic;
            tempSelection.SelectionSet.Search(null, false, out ic);
            IFeatureCursor featureCursor = (IFeatureCursor)ic;
            IFeature cFeature = featureCursor.NextFeature();
            string layerName = tufuLayer.Name;
            while (cFeature != null)
            {
                // Entries look like "code(name)"; for example, code 1203 with name North gives
                // "1203(North)". An entry produced by several features is kept once, in cursor
                // order.
                string Tufuinfo = cFeature.Value[codeIndex] + "(" + cFeature.Value[nameIndex] + ")";
                if (!TufuCodes.Contains(Tufuinfo))
                {
                    TufuCodes.Add(Tufuinfo);
                }
                cFeature = featureCursor.NextFeature();
            }
            Marshal.ReleaseComObject(featureCursor);
            Marshal.ReleaseComObject(ic);
        }



        public override void OnDblClick()
        {
            Clear();
        }
        public static void Clear()
        {
            // Because the method is static, it takes the map control from GlobalUI instead of the
            // instance field. ClearSelection empties the selection on every layer of the map, not
            // only the tufu layer, and the whole view is then redrawn.
            AxMapControl MapControl= GlobalUI.MapControlPage.MapControl;
            MapControl.Map.ClearSelection();
               
            TufuCodes?.Clear();
            TufuCodes = new List<string>();
            MapControl.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewAll, null, MapControl.ActiveView.Extent);
        }
    }
}

/*
 * Shows the attribute tables of map layers as tabs of grids and keeps the grid selection and the
 * map's feature selection in step. When a tab becomes active, Tabgroup_SelectedItemChanged records
 * that tab's grid, layer caption and full DataTable, and hooks the selection and double-click
 * handlers. DataGrid_SelectedChanged then rebuilds the layer's IFeatureSelection from the selected
 * rows, or from QueryIds when that has been set. The record navigation, zoom and
 * show-all/show-selected handlers all act on the grid and table that the tab change stored in
 * dataGrid, dataTable and fullTables.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using WelleNo.Arcgis.Controls.Model;
using WelleNo.Plugin;
using DevExpress.Xpf.Core;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

namespace WelleNo.Arcgis.Controls.View
{
    /// <summary>
    /// PropertyTablePage.xaml 的交互逻辑
    /// </summary>
    public partial class PropertyTablePage : ThemedWindow
	{
        public string currentLayername;
        public IFeatureSelection featureSel;
        private readonly AxMapControl mapPage;
        public PropertyTablePage(AxMapControl axMapControl)
        {
            // DataContext is the window itself, so bindings in the XAML resolve against this
            // class's own properties.
            this.InitializeComponent();
            this.DataContext = this;
            mapPage = axMapControl;
        }

        /// <summary>
        /// The change callback pushes each new TableCollection straight into the tab group, so
        /// assigning ItemsSource is how tabs get created.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(TableCollection), typeof(PropertyTablePage), new PropertyMetadata(new TableCollection(), (s, e) =>
        {
            (s as PropertyTablePage).tabgroup.ItemsSource = e.NewValue as TableCollection;
        }));

        private TableCollection ItemsSource
        {
            get => (TableCollection)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public static readonly DependencyProperty SelectedIndexProperty = DependencyProperty.Register("SelectedIndex", typeof(int), typeof(PropertyTablePage), new PropertyMetadata(-1));

        private PropertyTableModel SelectedItem
        {
            get => tabgroup.SelectedItem?.DataContext as PropertyTableModel;
        }
        private int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }
        /// <summary>
        /// Walks every layer in the map, including layers nested in group layers, and returns the
        /// first one whose name contains inName as a substring; for example "Road" also matches
        /// "Roads2". It returns null when nothing matches.
        /// </summary>
        public static ILayer GetLayersByName(AxMapControl axMapControl, string inName)
        {
            var findedLayers = axMapControl.Map.Layers[null, true];

            ILayer layer = findedLayers.Next();
            while (layer != null)
            {
                if (layer.Name.Contains(inName))
                {
                    return layer;
                }
                layer = findedLayers.Next();
            }
            return null;
        }
        /// <summary>
        /// Reads the field from every feature in the layer and drops empty values. It then sorts
        /// numerically, and if any value fails to parse as a double it falls back to a plain string
        /// sort. Distinct runs after the sort and keeps the sorted order. It returns null when the
        /// layer is not a feature layer.
        /// </summary>
        public static List<string> GetAttributeValueByFields(ILayer pLayer, string fieldname)
        {
            var valulist = new List<string>();

            IFeatureLayer pFLayer = pLayer as IFeatureLayer;
            if (pFLayer == null)
                return null;
            IFeatureClass pFeatureClass = pFLayer.FeatureClass;
            IFields fields = pFeatureClass.Fields;
            IFeatureCursor pFeatureCursor = pFeatureClass.Search(null, false);
            IFeature pFeature = pFeatureCursor.NextFeature();
            int intfieldindex = fields.FindField(fieldname);
            while (pFeature != null)
            {
                string value = pFeature.Value[intfieldindex].ToString();
                if (!string.IsNullOrEmpty(value))
                    valulist.Add(value);
                pFeature = pFeatureCursor.NextFeature();
            }
            // For example, {"10","9","2"} sorts to 2, 9, 10 numerically, but if it also held "abc"
            // the whole list would be sorted as text instead.
            try
            {
                valulist.Sort((x, y) => Convert.ToDouble(x).CompareTo(Convert.ToDouble(y)));
            }
            catch
            {
                valulist.Sort();
            }

            return valulist.Distinct().ToList();
        }

        /// <summary>
        /// Lists each non-geometry field as "Name[Alias]", for example "ROAD_ID[Road Id]". It
        /// returns null when the layer has no feature class.
        /// </summary>
        public static List<string> GetAttributeFieldsByILayer(ILayer pLayer)
        {
            var valulist = new List<string>();
            IFeatureLayer pFLayer = pLayer as IFeatureLayer;
            if (pFLayer == null)
                return null;
            IFeatureClass pFeatureClass = pFLayer.FeatureClass;
            IFields fields = pFeatureClass.Fields;
            for (int i = 0; i < fields.FieldCount; i++)
            {
                if (fields.Field[i].Type != esriFieldType.esriFieldTypeGeometry)
                {
                    string cn = fields.Field[i].Name + "[" + fields.Field[i].AliasName + "]";
                    valulist.Add(cn);
                }
            }
            return valulist;
        }
        /// <summary>
        /// When set, each true bit index is used as an object ID for the next map selection instead
        /// of the grid's rows. It is cleared after one use.
        /// </summary>
        internal System.Collections.BitArray QueryIds { get; set; }
        
        /// <summary>
        /// Holds the grid of the active tab. The tab-change and selection-change handlers replace
        /// it.
        /// </summary>
        public DevExpress.Xpf.Grid.GridControl dataGrid = new DevExpress.Xpf.Grid.GridControl();
        /// <summary>
        /// Holds the full table of the active tab, so Show All can restore it after the grid was
        /// switched to a list of selected rows.
        /// </summary>
        DataTable dataTable = new DataTable();
        // The full table of each grid, kept while the grid shows only its selected rows.
        readonly Dictionary<DevExpress.Xpf.Grid.GridControl, DataTable> fullTables = new Dictionary<DevExpress.Xpf.Grid.GridControl, DataTable>();

        /// <summary>
        /// Replaces the layer's map selection on every grid selection change, then redraws only the
        /// selection layer of the map view.
        /// </summary>
        internal void DataGrid_SelectedChanged(object sender, DevExpress.Xpf.Grid.GridSelectionChangedEventArgs e)
        {
            dataGrid = ((DevExpress.Xpf.Docking.LayoutPanel)this.tabgroup.SelectedItem)?.Content as DevExpress.Xpf.Grid.GridControl;
            if (dataGrid == null || currentLayername == null)
            {
                return;
            }

            // The count shown is the grid's selection, even when the map selection below comes
            // from QueryIds.
            SelectedCount.Text = dataGrid.SelectedItems .Count.ToString();

            IFeatureLayer selectedoeProperty = GetLayersByName(mapPage, currentLayername) as IFeatureLayer;

            this.featureSel = selectedoeProperty as IFeatureSelection;
            IFeatureClass pFeatureClass = selectedoeProperty.FeatureClass;

            // The selection is cleared first, so the map ends up holding exactly the rows or IDs
            // added below, not a union with earlier picks.
            featureSel.Clear();

            if (QueryIds == null)
            {
                foreach (object obj in this.dataGrid.SelectedItems)
                {
                    // Column 0 of each row is taken as the feature's object ID.
                    int OID = Convert.ToInt32((obj as DataRowView).Row[0]);
                    featureSel.Add(pFeatureClass.GetFeature(OID));
                }
            }
            else
            {
                // The indices of the set bits become the object IDs to fetch; for example, bits 3
                // and 7 set select features 3 and 7.
                IFeatureCursor pFt = pFeatureClass.GetFeatures(Enumerable.Range(0, QueryIds.Length).Where(p => QueryIds[p]).ToArray(), false);
                IFeature feature = pFt != null ? pFt.NextFeature() : null;
                while (feature != null)
                {
                    featureSel.Add(feature);
                    feature = pFt.NextFeature();
                }
                // Reset so that the following selection changes go back to using the grid rows.
                QueryIds = null;
               
            }

            mapPage.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeoSelection, null, null);
        }


        /// <summary>
        /// Runs on every tab switch, and with null arguments after rows are appended. An empty tab
        /// group closes the window.
        /// </summary>
        internal void Tabgroup_SelectedItemChanged(object sender, DevExpress.Xpf.Docking.Base.SelectedItemChangedEventArgs e)
        {
            //关闭表格
            if (this.tabgroup.Items.Count == 0)
            {
                this.Close();
                return;
            }
            this.dataGrid = (this.tabgroup.SelectedItem as DevExpress.Xpf.Docking.LayoutPanel)?.Content as DevExpress.Xpf.Grid.GridControl;
            this.currentLayername = (this.tabgroup.SelectedItem as DevExpress.Xpf.Docking.LayoutPanel)?.Caption.ToString();

            SelectedCount.Text = this.dataGrid.SelectedItems.Count.ToString();

            // Removing before adding keeps each handler attached only once, however many times the
            // same tab is revisited.
            this.dataGrid.SelectionChanged -= this.DataGrid_SelectedChanged;
            this.dataGrid.SelectionChanged += this.DataGrid_SelectedChanged;
            this.dataGrid.MouseDoubleClick -= DataGrid_DbClick;
            this.dataGrid.MouseDoubleClick += DataGrid_DbClick;

            // A grid whose source is still a DataTable refreshes its stored full table. A grid
            // showing the selected-rows list leaves the stored table unchanged, so the full table
            // survives.
            if (this.dataGrid.ItemsSource is DataTable shownTable) fullTables[this.dataGrid] = shownTable;
            this.dataTable = fullTables.TryGetValue(this.dataGrid, out DataTable fullTable) ? fullTable : null;
            // The total row count comes from the full table rather than the grid's current source.
            // Go to Next uses it as its upper bound.
            TabRowsCount.Text = this.dataTable?.Rows.Count.ToString() ?? "0";
        }

        private void DataGrid_DbClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.ZoomToSelectdFeatures(mapPage, featureSel);
        }

        private void Tabgroup_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            currentLayername = (this.tabgroup.SelectedItem as DevExpress.Xpf.Docking.LayoutPanel)?.Caption.ToString();
        }

        //按属性选择
        private void SelectedByAttribute_Click(object sender, RoutedEventArgs e)
        {
            SelectedByAttributePage selectedByAttributePage = new SelectedByAttributePage(mapPage, this);
            selectedByAttributePage.Show();
        }
        //定位到所选
        private void ZoomToSelected_Click(object sender, RoutedEventArgs e)
        {
            this.ZoomToSelectdFeatures(mapPage, featureSel);
        }
        /// <summary>
        /// Merges all selected geometries into one and pads it by a buffer of 0.1 times the value
        /// from GetMapUnitDiference. It then fits the map extent to the padded shape. It returns
        /// early when there is no selection.
        /// </summary>
        internal void ZoomToSelectdFeatures(AxMapControl MapControl, IFeatureSelection featureSel)
        {
            if (featureSel == null || featureSel.SelectionSet.Count == 0) return;
            EnumFeatureGeometryClass pEFG = new EnumFeatureGeometryClass();
            (pEFG as IEnumGeometryBind).BindGeometrySource(null, featureSel.SelectionSet);
            IEnumGeometry pEnumGeo = (IEnumGeometry)pEFG;
            IGeometry geo = (new ESRI.ArcGIS.Geometry.GeometryEnvironmentClass()).CreateGeometryFromEnumerator(pEnumGeo);
            IGeometry pBon = (geo as ESRI.ArcGIS.Geometry.ITopologicalOperator).Buffer(0.1 * WelleNo.Arcgis.Core.Tool.AxMapControlExtension.GetMapUnitDiference(MapControl, geo.Envelope));
           
            MapControl.Extent = pBon.Envelope;
            // With a single feature the fitted extent can be degenerate or tight. A point is shown
            // at a fixed scale of 150, and a polygon gets its scale doubled to zoom out by half.
            if (featureSel.SelectionSet.Count == 1)
            {
                ICursor pCursor;
                featureSel.SelectionSet.Search(null, false, out pCursor);
                IFeature pFeautre = (pCursor as IFeatureCursor).NextFeature();
                switch (pFeautre.Shape.GeometryType)
                {
                    case esriGeometryType.esriGeometryPoint:
                        MapControl.MapScale = 150;
                        break;
                    case esriGeometryType.esriGeometryPolygon:
                        MapControl.MapScale = MapControl.MapScale * 2;
                        break;
                    default:
                        break;
                }
            // The search cursor is a COM object and is released explicitly once the single feature
            // has been read.
            System.Runtime.InteropServices.Marshal.ReleaseComObject(pCursor);
            }
            MapControl.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeography, featureSel, geo.Envelope);
            MapControl.Refresh();
        }
        //清除所有已选
        private void ClearAllSelected_Click(object sender, RoutedEventArgs e)
        {
            // Clears the grid rows first, then empties the layer's map selection directly.
            this.dataGrid.UnselectAll();
            SelectedCount.Text = "0";

            IFeatureLayer selectedoeProperty = GetLayersByName(mapPage,currentLayername) as IFeatureLayer;

            this.featureSel = selectedoeProperty as IFeatureSelection;
            IFeatureClass pFeatureClass = selectedoeProperty.FeatureClass;
            featureSel.Clear();
        }

        //转到第一条记录
        private void GotoBeginRecord_Click(object sender, RoutedEventArgs e)
        {
            (this.dataGrid.View as DevExpress.Xpf.Grid.TableView).ScrollIntoView(0);
            this.dataGrid.SelectedItem = this.dataGrid.GetRow(0);
            this.dataGrid.View.FocusedRowHandle = (0);
            this.InputIndex.Text = "1";
        }
        //转到上一条记录
        private void GotoPreviousRecord_Click(object sender, RoutedEventArgs e)
        {
            // Stepping back stops at row handle 0, so pressing it on the first row does nothing.
            int index = this.dataGrid.View.FocusedRowHandle - 1;
            if (index >= 0)
            {
                // The selection handler is detached while stepping, so moving through records does
                // not rebuild the map selection; it is reattached afterwards.
                this.dataGrid.SelectionChanged -= this.DataGrid_SelectedChanged;
                // InputIndex shows 1-based positions, while row handles are 0-based.
                this.InputIndex.Text = (index + 1).ToString();
                this.dataGrid.SelectedItem = this.dataGrid.GetRow(index);
                this.dataGrid.View.FocusedRowHandle = (index);
                this.dataGrid.View.ScrollIntoView(index);
                this.dataGrid.SelectionChanged += this.DataGrid_SelectedChanged;
            }
        }
        /// <summary>
        /// Enter jumps to the 1-based record typed in InputIndex. For example, "3" selects row
        /// handle 2.
        /// </summary>
        private void GotoSpecificRecord(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                String index = this.InputIndex.Text;
                if (!String.IsNullOrEmpty(index))
                {
                    // Text that is not a number leaves the index at 0, which is out of range.
                    int.TryParse(index, out int intindex);
                    DataTable dataTable = this.dataGrid.ItemsSource as DataTable;
                    // The upper bound is the DataTable row count, or the list count when the grid
                    // shows only selected rows, so a valid index lies in [1, row count].
                    if (intindex <= (dataTable?.Rows.Count ?? (this.dataGrid.ItemsSource as System.Collections.IList)?.Count ?? 0) && intindex > 0)
                    {
                        this.dataGrid.Focus();
                        this.dataGrid.SelectionChanged -= this.DataGrid_SelectedChanged;
                        this.dataGrid.SelectedItem = this.dataGrid.GetRow(intindex - 1);
                        this.dataGrid.View.FocusedRowHandle = (intindex - 1);
                        this.dataGrid.View.ScrollIntoView(this.dataGrid.SelectedItem);
                        this.dataGrid.SelectionChanged += this.DataGrid_SelectedChanged;
                        return;
                    }
                    MessageService.ShowMessage("索引超出范围，请重新输入！\n" + "索引值为[1,总行数]");
                }
            }
        }
        private void GotoNextRecord_Click(object sender, RoutedEventArgs e)
        {
            this.dataGrid.Focus();
            int index = this.dataGrid.View.FocusedRowHandle + 1;
            // The bound is parsed from the displayed total, so it reflects the full table rather
            // than a selected-rows list.
            int totalrows = int.Parse(TabRowsCount.Text);
            if (index < totalrows)
            {
                this.dataGrid.SelectionChanged -= this.DataGrid_SelectedChanged;
                this.InputIndex.Text = (index + 1).ToString();
                this.dataGrid.SelectedItem = this.dataGrid.GetRow(index);
                this.dataGrid.View.FocusedRowHandle = (index);
                this.dataGrid.View.ScrollIntoView(this.dataGrid.SelectedItem);
                this.dataGrid.SelectionChanged += this.DataGrid_SelectedChanged;
            }
        }
        /// <summary>
        /// Only works while the grid shows a DataTable. When the table has not yet been read to the
        /// end, the remaining rows are loaded first.
        /// </summary>
        private void GotoEndRecord_Click(object sender, RoutedEventArgs e)
        {
            if (this.dataGrid.ItemsSource == null)
            {
                return;
            }
            DataTable dataTable = this.dataGrid.ItemsSource as DataTable;

            //读取剩余行
            if (dataTable == null)
            {
                return;
            }
            if (!CallOpenAttributeTabPage.Current.readToEndList.Contains(this.dataGrid))
            {
                // The count of rows already loaded is passed to GetAttributesTable. The number it
                // returns is added to that count, and the grid is marked as fully read so this
                // load happens once.
                int datagridlength = CallOpenAttributeTabPage.Current.datagridlength[this.dataGrid];
                int remainLength = PropertyTableModel.GetAttributesTable(this.dataGrid.Tag as IFeatureClass, dataTable, datagridlength, 0);
                CallOpenAttributeTabPage.Current.datagridlength[this.dataGrid] = datagridlength + remainLength;
                CallOpenAttributeTabPage.Current.readToEndList.Add(this.dataGrid);
                // Re-runs the tab logic so the stored full table and TabRowsCount take in the
                // newly appended rows.
                this.Tabgroup_SelectedItemChanged(null, null);
            }


            (this.dataGrid.View as DevExpress.Xpf.Grid.TableView).ScrollIntoView(dataTable.Rows.Count - 1);
            this.dataGrid.SelectedItem = this.dataGrid.GetRow(dataTable.Rows.Count - 1);
            this.dataGrid.View.FocusedRowHandle = (dataTable.Rows.Count - 1);
            this.InputIndex.Text = dataTable.Rows.Count.ToString();
        }
        /// <summary>
        /// Restores the full table stored for the active tab.
        /// </summary>
        private void ShowAllRecords_Click(object sender, RoutedEventArgs e)
        {
            this.dataGrid.ItemsSource = this.dataTable;
        }
        /// <summary>
        /// Replaces the source with a snapshot list of the currently selected row objects, so rows
        /// selected later do not appear until this is pressed again.
        /// </summary>
        private void ShowSelectedRecords_Click(object sender, RoutedEventArgs e)
        {
            this.dataGrid.ItemsSource = this.dataGrid.SelectedItems.Cast<object>().ToList();
        }
    }
}

/*
 * Builds a context-menu item that opens the attributes of the feature layer chosen in the
 * table-of-contents control as a tab in one shared window, with one tab per layer name. Each tab's
 * grid is filled in batches: PropertyTableModel.GetAttributesTable is called with an offset and a
 * count of 500, and the returned row count is added to that grid's entry in datagridlength.
 * Further batches are read when the tab loads and when scrolling nears the end of the loaded rows.
 * A grid that gets no more rows is recorded in readToEndList. Map selection changes are mirrored
 * onto the current tab's rows by matching feature OIDs, and a column menu runs the CalculateField
 * geoprocessing tool and then reloads that grid.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.Geodatabase;
using WelleNo.Arcgis.Core.Tool;
using WelleNo.Arcgis.Controls.Model;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Docking;
using WelleNo.Utility.Common;
using WelleNo.Plugin.Extension;
using DevExpress.Xpf.Bars;
using System.Windows;
using WelleNo.Plugin;
using DevExpress.Xpf.Core;

namespace WelleNo.Arcgis.Controls.View
{
    public class CallOpenAttributeTabPage
    {
        private readonly AxMapControl MapControl;
        /// <summary>
        /// The window that holds every tab; it is reused until it closes, and is then replaced by a
        /// fresh page for the next open.
        /// </summary>
        private PropertyTablePage tocAttributeWindowPage;
        private ToolStripMenuItem attributeTableMenuItem;
        private readonly AxTOCControl TocControl;
        /// <summary>
        /// Set on each open click to the layer chosen in the table of contents; the field
        /// calculator later reads this layer rather than the grid's own Tag.
        /// </summary>
        private ILayer pLayer;
        /// <summary>
        /// Null while no window is shown; set when the first tab opens and cleared by the Closed
        /// handler, so Show is called only once per window.
        /// </summary>
        private ThemedWindow win;

        /// <summary>
        /// Refers to the most recently constructed instance.
        /// </summary>
        public static CallOpenAttributeTabPage Current { get; private set; }

        public ToolStripMenuItem AttributeTableMenuItem { get => attributeTableMenuItem; set => attributeTableMenuItem = value; }

        public CallOpenAttributeTabPage(AxMapControl mapControl, AxTOCControl axTOCControl, string caption = "打开属性表", System.Drawing.Image image = null)
        {
            Current = this;

            this.TocControl = axTOCControl;
            MapControl = mapControl;

            // One page is created up front so that tabs for several layers share a single window.
            tocAttributeWindowPage = new PropertyTablePage(MapControl);
            MapControl.OnSelectionChanged -= SelectionChanged;
            MapControl.OnSelectionChanged += SelectionChanged;
            // Clicking the menu item runs OpenAttributeTable_Click.
            AttributeTableMenuItem = new ToolStripMenuItem(caption, image, OpenAttributeTable_Click);
        }

        private void SelectionChanged(object sender, EventArgs e)
        {
            // Nothing is synced until a tab has set currentLayername, so map selection changes
            // before that are ignored.
            if (tocAttributeWindowPage == null || tocAttributeWindowPage?.currentLayername == null)
                return;
            // Only the layer shown in the current tab is synced; selections on other layers leave
            // the grid as it is.
            ILayer layer = PropertyTablePage.GetLayersByName(MapControl, tocAttributeWindowPage.currentLayername);
            if (layer is IFeatureLayer f)
            {
                //刷新表中选中项
                GridControl g = tocAttributeWindowPage.dataGrid;
                if (g?.ItemsSource != null && f != null)
                {
                    List<int> ids = new List<int>();
                    IFeatureSelection pFeatureSelection = (IFeatureSelection)f;
                    if (pFeatureSelection.SelectionSet?.Count > 0)
                    {

                        // A null filter returns every selected row.
                        pFeatureSelection.SelectionSet.Search(null, false, out ICursor tempCursor);
                        if (tempCursor is IFeatureCursor c)
                        {
                            IFeature feat = c.NextFeature();
                            while (feat != null)
                            {
                                ids.Add(feat.OID);
                                feat = c.NextFeature();
                            }

                            // Only rows already loaded into the grid can be reselected, so
                            // selected features beyond the last batch stay unmarked. For example,
                            // OIDs {3, 7, 900} with 500 rows loaded mark only two rows.
                            g.SelectedItems.Clear();
                            foreach (DataRowView item in g.VisibleItems)
                            {
                                // Relies on the first column of each row holding the OID.
                                if (ids.Contains(Convert.ToInt32(item.Row[0])))
                                {
                                    g.SelectedItems.Add(item);
                                }
                            }
                            // Releases the COM cursor once all OIDs are read.
                            Marshal.ReleaseComObject(c);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 当前GridControl，备用
        /// </summary>
        private GridControl _currentGrid = null;

        /// <summary>
        /// 打开属性表
        /// </summary>
        private void OpenAttributeTable_Click(object sender, EventArgs e)
        {
            try
            {
                esriTOCControlItem pItem = new esriTOCControlItem();
                pLayer = null;
                IBasicMap map = null;
                object other = null;
                object index = null;
                // GetSelectedItem fills pLayer and the other ref arguments from the
                // table-of-contents selection.
                TocControl.GetSelectedItem(ref pItem, ref map, ref pLayer, ref other, ref index);

                if (pLayer != null && pLayer is IFeatureLayer l)
                {
                    #region 切换到已打开的表
                    // Tabs are matched by caption against the layer name; a match brings that tab
                    // forward and returns without building a new grid.
                    for (int i = 0; i < tocAttributeWindowPage?.tabgroup.Items.Count; i++)
                    {
                        if (tocAttributeWindowPage?.tabgroup.Items[i].Caption.ToString() == l.Name)
                        {
                            tocAttributeWindowPage.tabgroup.SelectedTabIndex = i;
                            return;
                        }
                    }

                    // OIDs of the features selected on the map are collected now and applied to
                    // the rows once the grid loads.
                    List<int> ids = new List<int>();
                    IFeatureSelection pFeatureSelection = (IFeatureSelection)l;
                    if (pFeatureSelection.SelectionSet?.Count > 0)
                    {
                        pFeatureSelection.SelectionSet.Search(null, false, out ICursor tempCursor);
                        if (tempCursor is IFeatureCursor c)
                        {
                            IFeature feat = c.NextFeature();
                            while (feat != null)
                            {
                                ids.Add(feat.OID);
                                feat = c.NextFeature();
                            }
                            Marshal.ReleaseComObject(c);
                        }
                    }

                    var pFeatureClass = l.FeatureClass;
                    LayoutPanel layoutPanel = new LayoutPanel();
                    layoutPanel.Caption = l.Name;

                    // The feature class in Tag lets the scroll handler read more rows for this
                    // grid.
                    GridControl dataGrid = new GridControl()
                    {
                        Tag = pFeatureClass
                    };
                    dataGrid.SelectionMode = MultiSelectMode.Row;
                    TableView view = new TableView();
                    dataGrid.View = view;
                    dataGrid.AutoGeneratedColumns += DataGrid_AutoGeneratedColumns;
                    view.ShowGroupPanel = false;
                    view.AllowEditing = false;
                    view.ShowGridMenu += TableView_ShowGridMenu;

                    //设置滚动条监听器
                    view.AddHandler(ScrollViewer.ScrollChangedEvent, new ScrollChangedEventHandler(TableView_ScrollChanged));

                    // The grid declares no columns: it generates one per field of the table, and
                    // DataGrid_AutoGeneratedColumns then gives them the fields' captions.
                    dataGrid.AutoGenerateColumns = AutoGenerateColumnsMode.AddNew;

                    #region 动态加载数据绑定
                    // Each Loaded event appends the next batch at the offset stored for this grid.
                    // ItemsSource and the initial selection are set only the first time, when
                    // ItemsSource is still null.
                    dataGrid.Loaded += (s, args) =>
                    {
                        DataTable table = (s as GridControl).ItemsSource is DataTable ? (DataTable)(s as GridControl).ItemsSource : new DataTable();
                        //初始加载数据
                        int readrow = PropertyTableModel.GetAttributesTable(pFeatureClass, table, datagridlength[s as GridControl], 500);
                        if ((s as GridControl).ItemsSource == null)
                        {
                            (s as GridControl).ItemsSource = table;

                            dataGrid.SelectedItems.Clear();
                            foreach (DataRowView item in dataGrid.VisibleItems)
                            {
                                if (ids.Contains(Convert.ToInt32(item.Row[0])))
                                {
                                    dataGrid.SelectedItems.Add(item);
                                }
                            }
                        }
                        datagridlength[s as GridControl] = datagridlength[s as GridControl] + readrow;

                        //吸顶。Loaded后VisibleItems有数据，从而触发更新AssistantTitle。
                        (Window.GetWindow(s as GridControl as System.Windows.DependencyObject) as PropertyTablePage).Tabgroup_SelectedItemChanged(null, null);
                    };
                    #endregion

                    //分页加载tab页
                    VirtualizingPanel.SetIsVirtualizingWhenGrouping(dataGrid, true);

                    layoutPanel.Content = dataGrid;
                    // The starting offset must be stored before the panel is added, because the
                    // Loaded handler reads it.
                    datagridlength[dataGrid] = 0;
                    tocAttributeWindowPage.tabgroup.Add(layoutPanel);
                    // Moves the selection to the last visible tab. For example, 3 visible tabs
                    // with index 0 selected gives 3 - 0 - 1 = 2, so the new tab at index 2 is
                    // selected.
                    var willSelectTab = tocAttributeWindowPage.tabgroup.VisiblePagesCount - tocAttributeWindowPage.tabgroup.SelectedTabIndex - 1;
                    tocAttributeWindowPage.tabgroup.SelectedTabIndex += willSelectTab;
                    if (win == null)
                    {
                        win = tocAttributeWindowPage;
                        win.Show();
                        // Closing empties the tables already read and forgets all offsets. It then
                        // builds a new page, so the next open starts with a fresh window.
                        win.Closed += (s, o) =>
                        {
                            win = null;
                            tocAttributeWindowPage.currentLayername = null;

                            //datagrid that has been read
                            //已经读取的datagrid
                            datagridlength.Keys.Where(p => p.ItemsSource != null).Select(p => ((p.ItemsSource as DataTable))).ForEach(p => p?.Clear());

                            datagridlength.Clear();

                            tocAttributeWindowPage = new PropertyTablePage(MapControl);
                        };
                    }
                    else
                    {
                        win = tocAttributeWindowPage;
                    }

                    #endregion
                }
                else
                {
                    // Raster and other non-feature layers only produce a message.
                    MessageService.ShowMessage("该图层不是矢量图层，无法查看属性表！");
                }

            }
            catch (Exception ex)
            {
                // Any exception in opening is logged rather than thrown to the menu.
                LogHelper.Error("地图主视图-内容列表右键打开主视图时出错", ex);
            }

        }

        /// <summary>
        /// 替换显示的表头为字段别名
        /// </summary>
        private void DataGrid_AutoGeneratedColumns(object sender, RoutedEventArgs e)
        {
            GridControl grid = sender as GridControl;

            // Headers are replaced only when the grid is bound to a DataTable; each matching
            // column takes that DataColumn's Caption.
            DataTable dataTable = grid.ItemsSource as DataTable;
            if (dataTable == null)
                return;
            foreach (GridColumn item in grid.Columns)
            {
                if (dataTable.Columns.Contains(item.FieldName))
                {
                    string tter = dataTable.Columns[item.FieldName].Caption;
                    if (tter != null)
                    {
                        item.Header = tter;
                    }
                }
            }
        }

        private void TableView_ShowGridMenu(object sender, GridMenuEventArgs e)
        {
            // Records which grid's column menu was opened, so the calculator reloads that grid.
            _currentGrid = ((TableView)sender).Parent as GridControl;
            if (e.MenuType == GridMenuType.Column)
            {
                // The column menu's own items are removed, leaving only the field calculator
                // entry.
                e.MenuInfo.Menu.Items.Clear();
                BarButtonItem bi = new BarButtonItem() { Name = "字段计算器", Content = "字段计算器" };
                bi.ItemClick += Bi_ItemClick;
                e.Customizations.Add(bi);
            }
        }

        private void Bi_ItemClick(object sender, ItemClickEventArgs e)
        {
            GridColumnMenuInfo columnMenu = e.Item.DataContext as GridColumnMenuInfo;

            IFeatureLayer2 ifl = pLayer as IFeatureLayer2;
            IDataset fc = ifl.FeatureClass as IDataset;
            // The in_table path gets ".shp" only for shapefile sources; other sources get no
            // extension.
            string endStr = ifl.DataSourceType.ToString();  //初始化后缀名            
            if (endStr.Contains("Shapefile"))
            {
                endStr = ".shp";
            }
            else { endStr = ""; }
            IWorkspace iws = fc.Workspace;
            string ewPath = iws.PathName;

            //如果是sde空间库，生成临时连接文件
            if (iws.Type == esriWorkspaceType.esriRemoteDatabaseWorkspace)
            {
                // For a remote database the tool needs a connection file path. One named from the
                // current file time is written to the sdetemp folder under the program root and
                // used as the workspace path.
                string wkes = PathHelper.GetCurrentRootPath() + "sdetemp";
                if (!System.IO.Directory.Exists(wkes))
                {
                    System.IO.Directory.CreateDirectory(wkes);
                }
                string ewn = DateTime.Now.ToFileTime().ToString() + ".sde";

                ewPath = wkes + "\\" + ewn;

                iws.WorkspaceFactory.Create(wkes, ewn, iws.ConnectionProperties, 0);
            }

            Dictionary<string, string> parameters = new Dictionary<string, string>();
            string jsName = fc.Name;
            // Qualified names keep only the last part; for example "db.owner.Parcels" becomes
            // "Parcels".
            if (fc.Name.Contains("."))
            {
                string[] names = fc.Name.Split('.');
                jsName = names[names.Length - 1];
            }
            parameters.Add("in_table", ewPath + "\\" + jsName + endStr);
            parameters.Add("field", columnMenu.Column.FieldName);
            parameters.Add("expression_type", "PYTHON");

            // Runs CalculateField through its dialog; Key reports success and Value carries the
            // tool messages.
            KeyValuePair<bool, IGPMessages> rm = GPTool.RunGeoprocessingUi("Data Management Tools", "CalculateField", parameters);
            if (rm.Key)
            {
                IFeatureClass featureClass = (pLayer as IFeatureLayer).FeatureClass;
                DataTable dataTable = new DataTable();
                // The reload reads one batch of 500 that ends at the count already read. For
                // example, 1200 read gives offset 700, while 300 read gives offset 0.
                int readrow = datagridlength[_currentGrid];
                if (readrow < 500)
                {
                    readrow = 0;
                }
                else
                {
                    readrow = readrow - 500;
                }
                PropertyTableModel.GetAttributesTable(featureClass, dataTable, readrow, 500);
                // The grid is rebound to a new table holding only that batch.
                _currentGrid.ItemsSource = dataTable;

                if (rm.Value != null)
                {
                    LogHelper.Info(rm.Value.ToString());
                }
            }
            else
            {
                if (rm.Value != null)
                {
                    // On failure the tool messages are logged as an error.
                    LogHelper.Error(((IGPMessages)rm.Value).ToString());
                }
            }
        }

        /// 禁止在主线程做大量遍历判断
        private void TableView_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            GridControl grid = ((TableView)sender).Parent as GridControl;
            // Grids with no DataTable bound yet are skipped.
            if (grid.ItemsSource == null) return;
            var dataTable = grid.ItemsSource as DataTable;
            if (dataTable == null) return;

            ///说明上次进来的时候就没有数据了，防止重复进入
            if (readToEndList.Contains(grid))
                return;

            // Loads another batch when the top offset comes within 50 of the loaded row count. For
            // example, with 500 rows an offset of 450 triggers a read starting at the stored
            // offset.
            if (e.VerticalOffset + 50 >= dataTable.Rows.Count)
            {
                int readrow = PropertyTableModel.GetAttributesTable(grid.Tag as IFeatureClass, dataTable, datagridlength[grid], 500);
                datagridlength[grid] = datagridlength[grid] + readrow;
                // A batch of zero rows marks the grid as fully read.
                if (readrow == 0)
                    readToEndList.Add(grid);

                //吸顶。Loaded后VisibleItems有数据，从而触发更新AssistantTitle。
                (Window.GetWindow(grid as System.Windows.DependencyObject) as PropertyTablePage).Tabgroup_SelectedItemChanged(null, null);
            }
        }

        //用来判断已经读取的datagrid数量
        internal Dictionary<GridControl, int> datagridlength = new Dictionary<DevExpress.Xpf.Grid.GridControl, int>();

        //用来判断已经读取完的datagrid，避免重复读取空数据
        internal List<GridControl> readToEndList = new List<DevExpress.Xpf.Grid.GridControl>();
    }
}

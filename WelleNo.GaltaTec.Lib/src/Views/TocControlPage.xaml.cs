/*
 * Provides a table-of-contents panel for an ArcGIS map. The TOC control is created on first load,
 * and each right-click builds a context menu for what was hit: empty space or a group layer, or a
 * single layer. The menu handlers read the TOC's selected item and act on CurrentMapControl, which
 * the owner must assign before any menu is used. They zoom, remove a layer and release its
 * workspace schema lock, add groups or shapefile layers, or open a layer property sheet. Icons are
 * loaded from files under path each time a menu is built.
 */
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.CartoUI;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using WelleNo.Arcgis.Controls;
using WelleNo.Arcgis.Controls.View;
using WelleNo.Plugin;
using WelleNo.Utility.Common;
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using WinFormsControl = System.Windows.Forms.Control;
using WinFormsToolStripItem = System.Windows.Forms.ToolStripItem;

namespace WelleNo.GaltaTec.Lib.Views
{
    public partial class TocControlPage : UserControl
    {
        /// <summary>
        /// Null until UserControl_Loaded first runs, so it cannot be used from the constructor.
        /// </summary>
        public AxTOCControl TocControl { get; private set; }
        private AxMapControl mapControl;
        public AxMapControl CurrentMapControl
        {
            get { return mapControl; }
            set { mapControl = value; }
        }
        /// <summary>
        /// Kept in fields so the right-click handler can enable or disable them right after the
        /// matching menu is built.
        /// </summary>
        private System.Windows.Forms.ToolStripMenuItem attributeTabMenuItem;
        private System.Windows.Forms.ToolStripMenuItem removeMenuItem;
        private ILocalization Localization { get; set; }
        /// <summary>
        /// Icon folder under the application root; Image.FromFile throws if any named icon is
        /// missing, and then the menu never appears.
        /// </summary>
        private string path = PathHelper.GetCurrentRootPath() + @"images\图层右键\";
        public TocControlPage(ILocalization localization)
        {
            Localization = localization;
            this.InitializeComponent();
        }

        /// <summary>
        /// Loaded can fire more than once for the same control, so the early return keeps a single
        /// TOC control as the host's child.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.TocControl != null)
            {
                return;
            }
            this.TocControl = new AxTOCControl();
            this.tocHost.Child = this.TocControl;
            ((System.ComponentModel.ISupportInitialize)TocControl).BeginInit();
            // Removing the handler before adding it keeps a single subscription even if this code
            // runs again.
            TocControl.OnMouseDown -= TocControl_OnMouseDown;
            TocControl.OnMouseDown += TocControl_OnMouseDown;
            TocControl.EnableLayerDragDrop = true;
            ((System.ComponentModel.ISupportInitialize)TocControl).EndInit();
        }

        private void TocControl_OnMouseDown(object sender, ITOCControlEvents_OnMouseDownEvent e)
        {//图层树右键
            // Button value 2 is the right mouse button; other clicks get no menu here.
            if (e.button == 2)
            {
                // HitTest fills these by reference; layer stays null when the click hits no layer.
                esriTOCControlItem item = new esriTOCControlItem();
                IBasicMap map = new Map();
                ILayer layer = null;
                object other = new object();
                object index = new object();
                this.TocControl.HitTest(e.x, e.y, ref item, ref map, ref layer, ref other, ref index);
                // Empty space and group layers share the group menu; Remove is enabled only when a
                // group layer was actually hit.
                if (layer == null || layer is IGroupLayer)
                {
                    this.TocControl.ContextMenuStrip = GetGroupMenuStrip();
                    removeMenuItem.Enabled = layer == null ? false : true;
                }
                else
                {
                    this.TocControl.ContextMenuStrip = GetLayerMenuStrip();
                    // Only feature layers have an attribute table, so the item is disabled for
                    // every other layer type.
                    attributeTabMenuItem.Enabled = layer is IFeatureLayer;
                }
                // A new menu strip is built for every right-click and assigned to the control
                // before it is shown at the click point.
                this.TocControl.ContextMenuStrip.Show(TocControl, e.x, e.y);
            }
        }
        private System.Windows.Forms.ContextMenuStrip GetGroupMenuStrip()
        {
            System.Windows.Forms.ContextMenuStrip contextMenuStrip = new System.Windows.Forms.ContextMenuStrip
            {
                Items = { { Localization.GetString("AddDataString"), System.Drawing.Image.FromFile(path+"添加数据.png"),new EventHandler(AddData_Click) },
                    { Localization.GetString("NewGroupString"), System.Drawing.Image.FromFile(path+"新建图层组.png"),new EventHandler(NewGroupLayer_Click) },
                    { Localization.GetString("ZoomToLayerString"), System.Drawing.Image.FromFile(path+"缩放到图层.png"),new EventHandler(ZoomTolayer_Click) }
                }
            };
            // Remove is added on its own so the field holds the exact item shown in this menu.
            removeMenuItem = new System.Windows.Forms.ToolStripMenuItem(Localization.GetString("RemoveString"), System.Drawing.Image.FromFile(path + "移除.png"), new EventHandler(Remove_Click));
            contextMenuStrip.Items.Add(removeMenuItem);

            return contextMenuStrip;
        }

        private System.Windows.Forms.ContextMenuStrip GetLayerMenuStrip()
        {
            System.Windows.Forms.ContextMenuStrip contextMenuStrip = new System.Windows.Forms.ContextMenuStrip();
            // CallOpenAttributeTabPage receives both controls, and its menu item is stored so the
            // right-click handler can set its Enabled state.
            var attMenuItem = new CallOpenAttributeTabPage(this.CurrentMapControl, this.TocControl, Localization.GetString("AttributeTableString"), System.Drawing.Image.FromFile(path + "打开属性表.png"));
            attributeTabMenuItem = attMenuItem.AttributeTableMenuItem;
            contextMenuStrip.Items.Add(attributeTabMenuItem);
            contextMenuStrip.Items.Add(Localization.GetString("PropertiesString"), System.Drawing.Image.FromFile(path + "属性.png"), new EventHandler(Properties_Click));
            contextMenuStrip.Items.Add(Localization.GetString("ZoomToLayerString"), System.Drawing.Image.FromFile(path + "缩放到图层.png"), new EventHandler(ZoomTolayer_Click));
            contextMenuStrip.Items.Add(Localization.GetString("RemoveString"), System.Drawing.Image.FromFile(path + "移除.png"), new EventHandler(Remove_Click));
            return contextMenuStrip;
        }

        /// <summary>
        /// Acts on the layer currently selected in the TOC; with no selection nothing happens.
        /// </summary>
        private void ZoomTolayer_Click(object sender, EventArgs e)
        {
            esriTOCControlItem item = new esriTOCControlItem();
            ILayer selectlayer = null;
            IBasicMap map = null;
            object obj = null;
            object obj2 = null;
            this.TocControl.GetSelectedItem(ref item, ref map, ref selectlayer, ref obj, ref obj2);
            if (selectlayer != null)
            {
                // Setting the extent to the layer's area of interest zooms to it, and a full
                // refresh redraws every phase.
                CurrentMapControl.ActiveView.Extent = selectlayer.AreaOfInterest;
                CurrentMapControl.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewAll, null, null);
            }
        }

        private void Remove_Click(object sender, EventArgs e)
        {
            esriTOCControlItem item = new esriTOCControlItem();
            ILayer selectlayer = null;
            IBasicMap map = null;
            object obj = null;
            object obj2 = null;
            this.TocControl.GetSelectedItem(ref item, ref map, ref selectlayer, ref obj, ref obj2);
            if (selectlayer != null)
            {
                try
                {
                    // The layer leaves the map first, and the workspace lookup below then throws
                    // for any layer that is not an IDataset. The empty catch turns that case into
                    // a plain removal.
                    this.CurrentMapControl.Map.DeleteLayer(selectlayer);
                    //删除对移除工作空间的锁
                    IWorkspaceFactory powerFac = (selectlayer as IDataset).Workspace.WorkspaceFactory;
                    IWorkspaceFactoryLockControl lockControl = powerFac as IWorkspaceFactoryLockControl;
                    // Schema locking is turned off for the whole workspace factory, not just this
                    // layer's data, and only when it is currently on.
                    if (lockControl != null && lockControl.SchemaLockingEnabled)
                    {
                        lockControl.DisableSchemaLocking();
                    }
                    Marshal.ReleaseComObject(powerFac);
                }
                catch (Exception)
                {
                }
            }
            // Refreshes the geography phase even when nothing was selected or the removal failed.
            CurrentMapControl.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeography, null, null);

        }

        private void NewGroupLayer_Click(object sender, EventArgs e)
        {
            esriTOCControlItem item = new esriTOCControlItem();
            ILayer block = null;
            IBasicMap map = null;
            object obj = null;
            object obj2 = null;
            this.TocControl.GetSelectedItem(ref item, ref map, ref block, ref obj, ref obj2);
            IGroupLayer newGroupLayer = new GroupLayerClass();
            var mapLayers = (IMapLayers)CurrentMapControl.Map;
            var layer = block as IGroupLayer;
            // A selected group layer gets the new group at index 0, the top of that group;
            // otherwise the new group is added to the map itself.
            if (layer != null)
            {
                mapLayers.InsertLayerInGroup(layer, newGroupLayer, true, 0);
            }
            else
            {
                mapLayers.AddLayer(newGroupLayer);
            }
        }

        private void AddData_Click(object sender, EventArgs e)
        {
            esriTOCControlItem item = new esriTOCControlItem();
            ILayer block = null;
            IBasicMap map = null;
            object obj = null;
            object obj2 = null;
            this.TocControl.GetSelectedItem(ref item, ref map, ref block, ref obj, ref obj2);
            // Opens a file picker filtered to shapefiles; a null layer list means nothing was
            // chosen, so the method returns.
            var files = Extensions.StorageItemPickerExtensions.UseDefaultFileReader(new StorageItemPicker(null));
            files.UseFilter("shp文件");
            var addToTocLayers = files.OpenLayer();
            if (addToTocLayers == null)
            {
                return;
            }
            IMapLayers mapLayers = CurrentMapControl.Map as IMapLayers;
            var gLayer = block as IGroupLayer;
            if (gLayer != null)
            {
                // Each layer is inserted at index 0, so they end up in reverse order: a list of A
                // then B leaves B above A in the group.
                addToTocLayers.ForEach(p => mapLayers.InsertLayerInGroup(gLayer, p, true, 0));
                return;
            }
            addToTocLayers.ForEach(p => mapLayers.AddLayer(p));
        }

        /// <summary>
        /// Shows the ArcGIS property sheet for the selected layer with five pages: general, source,
        /// drawing, fields and labels. After the dialog returns, the TOC and the map are updated,
        /// and the geography and selection phase is redrawn so any edits show.
        /// </summary>
        private void Properties_Click(object sender, EventArgs e)
        {
            esriTOCControlItem item = new esriTOCControlItem();
            ILayer selectlayer = null;
            IBasicMap map = null;
            object obj = null;
            object obj2 = null;
            this.TocControl.GetSelectedItem(ref item, ref map, ref selectlayer, ref obj, ref obj2);
            if (selectlayer != null)
            {
                ComPropertySheetClass comPropertySheetClass = new ComPropertySheetClass();
                comPropertySheetClass.Title = selectlayer.Name + " - " + Localization.GetString("PropertiesString");

                UID categoryID = new UIDClass();
                comPropertySheetClass.AddCategoryID(categoryID);

                IPropertyPage propertyPage = new GeneralLayerPropPageClass();
                comPropertySheetClass.AddPage(propertyPage);
                propertyPage = new FeatureLayerSourcePropertyPageClass();
                comPropertySheetClass.AddPage(propertyPage);
                propertyPage = new LayerDrawingPropertyPageClass();
                comPropertySheetClass.AddPage(propertyPage);
                propertyPage = new LayerFieldsPropertyPageClass();
                comPropertySheetClass.AddPage(propertyPage);
                propertyPage = new LayerLabelsPropertyPageClass();
                comPropertySheetClass.AddPage(propertyPage);
                //显示属性页
                ISet some = new SetClass();
                some.Add(selectlayer);
                // Reset rewinds the set's enumerator so the property pages read the layer from the
                // start.
                some.Reset();
                comPropertySheetClass.EditProperties(some, 0);

                this.TocControl.Update();
                CurrentMapControl.Update();
                CurrentMapControl.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeographySelection, null, null);
            }
        }
    }

}

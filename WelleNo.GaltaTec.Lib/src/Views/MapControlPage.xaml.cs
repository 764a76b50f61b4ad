/*
 * Hosts the main ArcGIS map view and its toolbar. On Loaded the page creates an AxMapControl,
 * wires its mouse events and registers it with the plugin provider. InitializeControls then links
 * the table of contents and opens the map document found under the application root, keeping its
 * extent as initialExtent. Middle-button drags pan the map, mouse moves are forwarded through
 * OnMapMouseMove, and the toolbar buttons each run a map tool on MapControl. The three base map
 * check boxes call BaseMapHelper with BaseMapService and leave at most one box checked.
 */
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.Geometry;
using WelleNo.Arcgis.Controls;
using WelleNo.Arcgis.Core.Tool;
using WelleNo.Document;
using WelleNo.Plugin;
using WelleNo.GaltaTec.Lib.Api;
using WelleNo.GaltaTec.Lib.DbModels;
using WelleNo.GaltaTec.Lib.Utility;
using WelleNo.Utility.Common;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace WelleNo.GaltaTec.Lib.Views
{
    /// <summary>
    /// MapControlPage.xaml 的交互逻辑
    /// </summary>
    public partial class MapControlPage
    {
        #region 成员变量
        /// <summary>
        /// Null until the page's Loaded event creates the control; the click handlers use it
        /// without a null check.
        /// </summary>
        public AxMapControl MapControl { get; private set; }

        public event System.EventHandler<object> OnMapMouseMove;

        public IService<BaseMapInfo> BaseMapService { get; }

        public ILocalization Localization { get; }

        /// <summary>
        /// Set only after the map document opens; it stays null if the document is missing or fails
        /// to open, and then BackToInitial_Click does nothing.
        /// </summary>
        public IEnvelope initialExtent { set; get; }
        #endregion

        #region 构造函数
        public MapControlPage(IService<BaseMapInfo> baseMapInfo, ILocalization localization)
        {
            InitializeComponent();
            BaseMapService = baseMapInfo;
            Localization = localization;
        }
        #endregion

        #region 事件
        private void AxMapControlPage_Loaded(object sender, RoutedEventArgs e)
        {
            MapControl = new AxMapControl();
            MapHost.Child = MapControl;
            // The control is placed in the host first, then its properties and handlers are set
            // between BeginInit and EndInit.
            MapControl.BeginInit();
            MapControl.OnMouseMove += this.OnMouseMove_Event;
            MapControl.OnMouseDown += OnMouseDown_Event;
            MapControl.OnExtentUpdated += (s, p) => { };
            MapControl.ShowScrollbars = false;
            MapControl.EndInit();
            // The main map is handed to the windows that take an AxMapControl (001's map output, bookmarks, print preview...).
            AppHost.Current.PluginProvider.PluginDescriptors.AddSingleton(MapControl);
            // Runs after registration, so the map control exists when the TOC is bound to it and
            // the document is loaded into it.
            InitializeControls();
        }

        private void OnMouseDown_Event(object sender, IMapControlEvents2_OnMouseDownEvent e)
        {
            //鼠标中键滚轮
            if (e.button == 4)
            {
                // Button 4 is the middle button; Pan starts interactive panning that follows the
                // drag.
                MapControl.MousePointer = esriControlsMousePointer.esriPointerPan;
                MapControl.Pan();
            }

        }
        private void OnMouseMove_Event(object sender, IMapControlEvents2_OnMouseMoveEvent e)
        {
            OnMapMouseMove?.Invoke(sender, e);
            // Listeners are notified on every move first. The default cursor then comes back once
            // the middle button is no longer held and no tool is active, undoing the pan cursor
            // set on mouse down.
            if (e.button != 4 && MapControl.CurrentTool == null)
            {
                MapControl.MousePointer = esriControlsMousePointer.esriPointerDefault;
            }
        }

        private void InitializeControls()
        {
            var tocControlPage = AppHost.Current.PluginProvider.Get<TocControlPage>();

            // Only a TOC without a buddy is linked, so an existing binding to another map control
            // is left in place.
            if (tocControlPage.TocControl.Buddy == null)
            {
                tocControlPage.CurrentMapControl = MapControl;
                tocControlPage.TocControl.SetBuddyControl(MapControl);
                ExcuteLayerSymbolSelector.Setting(MapControl, tocControlPage.TocControl);
            }

            var mappath = $"{PathHelper.GetCurrentRootPath()}SaudiArabia\\SaudiArabia.mxd";

            if (File.Exists(mappath))
            {
                try
                {
                    IMapDocument mapDoc = new MapDocumentClass();

                    mapDoc.Open(mappath, string.Empty);

                    // The first map of the document becomes the displayed map, and its active view
                    // extent is both shown and remembered.
                    MapControl.Map = mapDoc.get_Map(0);
                    MapControl.Extent = mapDoc.ActiveView.Extent;

                    initialExtent = mapDoc.ActiveView.Extent;
                }
                catch (System.Exception e)
                {
                    // A failed open is only logged at debug level; the delayed reset below is
                    // still scheduled.
                    AppHost.Current.Logger?.Debug(e);
                }

                // After three seconds the view is reset to the document extent. The wait runs on a
                // thread-pool thread and the reset on the UI thread; after a failed open it does nothing.
                Task.Run(() =>
                {
                    Thread.Sleep(3000);

                    // Calls the button handler directly, with the button as sender, instead of
                    // raising a click.
                    Dispatcher.Invoke(new System.Action(() => BackToInitial_Click(BackToInitial, new RoutedEventArgs())));
                });
            }
        }
        #endregion

        #region 按钮事件
        private void Pan_Click(object sender, RoutedEventArgs e)
        {
            new PanMapTool().Execute(MapControl);
        }

        private void ZoomIn_Click(object sender, RoutedEventArgs e)
        {
            new ZoomInMapTool().Execute(MapControl);
        }

        private void ZoomOut_Click(object sender, RoutedEventArgs e)
        {
            new ZoomOutMapTool().Execute(MapControl);
        }

        private void ZoomInFixed_Click(object sender, RoutedEventArgs e)
        {
            new ZoomInFixedMapTool().Execute(MapControl);
        }

        private void ZoomOutFixed_Click(object sender, RoutedEventArgs e)
        {
            new ZoomOutFixedMapTool().Execute(MapControl);
        }

        private void Select_Click(object sender, RoutedEventArgs e)
        {
            new SelectElementMapTool().Execute(MapControl);
        }

        private void Identity_Click(object sender, RoutedEventArgs e)
        {
            new IdentityMapTool().Execute(MapControl);
        }

        private void BackToInitial_Click(object sender, RoutedEventArgs e)
        {
            if (initialExtent != null)
            {
                MapControl.Extent = initialExtent;
                // esriViewAll redraws every draw phase of the whole view after the extent change.
                MapControl.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewAll, null, null);
            }
        }

        private void BaseMap_Click(object sender, RoutedEventArgs e)
        {
            // Toggles the base map panel between Visible and Collapsed; a Hidden panel is left as
            // it is.
            switch (BaseMapButtons.Visibility)
            {
                case Visibility.Visible:
                    BaseMapButtons.Visibility = Visibility.Collapsed;
                    break;
                case Visibility.Collapsed:
                    BaseMapButtons.Visibility = Visibility.Visible;
                    break;
            }
        }

        #endregion

        #region 底图按钮
        private void FullExtent_Click(object sender, RoutedEventArgs e)
        {
            new FullExtentMapTool().Execute(MapControl);
        }

        //加载影像底图
        private void Image_Click(object sender, RoutedEventArgs e)
        {
            // WPF toggles a check box before raising Click, so IsChecked here already holds the
            // new state; its negation reaches ChangeBaseMap, keyed by the box's caption. The other
            // two boxes are then cleared.
            BaseMapHelper.ChangeBaseMap(imageCheckBox.Content.ToString(), !imageCheckBox.IsChecked.Value, BaseMapService);
            terrainCheckBox.IsChecked = false;
            altitudeCheckBox.IsChecked = false;
        }

        //加载地形底图
        private void Terrain_Click(object sender, RoutedEventArgs e)
        {
            BaseMapHelper.ChangeBaseMap(terrainCheckBox.Content.ToString(), !terrainCheckBox.IsChecked.Value, BaseMapService);
            imageCheckBox.IsChecked = false;
            altitudeCheckBox.IsChecked = false;
        }

        //加载高程底图
        private void Altitude_Click(object sender, RoutedEventArgs e)
        {
            BaseMapHelper.ChangeBaseMap(altitudeCheckBox.Content.ToString(), !altitudeCheckBox.IsChecked.Value, BaseMapService);
            imageCheckBox.IsChecked = false;
            terrainCheckBox.IsChecked = false;
        }

        #endregion
    }
}

/*
 * A WPF user control that wraps a DevExpress diagram designer with a shape toolbox list, a tools
 * panel and XML open/save. Its dependency properties push new values straight into named child
 * elements through change callbacks. The pan and connector toggles fall back to the pointer tool
 * when unchecked. Diagram events are re-raised as the control's own SelectionChanged,
 * AddingNewItem and ItemsDeleting events. GetDiagramSortResult walks the connectors to order
 * shapes from a start node to an end node. The parent window title is captured on load so that
 * later document loads can append the file name to it.
 */
using DevExpress.Diagram.Core;
using DevExpress.Diagram.Core.Layout;
using DevExpress.Diagram.Core.Native;
using DevExpress.Xpf.Diagram;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace WelleNo.Controls
{
    /// <summary>
    /// UserControlDiagram.xaml 的交互逻辑
    /// </summary>
    public partial class UserControlDiagram : UserControl
    {
        /// <summary>
        /// The callback mirrors the value into AutoHideButton, and AutoHideButton_Click writes the
        /// button state back, so the property and the toggle stay in step whichever side changes.
        /// Setting IsChecked from code does not raise Click, so this does not loop.
        /// </summary>
        public static readonly DependencyProperty IsAutoHideToolsPanelProperty =
            DependencyProperty.Register("IsAutoHideToolsPanel", typeof(bool), typeof(UserControlDiagram), new PropertyMetadata(false, (s, e) =>
            {
                (s as UserControlDiagram).AutoHideButton.IsChecked = (bool)e.NewValue;
            }));
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable<ItemWrapper>), typeof(UserControlDiagram), new PropertyMetadata(null, (s, e) =>
            {
                (s as UserControlDiagram).ListView.ItemsSource = e.NewValue as IEnumerable<ItemWrapper>;
            }));
        /// <summary>
        /// Until the first selection change this is an empty list, so readers get an empty list
        /// rather than null.
        /// </summary>
        public static readonly DependencyProperty SelectedItemsProperty =
            DependencyProperty.Register("SelectedItems", typeof(IReadOnlyList<DiagramItem>), typeof(UserControlDiagram), new PropertyMetadata(new List<DiagramItem>(0)));

        public static readonly DependencyProperty ToolboxLocationProperty =
            DependencyProperty.Register("ToolboxLocation", typeof(DiagramToolboxLocation), typeof(UserControlDiagram), new PropertyMetadata(DiagramToolboxLocation.Left, (s, e) =>
            {
                if (s is UserControlDiagram c)
                {
                    // Left maps to grid column 0 and any other value maps to column 2.
                    Grid.SetColumn(c.ListView, (DiagramToolboxLocation)e.NewValue == DiagramToolboxLocation.Left ? 0 : 2);
                }
            }));

        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(UserControlDiagram), new PropertyMetadata(false, (s, e) =>
            {
                if (s is UserControlDiagram c)
                {
                    // Read-only mode hides the toolbox and the tools panel as well as locking the
                    // diagram, so no editing entry points stay visible.
                    if ((bool)e.NewValue)
                    {
                        c.DiagramDesignerControl.IsReadOnly = true;
                        c.ListView.Visibility = Visibility.Collapsed;
                        c.ToolsPanel.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        c.DiagramDesignerControl.IsReadOnly = false;
                        c.ListView.Visibility = Visibility.Visible;
                        c.ToolsPanel.Visibility = Visibility.Visible;
                    }
                }
            }));
        public static readonly DependencyProperty CurrentDocumentFileProperty =
            DependencyProperty.Register("CurrentDocumentFile", typeof(string), typeof(UserControlDiagram), new PropertyMetadata(null));
        /// <summary>
        /// This is set only from the open dialog and is cleared only when that dialog returns an
        /// empty name. Saving through the save dialog does not update it.
        /// </summary>
        public string CurrentDocumentFile
        {
            get => (string)GetValue(CurrentDocumentFileProperty);
            private set => SetValue(CurrentDocumentFileProperty, value);
        }

        /// <summary>
        /// This is true once the show animation has begun, which stops MouseMove from restarting
        /// the storyboard on every pixel. The delayed hide in Border_MouseLeave resets it.
        /// </summary>
        private bool isToolPanelVisibled = false;
        private Window parentWindow;
        /// <summary>
        /// This is the title as it was on Loaded, used as the fixed base in DocumentLoaded so
        /// repeated loads replace the file name instead of stacking names.
        /// </summary>
        private string parentWindowTitle;
        public UserControlDiagram()
        {
            InitializeComponent();

            DiagramDesignerControl.ApplyTreeLayout(default(TreeLayoutSettings), SplitToConnectedComponentsMode.AllComponents);
            // Select is deferred, so each enumeration of this sequence builds fresh ItemWrapper
            // instances over the basic shape tools.
            ItemsSource = BasicShapes.Stencil.Tools.Select(p =>
            {
                ItemWrapper wrp = new ItemWrapper() { Tool = p };
                return wrp;
            });
            this.Loaded +=
                (s, e) =>
                {
                    // GetWindow returns null when the control is not hosted in a window, and then
                    // the title update in DocumentLoaded is skipped.
                    parentWindow = Window.GetWindow(this);
                    parentWindowTitle = parentWindow?.Title;
                    // The delegate is declared as null first so the lambda can call itself while
                    // walking the visual tree.
                    Action<DependencyObject> actionScale = null;
                    actionScale = (dp) =>
                    {
                        for (int c = VisualTreeHelper.GetChildrenCount(dp), i = 0; i < c; i++)
                        {
                            DependencyObject obj = VisualTreeHelper.GetChild(dp, i);
                            if (obj is RulerScalePresenter rc)
                            {
                                // The Y offset of every ruler scale label is zeroed and its X
                                // offset kept. This happens for presenters in the tree at the time
                                // of each Loaded event.
                                rc.LabelOffset = new Point(rc.LabelOffset.X, 0);
                            }
                            if (VisualTreeHelper.GetChildrenCount(obj) > 0)
                            {
                                actionScale(obj);
                            }
                        }
                    };
                    actionScale(DiagramDesignerControl);
                };
        }

        public IEnumerable<ItemWrapper> ItemsSource
        {
            get => (IEnumerable<ItemWrapper>)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public IReadOnlyList<DiagramItem> SelectedItems
        {
            get => (IReadOnlyList<DiagramItem>)GetValue(SelectedItemsProperty);
            private set => SetValue(SelectedItemsProperty, value);
        }
        public DiagramToolboxLocation ToolboxLocation
        {
            get => (DiagramToolboxLocation)GetValue(ToolboxLocationProperty);
            set => SetValue(ToolboxLocationProperty, value);
        }
        public bool IsReadOnly
        {
            get => (bool)GetValue(IsReadOnlyProperty);
            set => SetValue(IsReadOnlyProperty, value);
        }
        public DiagramControl DiagramItemCore => DiagramDesignerControl;
        public bool IsAutoHideToolsPanel
        {
            get => (bool)GetValue(IsAutoHideToolsPanelProperty);
            set => SetValue(IsAutoHideToolsPanelProperty, value);
        }
        public event EventHandler<IReadOnlyList<DiagramItem>> SelectionChanged;
        private void DiagramDesignerControl_SelectionChanged(object sender, DiagramSelectionChangedEventArgs e)
        {
            // The pattern fails only when the diagram's SelectedItems is null, and then neither
            // the property nor the event changes. An empty selection still yields an empty list
            // and raises the event.
            if (DiagramDesignerControl.SelectedItems?.Where(p => p != null).ToList() is List<DiagramItem> items)
            {
                SelectedItems = items;
                SelectionChanged?.Invoke(this, SelectedItems);
            }
        }

        /// <summary>
        /// 反回流程图排序的结果，排序结果一定是从起始节点到结束节点的完整排序
        /// </summary>
        /// <returns>排序结果</returns>
        public IReadOnlyList<IDiagramItem> GetDiagramSortResult()
        {
            // Self-loop connectors are dropped, so a shape linked to itself does not count as
            // having both incoming and outgoing links.
            List<IDiagramConnector> diagramConnectors = DiagramDesignerControl.Connectors().Where(p => p.BeginItem != p.EndItem).ToList();
            // The keys are the distinct non-null endpoints that are not connectors themselves.
            // StartCount counts outgoing links and EndCount counts incoming links, both starting
            // at zero.
            var shapes = diagramConnectors.Select(p => p.BeginItem).Union(diagramConnectors.Select(p => p.EndItem)).
                Where(p => p != null && !typeof(IDiagramConnector).IsAssignableFrom(p.GetType())).Distinct().
                ToDictionary(k => k, v => new { StartCount = 0, EndCount = 0 });

            diagramConnectors.ForEach(p =>
            {
                // Lookup is by reference. A null endpoint, or an endpoint that is a connector,
                // matches no key and is skipped.
                IDiagramItem key = shapes.Keys.FirstOrDefault(s => s == p.BeginItem);
                if (key != null)
                {
                    shapes[key] = new { StartCount = shapes[key].StartCount + 1, EndCount = shapes[key].EndCount };
                }
                key = shapes.Keys.FirstOrDefault(s => s == p.EndItem);
                if (key != null)
                {
                    shapes[key] = new { StartCount = shapes[key].StartCount, EndCount = shapes[key].EndCount + 1 };
                }
            });
            // The begin item is the first shape with no incoming link and the end item the first
            // with no outgoing link, in dictionary order. For example, with A→B and B→C, A has 1
            // out and 0 in and C has 0 out and 1 in, so A is the begin item and C the end item.
            var beginItemKey = shapes.FirstOrDefault(p => p.Value.EndCount == 0).Key;
            var endItemKey = shapes.FirstOrDefault(p => p.Value.StartCount == 0).Key;
            if (beginItemKey == null || endItemKey == null)
            {
                // This is null when there are no connectors, or when every shape has both incoming
                // and outgoing links, as on a closed cycle.
                return null;
            }
            List<IDiagramItem> sortList = new List<IDiagramItem>() { beginItemKey };
            // sortList grows while it is being iterated, so each appended successor is visited in
            // turn. The end item is kept out until after the loop.
            for (var index = 0; index < sortList.Count; index++)
            {
                IDiagramItem node = sortList[index];
                var nodes = diagramConnectors.Where(p => p.BeginItem == node).Where(p => p.EndItem != endItemKey).Select(p => p.EndItem).ToList();
                nodes.ForEach(p =>
                {
                    // A successor already in the list is moved to the end, and index steps back
                    // when it sat before the current node so that no element is skipped. For
                    // example, with A→B, A→C, C→B and B→D, the list becomes A,B,C; at C, B is
                    // moved so the list is A,C,B and the result is A,C,B,D.
                    int position = sortList.IndexOf(p);
                    if (sortList.Remove(p) && position < index)
                    {
                        index--;
                    }
                });
                nodes.ForEach(p => sortList.Add(p));
            }
            sortList.Add(endItemKey);
            return sortList;
        }

        // 放大画布
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            DiagramDesignerControl.ZoomIn();
        }

        // 加载设置大小
        private void DiagramDesignerControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Fill mode is applied on first load here and again after every document load.
            DiagramDesignerControl.CanvasSizeMode = CanvasSizeMode.Fill;
        }
        private void DiagramDesignerControl_DocumentLoaded(object sender, DiagramDocumentLoadedEventArgs e)
        {
            DiagramDesignerControl.CanvasSizeMode = CanvasSizeMode.Fill;
            if (parentWindow != null)
            {
                // The title becomes the captured base, two spaces and the file name without its
                // extension. For example, "Editor" with flow.xml becomes "Editor  flow".
                parentWindow.Title = CurrentDocumentFile != null ? parentWindowTitle + "  " + Path.GetFileNameWithoutExtension(CurrentDocumentFile) : parentWindowTitle;
            }
        }
        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            if (PanButton.IsChecked == true)
            {
                LinkButton.IsChecked = PointButton.IsChecked = false;
                DiagramDesignerControl.ActiveTool = DiagramDesignerControl.PanTool;
            }
            else
            {
                // Unchecking pan falls back to the pointer tool. PointButton_Click ignores its
                // arguments, so nulls are acceptable here.
                PointButton_Click(null, null);
            }
        }
        // 放大画布
        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            DiagramDesignerControl.ZoomIn();
        }
        // 缩小画布
        private void Button_Click_4(object sender, RoutedEventArgs e)
        {
            DiagramDesignerControl.ZoomOut();
        }

        // 插入连线
        private void Button_Click_5(object sender, RoutedEventArgs e)
        {
            if (LinkButton.IsChecked == true)
            {
                PanButton.IsChecked = PointButton.IsChecked = false;
                DiagramDesignerControl.ActiveTool = DiagramDesignerControl.ConnectorTool;
            }
            else
            {
                PointButton_Click(null, null);
            }
        }

        private void Button_Click_6(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog
            {
                Filter = "xml文件(*.xml)|*.xml"
            };
            // Cancelling leaves the file name and the diagram unchanged.
            if (openFileDialog.ShowDialog() == true)
            {
                if (!string.IsNullOrEmpty(openFileDialog.FileName))
                {
                    // The file name is set before LoadDocument so the DocumentLoaded handler sees
                    // it when building the title.
                    CurrentDocumentFile = openFileDialog.FileName;
                    DiagramDesignerControl.LoadDocument(openFileDialog.FileName);
                }
                else
                {
                    CurrentDocumentFile = null;
                }
            }
        }

        private void Button_Click_8(object sender, RoutedEventArgs e)
        {
            // A document that already has a source is saved back to it. Otherwise the user picks a
            // path, and the success message shows only when that dialog is confirmed.
            if (DiagramDesignerControl.DocumentSource != null)
            {
                DiagramDesignerControl.SaveFile();
                MessageBox.Show("保存成功");
            }
            else
            {
                SaveFileDialog fileDialog = new SaveFileDialog();
                fileDialog.Filter = "xml文件|*.xml";
                if (fileDialog.ShowDialog() == true)
                {
                    DiagramDesignerControl.SaveDocument(fileDialog.FileName);
                    MessageBox.Show("保存成功");
                }
            }
        }
        private void PointButton_Click(object sender, RoutedEventArgs e)
        {
            PanButton.IsChecked = LinkButton.IsChecked = false;
            PointButton.IsChecked = true;
            DiagramDesignerControl.ActiveTool = DiagramDesignerControl.PointerTool;
        }
        private void DiagramDesignerControl_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (IsAutoHideToolsPanel == false)
            {
                return;
            }
            if (!isToolPanelVisibled)
            {
                Point pos = e.GetPosition(DiagramDesignerControl);
                // The trigger zone is the rightmost 24 px of the diagram, inside a vertical band
                // the height of the tools panel centred on the diagram. For example, a 600 px
                // diagram with a 200 px panel gives a band from 200 to 400.
                double itemHeight = (DiagramDesignerControl.ActualHeight - ToolsPanel.ActualHeight) / 2;
                if (pos.X > DiagramDesignerControl.ActualWidth - 24 && pos.Y > itemHeight && pos.Y < itemHeight + ToolsPanel.ActualHeight)
                {
                    (Resources["ShowToolsAnimation"] as System.Windows.Media.Animation.Storyboard).Begin();
                    isToolPanelVisibled = true;
                }
            }
        }
        private async void Border_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (IsAutoHideToolsPanel == false)
            {
                return;
            }
            // After 500 ms, the panel hides only if the pointer is left of the 24 px right-edge
            // strip, so briefly leaving the panel while still at the edge keeps it shown.
            await System.Threading.Tasks.Task.Delay(500);
            if (e.GetPosition(DiagramDesignerControl).X <= DiagramDesignerControl.ActualWidth - 24)
            {
                (Resources["HideToolsAnimation"] as System.Windows.Media.Animation.Storyboard).Begin();
                isToolPanelVisibled = false;
            }
        }

        private void AutoHideButton_Click(object sender, RoutedEventArgs e)
        {
            IsAutoHideToolsPanel = AutoHideButton.IsChecked.GetValueOrDefault();
        }

        public event EventHandler<DiagramItem> AddingNewItem;
        public event EventHandler<IReadOnlyList<DiagramItem>> ItemsDeleting;
        private void DiagramDesignerControl_AddingNewItem(object sender, DiagramAddingNewItemEventArgs e)
        {
            // Only shapes, not connectors, get the toolbox's currently selected ItemWrapper as
            // DataContext before subscribers are told about the item.
            if (e.Item is DiagramShape)
            {
                e.Item.DataContext = ListView.SelectedItem;
                AddingNewItem?.Invoke(this, e.Item);
            }
        }
        private void DiagramDesignerControl_ItemsDeleting(object sender, DiagramItemsDeletingEventArgs e)
        {
            // The event fires when at least one shape is being deleted, and it passes every item
            // being deleted, connectors included.
            if (e.Items.Where((DiagramItem p) => p is DiagramShape).ToList().Count > 0)
            {
                ItemsDeleting?.Invoke(this, e.Items.ToList());
            }
        }

        public class ItemWrapper
        {
            internal ItemWrapper()
            {
            }
            /// <summary>
            /// The public constructor defaults Tool to the first basic shape tool. The internal
            /// one, used by this control, leaves Name and Wrapper null.
            /// </summary>
            public ItemWrapper(string name, object wrapper)
            {
                Name = name;
                Wrapper = wrapper;
                Tool = BasicShapes.Stencil.Tools.ElementAt(0);
            }
            public string Name { get; }
            public object Wrapper { get; }
            public ItemTool Tool { get; internal set; }
        }

        public enum DiagramToolboxLocation
        {
            Left,
            Right
        }
    }
    //查看文件状态的转换
    internal class StringToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null maps to Collapsed and any other value to Visible. The mapping is one-way, and
            // ConvertBack throws.
            return value == null ? Visibility.Collapsed : Visibility.Visible;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}

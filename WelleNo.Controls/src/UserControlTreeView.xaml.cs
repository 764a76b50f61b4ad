/*
 * Wraps a DevExpress tree list in a user control. Each dependency property copies its new value to
 * the inner TreeList or TreeListView in its change callback, so values flow only from this control
 * inward. Selected item is the one value that also flows back: the grid's selection event writes
 * SelectedItem and raises SelectionChanged. A right click on a row raises RequestContextMenu, and
 * the items handlers add become that row element's context menu.
 */
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Grid.TreeList;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WelleNo.Controls
{
    /// <summary>
    /// UserControlTreeView.xaml 的交互逻辑
    /// </summary>
    public partial class UserControlTreeView : UserControl
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(nameof(ItemsSource),
            typeof(IEnumerable),
            typeof(UserControlTreeView),
            new PropertyMetadata(default(IEnumerable), (s, e) =>
            {
                ((s as UserControlTreeView).TreeList as DataControlBase).ItemsSource = (IEnumerable)e.NewValue;
            }));

        /// <summary>
        /// The selector goes to DataRowTemplateSelector on the view, not on the grid control.
        /// </summary>
        public static readonly DependencyProperty ItemTemplateSelectorProperty = DependencyProperty.Register(
            nameof(ItemTemplateSelector),
            typeof(DataTemplateSelector),
            typeof(UserControlTreeView),
            new PropertyMetadata(null, (s, e) =>
            {
                (s as UserControlTreeView).TreeListView.DataRowTemplateSelector = (DataTemplateSelector)e.NewValue;
            }));

        /// <summary>
        /// The field name is lower-case, but it is registered under the name ItemTemplate, which
        /// bindings use.
        /// </summary>
        public static readonly DependencyProperty dataTemplateProperty = DependencyProperty.Register(nameof(ItemTemplate),
            typeof(DataTemplate),
            typeof(UserControlTreeView),
            new PropertyMetadata(default(DataTemplate), (s, e) =>
            {
                (s as UserControlTreeView).TreeListView.DataRowTemplate = (DataTemplate)e.NewValue;
            }));

        /// <summary>
        /// Setting this from code selects that item in the inner grid; a selection made in the grid
        /// comes back through TreeList_SelectedItemChanged.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(nameof(SelectedItem),
            typeof(Object),
            typeof(UserControlTreeView),
            new PropertyMetadata(default(Object), (s, e) =>
            {
                ((s as UserControlTreeView).TreeList as DataControlBase).SelectedItem = e.NewValue;
            }));

        public static readonly DependencyProperty IsScrollTouchModeEnabledProperty = DependencyProperty.Register(
            nameof(IsScrollTouchModeEnabled),
            typeof(bool),
            typeof(UserControlTreeView),
            new PropertyMetadata(false, (s, e) =>
            {
                // The pattern check skips senders that are not this control instead of throwing.
                if (!(s is UserControlTreeView ucDataGrid))
                    return;

                // true maps to TouchOverlap scroll bars and false to Standard.
                DevExpress.Xpf.Core.ScrollBarExtensions.SetScrollBarMode(ucDataGrid.TreeList, (bool)e.NewValue ? DevExpress.Xpf.Core.ScrollBarMode.TouchOverlap : DevExpress.Xpf.Core.ScrollBarMode.Standard);
            }));

        public bool IsScrollTouchModeEnabled
        {
            get => (bool)GetValue(IsScrollTouchModeEnabledProperty);
            set => SetValue(IsScrollTouchModeEnabledProperty, value);
        }

        public UserControlTreeView()
        {
            // AllowInfiniteGridSize is a static DevExpress setting, so creating any instance of
            // this control changes it for every grid in the process.
            DevExpress.Xpf.Grid.DataControlBase.AllowInfiniteGridSize = true;
            InitializeComponent();
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(dataTemplateProperty);
            set => SetValue(dataTemplateProperty, value);
        }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplateSelector ItemTemplateSelector
        {
            get => (DataTemplateSelector)GetValue(ItemTemplateSelectorProperty);
            set => SetValue(ItemTemplateSelectorProperty, value);
        }

        public event EventHandler<object> SelectionChanged;
        public event EventHandler<RequestContextMenuEventArgs> RequestContextMenu;

        /// <summary>
        /// SelectedItem is written before the event fires, so SelectionChanged handlers already
        /// read the new value.
        /// </summary>
        private void TreeList_SelectedItemChanged(object sender, SelectedItemChangedEventArgs e)
        {
            SelectedItem = e.NewItem;
            SelectionChanged?.Invoke(this, e.NewItem);
        }

        /// <summary>
        /// Acts only when the clicked element's DataContext is a TreeListRowData; clicks on empty
        /// space or headers pass through untouched. Handlers receive the row's data object, not the
        /// visual row.
        /// </summary>
        private void TreeList_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            var data = e.OriginalSource as FrameworkElement;
            if (data?.DataContext is TreeListRowData node)
            {
                var treeNode = new RequestContextMenuEventArgs(node.Row);
                RequestContextMenu?.Invoke(this, treeNode);
                // With no handlers or no added items the event stays unhandled and the menu set
                // by an earlier click is cleared.
                if (treeNode.Menus.Count > 0)
                {
                    // A new ContextMenu is built on each right click, so menus never carry items
                    // from an earlier click.
                    var menu = new ContextMenu();
                    treeNode.Menus.ForEach((p) =>
                    {
                        menu.Items.Add(p);
                    });
                    // The menu is set on the clicked element itself, not on the tree. Marking the
                    // preview event handled stops the matching MouseRightButtonDown from reaching
                    // ordinary handlers.
                    data.ContextMenu = menu;
                    e.Handled = true;
                }
                else
                {
                    data.ClearValue(ContextMenuProperty);
                }
            }
        }
    }
}

// Stand-in for DevExpress.Xpf.Bars (DevExpress WPF bars): bar items stay FrameworkContentElements holding what the
// code sets; each container (tool bar, ribbon group, status bar, menu) shows an item through a "link" built from
// WPF controls bound to it: a Button (BarButtonItem), ToggleButton (BarCheckItem, IsChecked two-way), caption
// and glyph (BarStaticItem), Separator, a drop-down Menu (BarSubItem, BarSplitButtonItem) and, for BarEditItem,
// an editor from its EditSettings (ComboBox, CheckBox, Slider, otherwise TextBox) kept in step with EditValue.
// A click raises ItemClick (its arguments carry a routed event named "ItemClick") and runs Command; IsVisible,
// Visibility and IsEnabled hide or disable the links. ToolBarControl shows its items in a WPF ToolBar.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Settings;

namespace DevExpress.Xpf.Bars
{
    public interface IBarItem
    {
    }

    public interface ILinksHolder
    {
        BarItemCollection Items { get; }
    }

    public enum GlyphSize
    {
        Default,
        Small,
        Medium,
        Large,
        Custom
    }

    public class BarItemCollection : ObservableCollection<IBarItem>
    {
    }

    public class CommonBarItemCollection : ObservableCollection<object>
    {
    }

    /// <summary>
    /// Carries only the item. The DevExpress arguments also give the clicked link, which this stub
    /// has no type for.
    /// </summary>
    public class ItemClickEventArgs : RoutedEventArgs
    {
        public ItemClickEventArgs(BarItem item)
        {
            Item = item;
        }

        public BarItem Item { get; }
    }

    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    public abstract class BarItem : FrameworkContentElement, IBarItem
    {
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register(nameof(Content), typeof(object), typeof(BarItem));
        public static readonly DependencyProperty ContentTemplateProperty = DependencyProperty.Register(nameof(ContentTemplate), typeof(DataTemplate), typeof(BarItem));
        public static readonly DependencyProperty GlyphProperty = DependencyProperty.Register(nameof(Glyph), typeof(ImageSource), typeof(BarItem));
        public static readonly DependencyProperty MediumGlyphProperty = DependencyProperty.Register(nameof(MediumGlyph), typeof(ImageSource), typeof(BarItem));
        public static readonly DependencyProperty LargeGlyphProperty = DependencyProperty.Register(nameof(LargeGlyph), typeof(ImageSource), typeof(BarItem));
        /// <summary>
        /// Stored but never read. CreateFace sizes the glyph from its large argument alone (at most
        /// 32 or 16 pixels high), whereas DevExpress picks the glyph size from this value.
        /// </summary>
        public static readonly DependencyProperty GlyphSizeProperty = DependencyProperty.Register(nameof(GlyphSize), typeof(GlyphSize), typeof(BarItem));
        public static readonly DependencyProperty IsVisibleProperty = DependencyProperty.Register(nameof(IsVisible), typeof(bool), typeof(BarItem), new PropertyMetadata(true));
        public static readonly DependencyProperty VisibilityProperty = DependencyProperty.Register(nameof(Visibility), typeof(Visibility), typeof(BarItem), new PropertyMetadata(Visibility.Visible));
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register(nameof(Command), typeof(ICommand), typeof(BarItem));
        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register(nameof(CommandParameter), typeof(object), typeof(BarItem));
        public static readonly DependencyProperty DescriptionProperty = DependencyProperty.Register(nameof(Description), typeof(object), typeof(BarItem));

        /// <summary>Named as the CLR event, so that handlers bound from the layout find the event in the arguments.</summary>
        private static readonly RoutedEvent ItemClickEvent = EventManager.RegisterRoutedEvent(nameof(ItemClick), RoutingStrategy.Direct, typeof(ItemClickEventHandler), typeof(BarItem));

        public object Content { get => GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public DataTemplate ContentTemplate { get => (DataTemplate)GetValue(ContentTemplateProperty); set => SetValue(ContentTemplateProperty, value); }
        public ImageSource Glyph { get => (ImageSource)GetValue(GlyphProperty); set => SetValue(GlyphProperty, value); }
        public ImageSource MediumGlyph { get => (ImageSource)GetValue(MediumGlyphProperty); set => SetValue(MediumGlyphProperty, value); }
        public ImageSource LargeGlyph { get => (ImageSource)GetValue(LargeGlyphProperty); set => SetValue(LargeGlyphProperty, value); }
        public GlyphSize GlyphSize { get => (GlyphSize)GetValue(GlyphSizeProperty); set => SetValue(GlyphSizeProperty, value); }
        public bool IsVisible { get => (bool)GetValue(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }
        /// <summary>Set by the host from the layout item's IsVisible (the privilege filter hides items through it).</summary>
        public Visibility Visibility { get => (Visibility)GetValue(VisibilityProperty); set => SetValue(VisibilityProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public object Description { get => GetValue(DescriptionProperty); set => SetValue(DescriptionProperty, value); }

        public event ItemClickEventHandler ItemClick;

        /// <summary>The user clicked a link of the item: ItemClick, then the Command with its parameter.</summary>
        internal void RaiseItemClick()
        {
            ItemClick?.Invoke(this, new ItemClickEventArgs(this) { RoutedEvent = ItemClickEvent });
            if (Command != null && Command.CanExecute(CommandParameter))
            {
                Command.Execute(CommandParameter);
            }
        }

        /// <summary>The element that shows the item in a bar or the status bar, or (large) in a ribbon group.</summary>
        internal virtual FrameworkElement CreateLink(bool large)
        {
            return BindLink(new ContentControl { Content = CreateFace(large), VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(4, 0, 4, 0) });
        }

        /// <summary>The element that shows the item in a drop-down menu.</summary>
        internal virtual FrameworkElement CreateMenuLink()
        {
            var menuItem = new MenuItem { Header = CreateFace(false) };
            menuItem.Click += (s, e) => RaiseItemClick();
            return BindLink(menuItem);
        }

        /// <summary>The glyph (large or small first) beside or above the content shown through ContentTemplate.</summary>
        internal FrameworkElement CreateFace(bool large)
        {
            var image = new Image { MaxHeight = large ? 32 : 16, Stretch = Stretch.Uniform, Margin = new Thickness(1) };
            image.SetBinding(Image.SourceProperty, BarLinks.Multi(this, v => v[0] as ImageSource ?? v[1] as ImageSource ?? v[2] as ImageSource,
                large ? LargeGlyphProperty : GlyphProperty, MediumGlyphProperty, large ? GlyphProperty : LargeGlyphProperty));
            var content = new ContentPresenter { VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Center };
            content.SetBinding(ContentPresenter.ContentProperty, BarLinks.Bind(this, ContentProperty));
            content.SetBinding(ContentPresenter.ContentTemplateProperty, BarLinks.Bind(this, ContentTemplateProperty));
            var face = new StackPanel { Orientation = large ? Orientation.Vertical : Orientation.Horizontal };
            face.Children.Add(image);
            face.Children.Add(content);
            return face;
        }

        /// <summary>Hides the link while IsVisible is false or Visibility is not Visible, disables it with the item, and shows Description as its tool tip.</summary>
        internal FrameworkElement BindLink(FrameworkElement link)
        {
            link.SetBinding(UIElement.VisibilityProperty, BarLinks.Multi(this, v => v[0] as bool? != false && (v[1] as Visibility? ?? Visibility.Visible) == Visibility.Visible ? Visibility.Visible : Visibility.Collapsed,
                IsVisibleProperty, VisibilityProperty));
            // The link follows only the item's IsEnabled. While Command.CanExecute is false the
            // link stays enabled, and a click raises ItemClick but skips the command, whereas
            // DevExpress disables an item whose command cannot execute.
            link.SetBinding(UIElement.IsEnabledProperty, BarLinks.Bind(this, IsEnabledProperty));
            link.SetBinding(FrameworkElement.ToolTipProperty, BarLinks.Bind(this, DescriptionProperty));
            return link;
        }
    }

    public class BarButtonItem : BarItem
    {
        internal override FrameworkElement CreateLink(bool large)
        {
            var button = new Button { Content = CreateFace(large), Padding = new Thickness(4, 2, 4, 2), Margin = new Thickness(1), VerticalAlignment = large ? VerticalAlignment.Stretch : VerticalAlignment.Center };
            button.Click += (s, e) => RaiseItemClick();
            return BindLink(button);
        }
    }

    public class BarCheckItem : BarItem
    {
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register(nameof(IsChecked), typeof(bool?), typeof(BarCheckItem), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public bool? IsChecked { get => (bool?)GetValue(IsCheckedProperty); set => SetValue(IsCheckedProperty, value); }

        /// <summary>A toggle button whose check state is IsChecked both ways; the click toggles before ItemClick is raised.</summary>
        internal override FrameworkElement CreateLink(bool large)
        {
            var toggle = new ToggleButton { Content = CreateFace(large), Padding = new Thickness(4, 2, 4, 2), Margin = new Thickness(1), VerticalAlignment = large ? VerticalAlignment.Stretch : VerticalAlignment.Center };
            toggle.SetBinding(ToggleButton.IsCheckedProperty, BarLinks.Bind(this, IsCheckedProperty, BindingMode.TwoWay));
            toggle.Click += (s, e) => RaiseItemClick();
            return BindLink(toggle);
        }

        internal override FrameworkElement CreateMenuLink()
        {
            var menuItem = (MenuItem)base.CreateMenuLink();
            menuItem.IsCheckable = true;
            menuItem.SetBinding(MenuItem.IsCheckedProperty, BarLinks.Bind(this, IsCheckedProperty, BindingMode.TwoWay));
            return menuItem;
        }
    }

    public class BarStaticItem : BarItem
    {
    }

    public class BarItemSeparator : BarItem
    {
        internal override FrameworkElement CreateLink(bool large)
        {
            var separator = new Separator { Margin = new Thickness(2) };
            separator.SetResourceReference(FrameworkElement.StyleProperty, ToolBar.SeparatorStyleKey);
            return separator;
        }

        internal override FrameworkElement CreateMenuLink() => new Separator();
    }

    public class BarSubItem : BarItem, ILinksHolder
    {
        public BarItemCollection Items { get; } = new BarItemCollection();

        /// <summary>A menu whose one entry opens the items' menu links.</summary>
        internal override FrameworkElement CreateLink(bool large)
        {
            var menu = new Menu { Background = Brushes.Transparent, VerticalAlignment = VerticalAlignment.Center };
            menu.Items.Add(CreateMenuLink());
            return BindLink(menu);
        }

        internal override FrameworkElement CreateMenuLink()
        {
            var menuItem = new MenuItem { Header = CreateFace(false) };
            BarLinks.Sync(menuItem.Items, Items, item => (item as BarItem)?.CreateMenuLink() ?? new MenuItem { Header = item });
            return BindLink(menuItem);
        }
    }

    public class BarSplitButtonItem : BarItem, ILinksHolder
    {
        public BarItemCollection Items { get; } = new BarItemCollection();

        /// <summary>A button that clicks the item beside a drop-down arrow that opens the items' menu links.</summary>
        internal override FrameworkElement CreateLink(bool large)
        {
            var button = new Button { Content = CreateFace(large), Padding = new Thickness(4, 2, 4, 2), Margin = new Thickness(1, 1, 0, 1) };
            button.Click += (s, e) => RaiseItemClick();
            var arrow = new MenuItem { Header = "\u25BE" };
            BarLinks.Sync(arrow.Items, Items, item => (item as BarItem)?.CreateMenuLink() ?? new MenuItem { Header = item });
            var menu = new Menu { Background = Brushes.Transparent, VerticalAlignment = VerticalAlignment.Center };
            menu.Items.Add(arrow);
            var panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(button);
            panel.Children.Add(menu);
            return BindLink(panel);
        }

        internal override FrameworkElement CreateMenuLink()
        {
            var menuItem = new MenuItem { Header = CreateFace(false) };
            BarLinks.Sync(menuItem.Items, Items, item => (item as BarItem)?.CreateMenuLink() ?? new MenuItem { Header = item });
            return BindLink(menuItem);
        }
    }

    public class BarEditItem : BarItem
    {
        private static readonly RoutedEvent EditValueChangedEvent = EventManager.RegisterRoutedEvent(nameof(EditValueChanged), RoutingStrategy.Direct, typeof(EditValueChangedEventHandler), typeof(BarEditItem));

        public static readonly DependencyProperty EditValueProperty = DependencyProperty.Register(nameof(EditValue), typeof(object), typeof(BarEditItem), new PropertyMetadata(null,
            (d, e) => ((BarEditItem)d).EditValueChanged?.Invoke(d, new EditValueChangedEventArgs(e.OldValue, e.NewValue) { RoutedEvent = EditValueChangedEvent })));
        public static readonly DependencyProperty EditSettingsProperty = DependencyProperty.Register(nameof(EditSettings), typeof(BaseEditSettings), typeof(BarEditItem));
        public static readonly DependencyProperty EditWidthProperty = DependencyProperty.Register(nameof(EditWidth), typeof(double), typeof(BarEditItem), new PropertyMetadata(double.NaN));
        public static readonly DependencyProperty EditHeightProperty = DependencyProperty.Register(nameof(EditHeight), typeof(double), typeof(BarEditItem), new PropertyMetadata(double.NaN));

        public object EditValue { get => GetValue(EditValueProperty); set => SetValue(EditValueProperty, value); }
        public BaseEditSettings EditSettings { get => (BaseEditSettings)GetValue(EditSettingsProperty); set => SetValue(EditSettingsProperty, value); }
        public double EditWidth { get => (double)GetValue(EditWidthProperty); set => SetValue(EditWidthProperty, value); }
        public double EditHeight { get => (double)GetValue(EditHeightProperty); set => SetValue(EditHeightProperty, value); }

        public event EditValueChangedEventHandler EditValueChanged;

        /// <summary>The content as a caption before the editor that EditSettings asks for, at EditWidth and EditHeight.</summary>
        internal override FrameworkElement CreateLink(bool large)
        {
            var editor = CreateEditor();
            editor.SetBinding(FrameworkElement.WidthProperty, BarLinks.Bind(this, EditWidthProperty));
            editor.SetBinding(FrameworkElement.HeightProperty, BarLinks.Bind(this, EditHeightProperty));
            editor.MinWidth = 60;
            editor.Margin = new Thickness(4, 1, 2, 1);
            editor.VerticalAlignment = VerticalAlignment.Center;
            var panel = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(2, 0, 2, 0) };
            panel.Children.Add(CreateFace(false));
            panel.Children.Add(editor);
            return BindLink(panel);
        }

        internal override FrameworkElement CreateMenuLink() => BindLink(new MenuItem { Header = CreateLink(false), StaysOpenOnClick = true });

        /// <summary>
        /// A combo box for ComboBoxEditSettings (its ItemsSource, else its Items): the user's pick becomes EditValue
        /// and EditValue set in code selects the equal item. A check box (Check/ToggleSwitch) or slider (TrackBar)
        /// bound two-way to EditValue; otherwise a text box whose text is EditValue.
        /// </summary>
        private FrameworkElement CreateEditor()
        {
            switch (EditSettings)
            {
                case ComboBoxEditSettings combo:
                    var box = new ComboBox();
                    box.SetBinding(ItemsControl.ItemsSourceProperty, BarLinks.Multi(combo, v => v[0] as IEnumerable ?? combo.Items, ComboBoxEditSettings.ItemsSourceProperty));
                    var showing = false;
                    void Show()
                    {
                        showing = true;
                        box.SelectedItem = EditValue;
                        showing = false;
                    }
                    Show();
                    EditValueChanged += (s, e) => Show();
                    ((INotifyCollectionChanged)box.Items).CollectionChanged += (s, e) => Show();
                    box.SelectionChanged += (s, e) =>
                    {
                        if (!showing && box.SelectedItem != null)
                        {
                            EditValue = box.SelectedItem;
                        }
                    };
                    return box;
                case CheckEditSettings _:
                case ToggleSwitchEditSettings _:
                    var check = new CheckBox();
                    check.SetBinding(ToggleButton.IsCheckedProperty, BarLinks.Bind(this, EditValueProperty, BindingMode.TwoWay));
                    return check;
                case TrackBarEditSettings track:
                    var slider = new Slider { Minimum = track.Minimum, Maximum = track.Maximum, SmallChange = track.SmallStep, LargeChange = track.LargeStep, IsSnapToTickEnabled = true, TickFrequency = track.SmallStep };
                    slider.SetBinding(RangeBase.ValueProperty, BarLinks.Bind(this, EditValueProperty, BindingMode.TwoWay));
                    return slider;
                // Any other settings, such as DevExpress spin or date edit settings, get a plain
                // TextBox here. Since EditValue is typed object, each keystroke stores the text as
                // a string rather than a number or date.
                default:
                    var text = new TextBox();
                    var binding = BarLinks.Bind(this, EditValueProperty, BindingMode.TwoWay);
                    binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                    text.SetBinding(TextBox.TextProperty, binding);
                    return text;
            }
        }
    }

    /// <summary>A WPF ToolBar showing the links of its items; the items are its logical children (DataContext, names).</summary>
    [System.Windows.Markup.ContentProperty(nameof(Items))]
    public class ToolBarControl : ContentControl, ILinksHolder
    {
        /// <summary>
        /// Layout and overflow come from the plain WPF ToolBar. Unlike in DevExpress, the user
        /// cannot drag, float or customize these bars.
        /// </summary>
        private readonly ToolBar toolBar = new ToolBar();

        public ToolBarControl()
        {
            Content = toolBar;
            BarLinks.Sync(toolBar.Items, Items, item => BarLinks.Link(item, false));
            Items.CollectionChanged += (s, e) =>
            {
                foreach (var item in e.OldItems ?? new object[0])
                {
                    RemoveLogicalChild(item);
                }
                foreach (var item in e.NewItems ?? new object[0])
                {
                    AddLogicalChild(item);
                }
            };
        }

        /// <summary>
        /// These flags are only stored, and nothing here reads them. DevExpress's ToolBarControl
        /// uses them for the drag widget, quick customization, collapsing, removing, hiding and its
        /// customization menu.
        /// </summary>
        public bool ShowDragWidget { get; set; } = true;
        public BarItemCollection Items { get; } = new BarItemCollection();
        public bool AllowQuickCustomization { get; set; } = true;
        public bool AllowCollapse { get; set; } = true;
        public bool AllowRemove { get; set; } = true;
        public bool AllowHide { get; set; } = true;
        public bool AllowCustomizationMenu { get; set; } = true;

        protected override IEnumerator LogicalChildren
        {
            get
            {
                var children = new ArrayList(Items);
                children.Add(Content);
                return children.GetEnumerator();
            }
        }
    }

    /// <summary>The tool bars added to Bars, one under another.</summary>
    public class BarContainerControl : ContentControl
    {
        public BarContainerControl()
        {
            // Bars are stacked top to bottom in a StackPanel. DevExpress lets the user drag bars
            // within and between containers, which this stub does not.
            var panel = new StackPanel();
            Content = panel;
            BarLinks.Sync(panel.Children, Bars, bar => bar as UIElement ?? new ContentControl { Content = bar });
        }

        public ObservableCollection<object> Bars { get; } = new ObservableCollection<object>();
    }

    /// <summary>Helpers that bind links to their items and keep a list of links in step with an item collection.</summary>
    internal static class BarLinks
    {
        /// <summary>The link of a bar item (anything else is shown as content).</summary>
        public static FrameworkElement Link(object item, bool large) => item is BarItem barItem ? barItem.CreateLink(large) : new ContentControl { Content = item };

        public static Binding Bind(object source, DependencyProperty property, BindingMode mode = BindingMode.OneWay)
            => new Binding { Source = source, Path = new PropertyPath(property), Mode = mode };

        /// <summary>One value computed from several properties of the source (read one way).</summary>
        public static MultiBinding Multi(object source, Func<object[], object> convert, params DependencyProperty[] properties)
        {
            var binding = new MultiBinding { Converter = new FuncConverter(convert) };
            foreach (var property in properties)
            {
                binding.Bindings.Add(Bind(source, property));
            }
            return binding;
        }

        /// <summary>
        /// Fills target with one link per item of source and follows the collection's changes (an added or removed
        /// item adds or removes its link at the same place; anything else builds the links anew). release lets go of
        /// what a dropped link holds.
        /// </summary>
        public static void Sync(IList target, IEnumerable source, Func<object, object> link, Action<object> release = null)
        {
            void Reset()
            {
                foreach (var old in target)
                {
                    release?.Invoke(old);
                }
                target.Clear();
                foreach (var item in source)
                {
                    target.Add(link(item));
                }
            }
            Reset();
            if (source is INotifyCollectionChanged observable)
            {
                observable.CollectionChanged += (s, e) =>
                {
                    if (e.Action == NotifyCollectionChangedAction.Add && e.NewItems.Count == 1 && e.NewStartingIndex >= 0)
                    {
                        target.Insert(e.NewStartingIndex, link(e.NewItems[0]));
                    }
                    else if (e.Action == NotifyCollectionChangedAction.Remove && e.OldItems.Count == 1 && e.OldStartingIndex >= 0)
                    {
                        release?.Invoke(target[e.OldStartingIndex]);
                        target.RemoveAt(e.OldStartingIndex);
                    }
                    else
                    {
                        Reset();
                    }
                };
            }
        }

        private sealed class FuncConverter : IMultiValueConverter
        {
            private readonly Func<object[], object> convert;

            public FuncConverter(Func<object[], object> convert)
            {
                this.convert = convert;
            }

            public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) => convert(values);

            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) => throw new NotSupportedException();
        }
    }
}

namespace DevExpress.Xpf.Editors
{
    public class EditValueChangedEventArgs : RoutedEventArgs
    {
        public EditValueChangedEventArgs(object oldValue, object newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public object OldValue { get; }

        public object NewValue { get; }
    }

    public delegate void EditValueChangedEventHandler(object sender, EditValueChangedEventArgs e);
}

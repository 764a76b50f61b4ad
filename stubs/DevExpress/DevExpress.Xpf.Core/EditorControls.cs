// Stand-in for the DevExpress WPF text, spin, date, font, colour and combo box editors (DevExpress.Xpf.Editors):
// each shows a WPF control and keeps its value in EditValue. Text editors type into a TextBox (Text and
// EditValue follow each other); SpinEdit takes a number (typed, or stepped with its buttons or the arrow
// keys) within MinValue..MaxValue, kept in Value; DateEdit is a DatePicker; FontEdit lists the system font
// families; PopupColorEdit shows its colour and lets the user pick another in the colour dialog; ComboBoxEdit
// is a combo box, or a multi-select list (SelectedItems) with the checked-token style.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace DevExpress.Xpf.Editors
{
    public class BaseEditStyleSettings : DependencyObject
    {
    }

    public class DateEditPickerStyleSettings : BaseEditStyleSettings
    {
    }

    public class CheckedTokenComboBoxStyleSettings : BaseEditStyleSettings
    {
    }

    public class TextEditBase : BaseEdit
    {
        private bool fromText, showingText;

        private bool showBorder = true, isTextEditable = true;

        private BaseEditStyleSettings styleSettings;

        public TextEditBase()
        {
            Content = CreateEditor();
        }

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(nameof(Text), typeof(string), typeof(TextEditBase),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((TextEditBase)d).TextChanged((string)e.NewValue)));

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }

        public bool ShowBorder { get => showBorder; set { showBorder = value; if (Content is Control c) c.BorderThickness = new Thickness(value ? 1 : 0); } }

        public bool IsTextEditable { get => isTextEditable; set { isTextEditable = value; if (Content is TextBox box) box.IsReadOnly = !value; } }

        public BaseEditStyleSettings StyleSettings { get => styleSettings; set { styleSettings = value; Content = CreateEditor(); ShowBorder = showBorder; IsTextEditable = isTextEditable; } }

        /// <summary>The control the user edits in: a text box showing Text.</summary>
        private protected virtual FrameworkElement CreateEditor()
        {
            var box = new TextBox();
            box.SetBinding(TextBox.TextProperty, new Binding(nameof(Text)) { Source = this, Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            return box;
        }

        /// <summary>Typed text becomes the value (of a text editor; the other editors show their value only).</summary>
        private protected virtual void OnTextChanged(string text) => SetCurrentValue(EditValueProperty, text);

        /// <summary>The value as text.</summary>
        private protected virtual string FormatText(object value) => value?.ToString();

        private void TextChanged(string text)
        {
            if (showingText) return;
            fromText = true;
            try { OnTextChanged(text); } finally { fromText = false; }
        }

        /// <summary>The text shows the value, unless the user is typing it.</summary>
        private protected override void OnEditValueChanged(object oldValue, object newValue)
        {
            if (!fromText) ShowText(newValue);
            base.OnEditValueChanged(oldValue, newValue);
        }

        private protected void ShowText(object value)
        {
            showingText = true;
            SetCurrentValue(TextProperty, FormatText(value));
            showingText = false;
        }
    }

    public class SpinEdit : TextEditBase
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(nameof(Value), typeof(decimal), typeof(SpinEdit),
            new FrameworkPropertyMetadata(0m, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => d.SetCurrentValue(EditValueProperty, e.NewValue)));

        public decimal Value { get => (decimal)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }

        public bool IsFloatValue { get; set; } = true;

        public decimal? MinValue { get; set; }

        public decimal? MaxValue { get; set; }

        /// <summary>A text box with up and down buttons; the arrow keys step too, and leaving the box shows the value kept.</summary>
        private protected override FrameworkElement CreateEditor()
        {
            var box = (TextBox)base.CreateEditor();
            box.PreviewKeyDown += (s, e) => { if (e.Key == Key.Up || e.Key == Key.Down) { Spin(e.Key == Key.Up ? 1 : -1); e.Handled = true; } };
            box.LostFocus += (s, e) => ShowText(EditValue);
            var up = new RepeatButton { Content = "▲", FontSize = 6, Padding = new Thickness(2, 0, 2, 0) };
            var down = new RepeatButton { Content = "▼", FontSize = 6, Padding = new Thickness(2, 0, 2, 0) };
            up.Click += (s, e) => Spin(1);
            down.Click += (s, e) => Spin(-1);
            var buttons = new UniformGrid { Columns = 1, Children = { up, down } };
            DockPanel.SetDock(buttons, Dock.Right);
            return new DockPanel { Children = { buttons, box } };
        }

        /// <summary>
        /// Each step adds or takes exactly 1 and there is no Increment here, unlike DevExpress
        /// SpinEdit, whose buttons and arrow keys step by its Increment property (1 by default).
        /// </summary>
        private void Spin(int step) => SetCurrentValue(EditValueProperty, Value + step);

        /// <summary>A number (a typed one too), rounded unless IsFloatValue and kept within MinValue..MaxValue; other text is refused.</summary>
        private protected override object CoerceEditValue(object value)
        {
            decimal number;
            if (value == null || value is string s && s.Trim().Length == 0) return null;
            if (value is string text) { if (!decimal.TryParse(text, NumberStyles.Number, CultureInfo.CurrentCulture, out number)) return EditValue; }
            else try { number = Convert.ToDecimal(value, CultureInfo.CurrentCulture); } catch (Exception) { return EditValue; }
            if (!IsFloatValue) number = Math.Round(number);
            if (MinValue.HasValue && number < MinValue) number = MinValue.Value;
            if (MaxValue.HasValue && number > MaxValue) number = MaxValue.Value;
            return number;
        }

        private protected override void OnEditValueChanged(object oldValue, object newValue)
        {
            if (newValue is decimal number) SetCurrentValue(ValueProperty, number);
            base.OnEditValueChanged(oldValue, newValue);
        }
    }

    public class DateEdit : TextEditBase
    {
        private DatePicker picker;

        private protected override FrameworkElement CreateEditor()
        {
            // This is always a WPF DatePicker, whatever StyleSettings holds. DevExpress DateEdit
            // instead shows a text box with a drop-down calendar, or date-part pickers when given
            // DateEditPickerStyleSettings.
            picker = new DatePicker { SelectedDate = EditValue as DateTime? };
            picker.SelectedDateChanged += (s, e) => { if (!Equals(picker.SelectedDate?.Date, (EditValue as DateTime?)?.Date)) SetCurrentValue(EditValueProperty, picker.SelectedDate); };
            return picker;
        }

        private protected override void OnTextChanged(string text)
        {
        }

        /// <summary>A date (text is read as one).</summary>
        private protected override object CoerceEditValue(object value) => value is string text ? (DateTime.TryParse(text, out var date) ? date : EditValue) : value;

        private protected override void OnEditValueChanged(object oldValue, object newValue)
        {
            picker.SelectedDate = newValue as DateTime?;
            base.OnEditValueChanged(oldValue, newValue);
        }
    }

    public class FontEdit : TextEditBase
    {
        private ComboBox fonts;

        private protected override FrameworkElement CreateEditor()
        {
            fonts = new ComboBox { ItemsSource = Fonts.SystemFontFamilies.OrderBy(p => p.Source).ToList(), DisplayMemberPath = nameof(FontFamily.Source) };
            fonts.SelectionChanged += (s, e) => { if (fonts.SelectedItem is FontFamily font && font.Source != (EditValue as FontFamily)?.Source) SetCurrentValue(EditValueProperty, font); };
            return fonts;
        }

        private protected override void OnTextChanged(string text)
        {
        }

        /// <summary>A font family (a name is read as one).</summary>
        private protected override object CoerceEditValue(object value) => value is string name ? new FontFamily(name) : value;

        private protected override void OnEditValueChanged(object oldValue, object newValue)
        {
            fonts.SelectedItem = fonts.Items.Cast<FontFamily>().FirstOrDefault(p => p.Source == (newValue as FontFamily)?.Source);
            base.OnEditValueChanged(oldValue, newValue);
        }
    }

    public class PopupColorEdit : TextEditBase
    {
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register(nameof(Color), typeof(Color), typeof(PopupColorEdit),
            new FrameworkPropertyMetadata(Colors.Black, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) =>
            {
                d.SetCurrentValue(EditValueProperty, e.NewValue);
                ((PopupColorEdit)d).ColorChanged?.Invoke(d, new RoutedEventArgs());
            }));

        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }

        public event RoutedEventHandler ColorChanged;

        /// <summary>A swatch of the colour; clicking it opens the colour dialog, and the colour picked becomes the value.</summary>
        private protected override FrameworkElement CreateEditor()
        {
            var swatch = new Border { Width = 24, Height = 14, BorderBrush = Brushes.Gray, BorderThickness = new Thickness(1) };
            swatch.SetBinding(Border.BackgroundProperty, new Binding(nameof(Color)) { Source = this, Converter = new ColorBrush() });
            var text = new TextBlock { Margin = new Thickness(4, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center };
            text.SetBinding(TextBlock.TextProperty, new Binding(nameof(Color)) { Source = this });
            var button = new Button { HorizontalContentAlignment = HorizontalAlignment.Left, Content = new StackPanel { Orientation = Orientation.Horizontal, Children = { swatch, text } } };
            button.Click += (s, e) =>
            {
                // The stub opens the Windows Forms colour dialog, unlike DevExpress
                // PopupColorEdit, which drops down a popup with a colour palette under the editor.
                using (var dialog = new System.Windows.Forms.ColorDialog { FullOpen = true, Color = System.Drawing.Color.FromArgb(Color.A, Color.R, Color.G, Color.B) })
                    if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        SetCurrentValue(ColorProperty, Color.FromArgb(dialog.Color.A, dialog.Color.R, dialog.Color.G, dialog.Color.B));
            };
            return button;
        }

        private protected override void OnTextChanged(string text)
        {
        }

        /// <summary>A colour (a colour name or #text, or a brush's colour, is read as one).</summary>
        private protected override object CoerceEditValue(object value)
        {
            if (value is SolidColorBrush brush) return brush.Color;
            if (!(value is string text)) return value;
            try { return ColorConverter.ConvertFromString(text); } catch (FormatException) { return EditValue; }
        }

        private protected override void OnEditValueChanged(object oldValue, object newValue)
        {
            if (newValue is Color color) SetCurrentValue(ColorProperty, color);
            base.OnEditValueChanged(oldValue, newValue);
        }

        private class ColorBrush : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => new SolidColorBrush((Color)value);

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
        }
    }

    public class ComboBoxEdit : TextEditBase
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(nameof(ItemsSource), typeof(object), typeof(ComboBoxEdit));

        /// <summary>In the multi-select list, an item set as SelectedItem becomes the one selected item.</summary>
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(nameof(SelectedItem), typeof(object), typeof(ComboBoxEdit),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) =>
            {
                var edit = (ComboBoxEdit)d;
                if (!(edit.Content is ListBox) || e.NewValue == null || edit.SelectedItems.Contains(e.NewValue)) return;
                edit.SelectedItems.Clear();
                edit.SelectedItems.Add(e.NewValue);
            }));

        private string displayMember, valueMember;

        private bool syncing;

        public ComboBoxEdit()
        {
            SelectedItems.CollectionChanged += (s, e) =>
            {
                if (syncing || !(Content is ListBox list)) return;
                syncing = true;
                list.SelectedItems.Clear();
                foreach (var item in SelectedItems.Where(list.Items.Contains)) list.SelectedItems.Add(item);
                syncing = false;
            };
        }

        public object ItemsSource { get => GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }

        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }

        public ObservableCollection<object> SelectedItems { get; } = new ObservableCollection<object>();

        public string DisplayMember { get => displayMember; set { displayMember = value; if (Content is ItemsControl items) items.DisplayMemberPath = value; } }

        public string ValueMember { get => valueMember; set { valueMember = value; if (Content is Selector selector) selector.SelectedValuePath = value; } }

        /// <summary>
        /// The stub only stores this value and never reads it. In DevExpress ComboBoxEdit, it adds
        /// custom items such as (Select All) to the list.
        /// </summary>
        public bool ShowCustomItems { get; set; }

        /// <summary>
        /// A combo box whose selection is SelectedItem and whose value (the ValueMember of the item, else
        /// the item) is EditValue; with the checked-token style a list where the user ticks several items,
        /// which become SelectedItems and, as a list, EditValue.
        /// </summary>
        private protected override FrameworkElement CreateEditor()
        {
            Selector selector;
            if (StyleSettings is CheckedTokenComboBoxStyleSettings)
            {
                // The stub shows a list that is always open and at most 150 pixels tall. In
                // DevExpress, the checked-token style shows the ticked items as tokens in the edit
                // box and drops down the checked list.
                var list = new ListBox { SelectionMode = SelectionMode.Multiple, MaxHeight = 150 };
                list.SelectionChanged += (s, e) =>
                {
                    if (syncing || e.OriginalSource != list) return;
                    syncing = true;
                    SelectedItems.Clear();
                    foreach (var item in list.SelectedItems) SelectedItems.Add(item);
                    syncing = false;
                    SetCurrentValue(EditValueProperty, SelectedItems.ToList());
                };
                selector = list;
            }
            else
            {
                // This combo box is not editable, and IsTextEditable only reaches a TextBox, so
                // typed text never becomes the value. DevExpress ComboBoxEdit instead accepts
                // typed text by default.
                var box = new ComboBox();
                box.SetBinding(Selector.SelectedItemProperty, new Binding(nameof(SelectedItem)) { Source = this, Mode = BindingMode.TwoWay });
                box.SelectionChanged += (s, e) => { if (e.OriginalSource == box) SetCurrentValue(EditValueProperty, box.SelectedValue ?? box.SelectedItem); };
                selector = box;
            }
            selector.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(nameof(ItemsSource)) { Source = this });
            selector.DisplayMemberPath = DisplayMember;
            selector.SelectedValuePath = ValueMember;
            return selector;
        }

        private protected override void OnTextChanged(string text)
        {
        }

        /// <summary>A value set by the code selects its item.</summary>
        private protected override void OnEditValueChanged(object oldValue, object newValue)
        {
            if (Content is ComboBox box && !Equals(box.SelectedValue ?? box.SelectedItem, newValue))
            {
                if (string.IsNullOrEmpty(ValueMember)) box.SelectedItem = newValue;
                else box.SelectedValue = newValue;
            }
            base.OnEditValueChanged(oldValue, newValue);
        }
    }
}

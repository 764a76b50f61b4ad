// Stand-in for the DevExpress WPF text, spin, date, font, colour and combo box editors (DevExpress.Xpf.Editors):
// plain controls keeping the values and options the code sets; the value lives in EditValue (Text for text editors).
using System.Collections.ObjectModel;
using System.Windows;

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
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(nameof(Text), typeof(string), typeof(TextEditBase),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((TextEditBase)d).EditValue = e.NewValue));

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }

        public bool ShowBorder { get; set; } = true;

        public bool IsTextEditable { get; set; } = true;

        public BaseEditStyleSettings StyleSettings { get; set; }
    }

    public class SpinEdit : TextEditBase
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(nameof(Value), typeof(decimal), typeof(SpinEdit),
            new FrameworkPropertyMetadata(0m, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((SpinEdit)d).EditValue = e.NewValue));

        public decimal Value { get => (decimal)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }

        public bool IsFloatValue { get; set; }

        public decimal? MinValue { get; set; }

        public decimal? MaxValue { get; set; }
    }

    public class DateEdit : TextEditBase
    {
    }

    public class FontEdit : TextEditBase
    {
    }

    public class PopupColorEdit : TextEditBase
    {
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register(nameof(Color), typeof(System.Windows.Media.Color), typeof(PopupColorEdit),
            new FrameworkPropertyMetadata(System.Windows.Media.Colors.Black, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) =>
            {
                ((PopupColorEdit)d).EditValue = e.NewValue;
                ((PopupColorEdit)d).ColorChanged?.Invoke(d, new RoutedEventArgs());
            }));

        public System.Windows.Media.Color Color { get => (System.Windows.Media.Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }

        public event RoutedEventHandler ColorChanged;
    }

    public class ComboBoxEdit : TextEditBase
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(nameof(ItemsSource), typeof(object), typeof(ComboBoxEdit));

        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(nameof(SelectedItem), typeof(object), typeof(ComboBoxEdit),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public object ItemsSource { get => GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }

        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }

        public ObservableCollection<object> SelectedItems { get; } = new ObservableCollection<object>();

        public string DisplayMember { get; set; }

        public string ValueMember { get; set; }

        public bool ShowCustomItems { get; set; }
    }
}

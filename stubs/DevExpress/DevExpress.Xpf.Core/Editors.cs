// Stand-in for DevExpress.Xpf.Editors and DevExpress.Xpf.Editors.Settings (DevExpress WPF editors):
// an editor shows a WPF control as its content and keeps the value in EditValue (two-way by default),
// raising EditValueChanged whether the user or the code changed it; settings hold what the code sets
// (a grid column draws its cells from them: see ColumnBase).
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Bars;

namespace DevExpress.Xpf.Editors
{
    public class BaseEdit : ContentControl
    {
        public static readonly DependencyProperty EditValueProperty = DependencyProperty.Register(nameof(EditValue), typeof(object), typeof(BaseEdit),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((BaseEdit)d).OnEditValueChanged(e.OldValue, e.NewValue), (d, value) => ((BaseEdit)d).CoerceEditValue(value)));

        public object EditValue { get => GetValue(EditValueProperty); set => SetValue(EditValueProperty, value); }

        public event EditValueChangedEventHandler EditValueChanged;

        /// <summary>The value as the editor keeps it (a number, a date, a colour...).</summary>
        private protected virtual object CoerceEditValue(object value) => value;

        /// <summary>The editor's control shows the new value; then EditValueChanged is raised.</summary>
        private protected virtual void OnEditValueChanged(object oldValue, object newValue) => EditValueChanged?.Invoke(this, new EditValueChangedEventArgs(oldValue, newValue));
    }
}

namespace DevExpress.Xpf.Editors.Settings
{
    public abstract class BaseEditSettings : FrameworkContentElement
    {
    }

    public class TextEditSettings : BaseEditSettings
    {
    }

    public class CheckEditSettings : BaseEditSettings
    {
    }

    public class ToggleSwitchEditSettings : BaseEditSettings
    {
    }

    public class PopupColorEditSettings : BaseEditSettings
    {
    }

    public class FontEditSettings : BaseEditSettings
    {
    }

    public class ComboBoxEditSettings : BaseEditSettings
    {
        public ObservableCollection<object> Items { get; } = new ObservableCollection<object>();

        /// <summary>A grid column showing these settings draws its cells again with the new items.</summary>
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(nameof(ItemsSource), typeof(object), typeof(ComboBoxEditSettings),
            new PropertyMetadata(null, (d, e) => DevExpress.Xpf.Grid.ColumnBase.Changed(((ComboBoxEditSettings)d).Parent, e)));

        public object ItemsSource { get => GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
    }

    public class TrackBarEditSettings : BaseEditSettings
    {
        public double Minimum { get; set; }

        public double Maximum { get; set; } = 10;

        public double SmallStep { get; set; } = 1;

        public double LargeStep { get; set; } = 5;
    }
}

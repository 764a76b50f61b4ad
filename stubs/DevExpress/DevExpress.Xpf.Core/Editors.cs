// Stand-in for DevExpress.Xpf.Editors and DevExpress.Xpf.Editors.Settings (DevExpress WPF editors):
// editors keep an EditValue and raise EditValueChanged; settings hold what the code sets.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Bars;

namespace DevExpress.Xpf.Editors
{
    public class BaseEdit : Control
    {
        public static readonly DependencyProperty EditValueProperty = DependencyProperty.Register(nameof(EditValue), typeof(object), typeof(BaseEdit), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
            (d, e) => ((BaseEdit)d).EditValueChanged?.Invoke(d, new EditValueChangedEventArgs(e.OldValue, e.NewValue))));

        public object EditValue { get => GetValue(EditValueProperty); set => SetValue(EditValueProperty, value); }

        public event EditValueChangedEventHandler EditValueChanged;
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

        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(nameof(ItemsSource), typeof(object), typeof(ComboBoxEditSettings));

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

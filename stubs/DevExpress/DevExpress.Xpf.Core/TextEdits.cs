// Stand-in for the DevExpress WPF text, password and progress-bar editors (DevExpress.Xpf.Editors
// TextEdit, PasswordBoxEdit, ProgressBarEdit): a TextBox, a PasswordBox whose password is EditValue (what the
// user types becomes EditValue; a value set fills the box), and a ProgressBar showing Value within Minimum..Maximum.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace DevExpress.Xpf.Editors
{
    /// <summary>
    /// PasswordBoxEdit keeps the box and EditValue equal, each side writing only on a real
    /// difference so the two change handlers don't call each other without end, and shows no Text;
    /// ProgressBarEdit binds its bar to its own Minimum, Maximum and Value, which default to 0, 100
    /// and 0.
    /// </summary>
    public class TextEdit : TextEditBase
    {
    }

    public class PasswordBoxEdit : TextEditBase
    {
        private PasswordBox box;

        private protected override FrameworkElement CreateEditor()
        {
            box = new PasswordBox();
            box.PasswordChanged += (s, e) => { if (box.Password != (EditValue as string ?? "")) SetCurrentValue(EditValueProperty, box.Password); };
            return box;
        }

        private protected override void OnTextChanged(string text)
        {
        }

        /// <summary>The password is not shown as Text.</summary>
        private protected override string FormatText(object value) => null;

        private protected override void OnEditValueChanged(object oldValue, object newValue)
        {
            if (box.Password != (newValue as string ?? "")) box.Password = newValue as string ?? "";
            base.OnEditValueChanged(oldValue, newValue);
        }
    }

    public class ProgressBarEdit : BaseEdit
    {
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(nameof(Minimum), typeof(double), typeof(ProgressBarEdit), new PropertyMetadata(0.0));

        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(nameof(Maximum), typeof(double), typeof(ProgressBarEdit), new PropertyMetadata(100.0));

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(nameof(Value), typeof(double), typeof(ProgressBarEdit), new PropertyMetadata(0.0));

        public ProgressBarEdit()
        {
            var bar = new ProgressBar { MinHeight = 16 };
            bar.SetBinding(RangeBase.MinimumProperty, new Binding(nameof(Minimum)) { Source = this });
            bar.SetBinding(RangeBase.MaximumProperty, new Binding(nameof(Maximum)) { Source = this });
            bar.SetBinding(RangeBase.ValueProperty, new Binding(nameof(Value)) { Source = this });
            Content = bar;
        }

        public double Minimum { get => (double)GetValue(MinimumProperty); set => SetValue(MinimumProperty, value); }

        public double Maximum { get => (double)GetValue(MaximumProperty); set => SetValue(MaximumProperty, value); }

        public double Value { get => (double)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
    }
}

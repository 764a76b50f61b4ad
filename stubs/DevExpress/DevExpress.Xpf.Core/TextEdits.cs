// Stand-in for the DevExpress WPF text, password and progress-bar editors (DevExpress.Xpf.Editors
// TextEdit, PasswordBoxEdit, ProgressBarEdit): they keep their values; nothing is drawn.
using System.Windows;

namespace DevExpress.Xpf.Editors
{
    public class TextEdit : TextEditBase
    {
    }

    public class PasswordBoxEdit : TextEditBase
    {
    }

    public class ProgressBarEdit : BaseEdit
    {
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(nameof(Minimum), typeof(double), typeof(ProgressBarEdit), new PropertyMetadata(0.0));

        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(nameof(Maximum), typeof(double), typeof(ProgressBarEdit), new PropertyMetadata(100.0));

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(nameof(Value), typeof(double), typeof(ProgressBarEdit), new PropertyMetadata(0.0));

        public double Minimum { get => (double)GetValue(MinimumProperty); set => SetValue(MinimumProperty, value); }

        public double Maximum { get => (double)GetValue(MaximumProperty); set => SetValue(MaximumProperty, value); }

        public double Value { get => (double)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
    }
}

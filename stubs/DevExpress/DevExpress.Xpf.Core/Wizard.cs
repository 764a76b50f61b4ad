// Stand-in for the DevExpress WPF wizard (DevExpress.Xpf.Controls Wizard, WizardPage): a plain items control
// holding its pages and their flags, with the Finish event.
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Core.Native;

namespace DevExpress.Xpf.Core.Native
{
    public class HeaderedSelectorItemBase<TSelector, TItem> : HeaderedContentControl
    {
    }
}

namespace DevExpress.Xpf.Controls
{
    public class Wizard : ItemsControl
    {
        /// <summary>
        /// Finish is declared but never raised in this stub, and nothing here moves between pages
        /// or shows buttons, unlike the DevExpress wizard, which raises Finish when the user
        /// finishes.
        /// </summary>
        public event CancelEventHandler Finish;
    }

    public class WizardPage : HeaderedSelectorItemBase<Wizard, WizardPage>
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(nameof(Title), typeof(object), typeof(WizardPage));
        public static readonly DependencyProperty ShowBackProperty = DependencyProperty.Register(nameof(ShowBack), typeof(bool), typeof(WizardPage));
        public static readonly DependencyProperty ShowNextProperty = DependencyProperty.Register(nameof(ShowNext), typeof(bool), typeof(WizardPage));
        public static readonly DependencyProperty ShowFinishProperty = DependencyProperty.Register(nameof(ShowFinish), typeof(bool), typeof(WizardPage));
        public static readonly DependencyProperty ShowCancelProperty = DependencyProperty.Register(nameof(ShowCancel), typeof(bool), typeof(WizardPage), new PropertyMetadata(true));
        public static readonly DependencyProperty AllowBackProperty = DependencyProperty.Register(nameof(AllowBack), typeof(bool), typeof(WizardPage));
        public static readonly DependencyProperty AllowNextProperty = DependencyProperty.Register(nameof(AllowNext), typeof(bool), typeof(WizardPage));
        public static readonly DependencyProperty AllowFinishProperty = DependencyProperty.Register(nameof(AllowFinish), typeof(bool), typeof(WizardPage));

        public object Title { get => GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public bool ShowBack { get => (bool)GetValue(ShowBackProperty); set => SetValue(ShowBackProperty, value); }
        public bool ShowNext { get => (bool)GetValue(ShowNextProperty); set => SetValue(ShowNextProperty, value); }
        public bool ShowFinish { get => (bool)GetValue(ShowFinishProperty); set => SetValue(ShowFinishProperty, value); }
        public bool ShowCancel { get => (bool)GetValue(ShowCancelProperty); set => SetValue(ShowCancelProperty, value); }
        public bool AllowBack { get => (bool)GetValue(AllowBackProperty); set => SetValue(AllowBackProperty, value); }
        public bool AllowNext { get => (bool)GetValue(AllowNextProperty); set => SetValue(AllowNextProperty, value); }
        public bool AllowFinish { get => (bool)GetValue(AllowFinishProperty); set => SetValue(AllowFinishProperty, value); }
    }
}

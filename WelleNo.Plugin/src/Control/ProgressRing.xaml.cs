/*
 * Wraps a ProgressBar from the XAML inside a DevExpress bar item and drives it through the item's
 * own dependency properties. The bar and the value text block are captured in their Initialized
 * handlers. Property callbacks that touch them check for null, and the later Initialized and
 * Loaded handlers apply values set earlier. The bar's ValueChanged handler keeps visibility, the
 * value text and the forwarded ValueChanged event in step. Maximum and AutoHideIfValueEqualMaximum
 * hide the item while the value sits at the maximum if auto-hide is on.
 */
#nullable disable
using DevExpress.Xpf.Bars;
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

namespace WelleNo.Plugin.Control
{
    /// <summary>
    /// ProgressRing.xaml 的交互逻辑
    /// </summary>
    public partial class ProgressRing : BarButtonItem
    {
        /// <summary>
        /// The inner ProgressBar, null until ProgressBar_Initialized runs; the size callbacks check
        /// it before use.
        /// </summary>
        private ProgressBar host;

        /// <summary>
        /// Shows the value text; set by TextBlock_Initialized and written on every bar value
        /// change.
        /// </summary>
        private TextBlock valueTextBlock;

        public ProgressRing()
        {
            InitializeComponent();
        }

        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(
            nameof(Maximum),
            typeof(double),
            typeof(ProgressRing),
            new PropertyMetadata((double)100,(s,e) => { 
                var host=(ProgressRing)s;
                if(host.Value < (double)e.NewValue && host.AutoHideIfValueEqualMaximum) {
                    host.IsVisible = true;
                }
                if(host.Value > (double)e.NewValue) {
                    host.Value=(double)e.NewValue;
                    if(host.AutoHideIfValueEqualMaximum) {
                        host.IsVisible=false;
                    }
                }
            }));

        public double Maximum {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(
            nameof(Minimum),
            typeof(double),
            typeof(ProgressRing), new PropertyMetadata((double)0));

        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public static readonly DependencyProperty SmallStepProperty = DependencyProperty.Register(
            nameof(SmallStep),
            typeof(double),
            typeof(ProgressRing), new PropertyMetadata((double)1));

        public double SmallStep
        {
            get { return (double)GetValue(SmallStepProperty); }
            set { SetValue(SmallStepProperty, value); }
        }

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            nameof(Value),
            typeof(double),
            typeof(ProgressRing), new PropertyMetadata((double)0));

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Raised from the inner bar's ValueChanged handler with the bar's own arguments and this
        /// item as sender.
        /// </summary>
        public event RoutedPropertyChangedEventHandler<double> ValueChanged;

        public static readonly DependencyProperty DesireWidthProperty = DependencyProperty.Register(
            nameof(DesireWidth),
            typeof(double),
            typeof(ProgressRing), new PropertyMetadata((double)0, (s, e) => {
                var host= ((ProgressRing)s).host;
                if(host is not null) {
                    host.Width=(double)e.NewValue;
                }
            }));

        public double DesireWidth
        {
            get { return (double)GetValue(DesireWidthProperty); }
            set { SetValue(DesireWidthProperty,value); }
        }

        public static readonly DependencyProperty DesireHeightProperty = DependencyProperty.Register(
            nameof(DesireHeight),
            typeof(double),
            typeof(ProgressRing), new PropertyMetadata((double)0, (s, e) => {
                var host=((ProgressRing)s).host;
                if(host is not null) {
                    host.Height=(double)e.NewValue;
                }
            }));

        public double DesireHeight
        {
            get { return (double)GetValue(DesireHeightProperty); }
            set { SetValue(DesireHeightProperty,value); }
        }

        public static readonly DependencyProperty AutoHideIfValueEqualMaximumProperty = DependencyProperty.Register(
            nameof(AutoHideIfValueEqualMaximum),
            typeof(bool),
            typeof(ProgressRing), new PropertyMetadata(true, (s, e) => { 
                var host=s as ProgressRing;
                if((bool)e.NewValue) {
                    if(host.Value==host.Maximum) {
                        host.IsVisible=false;
                    }
                }
                else {
                    if(host.Value==host.Maximum) {
                        host.IsVisible=true;
                    }
                }

            }));

        public bool AutoHideIfValueEqualMaximum {
            get { return (bool)GetValue(AutoHideIfValueEqualMaximumProperty); }
            set { SetValue(AutoHideIfValueEqualMaximumProperty,value); }
        }

        public static readonly DependencyProperty PrefixValueTextProperty = DependencyProperty.Register(
            nameof(PrefixValueText),
            typeof(string),
            typeof(ProgressRing), new PropertyMetadata(""));

        public string PrefixValueText {
            get { return (string)GetValue(PrefixValueTextProperty); }
            set { SetValue(PrefixValueTextProperty,value); }
        }

        public static readonly DependencyProperty SuffixValueTextProperty = DependencyProperty.Register(
            nameof(SuffixValueText),
            typeof(string),
            typeof(ProgressRing), new PropertyMetadata("%"));

        public string SuffixValueText {
            get { return (string)GetValue(SuffixValueTextProperty); }
            set { SetValue(SuffixValueTextProperty, value); }
        }

        public static readonly DependencyProperty ShowValueTextProperty = DependencyProperty.Register(
            nameof(ShowValueText),
            typeof(bool),
            typeof(ProgressRing), new PropertyMetadata(false, (s, e) => {
                var host=s as ProgressRing;
                if(host is not null && host.valueTextBlock is not null) {
                    host.valueTextBlock.Visibility=(bool)e.NewValue?Visibility.Visible:Visibility.Collapsed;
                }
            }));

        public bool ShowValueText {
            get { return (bool)GetValue(ShowValueTextProperty); }
            set { SetValue(ShowValueTextProperty, value); }
        }

        /// <summary>
        /// When true the text shows Value as a rounded share of Maximum in percent; when false it
        /// shows the raw Value between prefix and suffix.
        /// </summary>
        public static readonly DependencyProperty IsConvertValueTextToPercentageProperty = DependencyProperty.Register(
            nameof(IsConvertValueTextToPercentage),
            typeof(bool),
            typeof(ProgressRing),
            new PropertyMetadata(true));

        public bool IsConvertValueTextToPercentage
        {
            get { return (bool)GetValue(IsConvertValueTextToPercentageProperty); }
            set { SetValue(IsConvertValueTextToPercentageProperty, value); }
        }

        private void ProgressBar_Initialized(object sender, System.EventArgs e)
        {
            host = (ProgressBar)sender;
            // The bar's DataContext is this item, so bindings on the bar without their own source
            // resolve against these properties.
            host.DataContext = this;
            host.ValueChanged += (s, args) =>
            {
                // Visibility follows the bar's value: hidden at the maximum when auto-hide is on,
                // shown whenever it is below; a value at the maximum with auto-hide off leaves
                // visibility as it was.
                if (host.Value == Maximum && AutoHideIfValueEqualMaximum) { IsVisible = false; }
                else if (host.Value < Maximum) { IsVisible = true; }
                if (IsConvertValueTextToPercentage)
                {
                    // Percentage text divides this item's Value by Maximum and rounds to a whole
                    // number: Value 30 with Maximum 60 and the default prefix and suffix gives
                    // "50%".
                    valueTextBlock.Text = PrefixValueText + Math.Round(Value * 100 / Maximum, 0) + SuffixValueText;
                }
                else
                {
                    valueTextBlock.Text = $"{PrefixValueText}{Value}{SuffixValueText}";
                }
                ValueChanged?.Invoke(this, args);
            };

            // On load the bar only grows to DesireWidth and DesireHeight; a bar already larger
            // keeps its size here, unlike the property callbacks, which set the size outright.
            host.Loaded += (s, eargs) => {
                if(host.ActualWidth<DesireWidth) {
                    host.Width= DesireWidth;
                }
                if(host.ActualHeight<DesireHeight) {
                    host.Height= DesireHeight;
                }
            };
        }

        private void TextBlock_Initialized(object sender, System.EventArgs e)
        {
            valueTextBlock = (TextBlock)sender;
            // Applies the current ShowValueText, covering values set before this text block
            // existed.
            valueTextBlock.Visibility=ShowValueText?Visibility.Visible:Visibility.Collapsed;
        }
    }
}

/*
 * Lets the user set how many samples to check, either as a count or as a percentage of the view
 * model's sample total. Pressing Enter in either box clamps the input, fills in the other box and
 * passes the count to the view model's ChangeChecked. Input that fails to parse is logged at debug
 * level and otherwise ignored, which leaves both boxes as typed.
 */
using WelleNo.Plugin;
using WelleNo.GaltaTec.Lib.Api;
using WelleNo.GaltaTec.Lib.DbModels;
using WelleNo.GaltaTec.Lib.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
namespace WelleNo.GaltaTec.Lib.Views
{
    /// <summary>
    /// SampleProcessingCheckPage.xaml 的交互逻辑
    /// </summary>
    public partial class SampleProcessingCheckPage :  DevExpress.Xpf.Core.ThemedWindow
    {
        public SampleProcessingCheckPage(IService<SampleAll> sampleAll,ILocalization localization)
        {
            // The view model is assigned before InitializeComponent runs, so it is already in
            // place while the XAML content is built.
            DataContext = new SampleProcessingCheckViewModel(sampleAll,localization);
            InitializeComponent();
        }

        private void CountOfCheckedEdit_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                try {
                    var vm = (SampleProcessingCheckViewModel)DataContext;
                    int SumOfCountOfChecked = Convert.ToInt32(CountOfCheckedEdit.Text);
                    int SumOfSamples = Convert.ToInt32(vm.SumOfSamles);
                    // Clamps to the range 0 to total. With 40 samples, 55 becomes 40 and -3
                    // becomes 0.
                    SumOfCountOfChecked = SumOfCountOfChecked <= 0 ? 0 : (SumOfCountOfChecked >= SumOfSamples ? SumOfSamples : SumOfCountOfChecked);
                    CountOfCheckedEdit.Text = SumOfCountOfChecked.ToString();
                    // The ratio shows two decimals, so 7 of 40 gives 17.50. A total of 0 gives
                    // 0/0, which shows as NaN rather than throwing.
                    RatioOfCheckedEdit.Text = (SumOfCountOfChecked * 100D / SumOfSamples).ToString("#0.00");
                    vm.ChangeChecked(SumOfCountOfChecked);
                }
                catch (Exception ex) {
                    AppHost.Current.Logger?.Debug(ex);
                }


            }

           
        }

        private void RatioOfCheckedEdit_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                try {
                    var vm = (SampleProcessingCheckViewModel)DataContext;
                    double num = Convert.ToDouble(RatioOfCheckedEdit.Text);

                    // The percentage is clamped to the range 0 to 100.
                    num = num < 0 ? 0 : num > 100 ? 100D : num;

                    // Rounds up, so a partial sample counts as a whole one: 10% of 25 is 2.5,
                    // which gives 3.
                    int countofchecked = Convert.ToInt32(Math.Ceiling(num / 100 * Convert.ToInt32(vm.SumOfSamles)));
                    CountOfCheckedEdit.Text = countofchecked.ToString();
                    vm.ChangeChecked(countofchecked);
                }
                catch (Exception ex) {
                    AppHost.Current.Logger?.Debug(ex);
                }
            }
        }
    }
}

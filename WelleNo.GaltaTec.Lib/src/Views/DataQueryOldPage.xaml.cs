/*
 * Opens a themed window whose markup loads first; the window then hands itself to its view model,
 * which becomes its binding source.
 */
using DevExpress.Xpf.Core;
using WelleNo.GaltaTec.Lib.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace WelleNo.GaltaTec.Lib.Views
{
    public partial class DataQueryOldPage : ThemedWindow
    {
        public DataQueryOldPage(DataQueryOldViewModel vm)
        {
            InitializeComponent();
            vm.SetWindow(this);
            this.DataContext = vm;
        }
    }
}

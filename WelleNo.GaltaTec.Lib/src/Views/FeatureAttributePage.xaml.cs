/*
 * User control that creates its own FeatureAttributeViewModel as data context and keeps the grid
 * row with handle 0 from being edited.
 */
using DevExpress.Xpf.Grid;
using System.Windows.Controls;
using WelleNo.GaltaTec.Lib.ViewModels;

namespace WelleNo.GaltaTec.Lib.Views
{
    /// <summary>
    /// FeatureAttributePage.xaml 的交互逻辑
    /// </summary>
    public partial class FeatureAttributePage : UserControl
    {
        public FeatureAttributePage()
        {
            InitializeComponent();

            DataContext = new FeatureAttributeViewModel();
        }

        /// <summary>
        /// Cancelling ShowingEditor only for row handle 0 leaves that row read-only, while every
        /// other row opens its editor normally.
        /// </summary>
        private void TableView_ShowingEditor(object sender, ShowingEditorEventArgs e)
        {
            // 禁止修改ID
            if (e.RowHandle == 0)
                e.Cancel = true;
        }

    }
}

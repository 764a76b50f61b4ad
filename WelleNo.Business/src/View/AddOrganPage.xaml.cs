/*
 * Code-behind for the add-organ page. It copies the popup's organ selection into the
 * AddOrganViewModel that DataContext must already hold.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using WelleNo.Business.Model;
using WelleNo.Business.ViewModel;

namespace WelleNo.Business.View
{
    /// <summary>
    /// AddOrganPage.xaml 的交互逻辑
    /// </summary>
    public partial class AddOrganPage
    {
        public AddOrganPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 选择上级机构
        /// </summary>
        private void Popup_SelectionChanged(object sender, IReadOnlyList<OrganModel> e)
        {
            var viewModel = (AddOrganViewModel)DataContext;
            viewModel.SelectedOrgan = new ObservableCollection<OrganModel>(e);
            // Only the first selected organ names the parent, and an empty selection sets
            // ParentOrganName to null.
            viewModel.ParentOrganName = e.FirstOrDefault()?.OrganName;
        }
    }
}

/*
 * Code-behind for the add-role page. It passes the popup's selection unchanged to Organs, so
 * DataContext must already hold an AddRoleViewModel.
 */
using System.Collections.Generic;
using WelleNo.Business.Model;
using WelleNo.Business.ViewModel;

namespace WelleNo.Business.View
{
    /// <summary>
    /// AddRolePage.xaml 的交互逻辑
    /// </summary>
    public partial class AddRolePage
    {
        public AddRolePage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 选择授权范围内的机构
        /// </summary>
        private void Popup_SelectionChanged(object sender, IReadOnlyList<OrganModel> e)
        {
            ((AddRoleViewModel)DataContext).Organs = e;
        }
    }
}

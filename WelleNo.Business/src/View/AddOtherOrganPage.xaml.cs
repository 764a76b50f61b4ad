using System.Threading.Tasks;

namespace WelleNo.Business.View
{
    /// <summary>
    /// AddOtherOrganPage.xaml 的交互逻辑
    /// </summary>
    public partial class AddOtherOrganPage
    {
        public AddOtherOrganPage()
        {
            InitializeComponent();

            // The tree is built the same way as the organisation popup, so the view model reads the
            // checked organs from Catalog's ObservableCollection<OrganNode>.
            new UserControlOrgan().GetOrganTreeNodesAsync()
                .ContinueWith(r =>
                {
                    this.Catalog.ItemsSource = r.Result;
                }, TaskScheduler.FromCurrentSynchronizationContext());
        }
    }
}

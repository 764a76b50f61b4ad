// Stand-in for DevExpress.Mvvm.ViewModelBase (DevExpress MVVM library): the view-model base class with its
// service container.
namespace DevExpress.Mvvm
{
    public abstract class ViewModelBase : BindableBase, ISupportServices
    {
        private IServiceContainer serviceContainer;

        IServiceContainer ISupportServices.ServiceContainer => ServiceContainer;

        protected IServiceContainer ServiceContainer => serviceContainer ?? (serviceContainer = new ServiceContainer(this));
    }
}

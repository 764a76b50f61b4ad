// Stand-in for DevExpress.Mvvm.ViewModelBase (DevExpress MVVM library): the view-model base class.
namespace DevExpress.Mvvm
{
    public abstract class ViewModelBase : BindableBase { }
}

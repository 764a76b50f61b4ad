/*
 * Holds two integer keys and a name for data binding. Only Name raises change notifications, so
 * changes to ID or ParentID made after binding do not refresh bound views.
 */
using DevExpress.Mvvm;

namespace WelleNo.GaltaTec.Lib.ViewModels
{
    public class ProjectObject:BindableBase
    {
        public int ID { set; get; }
        public int ParentID { set; get; }
        private string name;
        public string Name
        {
            // SetProperty stores the value and raises PropertyChanged only when it differs from
            // the old one; the callback then raises Name a second time.
            set => SetProperty(ref name, value, nameof(Name), () =>
            {
                RaisePropertiesChanged(nameof(Name));
            });
            get { return name; }
        }

        public ProjectObject(int ID, int ParentID,string name)
        {
            Name = name;
            this.ID = ID;
            this.ParentID = ParentID;
        }
        public ProjectObject()
        { }
        private void os()
        {
            RaisePropertiesChanged(nameof(Name));
        }
    }
   
}

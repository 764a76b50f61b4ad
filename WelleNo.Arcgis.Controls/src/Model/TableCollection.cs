/*
 * Observable list of attribute table models that raises change notifications for bound views.
 */
using System.Collections.ObjectModel;

namespace WelleNo.Arcgis.Controls.Model
{
    public sealed class TableCollection : ObservableCollection<PropertyTableModel>
    {
        public TableCollection()
        {
        }
    }
}

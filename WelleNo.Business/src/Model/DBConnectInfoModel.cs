/*
 * An empty bindable model: it declares no properties, and its constructor sets nothing.
 */
using DevExpress.Mvvm;

namespace WelleNo.Business.Model
{
    public class DBConnectInfoModel:BindableBase
    {
        public DBConnectInfoModel()
        {
        }
    }
}

/*
 * Holds the file path and default-source flag for a SpatiaLite data source as bindable properties.
 * Each setter stores and notifies even when the value is unchanged, and the two values start as
 * null and false.
 */
using DevExpress.Mvvm;
using System.ComponentModel;  

namespace WelleNo.Business.Model
{
    public class SpatiaLiteModel : BindableBase
    {

        [Description("文件路径")]
        public string Path
        {
            get
            {
                return _path;
            }
            set
            {
                _path = value;
                RaisePropertiesChanged(nameof(Path));
            }
        }
        [Description("是否为默认数据源")]
        public bool IsDefault
        {
            get
            {
                return _isDefault;
            }
            set
            {
                _isDefault = value;
                RaisePropertiesChanged(nameof(IsDefault));
            }
        }

         
        private string _path;
        private bool _isDefault;

    }
}

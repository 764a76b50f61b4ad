/*
 * Holds one map feature for binding: its feature value, its feature id and the name of the layer
 * it belongs to. Each setter notifies listeners only when the value actually changes.
 */
using DevExpress.Mvvm;

namespace WelleNo.GaltaTec.Lib.Models
{
    public class FeatureModel : BindableBase
    {
        /// <summary>
        /// 特征值
        /// </summary>
        public string FeatureValue
        {
            get => this.featureValue;
            set => SetProperty(ref featureValue, value, () => RaisePropertyChanged(nameof(FeatureValue)));
        }
        private string featureValue;

        /// <summary>
        /// 要素id
        /// </summary>
        public string OID
        {
            // The id is kept as a string, so ids compare as text. For example, "10" and "010"
            // count as different ids.
            get => oid;
            set => SetProperty(ref oid, value, () => RaisePropertyChanged(nameof(OID)));
        }
        private string oid;

        /// <summary>
        /// 要素所在图层名称
        /// </summary>
        public string LayerName
        {
            get => this.layerName;
            set => SetProperty(ref layerName, value, () => RaisePropertyChanged(nameof(LayerName)));
        }
        private string layerName;
    }
}

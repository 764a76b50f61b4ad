/*
 * Holds one card's values for data binding: the names and ids of a quadrangle, work area and
 * sample, a sampler, three coordinates and a change status. Each property except OrigId stores
 * into its own field through SetProperty. SetProperty raises PropertyChanged for the property
 * named in the lambda when the value changes, so bound views refresh.
 */
using DevExpress.Mvvm;
using Newtonsoft.Json;

namespace WelleNo.GaltaTec.Lib.Models
{
    class CardModel : BindableBase
    {
        private string quadrangle_name;

        public string Quadrangle_name
        {
            get { return quadrangle_name; }
            set { SetProperty(ref quadrangle_name, value, () => Quadrangle_name); }
        }
        /// <summary>
        /// The field is spelled differently from the property. The lambda passed to SetProperty,
        /// not the field, decides which property name the notification carries.
        /// </summary>
        private string qadrangle_id;

        public string Quadrangle_id
        {
            get { return qadrangle_id; }
            set { SetProperty(ref qadrangle_id, value, () => Quadrangle_id); }
        }
        private double abscissa;

        public double Abscissa
        {
            get { return abscissa; }
            set { SetProperty(ref abscissa, value, () => Abscissa); }
        }
        private double ordinate;

        public double Ordinate
        {
            get { return ordinate; }
            set { SetProperty(ref ordinate, value, () => Ordinate); }
        }
        private double elevation;

        public double Elevation
        {
            get { return elevation; }
            set { SetProperty(ref elevation, value, () => Elevation); }
        }
        private string sampler;

        public string Sampler
        {
            get { return sampler; }
            set { SetProperty(ref sampler, value, () => Sampler); }
        }
        private string sample_id;

        public string Sample_id
        {
            get { return sample_id; }
            set { SetProperty(ref sample_id, value, () => Sample_id); }
        }
        private string workarea_name;

        public string Workarea_name
        {
            get { return workarea_name; }
            set { SetProperty(ref workarea_name, value, () => Workarea_name); }
        }
        private string changeStats;

        public string ChangeStats
        {
            get { return changeStats; }
            set { SetProperty(ref changeStats, value, () => ChangeStats); }
        }

        /// <summary>
        /// This auto-property has no SetProperty call, so assigning it raises no change
        /// notification for bound views.
        /// </summary>
        public string OrigId { get; set; }
    }
}

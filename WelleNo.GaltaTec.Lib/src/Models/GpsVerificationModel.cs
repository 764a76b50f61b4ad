using DevExpress.Mvvm;

namespace WelleNo.GaltaTec.Lib.Models
{
    /// <summary>
    /// Holds one bindable row of GPS verification results: a check flag, an id and three error
    /// statistics.
    /// </summary>
    public class GpsVerificationModel : BindableBase
    {
        public bool IsChecked
        {
            get => isChecked;
            set => SetProperty(ref isChecked, value, () => RaisePropertyChanged(nameof(IsChecked)));
        }
        private bool isChecked;

        public string Id
        { 
            get => this.id;
            set => SetProperty(ref id, value, () => RaisePropertyChanged(nameof(Id)));
        }
        private string id;

        /// <summary>
        /// MaxError, Std and AveD are kept as preformatted strings. No numbers are parsed or
        /// compared here, so whoever sets them decides the precision and units.
        /// </summary>
        public string MaxError 
        {
            get => this.maxError;
            set => SetProperty(ref maxError, value, () => RaisePropertyChanged(nameof(MaxError)));
        }
        private string maxError;

        public string Std 
        {
            get => this.std;
            set => SetProperty(ref std, value, () => RaisePropertyChanged(nameof(Std)));
        }
        private string std;

        public string AveD
        { 
            get => this.aveD;
            set => SetProperty(ref aveD, value, () => RaisePropertyChanged(nameof(AveD)));
        }
        private string aveD;
    }
}

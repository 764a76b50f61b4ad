/*
 * Holds the result of a geometric check for one file, for display in a bound view. Each entry
 * keeps its path and a three-state NoError flag whose changes are announced to the view. The
 * derived class adds the layer, object ID and error text for a single reported problem.
 */
using DevExpress.Mvvm;
using WelleNo.Arcgis.Controls;

namespace WelleNo.Arcgis.Controls.Model
{
    class GeometricCheckModel : BindableBase
    {
        public GeometricCheckModel(string filePath)
        {
            File = filePath;
        }
        public string File { get; }

        private bool? noError;
        public bool? NoError
        {
            get { return noError; }
            set
            {
                SetProperty(ref noError, value, "NoError", () => RaisePropertyChanged("NoError"));
            }
        }

        /// <summary>
        /// Lets a bare path string stand wherever an entry is expected; the new entry's NoError
        /// stays null.
        /// </summary>
        public static implicit operator GeometricCheckModel(string filePath)
        {
            return new GeometricCheckModel(filePath);
        }
    }

    class GeometricCheckInfoModel : GeometricCheckModel
    {
        public GeometricCheckInfoModel(string id, string file) : base(file)
        {
            Id = id;
        }
        public string Id { get; set; }
        public string LayerName { get; set; }
        public string ErrorInfo { get; set; }
        public string ErrorObjectId { get; set; }
    }
}

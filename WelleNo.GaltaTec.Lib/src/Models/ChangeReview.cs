/*
 * Holds one change review record for binding and JSON: the work area, quadrangle and sample it
 * concerns, the planned and alternative positions, who took part with their comments, and whether
 * the change is adopted. Every property writes its own backing field through SetProperty.
 * SetProperty raises PropertyChanged under the name given in the lambda only when the value
 * differs, so a view bound to the record refreshes as fields are edited.
 */
using DevExpress.Mvvm;
using Newtonsoft.Json;
using WelleNo.Plugin;
using WelleNo.Plugin.Extension;
using WelleNo.GaltaTec.Lib.DbModels;
using WelleNo.Utility.Db;
using System;

namespace WelleNo.GaltaTec.Lib.Models
{
    /// <summary>
    /// Under Newtonsoft.Json's default opt-out member mode, this attribute leaves every public
    /// property serialized under its property name, spelled as written, for example Chage_date and
    /// Reasonable_Alternative.
    /// </summary>
    [JsonObjectAttribute()]    
    public class ChangeReview : BindableBase
    {
        private string workarea_name;

        public string Workarea_name
        {
            get { return workarea_name; }
            set { SetProperty(ref workarea_name, value, () => Workarea_name); }
        }

        /// <summary>
        /// This field is non-nullable, so a record that never sets it holds DateTime.MinValue. Its
        /// property is named Chage_date, and that name is what bindings and JSON use.
        /// </summary>
        private System.DateTime change_date;

        public System.DateTime Chage_date
        {
            get { return change_date; }
            set { SetProperty(ref change_date, value, () => Chage_date); }
        }

        private string quadrangle_name;

        public string Quadrangle_name
        {
            get { return quadrangle_name; }
            set { SetProperty(ref quadrangle_name, value, () => Quadrangle_name); }
        }

        private string quadrangle_id;

        public string Quadrangle_id
        {
            get { return quadrangle_id; }
            set { SetProperty(ref quadrangle_id, value, () => Quadrangle_id); }
        }

        /// <summary>
        /// Planned and alternative positions are kept as separate longitude, latitude and elevation
        /// doubles. Each defaults to 0 until set, so an unset alternative can't be told from a real
        /// zero by its value alone.
        /// </summary>
        private double longitude_planned;

        public double Longitude_planned
        {
            get { return longitude_planned; }
            set { SetProperty(ref longitude_planned, value, () => Longitude_planned); }
        }

        private double latitude_planned;

        public double Latitude_planned
        {
            get { return latitude_planned; }
            set { SetProperty(ref latitude_planned, value, () => Latitude_planned); }
        }

        private double elevation_planned;

        public double Elevation_planned
        {
            get { return elevation_planned; }
            set { SetProperty(ref elevation_planned, value, () => Elevation_planned); }
        }

        private double longitude_alternative;

        public double Longitude_alternative
        {
            get { return longitude_alternative; }
            set { SetProperty(ref longitude_alternative, value, () => Longitude_alternative); }
        }

        private double latitude_alternative;

        public double Latitude_alternative
        {
            get { return latitude_alternative; }
            set { SetProperty(ref latitude_alternative, value, () => Latitude_alternative); }
        }

        private double elevation_alternative;

        public double Elevation_alternative
        {
            get { return elevation_alternative; }
            set { SetProperty(ref elevation_alternative, value, () => Elevation_alternative); }
        }

        private string sample_id;

        public string Sample_id
        {
            get { return sample_id; }
            set { SetProperty(ref sample_id, value, () => Sample_id); }
        }

        private string geochemist;

        public string Geochemist
        {
            get { return geochemist; }
            set { SetProperty(ref geochemist, value, () => Geochemist); }
        }

        private string reason;

        public string Reason
        {
            get { return reason; }
            set { SetProperty(ref reason, value, () => Reason); }
        }

        /// <summary>
        /// Type_of_alternative and Reasonable_Alternative are free strings, and no set of allowed
        /// values is enforced here.
        /// </summary>
        private string type_of_alternative;

        public string Type_of_alternative
        {
            get { return type_of_alternative; }
            set { SetProperty(ref type_of_alternative, value, () => Type_of_alternative); }
        }

        private string reasonable_alternative;

        public string Reasonable_Alternative
        {
            get { return reasonable_alternative; }
            set { SetProperty(ref reasonable_alternative, value, () => Reasonable_Alternative); }
        }

        /// <summary>
        /// The mutual tester's comment and name are separate strings, as are the reviewer comment
        /// and the examiner below.
        /// </summary>
        private string mutualtester_comment;

        public string Mutualtester_Comment
        {
            get { return mutualtester_comment; }
            set { SetProperty(ref mutualtester_comment, value, () => Mutualtester_Comment); }
        }

        private string mutualtester;

        public string Mutualtester
        {
            get { return mutualtester; }
            set { SetProperty(ref mutualtester, value, () => Mutualtester); }
        }

        private string reviewer_comment;

        public string Reviewer_comment
        {
            get { return reviewer_comment; }
            set { SetProperty(ref reviewer_comment, value, () => Reviewer_comment); }
        }

        private string examiner;

        public string Examiner
        {
            get { return examiner; }
            set { SetProperty(ref examiner, value, () => Examiner); }
        }

        /// <summary>
        /// This date is nullable, unlike change_date above, so null can mean no date was recorded.
        /// The two dates are independent fields, and setting one never changes the other.
        /// </summary>
        private DateTime? changeDate;

        public DateTime? ChangeDate
        {
            get { return changeDate; }
            set { SetProperty(ref changeDate, value, () => ChangeDate); }
        }

        /// <summary>
        /// Defaults to false, so a new record reads as not adopted until the flag is set.
        /// </summary>
        private bool changeadopt;   

        public bool ChangeAdopt
        {
            get { return changeadopt; }
            set { SetProperty(ref changeadopt, value, () => ChangeAdopt); }
        }
    }
}

/*
 * Holds plain string fields for a GPS verification report: the survey date, the location and
 * coordinate parts, the satellite counts and the names of the people involved. The three Output
 * date fields are read-only and are filled from the local clock when the object is constructed.
 */
using System;

namespace WelleNo.GaltaTec.Lib.Models
{
    public class GpsVerificationOutputModel
    {
        public String Year { get; set; }
        public String Month { get; set; }
        public String Day { get; set; }
        public String OutputYear { get; }
        public String OutputMonth { get; }
        public String OutputDay { get; }
        public String Location { get; set; }
        public String ELocation { get; set; }
        public String NLocation { get; set; }
        public String HLocation { get; set; }
        public String Location1 { get; set; }
        public String GpsCount { get; set; }
        public String UseGpsCount { get; set; }
        public String La { get; set; }
        public String LaM { get; set; }
        public String Lo { get; set; }
        public String LoM { get; set; }
        public String H { get; set; }
        public String Reviewer { get; set; }
        public String Writer { get; set; }
        public String PointName { get; set; }
        public String Rechecker { get; set; }

        public GpsVerificationOutputModel()
        {
            // The output date is taken once, when the object is created. Later changes to the
            // clock do not affect it.
            var now = DateTime.Now;
            OutputYear = now.Year.ToString();
            // There is no zero padding: month 3 becomes "3", not "03".
            OutputMonth = now.Month.ToString();
            OutputDay = now.Day.ToString();
        }
    }
}

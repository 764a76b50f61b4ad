// Stand-in for the number formats of ESRI.ArcGIS.esriSystem (NumericFormat): keeps the settings.
namespace ESRI.ArcGIS.esriSystem
{
    public interface INumberFormat { }

    public interface INumericFormat : INumberFormat
    {
        bool UseSeparator { get; set; }
        int RoundingValue { get; set; }
        bool ZeroPad { get; set; }
    }

    public class NumericFormat : INumericFormat
    {
        public bool UseSeparator { get; set; }
        public int RoundingValue { get; set; }
        public bool ZeroPad { get; set; }
    }

    public class NumericFormatClass : NumericFormat { }
}

// Stand-in for the OLE font of stdole (IFontDisp, StdFont): keeps the font settings.
namespace stdole
{
    public interface IFontDisp
    {
        string Name { get; set; }
        decimal Size { get; set; }
        bool Bold { get; set; }
        bool Italic { get; set; }
        bool Underline { get; set; }
    }

    public interface IPictureDisp
    {
        int Handle { get; }
    }

    /// <summary>A picture over a GDI bitmap handle.</summary>
    public class StdPicture : IPictureDisp
    {
        public StdPicture(int handle) { Handle = handle; }
        public int Handle { get; }
    }

    public class StdFont : IFontDisp
    {
        public string Name { get; set; } = "Arial";
        public decimal Size { get; set; } = 8;
        public bool Bold { get; set; }
        public bool Italic { get; set; }
        public bool Underline { get; set; }
    }

    public class StdFontClass : StdFont { }
}

// Stand-in for DevExpress.XtraRichEdit.API.Native CharacterProperties, ParagraphProperties and
// ParagraphAlignment (DevExpress RichEdit document server): the values set between Begin/EndUpdate are
// written to the Open XML runs and paragraphs of the range.
using System;
using System.Drawing;
using System.Linq;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace DevExpress.XtraRichEdit.API.Native
{
    public enum ParagraphAlignment
    {
        Left,
        Right,
        Center,
        Justify,
        JustifyMedium,
        JustifyHigh,
        JustifyLow,
        Distribute,
        ThaiDistribute
    }

    public class CharacterProperties
    {
        private readonly DocumentRange range;

        internal CharacterProperties(DocumentRange range)
        {
            this.range = range;
        }

        public string FontName { get; set; }

        public float? FontSize { get; set; }

        public bool? Bold { get; set; }

        public bool? Italic { get; set; }

        public Color? ForeColor { get; set; }

        public Color? BackColor { get; set; }

        internal void Apply(SubDocument document)
        {
            foreach (var run in document.RunsIn(range.Start.ToInt(), range.End.ToInt()))
            {
                var properties = run.RunProperties ?? run.PrependChild(new W.RunProperties());
                if (FontName != null)
                {
                    properties.RunFonts = new W.RunFonts { Ascii = FontName, HighAnsi = FontName, EastAsia = FontName, ComplexScript = FontName };
                }
                if (FontSize != null)
                {
                    properties.FontSize = new W.FontSize { Val = ((int)Math.Round(FontSize.Value * 2)).ToString() };
                }
                if (Bold != null)
                {
                    properties.Bold = new W.Bold { Val = Bold.Value };
                }
                if (Italic != null)
                {
                    properties.Italic = new W.Italic { Val = Italic.Value };
                }
                if (ForeColor != null)
                {
                    properties.Color = new W.Color { Val = Hex(ForeColor.Value) };
                }
                if (BackColor != null)
                {
                    properties.Shading = new W.Shading { Val = W.ShadingPatternValues.Clear, Color = "auto", Fill = Hex(BackColor.Value) };
                }
            }
            document.Changed();
        }

        private static string Hex(Color color) => $"{color.R:X2}{color.G:X2}{color.B:X2}";
    }

    public class ParagraphProperties
    {
        private readonly DocumentRange range;

        internal ParagraphProperties(DocumentRange range)
        {
            this.range = range;
        }

        public ParagraphAlignment? Alignment { get; set; }

        internal void Apply(SubDocument document)
        {
            if (Alignment == null)
            {
                return;
            }
            var values = new[]
            {
                W.JustificationValues.Left, W.JustificationValues.Right, W.JustificationValues.Center, W.JustificationValues.Both,
                W.JustificationValues.MediumKashida, W.JustificationValues.HighKashida, W.JustificationValues.LowKashida,
                W.JustificationValues.Distribute, W.JustificationValues.ThaiDistribute
            };
            var start = Math.Min(range.Start.ToInt(), document.Map.Atoms.Count - 1);
            foreach (var paragraph in document.Map.Atoms.Skip(start).Take(Math.Max(1, range.Length)).Select(a => a.Paragraph).Distinct())
            {
                (paragraph.ParagraphProperties ?? paragraph.PrependChild(new W.ParagraphProperties())).Justification =
                    new W.Justification { Val = values[(int)Alignment.Value] };
            }
        }
    }
}

// Stand-in for DevExpress.XtraRichEdit.API.Native sections (SectionCollection, Section, SectionPage, headers and
// footers) of the DevExpress RichEdit document server, over the Open XML section properties.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace DevExpress.XtraRichEdit.API.Native
{
    public enum SectionStartType
    {
        NextPage
    }

    public enum HeaderFooterType
    {
        Primary
    }

    public class SectionCollection : IEnumerable<Section>
    {
        private readonly Document document;

        internal SectionCollection(Document document)
        {
            this.document = document;
        }

        public int Count => document.SectionList().Count;

        public Section this[int index] => new Section(document, document.SectionList()[index]);

        public IEnumerator<Section> GetEnumerator() => document.SectionList().Select(s => new Section(document, s)).ToList().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Section
    {
        private readonly Document document;

        internal Section(Document document, W.SectionProperties element)
        {
            this.document = document;
            Element = element;
        }

        internal W.SectionProperties Element { get; }

        public SectionPage Page => new SectionPage(Element);

        public SectionStartType StartType
        {
            // Always NextPage in this stub, whatever the section's type element holds; DevExpress
            // reads the section's actual start type.
            get => SectionStartType.NextPage;
            set
            {
                Element.RemoveAllChildren<W.SectionType>();
                Element.AddChild(new W.SectionType { Val = W.SectionMarkValues.NextPage });
            }
        }

        public SubDocument BeginUpdateHeader(HeaderFooterType type)
        {
            var reference = Element.Elements<W.HeaderReference>().FirstOrDefault(r => r.Type == null || r.Type.Value == W.HeaderFooterValues.Default);
            if (reference == null)
            {
                var part = document.MainPart.AddNewPart<HeaderPart>();
                part.Header = new W.Header(new W.Paragraph());
                Element.PrependChild(reference = new W.HeaderReference { Type = W.HeaderFooterValues.Default, Id = document.MainPart.GetIdOfPart(part) });
            }
            var header = (HeaderPart)document.MainPart.GetPartById(reference.Id);
            return new SubDocument(document.Server, header.Header, header);
        }

        /// <summary>
        /// Empty in this stub, since edits reach the header part at once; DevExpress needs this
        /// call to finish the update.
        /// </summary>
        public void EndUpdateHeader(SubDocument header)
        {
        }

        public SubDocument BeginUpdateFooter(HeaderFooterType type)
        {
            var reference = Element.Elements<W.FooterReference>().FirstOrDefault(r => r.Type == null || r.Type.Value == W.HeaderFooterValues.Default);
            if (reference == null)
            {
                var part = document.MainPart.AddNewPart<FooterPart>();
                part.Footer = new W.Footer(new W.Paragraph());
                reference = new W.FooterReference { Type = W.HeaderFooterValues.Default, Id = document.MainPart.GetIdOfPart(part) };
                var lastHeader = Element.Elements<W.HeaderReference>().LastOrDefault();
                if (lastHeader != null)
                {
                    lastHeader.InsertAfterSelf(reference);
                }
                else
                {
                    Element.PrependChild(reference);
                }
            }
            var footer = (FooterPart)document.MainPart.GetPartById(reference.Id);
            return new SubDocument(document.Server, footer.Footer, footer);
        }

        public void EndUpdateFooter(SubDocument footer)
        {
        }
    }

    public class SectionPage
    {
        private readonly W.SectionProperties section;

        internal SectionPage(W.SectionProperties section)
        {
            this.section = section;
        }

        /// <summary>Setting it swaps the page's width and height when the orientation changes.</summary>
        public bool Landscape
        {
            get
            {
                var size = section.GetFirstChild<W.PageSize>();
                return size?.Orient != null ? size.Orient.Value == W.PageOrientationValues.Landscape : size?.Width?.Value > size?.Height?.Value;
            }
            set
            {
                var size = section.GetFirstChild<W.PageSize>();
                if (size == null)
                {
                    section.AddChild(size = new W.PageSize { Width = 11906U, Height = 16838U });
                }
                if (value != Landscape)
                {
                    var width = size.Width;
                    size.Width = size.Height;
                    size.Height = width;
                }
                size.Orient = value ? W.PageOrientationValues.Landscape : W.PageOrientationValues.Portrait;
            }
        }
    }
}

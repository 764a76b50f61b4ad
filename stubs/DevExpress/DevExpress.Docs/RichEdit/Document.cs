// Stand-in for DevExpress.XtraRichEdit.API.Native.Document (DevExpress RichEdit document server): bookmarks,
// tables, images, fields, sections and formatting of the main body of an Open XML document.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DW = DocumentFormat.OpenXml.Drawing.Wordprocessing;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace DevExpress.XtraRichEdit.API.Native
{
    public class Document : SubDocument
    {
        internal Document(RichEditDocumentServer server, MainDocumentPart part) : base(server, part.Document.Body, part)
        {
            MainPart = part;
        }

        internal MainDocumentPart MainPart { get; }

        public IEnumerable<Bookmark> Bookmarks => Root.Descendants<W.BookmarkStart>().Where(b => b.Name != null).Select(b => new Bookmark(this, b)).ToList();

        public TableCollection Tables => new TableCollection(this);

        public DocumentImageCollection Images => new DocumentImageCollection(this);

        public FieldCollection Fields => new FieldCollection(this);

        public SectionCollection Sections => new SectionCollection(this);

        public CharacterProperties BeginUpdateCharacters(DocumentRange range) => new CharacterProperties(range);

        public void EndUpdateCharacters(CharacterProperties properties) => properties.Apply(this);

        public ParagraphProperties BeginUpdateParagraphs(DocumentRange range) => new ParagraphProperties(range);

        public void EndUpdateParagraphs(ParagraphProperties properties) => properties.Apply(this);

        /// <summary>Ends a section at the paragraph holding the position and returns the section that follows.</summary>
        public Section InsertSection(DocumentPosition position)
        {
            var paragraph = SplitParagraph(position.ToInt(), true);
            var ended = SectionOf(paragraph);
            var properties = paragraph.ParagraphProperties ?? paragraph.PrependChild(new W.ParagraphProperties());
            properties.AppendChild((W.SectionProperties)ended.CloneNode(true));
            Changed();
            return new Section(this, ended);
        }

        public Section AppendSection() => InsertSection(new DocumentPosition(Map.Atoms.Count - 1));

        /// <summary>
        /// Copies the whole content of another document to the position, taking its pictures, headers, footers
        /// and links along. Its styles and numbering are not merged: the copy takes this document's.
        /// </summary>
        public DocumentRange InsertDocumentContent(DocumentPosition position, DocumentRange source)
        {
            if (!(source.Owner is Document from) || source.Start.ToInt() != 0 || source.End.ToInt() != from.Map.Atoms.Count)
            {
                throw new NotSupportedException("The RichEdit stand-in inserts the whole content of another document only.");
            }
            if (Map.Atoms.Count == 0)
            {
                Root.AppendChild(new W.Paragraph());
                Changed();
            }
            // At the start of a paragraph the content goes before it, elsewhere after the paragraph's first part.
            var offset = Math.Max(0, Math.Min(position.ToInt(), Map.Atoms.Count - 1));
            var atStart = Map.Spans[Map.Atoms[offset].Paragraph].Start == offset;
            var paragraph = SplitParagraph(offset, false);
            var ids = new Dictionary<string, string>();
            // Bookmark and picture ids stay unique in the joined document.
            var bookmarkBase = Root.Descendants<W.BookmarkStart>().Select(b => int.TryParse(b.Id?.Value, out var n) ? n + 1 : 0).DefaultIfEmpty(0).Max();
            var pictureId = Root.Descendants<DW.DocProperties>().Select(d => d.Id?.Value ?? 0U).DefaultIfEmpty(0U).Max();
            OpenXmlElement last = null;
            foreach (var block in from.Root.ChildElements.Where(e => !(e is W.SectionProperties)))
            {
                var copy = block.CloneNode(true);
                foreach (var element in new[] { copy }.Concat(copy.Descendants()))
                {
                    foreach (var attribute in element.GetAttributes().Where(a => a.NamespaceUri == "http://schemas.openxmlformats.org/officeDocument/2006/relationships"))
                    {
                        if (!ids.TryGetValue(attribute.Value, out var id))
                        {
                            ids[attribute.Value] = id = CopyRelationship(from.MainPart, attribute.Value);
                        }
                        element.SetAttribute(new OpenXmlAttribute(attribute.Prefix, attribute.LocalName, attribute.NamespaceUri, id));
                    }
                }
                foreach (var mark in copy.Descendants().Where(e => e is W.BookmarkStart || e is W.BookmarkEnd))
                {
                    var id = mark is W.BookmarkStart b ? b.Id : ((W.BookmarkEnd)mark).Id;
                    id.Value = (bookmarkBase + (int.TryParse(id.Value, out var n) ? n : 0)).ToString();
                }
                foreach (var picture in copy.Descendants<DW.DocProperties>())
                {
                    picture.Id = ++pictureId;
                }
                last = last != null ? last.InsertAfterSelf(copy) : atStart ? paragraph.InsertBeforeSelf(copy) : paragraph.InsertAfterSelf(copy);
            }
            Changed();
            return new DocumentRange(this, offset, offset);
        }

        private string CopyRelationship(MainDocumentPart from, string id)
        {
            var hyperlink = from.HyperlinkRelationships.FirstOrDefault(r => r.Id == id);
            if (hyperlink != null)
            {
                return MainPart.AddHyperlinkRelationship(hyperlink.Uri, hyperlink.IsExternal).Id;
            }
            var external = from.ExternalRelationships.FirstOrDefault(r => r.Id == id);
            if (external != null)
            {
                return MainPart.AddExternalRelationship(external.RelationshipType, external.Uri).Id;
            }
            return MainPart.GetIdOfPart(MainPart.AddPart(from.GetPartById(id)));
        }

        /// <summary>
        /// The paragraph at the offset, split there so that what follows goes to a new paragraph (with the same
        /// paragraph format) when the offset is inside it; with atEnd, a new paragraph follows even at its end.
        /// Returns the first paragraph.
        /// </summary>
        private W.Paragraph SplitParagraph(int offset, bool atEnd)
        {
            if (Map.Atoms.Count == 0)
            {
                Root.AppendChild(new W.Paragraph());
                Changed();
            }
            offset = Math.Max(0, Math.Min(offset, Map.Atoms.Count - 1));
            var atom = Map.Atoms[offset];
            var paragraph = atom.Paragraph;
            var startsParagraph = Map.Spans[paragraph].Start == offset;
            if (atom.Element == paragraph && !atEnd || startsParagraph && !atEnd)
            {
                return paragraph;
            }
            var next = new W.Paragraph();
            if (paragraph.ParagraphProperties != null)
            {
                var properties = (W.ParagraphProperties)paragraph.ParagraphProperties.CloneNode(true);
                properties.RemoveAllChildren<W.SectionProperties>();
                next.AppendChild(properties);
                // A section that ended with this paragraph now ends with the new one.
                var section = paragraph.ParagraphProperties.GetFirstChild<W.SectionProperties>();
                if (section != null)
                {
                    section.Remove();
                    properties.AppendChild(section);
                }
            }
            if (atom.Element != paragraph)
            {
                SplitBefore(atom);
                var top = (OpenXmlElement)atom.Run;
                while (top.Parent != paragraph)
                {
                    top = top.Parent;
                }
                foreach (var child in new[] { top }.Concat(top.ElementsAfter()).ToList())
                {
                    child.Remove();
                    next.AppendChild(child);
                }
            }
            paragraph.InsertAfterSelf(next);
            Changed();
            return paragraph;
        }

        /// <summary>The section properties that close the section holding the paragraph.</summary>
        internal W.SectionProperties SectionOf(W.Paragraph paragraph)
        {
            var sections = SectionList();
            var offset = Map.Spans[paragraph].End;
            return sections.FirstOrDefault(s => s.Parent is W.ParagraphProperties pp && Map.Spans[pp.Parent].End >= offset) ?? sections.Last();
        }

        /// <summary>Every sectPr in reading order; the body gets its closing one (A4 portrait) if it lacks it.</summary>
        internal List<W.SectionProperties> SectionList()
        {
            if (!(Root.LastChild is W.SectionProperties))
            {
                Root.AppendChild(new W.SectionProperties(new W.PageSize { Width = 11906U, Height = 16838U },
                    new W.PageMargin { Top = 1440, Bottom = 1440, Left = 1800U, Right = 1800U, Header = 851U, Footer = 992U, Gutter = 0U }));
            }
            return Root.Descendants<W.SectionProperties>().ToList();
        }
    }

    public class Bookmark
    {
        private readonly Document document;
        private readonly W.BookmarkStart start;

        internal Bookmark(Document document, W.BookmarkStart start)
        {
            this.document = document;
            this.start = start;
        }

        public string Name => start.Name.Value;

        /// <summary>From the bookmark's start to its end, as they stand now.</summary>
        public DocumentRange Range
        {
            get
            {
                var end = document.Root.Descendants<W.BookmarkEnd>().FirstOrDefault(e => e.Id?.Value == start.Id?.Value);
                var from = document.Map.Marks[start];
                return new DocumentRange(document, from, end != null && document.Map.Marks.TryGetValue(end, out var to) ? Math.Max(from, to) : from);
            }
        }
    }

    /// <summary>
    /// No served package computes field results, so updating asks Word to update every field when it next
    /// opens the file.
    /// </summary>
    public class FieldCollection
    {
        private readonly Document document;

        internal FieldCollection(Document document)
        {
            this.document = document;
        }

        public void Update()
        {
            var part = document.MainPart.DocumentSettingsPart ?? document.MainPart.AddNewPart<DocumentSettingsPart>();
            part.Settings = part.Settings ?? new W.Settings();
            part.Settings.RemoveAllChildren<W.UpdateFieldsOnOpen>();
            part.Settings.AddChild(new W.UpdateFieldsOnOpen { Val = true });
        }
    }
}

// Stand-in for DevExpress.XtraRichEdit.API.Native SubDocument, DocumentPosition and DocumentRange (DevExpress
// RichEdit document server): positions count the characters of an Open XML body, header or footer in
// reading order; a tab, a line break or a picture counts one, and so does the mark that ends each paragraph.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace DevExpress.XtraRichEdit.API.Native
{
    public class DocumentPosition
    {
        private readonly int offset;

        internal DocumentPosition(int offset)
        {
            this.offset = offset;
        }

        public int ToInt() => offset;

        public override bool Equals(object obj) => obj is DocumentPosition p && p.offset == offset;

        public override int GetHashCode() => offset;

        public static bool operator ==(DocumentPosition a, DocumentPosition b) => a is null ? b is null : a.Equals(b);

        public static bool operator !=(DocumentPosition a, DocumentPosition b) => !(a == b);

        public override string ToString() => offset.ToString();
    }

    public class DocumentRange
    {
        internal DocumentRange(SubDocument owner, int start, int end)
        {
            Owner = owner;
            Start = new DocumentPosition(start);
            End = new DocumentPosition(end);
        }

        internal SubDocument Owner { get; }

        public DocumentPosition Start { get; }

        public DocumentPosition End { get; }

        public int Length => End.ToInt() - Start.ToInt();
    }

    public class SubDocument
    {
        private TextMap map;

        internal SubDocument(RichEditDocumentServer server, OpenXmlCompositeElement root, OpenXmlPart part)
        {
            Server = server;
            Root = root;
            Part = part;
        }

        internal RichEditDocumentServer Server { get; }
        internal OpenXmlCompositeElement Root { get; }
        internal OpenXmlPart Part { get; }

        public DocumentRange Range => new DocumentRange(this, 0, Map.Atoms.Count);

        public string GetText(DocumentRange range)
        {
            var text = new StringBuilder();
            foreach (var atom in Map.Atoms.Skip(range.Start.ToInt()).Take(range.Length))
            {
                switch (atom.Element)
                {
                    case W.Text t:
                        text.Append(t.Text[atom.Index]);
                        break;
                    case W.Paragraph _:
                        text.Append(Environment.NewLine);
                        break;
                    case W.TabChar _:
                        text.Append('\t');
                        break;
                    case W.Break _:
                    case W.CarriageReturn _:
                        text.Append('\v');
                        break;
                }
            }
            return text.ToString();
        }

        /// <summary>Inserts the text as a run formatted like its neighbour; line breaks in it become breaks.</summary>
        public DocumentRange InsertText(DocumentPosition position, string text)
        {
            var run = new W.Run();
            text = (text ?? "").Replace("\r\n", "\n");
            // Each line break becomes a Break element inside this one run, so no paragraph is
            // added. DevExpress InsertText instead starts a new paragraph for each paragraph mark
            // in the text.
            var lines = text.Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                if (i > 0)
                {
                    run.AppendChild(new W.Break());
                }
                if (lines[i].Length > 0)
                {
                    run.AppendChild(new W.Text(lines[i]) { Space = SpaceProcessingModeValues.Preserve });
                }
            }
            var start = InsertRun(position.ToInt(), run);
            return new DocumentRange(this, start, start + text.Length);
        }

        public DocumentRange InsertSingleLineText(DocumentPosition position, string text) =>
            InsertText(position, (text ?? "").Replace("\r", "").Replace("\n", ""));

        /// <summary>Deletes the range and puts the text in its place.</summary>
        public void Replace(DocumentRange range, string text)
        {
            Delete(range.Start.ToInt(), range.End.ToInt());
            if (!string.IsNullOrEmpty(text))
            {
                InsertText(range.Start, text);
            }
        }

        internal TextMap Map => map ?? (map = new TextMap(Root));

        internal void Changed() => map = null;

        /// <summary>Puts the run at the offset (before the zero-width marks there) and returns where it starts.</summary>
        internal int InsertRun(int offset, W.Run run)
        {
            if (Map.Atoms.Count == 0)
            {
                Root.AppendChild(new W.Paragraph());
                Changed();
            }
            offset = Math.Max(0, Math.Min(offset, Map.Atoms.Count - 1));
            var atom = Map.Atoms[offset];
            var previous = offset > 0 && Map.Atoms[offset - 1].Paragraph == atom.Paragraph ? Map.Atoms[offset - 1] : null;
            var like = atom.Run ?? previous?.Run;
            if (like?.RunProperties != null)
            {
                run.PrependChild((W.RunProperties)like.RunProperties.CloneNode(true));
            }
            else if (like == null && atom.Paragraph.ParagraphProperties?.ParagraphMarkRunProperties is W.ParagraphMarkRunProperties mark)
            {
                run.PrependChild(new W.RunProperties(mark.ChildElements.Select(c => c.CloneNode(true))));
            }

            if (SplitBefore(atom))
            {
                atom.Run.InsertAfterSelf(run);
            }
            else if (previous != null)
            {
                previous.Run.InsertAfterSelf(run);
            }
            else if (atom.Paragraph.ParagraphProperties != null)
            {
                atom.Paragraph.ParagraphProperties.InsertAfterSelf(run);
            }
            else
            {
                atom.Paragraph.PrependChild(run);
            }
            Changed();
            return offset;
        }

        /// <summary>Splits the atom's run so that the atom starts a run; true when a split was made.</summary>
        internal bool SplitBefore(TextMap.Atom atom)
        {
            if (atom.Run == null)
            {
                return false;
            }
            var content = atom.Run.ChildElements.Where(c => !(c is W.RunProperties)).ToList();
            var index = content.IndexOf(atom.Element);
            if (index == 0 && atom.Index == 0)
            {
                return false;
            }
            var right = new W.Run();
            if (atom.Run.RunProperties != null)
            {
                right.AppendChild(atom.Run.RunProperties.CloneNode(true));
            }
            if (atom.Index > 0)
            {
                var text = (W.Text)atom.Element;
                right.AppendChild(new W.Text(text.Text.Substring(atom.Index)) { Space = SpaceProcessingModeValues.Preserve });
                text.Text = text.Text.Substring(0, atom.Index);
                text.Space = SpaceProcessingModeValues.Preserve;
                index++;
            }
            foreach (var child in content.Skip(index))
            {
                child.Remove();
                right.AppendChild(child);
            }
            atom.Run.InsertAfterSelf(right);
            Changed();
            return true;
        }

        /// <summary>Makes run boundaries at both ends and returns the runs inside the range.</summary>
        internal List<W.Run> RunsIn(int start, int end)
        {
            foreach (var offset in new[] { end, start }.Where(o => o < Map.Atoms.Count))
            {
                SplitBefore(Map.Atoms[offset]);
            }
            return Map.Atoms.Skip(start).Take(end - start).Where(a => a.Run != null).Select(a => a.Run).Distinct().ToList();
        }

        /// <summary>
        /// Removes the characters of the range. A removed paragraph mark joins its paragraph with the next one in
        /// the same container; the mark that ends a table cell or the body stays.
        /// </summary>
        internal void Delete(int start, int end)
        {
            var atoms = Map.Atoms.Skip(start).Take(end - start).ToList();
            foreach (var text in atoms.Where(a => a.Element is W.Text).GroupBy(a => (W.Text)a.Element))
            {
                var removed = new HashSet<int>(text.Select(a => a.Index));
                text.Key.Text = new string(text.Key.Text.Where((c, i) => !removed.Contains(i)).ToArray());
            }
            foreach (var atom in atoms.Where(a => a.Run != null && !(a.Element is W.Text)))
            {
                atom.Element.Remove();
            }
            foreach (var paragraph in atoms.Where(a => a.Element is W.Paragraph).Select(a => (W.Paragraph)a.Element).Reverse())
            {
                if (paragraph.NextSibling() is W.Paragraph next)
                {
                    foreach (var child in next.ChildElements.Where(c => !(c is W.ParagraphProperties)).ToList())
                    {
                        child.Remove();
                        paragraph.AppendChild(child);
                    }
                    next.Remove();
                }
            }
            Changed();
        }
    }

    /// <summary>The characters of a body, header or footer in reading order, with the offsets of the marks and containers.</summary>
    internal class TextMap
    {
        internal class Atom
        {
            /// <summary>A Text (Index is the character), a tab, break or drawing, or the Paragraph for its mark.</summary>
            public OpenXmlElement Element;
            public int Index;
            public W.Paragraph Paragraph;
            public W.Run Run;
        }

        public readonly List<Atom> Atoms = new List<Atom>();
        public readonly Dictionary<OpenXmlElement, int> Marks = new Dictionary<OpenXmlElement, int>();
        public readonly Dictionary<OpenXmlElement, (int Start, int End)> Spans = new Dictionary<OpenXmlElement, (int, int)>();

        public TextMap(OpenXmlElement root)
        {
            Walk(root, null);
        }

        private void Walk(OpenXmlElement container, W.Paragraph paragraph)
        {
            foreach (var child in container.ChildElements)
            {
                var start = Atoms.Count;
                switch (child)
                {
                    case W.Paragraph p:
                        Walk(p, p);
                        Atoms.Add(new Atom { Element = p, Paragraph = p });
                        break;
                    case W.Run run:
                        foreach (var content in run.ChildElements)
                        {
                            if (content is W.Text text)
                            {
                                for (int i = 0; i < text.Text.Length; i++)
                                {
                                    Atoms.Add(new Atom { Element = text, Index = i, Paragraph = paragraph, Run = run });
                                }
                            }
                            else if (content is W.TabChar || content is W.Break || content is W.CarriageReturn || content is W.Drawing || content is W.Picture)
                            {
                                Atoms.Add(new Atom { Element = content, Paragraph = paragraph, Run = run });
                            }
                        }
                        break;
                    case W.BookmarkStart _:
                    case W.BookmarkEnd _:
                        Marks[child] = Atoms.Count;
                        break;
                    case OpenXmlCompositeElement _:
                        Walk(child, paragraph);
                        break;
                }
                Spans[child] = (start, Atoms.Count);
            }
        }
    }
}

// Stand-in for DevExpress.XtraRichEdit.RichEditDocumentServer, DocumentFormat and DevExpress.Office.DocumentUnit
// (DevExpress RichEdit document server): a .docx held in memory by the Open XML SDK. No served package writes
// .doc, .rtf or .html or exports PDF, so those calls throw NotSupportedException.
using System;
using System.IO;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DevExpress.XtraRichEdit.API.Native;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace DevExpress.Office
{
    public enum DocumentUnit
    {
        /// <summary>1/300 inch.</summary>
        Document,
        Centimeter
    }
}

namespace DevExpress.XtraRichEdit
{
    public enum DocumentFormat
    {
        OpenXml,
        Doc,
        Html,
        Rtf
    }

    public class RichEditDocumentServer : IDisposable
    {
        private MemoryStream stream;
        private WordprocessingDocument package;

        public RichEditDocumentServer()
        {
            Open(null);
        }

        public Document Document { get; private set; }

        /// <summary>
        /// Only stored: nothing in this stub converts sizes or positions by it, unlike DevExpress,
        /// where it sets the unit of measure the API uses.
        /// </summary>
        public DevExpress.Office.DocumentUnit Unit { get; set; }

        /// <summary>Loads a .docx (or .docm, .dotx, .dotm) file.</summary>
        public void LoadDocument(string fileName)
        {
            var extension = Path.GetExtension(fileName).ToLowerInvariant();
            if (extension != ".docx" && extension != ".docm" && extension != ".dotx" && extension != ".dotm")
            {
                throw new NotSupportedException($"No served package reads \"{extension}\" documents: the RichEdit stand-in loads Office Open XML (.docx) files only.");
            }
            Open(File.ReadAllBytes(fileName));
        }

        public void SaveDocument(string fileName, DocumentFormat format)
        {
            if (format != DocumentFormat.OpenXml)
            {
                throw new NotSupportedException($"No served package writes {format} documents: the RichEdit stand-in saves .docx (DocumentFormat.OpenXml) only.");
            }
            if (package.DocumentType != WordprocessingDocumentType.Document)
            {
                package.ChangeDocumentType(WordprocessingDocumentType.Document);
            }
            package.Save();
            File.WriteAllBytes(fileName, stream.ToArray());
        }

        public void ExportToPdf(string fileName)
        {
            throw new NotSupportedException("No served package lays out Word documents as PDF: the RichEdit stand-in cannot export PDF.");
        }

        public void Dispose()
        {
            package?.Dispose();
            stream?.Dispose();
        }

        private void Open(byte[] content)
        {
            Dispose();
            stream = new MemoryStream();
            if (content == null)
            {
                package = WordprocessingDocument.Create(stream, WordprocessingDocumentType.Document);
                package.AddMainDocumentPart().Document = new W.Document(new W.Body(new W.Paragraph()));
            }
            else
            {
                stream.Write(content, 0, content.Length);
                package = WordprocessingDocument.Open(stream, true);
            }
            Document = new Document(this, package.MainDocumentPart);
        }
    }
}

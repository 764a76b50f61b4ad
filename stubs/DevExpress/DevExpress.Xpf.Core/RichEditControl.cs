// Stand-in for DevExpress.Xpf.RichEdit.RichEditControl (DevExpress WPF rich-text editor): a plain control
// that keeps the file it was given to show; no document is drawn.
using System;
using System.Windows.Controls;

namespace DevExpress.Xpf.RichEdit
{
    public class RichEditControl : Control, IDisposable
    {
        /// <summary>The file last loaded.</summary>
        public string DocumentSource { get; private set; }

        public void LoadDocument(string fileName)
        {
            DocumentSource = fileName;
        }

        public void Dispose()
        {
            DocumentSource = null;
        }
    }
}

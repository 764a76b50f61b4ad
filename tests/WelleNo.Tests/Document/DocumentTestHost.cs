using System;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using WelleNo.Document;
using WelleNo.Document.Attributes.Common;
using WelleNo.Document.Attributes.Excel;
using WelleNo.Plugin;
using Xunit;

namespace WelleNo.Tests.Document
{
    /// <summary>
    /// A fact that needs WPF's types: the document processors hold IValueConverter lists and hand
    /// pictures to a Dispatcher, which Mono's class library lacks, so there it is skipped. (For the
    /// same reason no test type implements IValueConverter: Mono could not load the test assembly.)
    /// </summary>
    internal sealed class WpfFactAttribute : FactAttribute
    {
        public WpfFactAttribute()
        {
            if (!DocumentTestHost.WpfAvailable)
            {
                Skip = "WPF (PresentationFramework, Dispatcher.Invoke(Action)) does not load here";
            }
        }
    }

    [ExcelSheetName("样品")]
    [ExcelTitle("样品清单")]
    public class Sample
    {
        [ExcelHeader("编号")]
        public string Code { get; set; }

        [ExcelHeader("名称")]
        public string Name { get; set; }

        [ExcelHeader("含量")]
        public double Grade { get; set; }

        [Ignore]
        public string Note { get; set; }
    }

    internal static class DocumentTestHost
    {
        private static IPluginProvider provider;

        public static bool WpfAvailable
        {
            get
            {
                try
                {
                    return Type.GetType("System.Windows.Data.IValueConverter, PresentationFramework, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35") != null
                        && typeof(System.Windows.Threading.Dispatcher).GetMethod("Invoke", new[] { typeof(Action) }) != null;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// The default host registrations plus the document processors as 009's Startup adds them, made the
        /// current host as AppHost.Run makes it (Run itself builds the main window).
        /// </summary>
        public static IPluginProvider Provider
        {
            get
            {
                if (provider == null)
                {
                    IPluginCollection plugins = null;
                    AppHost.CreateDefaultBuilder().ConfigPlugin(p => plugins = p);
                    plugins.AddDocumentProcessor(p => p.AddDevExpressDocumentProcessor().AddGlobalOptions(op => op.AddMathRound(6).AddExcelAutoFit()));
                    provider = new PluginProvider(plugins);
                    GaltaTec.GaltaTecHost.Hosts[Thread.CurrentThread.ManagedThreadId] = new AppHost(provider);
                }
                return provider;
            }
        }

        public static string TempFile(string name)
        {
            var dir = Path.Combine(Path.GetTempPath(), "welleno-document-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return Path.Combine(dir, name);
        }

        /// <summary>A minimal .docx whose body is the given WordprocessingML.</summary>
        public static string WriteDocx(string name, string body)
        {
            var path = TempFile(name);
            using (var package = Package.Open(path, FileMode.Create))
            {
                var part = package.CreatePart(new Uri("/word/document.xml", UriKind.Relative), "application/vnd.openxmlformats-officedocument.wordprocessingml.document.main+xml");
                using (var writer = new StreamWriter(part.GetStream(), new UTF8Encoding(false)))
                {
                    writer.Write("<w:document xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\"><w:body>" + body + "<w:sectPr/></w:body></w:document>");
                }
                package.CreateRelationship(part.Uri, TargetMode.Internal, "http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument");
            }
            return path;
        }

        /// <summary>The document's paragraphs (table cells included), each as the text of its runs.</summary>
        public static string[] DocxParagraphs(string path, out int sections)
        {
            using (var package = Package.Open(path, FileMode.Open, FileAccess.Read))
            using (var stream = package.GetPart(new Uri("/word/document.xml", UriKind.Relative)).GetStream())
            {
                XNamespace w = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";
                var document = XDocument.Load(stream);
                sections = document.Descendants(w + "sectPr").Count();
                return document.Descendants(w + "p").Select(p => string.Concat(p.Descendants(w + "t").Select(t => t.Value))).ToArray();
            }
        }
    }
}

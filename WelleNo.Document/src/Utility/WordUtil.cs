/*
 * Merges several files into one output with DevExpress RichEditDocumentServer: the first file is
 * loaded, and each later one is appended on a new page. An existing output file is deleted first.
 * If the file is locked, the user is asked on the WPF dispatcher whether to end processes that may
 * hold it. Section orientation is recorded during the merge and written back afterwards, then
 * fields are updated and the result is saved according to the output extension.
 */
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.API.Native;
using WelleNo.Plugin;
using WelleNo.Plugin.Extension;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

namespace WelleNo.Document.Utility
{
    public static class WordUtil
    {
        public static bool Merge(IEnumerable<string> mergeFiles, string outputFile)
        {
            if (mergeFiles == null)
            {
                throw new ArgumentNullException(nameof(mergeFiles));
            }

            if (string.IsNullOrWhiteSpace(outputFile))
            {
                throw new ArgumentNullException(nameof(outputFile));
            }

            // An empty sequence or a null first entry returns false before the output file is
            // touched.
            if (mergeFiles.FirstOrDefault() == null)
            {
                return false;
            }

            FileInfo file = new FileInfo(outputFile);

            if (file.Exists)
            {
                try
                {
                    // Only IOException leads to the prompt. Other exceptions from Delete propagate
                    // to the caller.
                    File.Delete(outputFile);
                }
                catch (IOException)
                {
                    bool retry = false;
                    // Invoke runs the prompt on the UI thread and waits for it, so retry is set
                    // before the check below. This needs a running WPF Application.
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        retry = MessageService.ShowQueryMessage(outputFile + "文件正在被其他进程使用中，是否自动关闭并重试？") == System.Windows.MessageBoxResult.Yes;
                    });

                    if (retry)
                    {
                        // GetExtension keeps the dot, and Contains is case-sensitive. So ".xlsx"
                        // picks excel, while ".docx" or ".XLSX" picks winword.
                        string processName = Path.GetExtension(outputFile).Contains("xls") ? "excel" : "winword";
                        Process[] processes = Process.GetProcessesByName(processName);
                        bool killed;

                        // Every process with that name is killed, not only the one holding the
                        // file. The list is read again after a one-second pause until none remain
                        // or a pass kills none of them.
                        do
                        {
                            killed = false;
                            processes.ForEach(p =>
                            {
                                try
                                {
                                    p.Kill();
                                    killed = true;
                                }
                                catch (Exception)
                                {
                                }
                            });
                            Thread.Sleep(1000);
                            processes = Process.GetProcessesByName(processName);
                        }
                        while (killed && processes.Length != 0);
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            else
            {
                // A new output path gets its folder created, so nested directories need not exist
                // beforehand.
                if (!Directory.Exists(file.Directory.FullName))
                {
                    Directory.CreateDirectory(file.Directory.FullName);
                }
            }

            // Holds the Landscape flag of each section in the order the sections are read,
            // including the section inserted below.
            var sectionLandscapes = new List<bool>();

            using (RichEditDocumentServer server1 = new RichEditDocumentServer())
            {
                // The first path is loaded without an existence check, unlike the later ones.
                server1.LoadDocument(mergeFiles.FirstOrDefault());

                // A NextPage section is added after the first file so that the next file's content
                // starts on a new page.
                server1.Document.InsertSection(server1.Document.Range.End).StartType = SectionStartType.NextPage;
                server1.Document.Sections.ForEach(s =>
                {
                    sectionLandscapes.Add(s.Page.Landscape);
                });

                DocumentPosition position = server1.Document.Range.End;

                List<string> reMergeFiles = mergeFiles.Skip(1).ToList();

                using (RichEditDocumentServer server2 = new RichEditDocumentServer())
                {
                    for (int i = 0; i < reMergeFiles.Count; i++)
                    {
                        // Later paths that do not exist are skipped silently.
                        if (File.Exists(reMergeFiles[i]))
                        {
                            server2.LoadDocument(reMergeFiles[i]);
                            server2.Document.Sections.ForEach(s =>
                            {
                                sectionLandscapes.Add(s.Page.Landscape);
                            });
                            server1.Document.InsertDocumentContent(position, server2.Document.Range);
                            // A new page-starting section is appended between files but not after
                            // the last file, and position moves to the new end.
                            if (i != reMergeFiles.Count - 1)
                            {
                                server1.Document.AppendSection().StartType = SectionStartType.NextPage;
                                position = server1.Document.Range.End;
                            }
                        }
                    }
                }

                try
                {
                    for (int i = 0; i < server1.Document.Sections.Count; i++)
                    {
                        // Section i takes the flag stored at index i + 1. An index past the end of
                        // the list throws, which stops the loop and leaves the remaining sections
                        // as they are.
                        server1.Document.Sections[i].Page.Landscape = sectionLandscapes[i + 1];
                    }
                }
                catch (Exception)
                {
                }

                server1.Document.Fields.Update();

                // The extension is matched in lower case, so ".PDF" exports a PDF, and any other
                // extension falls through to OpenXml.
                switch (Path.GetExtension(outputFile).ToLowerInvariant())
                {
                    case ".doc":
                        server1.SaveDocument(outputFile, DocumentFormat.Doc);
                        break;

                    case ".pdf":
                        server1.ExportToPdf(outputFile);
                        break;

                    case ".docx":
                    default:
                        server1.SaveDocument(outputFile, DocumentFormat.OpenXml);
                        break;
                }
            }
            return true;
        }
    }
}

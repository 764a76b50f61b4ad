/*
 * Fills a Word template from in-memory data and saves the result in one or more formats.
 * WriteAsync checks that Data and TemplateFile are set, then OutputAsync loads the template on a
 * worker thread and walks its bookmarks. For collection data each bookmark names an item property
 * written down a table column; for a single model a bookmark names a property, an
 * underscore-separated nested path, or a path that reaches a collection. ModelOutput inserts text
 * or images at the bookmark and applies attribute- and option-driven fonts and sizes. CellMerge
 * then joins repeated values, and Save adds header, footer, field updates and a global font before
 * writing each target path.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Data;
using System.Windows.Media.Imaging;

using DevExpress.Office;
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.API.Native;

using Newtonsoft.Json;

using WelleNo.Document.Attributes.Common;
using WelleNo.Document.Attributes.Word;
using WelleNo.Plugin;
using WelleNo.Plugin.Extension;

namespace WelleNo.Document;

internal class DevExpressWordDocumentProcessor<T> : DocumentProcessorBase<T>
    where T : class
{
    /// <summary>
    /// May be null; every use goes through ?. so logging is optional.
    /// </summary>
    private readonly ILogger<DevExpressWordDocumentProcessor<T>> log;
    /// <summary>
    /// Looked up by exact type for FormatterAttribute and by assignable type for FontColorAttribute
    /// converters; never null after construction.
    /// </summary>
    private readonly IEnumerable<IValueConverter> valueConverters;

    /// <summary>
    /// The template formats handled; Save itself also writes .pdf, .html and .rtf, and falls back
    /// to OpenXml for any other extension.
    /// </summary>
    public override IReadOnlyCollection<string> SupportedFileTypes { get; } = new List<string>() { ".docx", ".doc" };

    protected internal DevExpressWordDocumentProcessor(ILogger<DevExpressWordDocumentProcessor<T>> logger, IEnumerable<IValueConverter> valueConverters)
    {
        this.log = logger;
        // A null sequence becomes empty so the later FirstOrDefault lookups need no null check.
        this.valueConverters = valueConverters ?? Array.Empty<IValueConverter>();
    }

    /// <summary>
    /// Missing data or template throws here, synchronously, rather than through the task; failures
    /// after this point are logged inside OutputAsync and reported as a false result.
    /// </summary>
    public override Task<bool> WriteAsync(string fileFullPath)
    {
        if (Data == null)
        {
            throw new InvalidOperationException("未填充导出的数据");
        }

        if (TemplateFile == null)
        {
            throw new InvalidOperationException("未设置导出模板");
        }
        CheckFolderPath(fileFullPath);
        return OutputAsync(fileFullPath);
    }

    private Task<bool> OutputAsync(string fileFullPath)
    {
        // Runs on the thread pool with a server created for this call and disposed in finally,
        // whatever the outcome, so each write has its own document.
        return Task.Run(() =>
        {
            var documentServer = new RichEditDocumentServer();
            try
            {
                documentServer.LoadDocument(TemplateFile);
                // Bookmarks are taken as a list once, before any text is inserted, and the same
                // list is reused by CellMerge; names beginning with an underscore are left out.
                var bookmarks = documentServer.Document.Bookmarks
                    .Where(ValidBookmark)
                    .ToList();

                // 整批 Model 輸出
                if (Data is IEnumerable enumerable)
                {
                    foreach (var bookmark in bookmarks)
                    {
                        // Every bookmark receives the whole collection, its name being the item
                        // property written into its column.
                        EnumerableOutput(documentServer, bookmark.Range, enumerable, bookmark.Name);
                    }
                }
                else
                {
                    var modelPropertyDictionary = typeof(T).GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly)
                    .ToDictionary(k => k.Name, v => v);

                    foreach (var bookmark in bookmarks)
                    {
                        // A name with underscores is a path; when a step along it reaches a
                        // non-string collection, the last segment names the property written for
                        // each item. For example, Order_Lines_Price reads Data.Order.Lines and
                        // writes each line's Price.
                        if (bookmark.Name.Contains("_"))
                        {
                            var propertyList = bookmark.Name.Split('_');
                            if (IsTableOutput(propertyList, out var tableData))
                            {
                                EnumerableOutput(documentServer, bookmark.Range, tableData, propertyList.Last());
                            }
                            else
                            {
                                // A path with no collection on it, such as Customer_Name, is
                                // resolved by ModelOutput as nested properties.
                                ModelOutput(documentServer, bookmark.Range, Data, bookmark.Name);
                            }
                        }
                        else
                        {
                            ModelOutput(documentServer, bookmark.Range, Data, bookmark.Name);
                        }
                    }
                }

                // Merging runs only after all values are written, because it compares the cell
                // texts now in the table.
                CellMerge(documentServer, bookmarks);

                // Save throws when a save fails and no retry clears the error; the catch below
                // then logs it and the task returns false.
                Save(documentServer, fileFullPath);
                return true;
            }
            catch (Exception e)
            {
                log?.Error(e);
            }
            finally
            {
                documentServer.Dispose();
            }

            // Reached only after an exception was logged.
            return false;
        });
    }

    /// <summary>
    /// For collection data the type of the first item, so a mixed collection is judged by its first
    /// element; null when the collection is empty or Data is null.
    /// </summary>
    private Type GetDataRealType()
    {
        Type type = null;
        if (Data is IEnumerable enumerable)
        {
            var enumerator = enumerable.GetEnumerator();
            if (!enumerator.MoveNext())
            {
                return type;
            }
            type = enumerator.Current.GetType();
        }
        else
        {
            type = Data?.GetType();
        }
        return type;
    }

    /// <summary>
    /// Collects merge property names from the CellMerge option and CellMergeAttribute, picks the
    /// bookmarks they match, and in the table holding each such bookmark merges runs of consecutive
    /// rows in that bookmark's column, scanning from the bookmark's row to the end of the table.
    /// </summary>
    private void CellMerge(RichEditDocumentServer documentServer, List<Bookmark> bookmarks)
    {
        var type = GetDataRealType();
        if (type == null)
        {
            return;
        }

        // isEnabled stays null when the option is absent, so only the exact string True turns on
        // the looser matching below.
        Options.Options.TryGetValue("IsDataTypeConsistent", out var isEnabled);

        List<string> margeProps = new();

        if (Options.Options.TryGetValue("CellMerge", out string item))
        {
            // The option is JSON mapping a full type name to property names, e.g.
            // {"Shop.Order":["Customer"]}; with data of type Shop.Order this contributes Customer.
            var cellMargeDictionary = JsonConvert.DeserializeObject<Dictionary<string, List<string>>>(item);

            if (cellMargeDictionary.TryGetValue(type.FullName, out var list))
            {
                margeProps.AddRange(list);
            }
            else
            {
                // Without an entry for this type, IsDataTypeConsistent set to True takes the names
                // listed for every type.
                if (isEnabled == "True")
                {
                    foreach (var pair in cellMargeDictionary)
                    {
                        margeProps.AddRange(pair.Value);
                    }
                }
            }
        }

        // Attributed properties of the data type add to the option's names; a name listed twice
        // does no harm because it only serves as a membership test.
        margeProps.AddRange(type.GetProperties()
            .Where(p => p.GetCustomAttribute(typeof(CellMergeAttribute)) != null)
            .Select(r => r.Name).ToList());

        if (margeProps.Count == 0)
        {
            return;
        }

        // With IsDataTypeConsistent True a bookmark matches when its name contains a merge name,
        // so Order_Customer matches Customer; otherwise the whole name must equal it, ignoring
        // case.
        var bookmarkList = bookmarks
            .Where(b => margeProps.FirstOrDefault(p =>
            isEnabled == "True" ? b.Name.Contains(p) : p.Equals(b.Name, StringComparison.OrdinalIgnoreCase)) != null)
            .ToList();

        // Cells of every matched bookmark; a row's comparison key joins the texts of all of them
        // that lie in the same table, so rows merge only where every merge column there agrees.
        List<TableCell> cellIndex = bookmarkList.Select(b => GetTableCellFromRange(documentServer, b.Range))
            .Where(r => r != null).ToList();
        if (cellIndex.Count == 0)
        {
            cellIndex = null;
        }

        foreach (var bookmark in bookmarkList)
        {
            foreach (var table in documentServer.Document.Tables)
            {
                var tableCell = GetTableCellFromRange(documentServer, bookmark.Range);
                // Only the table that holds the bookmark's cell is merged.
                if (tableCell == null || tableCell.Table.Range.Start != table.Range.Start)
                {
                    continue;
                }

                var startRowIndex = tableCell.Row.Index;
                var margeCellIndex = tableCell.Index;

                var currentRowIndex = startRowIndex;
                // sample holds the key of the current run's first row, and rowText that row's own
                // text in this column, which is written back after merging.
                string sample = null, rowText = null;
                for (var i = startRowIndex; i < table.Rows.Count; i++)
                {
                    var sourceText = documentServer.Document.GetText(table.Rows[i][margeCellIndex].Range);
                    // Never empty when evaluated, since it includes this bookmark's own cell, so
                    // Aggregate has an element to start from. With columns Region and City, rows
                    // (North, A), (North, A), (North, B) give Region keys NorthNorthA,
                    // NorthNorthA, NorthNorthB, so only the first two rows join.
                    var otherText = cellIndex == null ? null : cellIndex.Where(c => c.Table.Range.Start == table.Range.Start).Select(c => documentServer.Document.GetText(table.Rows[i][c.Index].Range)).Aggregate((x, y) => x + y);
                    var text = sourceText + otherText;
                    if (sample == null)
                    {
                        rowText = sourceText;
                        sample = text;
                    }
                    else
                    {
                        // A changed key ends the run at the previous row; an unchanged key on the
                        // last row ends it there; otherwise the run continues. Keys A, A, B, B on
                        // rows 0 to 3: row 2 ends a run at 1, merging rows 0 to 1; row 3 is last
                        // and equal, merging rows 2 to 3.
                        var margeStartRowIndex = sample != text ? i - 1 : i == table.Rows.Count - 1 ? i : -1;
                        if (margeStartRowIndex != -1)
                        {
                            // A run of one row is left as it is.
                            if (margeStartRowIndex - currentRowIndex > 0)
                            {
                                table.MergeCells(table.Rows[currentRowIndex][margeCellIndex], table.Rows[margeStartRowIndex][margeCellIndex]);
                                // The merged cell is cleared and given the run's first-row text,
                                // so the value appears once.
                                documentServer.Document.Replace(table.Rows[currentRowIndex][margeCellIndex].Range, "");
                                documentServer.Document.InsertSingleLineText(table.Rows[currentRowIndex][margeCellIndex].Range.Start, rowText);
                            }
                            currentRowIndex = i;
                            rowText = sourceText;
                            sample = text;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// The data type's WordHeaderAttribute or WordFooterAttribute wins over the WordHeader or
    /// WordFooter option; the text goes at the start of the primary header or footer of the last
    /// section only.
    /// </summary>
    private void SetHeaderAndFooter(RichEditDocumentServer documentServer)
    {
        var type = GetDataRealType();
        //取欄位
        string header = type?.GetCustomAttribute<WordHeaderAttribute>()?.Header;
        if (header == null)
        {
            //取全域
            Options.Options.TryGetValue("WordHeader", out header);
        }

        if (header != null)
        {
            var section = documentServer.Document.Sections.Last();

            var sb = section.BeginUpdateHeader(HeaderFooterType.Primary);
            sb.InsertText(sb.Range.Start, header);
            section.EndUpdateHeader(sb);
        }

        //取欄位
        string footer = type?.GetCustomAttribute<WordFooterAttribute>()?.Footer;
        if (footer == null)
        {
            //取全域
            Options.Options.TryGetValue("WordFooter", out footer);
        }

        if (footer != null)
        {
            var section = documentServer.Document.Sections.Last();

            var sb = section.BeginUpdateFooter(HeaderFooterType.Primary);
            sb.InsertText(sb.Range.Start, footer);
            section.EndUpdateFooter(sb);
        }
    }

    /// <summary>
    /// Fields are updated whenever the WordFieldsUpdate option exists, whatever its value, and
    /// otherwise whenever Data is non-null and not an empty collection.
    /// </summary>
    private void SetWordFieldsUpdate(RichEditDocumentServer documentServer)
    {
        if (Options.TryGetValue("WordFieldsUpdate", out _))
        {
            documentServer.Document.Fields.Update();
        }
        else
        {
            if (GetDataRealType() != null)
            {
                documentServer.Document.Fields.Update();
            }
        }
    }

    /// <summary>
    /// DefaultDocumentFontName wins, and the WordGloblaFont option is read only when it is blank.
    /// The font is set over the whole document after values are written, so it replaces any
    /// FontFamilyAttribute font applied earlier.
    /// </summary>
    private void SetWordGloblaFont(RichEditDocumentServer documentServer)
    {
        var fontName = DefaultDocumentFontName;
        if (string.IsNullOrWhiteSpace(fontName))
        {
            Options.TryGetValue("WordGloblaFont", out fontName);
        }

        if (!string.IsNullOrWhiteSpace(fontName))
        {
            var properties = documentServer.Document.BeginUpdateCharacters(documentServer.Document.Range);
            properties.FontName = fontName;
            documentServer.Document.EndUpdateCharacters(properties);
        }
    }

    /// <summary>
    /// Header, footer, field update and global font are applied once; the same document is then
    /// written to each non-empty path of a semicolon-separated list, e.g. a.docx;a.pdf writes both.
    /// </summary>
    private void Save(RichEditDocumentServer documentServer, string files)
    {
        SetHeaderAndFooter(documentServer);
        SetWordFieldsUpdate(documentServer);
        SetWordGloblaFont(documentServer);
        files.Split(';')
            .Where(p => !string.IsNullOrEmpty(p))
            .ForEach(fileFullPath =>
            {
                // DocumentProcessed gets an arguments object of its own, separate from the one
                // shared by the saved and error events.
                Options?.DocumentProcessed?.Invoke(documentServer, new() { CurrentState = DocumentProcessorType.Write, Source = fileFullPath });
                DocumentProcessEventArgs eventArgs = new() { CurrentState = DocumentProcessorType.Write, Source = fileFullPath };
                // DocumentSaved follows a successful save, ErrorOccurred a failed one; a save is
                // repeated while the ErrorOccurred handler sets ReTry, and a failure left standing
                // is thrown.
                do
                {
                    try
                    {
                        // The extension alone picks the format, ignoring case; .docx and any
                        // unlisted extension are saved as OpenXml.
                        switch (Path.GetExtension(fileFullPath).ToLowerInvariant())
                        {
                            case ".docx":
                            default:
                                documentServer.SaveDocument(fileFullPath, DevExpress.XtraRichEdit.DocumentFormat.OpenXml);
                                break;

                            case ".doc":
                                documentServer.SaveDocument(fileFullPath, DevExpress.XtraRichEdit.DocumentFormat.Doc);
                                break;

                            case ".pdf":
                                documentServer.ExportToPdf(fileFullPath);
                                break;

                            case ".html":
                                documentServer.SaveDocument(fileFullPath, DevExpress.XtraRichEdit.DocumentFormat.Html);
                                break;

                            case ".rtf":
                                documentServer.SaveDocument(fileFullPath, DevExpress.XtraRichEdit.DocumentFormat.Rtf);
                                break;
                        }
                        // Clearing the error after success ends the loop, and nothing is thrown
                        // for this path.
                        eventArgs.Error = null;
                        Options?.DocumentSaved?.Invoke(documentServer, eventArgs);
                    }
                    catch (Exception e)
                    {
                        eventArgs.Error = e;
                        // ReTry is reset before each handler call, so another attempt happens only
                        // when the handler asks for it again.
                        eventArgs.ReTry = false;
                        Options?.ErrorOccurred?.Invoke(documentServer, eventArgs);
                    }
                } while (eventArgs.ReTry && eventArgs.Error != null);
                if (eventArgs.Error != null)
                {
                    // The first path left failing stops the remaining paths from being written.
                    throw eventArgs.Error;
                }
            });
    }

    /// <summary>
    /// Walks the underscore path from Data, matching each segment by exact name or else by
    /// case-insensitive name prefix, so Lin matches Lines. It returns true at the first non-string
    /// collection property, even if segments remain or the collection is null, in which case
    /// EnumerableOutput writes nothing. It returns false on an unmatched segment, a null value
    /// along the way, or a path that ends on a non-collection.
    /// </summary>
    private bool IsTableOutput(string[] propertyList, out IEnumerable enumerable)
    {
        enumerable = null;
        object target = Data;
        for (var i = 0; i < propertyList.Length; i++)
        {
            var propertyInfo = target.GetType().GetProperty(propertyList[i]);
            if (propertyInfo == null)
            {
                propertyInfo = target.GetType().GetProperties()
                    .FirstOrDefault(p => p.Name.StartsWith(propertyList[i], StringComparison.OrdinalIgnoreCase));
            }

            if (propertyInfo == null)
            {
                return false;
            }

            target = propertyInfo.GetValue(target);

            if (propertyInfo.PropertyType != typeof(string) && typeof(IEnumerable).IsAssignableFrom(propertyInfo.PropertyType))
            {
                enumerable = (IEnumerable)target;
                return true;
            }
            if (target == null) return false;
        }
        return false;
    }

    /// <summary>
    /// Finds the cell whose range starts exactly where the given range starts, scanning every
    /// table; a bookmark placed later inside a cell, or outside any table, gives null.
    /// </summary>
    private static TableCell GetTableCellFromRange(RichEditDocumentServer documentServer, DocumentRange range) =>
        documentServer.Document.Tables.SelectMany(t => t.Rows)
        .SelectMany(r => r.Cells).FirstOrDefault(c => c.Range.Start == range.Start);

    /// <summary>
    /// Writes one item per row in the bookmark's column, starting at the bookmark's row and moving
    /// down. Before each item a row is inserted at the current index unless the existing cell there
    /// holds exactly a newline, in which case that row is filled in place; past the last row a row
    /// is always appended.
    /// </summary>
    private void EnumerableOutput(RichEditDocumentServer documentServer, DocumentRange range, IEnumerable enumerable, string propertyName)
    {
        if (enumerable == null)
        {
            return;
        }

        var tableCell = GetTableCellFromRange(documentServer, range);
        if (tableCell == null)
        {
            return;
        }
        var rowIndex = tableCell.Row.Index;
        var cellIndex = tableCell.Index;
        var tableSource = tableCell.Table;
        foreach (object data in enumerable)
        {
            // Resolved on each item's own type, by exact name and then by case-insensitive prefix;
            // the first item lacking the property stops the output, leaving earlier rows written.
            var propertyInfo = data.GetType().GetProperty(propertyName);
            if (propertyInfo == null)
            {
                propertyInfo = data.GetType().GetProperties()
                    .FirstOrDefault(p => p.Name.StartsWith(propertyName, StringComparison.OrdinalIgnoreCase));
                if (propertyInfo == null)
                {
                    return;
                }
            }

            if (rowIndex == tableSource.Rows.Count)
            {
                tableSource.Rows.InsertAfter(rowIndex - 1);
            }
            else
            {
                var text = documentServer.Document.GetText(tableSource.Rows[rowIndex][cellIndex].Range);
                if (string.IsNullOrEmpty(text) || text != Environment.NewLine)
                {
                    tableSource.Rows.InsertAfter(rowIndex - 1);
                }
            }

            // The cell of the current row is passed, so ModelOutput inserts at the start of that
            // cell.
            ModelOutput(documentServer, tableSource.Rows[rowIndex][cellIndex].Range, data, propertyInfo.Name);
            rowIndex++;
        }
    }

    /// <summary>
    /// Resolves propertyName on data by exact name, then case-insensitive name, then as an
    /// underscore path whose segments must match exactly. A BitmapImage or Stream value becomes an
    /// image at range.Start; any other value becomes text, passed through a FormatterAttribute
    /// converter and FormatValue, then styled by SetFont. An unresolved name writes nothing.
    /// </summary>
    private void ModelOutput(RichEditDocumentServer documentServer, DocumentRange range, object data, string propertyName)
    {
        var propertyInfo = data.GetType().GetProperty(propertyName);
        //model Property
        if (propertyInfo == null)
        {
            propertyInfo = data.GetType().GetProperties()
            .FirstOrDefault(p => p.Name.Equals(propertyName, StringComparison.OrdinalIgnoreCase));
            if (propertyInfo == null && propertyName.Contains("_"))
            {
                var propertyList = propertyName.Split('_');
                for (var i = 0; i < propertyList.Length; i++)
                {
                    propertyInfo = data.GetType().GetProperty(propertyList[i]);
                    if (propertyInfo == null)
                    {
                        break;
                    }

                    // data advances on every segment but the last, so afterwards data is the
                    // owning object and propertyInfo its final property; Customer_Name leaves data
                    // as the Customer value and propertyInfo as Name.
                    if (i != propertyList.Length - 1)
                    {
                        data = propertyInfo.GetValue(data);
                    }
                }
            }
        }
        //Property Find Success
        if (propertyInfo != null)
        {
            var value = propertyInfo.GetValue(data);

            //判斷是否為圖片結構
            if (value is BitmapImage imageSource)
            {
                // A BitmapImage belongs to its UI thread, so it is read through its Dispatcher.
                // A frozen one has none and is read on this thread.
                Action insertImage = () =>
                {
                    try
                    {
                        DocumentImage image = null;
                        // A file-backed image is inserted from its UriSource path and a
                        // stream-backed one from its stream; with neither, image stays null and
                        // SetImage does nothing. Exceptions are logged, so the document carries on
                        // without the image.
                        if (imageSource.UriSource != null)
                        {
                            image = documentServer.Document.Images.Insert(range.Start, DocumentImageSource.FromFile(imageSource.UriSource.OriginalString));
                        }
                        else if (imageSource.StreamSource != null)
                        {
                            image = documentServer.Document.Images.Insert(range.Start, DocumentImageSource.FromStream(imageSource.StreamSource));
                        }

                        SetImage(documentServer, image, data, propertyName);
                    }
                    catch (Exception e)
                    {
                        log?.Error(e);
                    }
                };
                if (imageSource.Dispatcher != null) imageSource.Dispatcher.Invoke(insertImage); else insertImage();
            }
            else
            {
                if (value is Stream stream)
                {
                    try
                    {
                        // Failures are logged and skipped so one bad image does not stop the rest
                        // of the document.
                        var img = documentServer.Document.Images.Insert(range.Start, DocumentImageSource.FromStream(stream));
                        SetImage(documentServer, img, data, propertyName);
                    }
                    catch (Exception e)
                    {
                        log?.Error(e);
                    }
                }
                else
                {
                    // Null becomes empty text; a FormatterAttribute converter is used only if an
                    // instance of exactly that type was passed to the constructor, and its
                    // ConvertBack result replaces the text.
                    var strValue = value?.ToString() ?? "";
                    var atb = GetPropertyAttribute<FormatterAttribute>(data, propertyInfo.Name);
                    if (atb != null)
                    {
                        var targetValueConverter = valueConverters.FirstOrDefault(p => p.GetType() == atb.ConverterType);
                        if (targetValueConverter != null)
                        {
                            strValue = targetValueConverter.ConvertBack(value, typeof(string), null, CultureInfo)?.ToString() ?? "";
                        }
                    }
                    // range now covers the inserted text, so SetFont styles exactly that text.
                    range = documentServer.Document.InsertText(range.Start, FormatValue(strValue));
                    SetFont(documentServer, range, data, propertyName);
                }
            }
        }
    }

    /// <summary>
    /// A maximum size, from ImageMaxSizeAttribute overwritten by the ImageMaxSize option, fits the
    /// image inside its box; only without one does a fixed size from ImageSizeAttribute or the
    /// ImageSize option apply. Scale and paragraph alignment from attributes follow in either case.
    /// </summary>
    private void SetImage(RichEditDocumentServer documentServer, DocumentImage img, object data, string propertyName)
    {
        if (img == null)
        {
            return;
        }
        var size = GetPropertyAttribute<ImageMaxSizeAttribute>(data, propertyName);
        if (Options.TryGetValue("ImageMaxSize", out var imageMaxSizeOption))
        {
            // The option is JSON mapping a property name, or the data's full type name, a dot and
            // the property name, to width;height, e.g. {"Photo":"5;4"}; the bare name is tried
            // first, and the numbers are parsed with the current culture.
            var item = JsonConvert.DeserializeObject<Dictionary<string, string>>(imageMaxSizeOption);
            if (!item.TryGetValue(propertyName, out var value))
            {
                item.TryGetValue($"{data?.GetType()}.{propertyName}", out value);
            }

            if (value != null)
            {
                var arg = value.Split(';').Select(p => float.Parse(p)).ToArray();
                if (size == null)
                {
                    size = new(arg[0], arg[1]);
                }
                else
                {
                    // The option's values overwrite the attribute's.
                    size.MaxWidth = arg[0];
                    size.MaxHeight = arg[1];
                }
            }
        }
        if (size != null)
        {
            // The server's unit becomes centimetres, so the image sizes below are read and set in
            // centimetres.
            documentServer.Unit = DocumentUnit.Centimeter;
            // Landscape or square: width is set to MaxWidth and height follows the aspect ratio,
            // then both shrink if height exceeds MaxHeight. An 8 by 4 image in a 5 by 2 box: ratio
            // 0.5, height 2.5 exceeds 2, so height 2 and width 4.
            if (img.Size.Width >= img.Size.Height)
            {
                var scaleX = img.Size.Height / img.Size.Width;
                var height = size.MaxWidth * scaleX;
                var width = size.MaxWidth;
                if (height > size.MaxHeight)
                {
                    height = size.MaxHeight;
                    width = height / scaleX;
                }
                img.Size = new SizeF(width, height);
            }
            else
            {
                // Portrait: height is set to MaxHeight first. A 3 by 6 image in a 4 by 4 box:
                // ratio 0.5, width 2 and height 4, which fits.
                var scaleY = img.Size.Width / img.Size.Height;
                var width = size.MaxHeight * scaleY;
                var height = size.MaxHeight;
                if (width > size.MaxWidth)
                {
                    width = size.MaxWidth;
                    height = width / scaleY;
                }
                img.Size = new SizeF(width, height);
            }
        }
        else
        {
            var customSize = GetPropertyAttribute<ImageSizeAttribute>(data, propertyName);
            if (Options.TryGetValue("ImageSize", out var imageCustomSizeOption))
            {
                var item = JsonConvert.DeserializeObject<Dictionary<string, string>>(imageCustomSizeOption);
                if (!item.TryGetValue(propertyName, out var value))
                {
                    item.TryGetValue($"{data?.GetType()}.{propertyName}", out value);
                }

                if (value != null)
                {
                    var arg = value.Split(';').Select(p => float.Parse(p)).ToArray();
                    if (customSize == null)
                    {
                        customSize = new(arg[0], arg[1]);
                    }
                    else
                    {
                        customSize.Width = arg[0];
                        customSize.Height = arg[1];
                    }
                }
            }
            if (customSize != null)
            {
                documentServer.Unit = DocumentUnit.Centimeter;
                img.Size = new SizeF(customSize.Width, customSize.Height);
            }
        }
        // Applied after any size has been set.
        var scale = GetPropertyAttribute<ImageScaleAttribute>(data, propertyName);
        if (scale != null)
        {
            img.ScaleX = scale.ScaleX;
            img.ScaleY = scale.ScaleY;
        }

        var align = GetPropertyAttribute<WordAlignmentAttribute>(data, propertyName);
        if (align != null)
        {
            var paragraphs = documentServer.Document.BeginUpdateParagraphs(img.Range);
            // The mapping goes through the member name, so every WordParagraphAlignment name used
            // must also exist in ParagraphAlignment or Enum.Parse throws.
            paragraphs.Alignment = (ParagraphAlignment)Enum.Parse(typeof(ParagraphAlignment), Enum.GetName(typeof(WordParagraphAlignment), align.Alignment));
            documentServer.Document.EndUpdateParagraphs(paragraphs);
        }
    }

    /// <summary>
    /// Applies each attribute found for the property to the inserted range in turn: family, size,
    /// bold, italic, colours, then paragraph alignment, each through its own begin and end update.
    /// </summary>
    private void SetFont(RichEditDocumentServer documentServer, DocumentRange range, object data, string propertyName)
    {
        //判斷是否有其他附加屬性功能
        //字體設定
        var fontFamily = GetPropertyAttribute<FontFamilyAttribute>(data, propertyName);
        if (!string.IsNullOrEmpty(fontFamily?.FontName))
        {
            var properties = documentServer.Document.BeginUpdateCharacters(range);
            properties.FontName = fontFamily.FontName;
            documentServer.Document.EndUpdateCharacters(properties);
        }

        var fontSize = GetPropertyAttribute<FontSizeAttribute>(data, propertyName)?.FontSize;
        // A null size compares false, so a missing attribute or a size of 1 or less changes
        // nothing.
        if (fontSize > 1)
        {
            var properties = documentServer.Document.BeginUpdateCharacters(range);
            properties.FontSize = fontSize;
            documentServer.Document.EndUpdateCharacters(properties);
        }

        var bold = GetPropertyAttribute<FontBoldAttribute>(data, propertyName);
        if (bold != null)
        {
            var properties = documentServer.Document.BeginUpdateCharacters(range);
            properties.Bold = true;
            documentServer.Document.EndUpdateCharacters(properties);
        }

        var italic = GetPropertyAttribute<FontItalicAttribute>(data, propertyName);
        if (italic != null)
        {
            var properties = documentServer.Document.BeginUpdateCharacters(range);
            properties.Italic = true;
            documentServer.Document.EndUpdateCharacters(properties);
        }

        var fontColor = GetPropertyAttribute<FontColorAttribute>(data, propertyName);
        if (fontColor != null)
        {
            CharacterProperties properties = null;
            // A supplied converter assignable to the type is preferred, otherwise a new instance
            // is created. It receives the range's current text with the data object as parameter;
            // a string result replaces the foreground colour, and any exception is swallowed so
            // the configured colour stays.
            if (fontColor.ForegroundConverter != null)
            {
                var targetValueConverter = valueConverters.FirstOrDefault(p => fontColor.ForegroundConverter.IsAssignableFrom(p.GetType()))
                    ?? Activator.CreateInstance(fontColor.ForegroundConverter) as IValueConverter;
                if (targetValueConverter != null)
                {
                    try
                    {
                        var strOut = targetValueConverter.Convert(documentServer.Document.GetText(range), typeof(string), data, CultureInfo) as string;
                        if (strOut != null)
                        {
                            fontColor.Foreground = strOut;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            if (!string.IsNullOrEmpty(fontColor.Foreground))
            {
                properties = documentServer.Document.BeginUpdateCharacters(range);
                // The three parsed parts become red, green and blue at full opacity.
                var color = ColorStringParse(fontColor.Foreground);
                properties.ForeColor = Color.FromArgb(255, color.Item1, color.Item2, color.Item3);
            }

            if (fontColor.BackgroundConverter != null)
            {
                // Handled like the foreground converter, its result replacing the background
                // colour.
                var targetValueConverter = valueConverters.FirstOrDefault(p => fontColor.BackgroundConverter.IsAssignableFrom(p.GetType()))
                    ?? Activator.CreateInstance(fontColor.BackgroundConverter) as IValueConverter;
                if (targetValueConverter != null)
                {
                    try
                    {
                        var strOut = targetValueConverter.Convert(documentServer.Document.GetText(range), typeof(string), data, CultureInfo) as string;
                        if (strOut != null)
                        {
                            fontColor.Background = strOut;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            if (!string.IsNullOrEmpty(fontColor.Background))
            {
                // Foreground and background share one update when both are set; a new one is
                // started only if the foreground did not start it.
                properties ??= documentServer.Document.BeginUpdateCharacters(range);
                var color = ColorStringParse(fontColor.Background);
                properties.BackColor = Color.FromArgb(255, color.Item1, color.Item2, color.Item3);
            }

            if (properties != null)
            {
                documentServer.Document.EndUpdateCharacters(properties);
            }
        }

        var align = GetPropertyAttribute<WordAlignmentAttribute>(data, propertyName);
        if (align != null)
        {
            var paragraphs = documentServer.Document.BeginUpdateParagraphs(range);
            paragraphs.Alignment = (ParagraphAlignment)Enum.Parse(typeof(ParagraphAlignment), Enum.GetName(typeof(WordParagraphAlignment), align.Alignment));
            documentServer.Document.EndUpdateParagraphs(paragraphs);
        }
    }

    /// <summary>
    /// Names beginning with an underscore, the form Word uses for hidden bookmarks, are left alone,
    /// as are bookmarks whose Name throws InvalidOperationException.
    /// </summary>
    static bool ValidBookmark(Bookmark bookmark)
    {
        try
        {
            return !bookmark.Name.StartsWith("_", StringComparison.Ordinal);
        }
        catch (InvalidOperationException)
        {
            //應該是 invalid bookmark 才會發生的
        }
        return false;
    }

    /// <summary>
    /// DataTable types go to ReadToDataTableAsync and all other types to ReadToModelAsync.
    /// </summary>
    public override Task<IReadOnlyList<T>> ReadAsync()
    {
        if (typeof(DataTable).IsAssignableFrom(typeof(T)))
        {
            return ReadToDataTableAsync();
        }
        return ReadToModelAsync();
    }

    private Task<IReadOnlyList<T>> ReadToDataTableAsync()
    {
        return Task.Run<IReadOnlyList<T>>(() => new List<T>());
    }

    private Task<IReadOnlyList<T>> ReadToModelAsync()
    {
        return Task.Run<IReadOnlyList<T>>(() => new List<T>());
    }

    public override Task<bool> AppendAsync(string fileFullPath)
    {
        throw new NotImplementedException();
    }
}

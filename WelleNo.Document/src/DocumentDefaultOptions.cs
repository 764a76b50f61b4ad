/*
 * Internal string constants naming document settings for rounding, date format, borders, merging,
 * Excel header and content styling, freezing, titles, Word header, footer and fields, images and
 * value types. Because they are const, each value is copied into the calling code at compile time.
 */
namespace WelleNo.Document
{
    internal class DocumentDefaultOptions
    {
        /// <summary>
        /// One of only two dotted lower-case values. Every other constant equals its own
        /// identifier.
        /// </summary>
        public const string MathRound = "math.round";
        /// <summary>
        /// nameof ties the value to the identifier, so renaming this constant also changes the
        /// string it holds. Today that string is "IsIntegerComplementZeroEnabled".
        /// </summary>
        public const string IsIntegerComplementZeroEnabled = nameof(IsIntegerComplementZeroEnabled);
        /// <summary>
        /// A literal value like MathRound, so renaming this constant leaves "datetime.format"
        /// unchanged.
        /// </summary>
        public const string DateTimeFormat = "datetime.format";
        public const string CellBorder = nameof(CellBorder);
        public const string CellMerge = nameof(CellMerge);
        /// <summary>
        /// Header and content settings come in matching pairs. Horizontal and vertical alignment,
        /// bold, italic, font, font size, background and foreground each have both a Header name
        /// and a Content name.
        /// </summary>
        public const string ExcelHeaderHorizontalAlignment = nameof(ExcelHeaderHorizontalAlignment);
        public const string ExcelHeaderVerticalAlignment = nameof(ExcelHeaderVerticalAlignment);
        public const string ExcelContentHorizontalAlignment = nameof(ExcelContentHorizontalAlignment);
        public const string ExcelContentVerticalAlignment = nameof(ExcelContentVerticalAlignment);
        public const string ExcelAutoFit = nameof(ExcelAutoFit);
        public const string ExcelCellPadding = nameof(ExcelCellPadding);
        public const string ExcelHeaderBold = nameof(ExcelHeaderBold);
        public const string ExcelHeaderItalic = nameof(ExcelHeaderItalic);
        public const string ExcelHeaderFont = nameof(ExcelHeaderFont);
        public const string ExcelHeaderFontSize = nameof(ExcelHeaderFontSize);
        public const string ExcelHeaderBackground = nameof(ExcelHeaderBackground);
        public const string ExcelHeaderForeground = nameof(ExcelHeaderForeground);
        public const string ExcelContentBold = nameof(ExcelContentBold);
        public const string ExcelContentItalic = nameof(ExcelContentItalic);
        public const string ExcelContentFont = nameof(ExcelContentFont);
        public const string ExcelContentFontSize = nameof(ExcelContentFontSize);
        public const string ExcelContentBackground = nameof(ExcelContentBackground);
        public const string ExcelContentForeground = nameof(ExcelContentForeground);
        public const string ExcelTotalSummary = nameof(ExcelTotalSummary);
        /// <summary>
        /// Alternating-row colours have their own foreground and background names, separate from
        /// the content colours.
        /// </summary>
        public const string ExcelAlternatingRowForeground = nameof(ExcelAlternatingRowForeground);
        public const string ExcelAlternatingRowBackground = nameof(ExcelAlternatingRowBackground);
        /// <summary>
        /// Frozen rows and frozen columns are two separate names rather than one combined value.
        /// </summary>
        public const string ExcelFreezeRows = nameof(ExcelFreezeRows);
        public const string ExcelFreezeColumns = nameof(ExcelFreezeColumns);
        public const string ExcelAutoGeneritorOrderColumn = nameof(ExcelAutoGeneritorOrderColumn);
        public const string DocumentIgnoreAttributeEnabled = nameof(DocumentIgnoreAttributeEnabled);
        public const string ExcelTitle = nameof(ExcelTitle);
        public const string WordHeader = nameof(WordHeader);
        public const string WordFooter = nameof(WordFooter);
        public const string WordFieldsUpdate = nameof(WordFieldsUpdate);
        public const string WordGloblaFont = nameof(WordGloblaFont);
        public const string ExcelDynamicHeader = nameof(ExcelDynamicHeader);
        public const string KeepValueType = nameof(KeepValueType);
        public const string ImageMaxSize = nameof(ImageMaxSize);
        public const string ImageSize = nameof(ImageSize);
        public const string IsDataTypeConsistent = nameof(IsDataTypeConsistent);
    }
}

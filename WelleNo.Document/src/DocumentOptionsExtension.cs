/*
 * Fluent helpers that write settings into a DocumentOptions dictionary under fixed string keys and
 * return the same instance for chaining. Every value is stored as text: booleans as "True" or
 * "False", numbers through their culture-sensitive ToString, and colors and names as passed. The
 * cell-merge, dynamic-header and image-size settings are stored as JSON produced by
 * Newtonsoft.Json. Because writes go through the indexer, a repeated call replaces the earlier
 * value. The exceptions are the cell-merge and image-size helpers, which first read the existing
 * JSON and merge into it. DocumentProcessorBase.FormatValue reads the rounding and date keys.
 */
using Newtonsoft.Json;
using WelleNo.Document.Attributes.Common;
using WelleNo.Document.Attributes.Excel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace WelleNo.Document
{
    /// <summary>
    /// DocumentOptions扩展类
    /// </summary>
    public static class DocumentOptionsExtension
    {
        //全局选项无须添加扩展方法，直接使用索引添加或获取就行了
        //如:DocumentOptions.GlobalOptions["Math.Round"] = "4";

        //文档全局布尔值选项，通常是数值类型转成字符串处理的，可以解析成自已需要的类型处理
        /// <summary>
        /// 添加自定义选项键与值
        /// </summary>
        /// <param name="options"></param>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static DocumentOptions AddKeyValue(this DocumentOptions options, string key, string value)
        {
            // Assigns through the indexer, so an existing key is overwritten rather than rejected;
            // every helper below that calls AddKeyValue behaves the same way.
            options.Options[key] = value;
            return options;
        }
        //数学Round，计算结果四舍五入
        /// <summary>
        /// 添加数值格式化，自定义小数位数
        /// </summary>
        /// <param name="options"></param>
        /// <param name="round"></param>
        /// <returns></returns>
        public static DocumentOptions AddMathRound(this DocumentOptions options, int round)
        {
            // Keeps integer padding off, so FormatValue leaves whole numbers such as "4" untouched
            // and only rounds text containing '.' or 'E'.
            return AddMathRound(options, round, false);
        }
        //是否将整数转成小数位数，例4.0000，如果原整数中有小数则会被忽略
        /// <summary>
        /// 添加数值格式化，自定义小数位数
        /// </summary>
        /// <param name="options"></param>
        /// <param name="round">保留小数位数</param>
        /// <param name="integerComplementZero">是否将整数部分补0,并按round参数来设置小数位数：IntStr->IntStr.000...,Double不受影响，也不会进行四舍五入和按原位数补0</param>
        /// <returns></returns>
        public static DocumentOptions AddMathRound(this DocumentOptions options, int round, bool integerComplementZero)
        {
            // FormatValue builds a pattern with this many zeros after the point, so with 3,
            // "2.71828" becomes "2.718". A negative value makes Enumerable.Range throw when that
            // pattern is built.
            options.Options["math.round"] = round.ToString();
            // Stored as "True" or "False". FormatValue pads integers only on an exact match with
            // bool.TrueString, so with round 3 and padding on, "4" becomes "4.000".
            options.Options["IsIntegerComplementZeroEnabled"] = integerComplementZero.ToString();
            return options;
        }
        //解析日期时间类型数据到字符，String.Format()的格式，如:yyyy-MM-dd hh:mm:ss
        /// <summary>
        /// 添加日期格式化
        /// </summary>
        /// <param name="options"></param>
        /// <param name="format">如果结果为时间则会按此格式来格式化</param>
        /// <returns></returns>
        public static DocumentOptions AddDateTimeFormatter(this DocumentOptions options, string format)
        {
            // FormatValue uses this only when the rounding branch does not apply, that is when no
            // valid math.round is set or the value does not parse as a double.
            options.Options["datetime.format"] = format;
            return options;
        }
        //设置Excel单元格边框颜色（仅支持RGB，忽略透明度）
        /// <summary>
        /// 给Excel数据内容单元格添加边框
        /// </summary>
        /// <param name="options"></param>
        /// <returns></returns>
        public static DocumentOptions AddExcelCellBorder(this DocumentOptions options)
        {
            // Defaults the border color to all three components at zero.
            return AddExcelCellBorder(options, 0, 0, 0);
        }
        //设置Excel单元格边框颜色（仅支持RGB，忽略透明度）
        /// <summary>
        /// 给Excel数据内容单元格添加边框
        /// </summary>
        /// <param name="options"></param>
        /// <param name="r">RGB Red色值[0-255]</param>
        /// <param name="g">RGB Green色值[0-255]</param>
        /// <param name="b">RGB Blue色值[0-255]</param>
        /// <returns></returns>
        public static DocumentOptions AddExcelCellBorder(this DocumentOptions options, byte r, byte g, byte b)
        {
            // Stored as decimal components separated by commas, e.g. (128, 0, 255) gives
            // "128,0,255". This differs from the hex strings that the color helpers take.
            options.Options["CellBorder"] = $"{r},{g},{b}";
            return options;
        }
        //DevExpress导出Excel标题头部水平对齐方式
        /// <summary>
        /// 设置Excel标题头部水平对齐方式
        /// </summary>
        /// <param name="options"></param>
        /// <param name="alignment">水平对齐</param>
        /// <returns></returns>
        public static DocumentOptions AddExcelHeaderHorizontalAlignment(this DocumentOptions options, ExcelHorizontalAlignment alignment)
        {
            // The enum member's name is stored, so the reading side has to parse it back by name;
            // the same holds for the three alignment helpers below.
            options.Options["ExcelHeaderHorizontalAlignment"] = alignment.ToString();
            return options;
        }
        //DevExpress导出Excel标题头垂直对齐方式
        /// <summary>
        /// 设置Excel标题头垂直对齐方式,
        /// </summary>
        /// <param name="options"></param>
        /// <param name="alignment">垂直对齐</param>
        /// <returns></returns>
        public static DocumentOptions AddExcelHeaderVerticalAlignment(this DocumentOptions options, ExcelVerticalAlignment alignment)
        {
            options.Options["ExcelHeaderVerticalAlignment"] = alignment.ToString();
            return options;
        }
        //DevExpress导出Excel数据内容水平对齐方式
        /// <summary>
        /// 设置Excel数据内容水平对齐方式
        /// </summary>
        /// <param name="options"></param>
        /// <param name="alignment">水平对齐</param>
        /// <returns></returns>
        public static DocumentOptions AddExcelContentHorizontalAlignment(this DocumentOptions options, ExcelHorizontalAlignment alignment)
        {
            options.Options["ExcelContentHorizontalAlignment"] = alignment.ToString();
            return options;
        }
        //DevExpress导出Excel数据内容垂直对齐方式
        /// <summary>
        /// 设置Excel数据内容垂直对齐方式
        /// </summary>
        /// <param name="options"></param>
        /// <param name="alignment">垂直对齐</param>
        /// <returns></returns>
        public static DocumentOptions AddExcelContentVerticalAlignment(this DocumentOptions options, ExcelVerticalAlignment alignment)
        {
            options.Options["ExcelContentVerticalAlignment"] = alignment.ToString();
            return options;
        }
        //设置Excel自动适配大小
        /// <summary>
        /// 设置Excel自动适配大小
        /// </summary>
        /// <param name="options"></param>
        /// <returns></returns>
        public static DocumentOptions AddExcelAutoFit(this DocumentOptions options)
        {
            // This helper can only switch the setting on; clearing it means removing the
            // ExcelAutoFit key.
            options.Options["ExcelAutoFit"] = true.ToString();
            return options;
        }
        //设置Excel单元格填充值
        /// <summary>
        /// 设置Excel单元格填充值
        /// </summary>
        /// <param name="options"></param>
        /// <param name="paddingValue">填充值</param>
        /// <returns></returns>
        public static DocumentOptions AddExcelCellPadding(this DocumentOptions options, int paddingValue)
        {
            options.Options["ExcelCellPadding"] = paddingValue.ToString();
            return options;
        }
        //Excel标题文本是否加粗
        /// <summary>
        /// 设置Excel标题文本加粗
        /// </summary>
        /// <param name="options"></param>
        /// <returns></returns>
        public static DocumentOptions AddExcelHeaderBold(this DocumentOptions options)
        {
            // Like the italic and content bold/italic helpers, this only ever writes "True" and
            // has no off switch.
            options.Options["ExcelHeaderBold"] = true.ToString();
            return options;
        }
        //Excel标题文本是否斜体
        /// <summary>
        /// 设置Excel标题文本斜体
        /// </summary>
        /// <param name="options"></param>
        /// <returns></returns>
        public static DocumentOptions AddExcelHeaderItalic(this DocumentOptions options)
        {
            options.Options["ExcelHeaderItalic"] = true.ToString();
            return options;
        }
        //Excel标题文本字体名称
        /// <summary>
        /// 设置Excel标题文本字体
        /// </summary>
        /// <param name="options"></param>
        /// <param name="fontName">字体名称</param>
        /// <returns></returns>
        public static DocumentOptions AddExcelHeaderFont(this DocumentOptions options, string fontName)
        {
            // The name is stored unchecked; a null name is kept as a null value under the key.
            options.Options["ExcelHeaderFont"] = fontName;
            return options;
        }
        //Excel标题文本字体大小
        /// <summary>
        /// 设置Excel标题文本大小
        /// </summary>
        /// <param name="options"></param>
        /// <param name="fontSize">字体大小，注意不等于像素</param>
        /// <returns></returns>
        public static DocumentOptions AddExcelHeaderFontSize(this DocumentOptions options, double fontSize)
        {
            // double.ToString uses the current culture, so 10.5 can be stored as "10,5" under a
            // comma-decimal culture, and whatever reads it must parse with the same culture. The
            // content font size works the same way.
            options.Options["ExcelHeaderFontSize"] = fontSize.ToString();
            return options;
        }
        //Excel标题文本背景颜色（设置到整个单元格区域）
        /// <summary>
        /// 设置Excel标题头背景色，整个单元格区域
        /// </summary>
        /// <param name="options"></param>
        /// <param name="color">颜色代码，如红色为：#FF0000</param>
        /// <returns></returns>
        public static DocumentOptions AddExcelHeaderBackground(this DocumentOptions options, string color)
        {
            // Not validated here. ColorStringParse accepts "#RRGGBB" or "RRGGBB" and gives zero
            // for all three components at any other length.
            options.Options["ExcelHeaderBackground"] = color;
            return options;
        }
        //Excel标题文本颜色
        /// <summary>
        /// 设置Excel标题头字体颜色
        /// </summary>
        /// <param name="options"></param>
        /// <param name="color">颜色代码，如红色为：#FF0000</param>
        /// <returns></returns>
        public static DocumentOptions AddExcelHeaderForeground(this DocumentOptions options, string color)
        {
            options.Options["ExcelHeaderForeground"] = color;
            return options;
        }
        //Excel数据内容是否加粗
        /// <summary>
        /// 设置Excel数据内容文本加粗
        /// </summary>
        /// <param name="options"></param>
        /// <returns></returns>
        public static DocumentOptions AddExcelContentBold(this DocumentOptions options)
        {
            options.Options["ExcelContentBold"] = true.ToString();
            return options;
        }
        //Excel数据内容是否斜体
        /// <summary>
        /// 设置Excel数据内容文本斜体
        /// </summary>
        /// <param name="options"></param>
        /// <returns></returns>
        public static DocumentOptions AddExcelContentItalic(this DocumentOptions options)
        {
            options.Options["ExcelContentItalic"] = true.ToString();
            return options;
        }
        //Excel数据内容字体名称
        /// <summary>
        /// 设置Excel数据内容文本字体
        /// </summary>
        /// <param name="options"></param>
        /// <param name="fontName">字体名称</param>
        /// <returns></returns>
        public static DocumentOptions AddExcelContentFont(this DocumentOptions options, string fontName)
        {
            options.Options["ExcelContentFont"] = fontName;
            return options;
        }
        //Excel数据内容字体大小
        /// <summary>
        /// 设置Excel数据内容文本大小
        /// </summary>
        /// <param name="options"></param>
        /// <param name="fontSize">文本大小，注意不等于像素</param>
        /// <returns></returns>
        public static DocumentOptions AddExcelContentFontSize(this DocumentOptions options, double fontSize)
        {
            options.Options["ExcelContentFontSize"] = fontSize.ToString();
            return options;
        }
        //Excel数据内容背景颜色（设置到整个单元格区域）
        /// <summary>
        /// 设置Excel单元格区域背景颜色
        /// </summary>
        /// <param name="options"></param>
        /// <param name="color">颜色代码，如red：#FF0000</param>
        /// <returns></returns>
        public static DocumentOptions AddExcelContentBackground(this DocumentOptions options, string color)
        {
            options.Options["ExcelContentBackground"] = color;
            return options;
        }
        //Excel数据内容文本颜色
        /// <summary>
        /// 设置Excel单元格区域文本颜色
        /// </summary>
        /// <param name="options"></param>
        /// <param name="color">颜色代码，如red：#FF0000</param>
        /// <returns></returns>
        public static DocumentOptions AddExcelContentForeground(this DocumentOptions options, string color)
        {
            options.Options["ExcelContentForeground"] = color;
            return options;
        }
        //Excel数据内容最后的统计，会填充最后一行
        /// <summary>
        /// 添加Excel末尾统计，最后一行添加，自动行数[总数]
        /// </summary>
        /// <param name="options"></param>
        /// <returns></returns>
        public static DocumentOptions AddExcelTotalSummary(this DocumentOptions options)
        {
            return AddExcelTotalSummary(options, "统计");
        }
        //Excel数据内容最后的统计，会填充最后一行
        /// <summary>
        /// 添加Excel末尾统计，最后一行添加，自动行数[总数]
        /// </summary>
        /// <param name="options"></param>
        /// <param name="totalSummaryTitle">最后一行显示的开头名称</param>
        /// <returns></returns>
        public static DocumentOptions AddExcelTotalSummary(this DocumentOptions options, string totalSummaryTitle)
        {
            options.Options["ExcelTotalSummary"] = totalSummaryTitle;
            return options;
        }
        //Excel数据内容的隔行变色，
        //根据背景颜色的亮度自动选择黑色或白色的文本颜色
        /// <summary>
        /// 开启文本交替色（实现斑马线效果）
        /// </summary>
        /// <param name="options"></param>
        /// <param name="background">隔行变色colorCode</param>
        /// <returns></returns>
        public static DocumentOptions AddExcelAlternatingRow(this DocumentOptions options, string background)
        {
            // Unparseable colors come back as (0, 0, 0), which scores 0 below and so gets white
            // text.
            var colors = DocumentProcessorBase<object>.ColorStringParse(background);
            // Computes a weighted brightness of the background. For "#FFFF00" it is 255*0.299 +
            // 255*0.578 = 223.6, which reaches 192 and picks black text. For "#003366" it is
            // 51*0.578 + 102*0.114 = 41.1, which picks white.
            var bIsLight = (colors.Item1 * 0.299 + colors.Item2 * 0.578 + colors.Item3 * 0.114) >= 192;
            return AddExcelAlternatingRow(options, background, bIsLight ? "#000000" : "#FFFFFF");
        }
        //Excel数据内容的隔行变色，
        //background为隔行的背景颜色color_code；
        //foreground为隔行的字体颜色color_code.
        /// <summary>
        /// 开启文本交替色（实现斑马线效果）
        /// </summary>
        /// <param name="options"></param>
        /// <param name="background">隔行变色colorCode</param>
        /// <param name="foreground">隔行变色colorCode</param>
        /// <returns></returns>
        public static DocumentOptions AddExcelAlternatingRow(this DocumentOptions options, string background, string foreground)
        {
            // Background and foreground go to separate keys and are not validated.
            options.Options["ExcelAlternatingRowBackground"] = background;
            options.Options["ExcelAlternatingRowForeground"] = foreground;
            return options;
        }
        //Excel冻结首行（总体上只能冻结行或者列，不能冻结多个区域）
        /// <summary>
        /// 冻结表头
        /// </summary>
        /// <param name="options"></param>
        /// <returns></returns>
        public static DocumentOptions AddExcelHeaderFreeze(this DocumentOptions options)
        {
            return AddExcelFreezeRows(options, 0);
        }
        //Excel冻结前几行，若要冻结表头则传1.（表头前几行，不是最末或者中间）
        /// <summary>
        /// 冻结数据区行
        /// </summary>
        /// <param name="options"></param>
        /// <param name="rows">要冻结的行数，如value为1，则冻结表头为0，则为不冻结</param>
        /// <returns></returns>
        public static DocumentOptions AddExcelFreezeRows(this DocumentOptions options, int rows)
        {
            // Stored as text with no range check, so negative counts pass through unchanged.
            options.Options["ExcelFreezeRows"] = rows.ToString();
            return options;
        }
        //Excel冻结前几列（数据区的前几列）
        /// <summary>
        /// 冻结数据区列
        /// </summary>
        /// <param name="options"></param>
        /// <param name="columns">要冻结的列数，如value为2，则左边两列会一直显示在视图中</param>
        /// <returns></returns>
        public static DocumentOptions AddExcelFreezeColumns(this DocumentOptions options, int columns)
        {
            // Stored the same way as the row count, under its own key.
            options.Options["ExcelFreezeColumns"] = columns.ToString();
            return options;
        }
        //Excel自动生成首列序号
        /// <summary>
        /// 自动生成首列序号
        /// </summary>
        /// <param name="options"></param>
        /// <returns></returns>
        public static DocumentOptions AddExcelAutoGeneritorOrderColumn(this DocumentOptions options)
        {
            return AddExcelAutoGeneritorOrderColumn(options, "序号");
        }
        //Excel自动生成首列序号
        /// <summary>
        /// 自动生成首列序号
        /// </summary>
        /// <param name="options"></param>
        /// <param name="columnName">自动生成的序号列名称</param>
        /// <returns></returns>
        public static DocumentOptions AddExcelAutoGeneritorOrderColumn(this DocumentOptions options, string columnName)
        {
            // The column title is stored as given; the parameterless overload supplies a default
            // title.
            options.Options["ExcelAutoGeneritorOrderColumn"] = columnName;
            return options;
        }
        //忽略文档属性特性
        /// <summary>
        /// 添加文档操作 忽略特性筛选，默认为忽略
        /// </summary>
        /// <param name="options"></param>
        /// <param name="enabled">开启忽略特性筛选后，仅会搜索包含特性<see cref="AllowReplaceAttribute"/>的类型属性进行数据填充</param>
        /// <returns></returns>
        public static DocumentOptions AddDocumentIgnoreAttributeEnabled(this DocumentOptions options, bool enabled)
        {
            // Writes the same key that the DocumentOptions constructor seeds;
            // DocumentProcessorBase treats only the exact text "True" as enabled.
            return options.AddKeyValue("DocumentIgnoreAttributeEnabled", enabled.ToString());
        }
        //添加标题
        /// <summary>
        /// 添加文档标题，置顶位置从第一个表格的首行开始，会被设置为字体14，自动匹配背景色和字体色
        /// </summary>
        /// <param name="options"></param>
        /// <param name="title">标题文本，如：人员通讯录</param>
        /// <returns></returns>
        public static DocumentOptions AddExcelTitle(this DocumentOptions options, string title)
        {
            return options.AddKeyValue("ExcelTitle", title);
        }
        //添加单元格合并，给属性名称添加行合并，支持数据类型的嵌套处理，用逗号分割，提供的属性名称必须是当前类型的属性名称，而不是标题名称
        //嵌套类型必须提供<CategoryAttribute()> 特性中Category提供为写入文档时的类型标记，通如：<CategoryAttribute("Nested1")> Public Property Nested1 As [Nest1]
        //注意事项：嵌套类型要求每行都有数据否则单元格无法合并
        /// <summary>
        /// 设置数据导出操作，单元格合并，支持嵌套类型合并，类型成员属性名称用逗号分割即可，
        /// 嵌套类型必须提供&lt;CategoryAttribute()&gt; 特性中Category提供为写入文档时的类型标记，通如：&lt;CategoryAttribute("Nested1")&gt; Public Property Nested1 As [Nest1]
        /// 注意事项：嵌套类型要求每行都有数据否则单元格无法合并
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="options"></param>
        /// <param name="propertyNames">类型的属性名称，数组参数为横向区分，相同的T的多次调用AddCellMerge<T>(string[] propertyNames)会被覆盖</param>
        /// <returns></returns>
        public static DocumentOptions AddCellMerge<T>(this DocumentOptions options, params string[] propertyNames)
        {
            Dictionary<string, List<string>> cellMerge;
            // A missing key leaves value null, which the whitespace check treats like an empty
            // map.
            options.Options.TryGetValue("CellMerge", out var value);
            if (string.IsNullOrWhiteSpace(value))
            {
                cellMerge = new Dictionary<string, List<string>>();
            }
            else
            {
                // Text under CellMerge that is not a JSON object of string lists makes
                // DeserializeObject throw.
                cellMerge = JsonConvert.DeserializeObject<Dictionary<string, List<string>>>(value);
            }
            // Duplicates are removed before storing. A null array throws from Distinct, and a call
            // with no names stores an empty list for T.
            propertyNames = propertyNames.Distinct().ToArray();
            // Entries are keyed by typeof(T).FullName, so calls for different types accumulate and
            // a second call for the same type replaces its list. For example,
            // AddCellMerge<Order>("Dept", "Dept", "Team") stores ["Dept","Team"] under Order's
            // full name.
            if (cellMerge.TryGetValue(typeof(T).FullName, out var list))
            {
                list.Clear();
                list.AddRange(propertyNames);
                cellMerge[typeof(T).FullName] = list;
            }
            else
            {
                cellMerge[typeof(T).FullName] = new List<string>(propertyNames);
            }
            // The whole map is serialized back, so entries for other types survive.
            return options.AddKeyValue("CellMerge", JsonConvert.SerializeObject(cellMerge));
        }
        //添加单元格合并，给属性名称添加行合并
        /// <summary>
        /// 设置数据导出操作，单元格合并
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="options"></param>
        /// <param name="properties">类型的属性名称，数组参数为横向区分</param>
        /// <returns></returns>
        public static DocumentOptions AddCellMerge<T>(this DocumentOptions options, params Expression<Func<T, object>>[] properties)
        {
            // One name is added per expression, empty ones included, so the list length always
            // equals the argument count.
            var propertyNames = new List<string>(properties.Length);
            foreach (var item in properties)
            {
                string name = "";
                // A value-type member boxed to object appears as a Convert node, so x => x.Age (an
                // int) is a UnaryExpression whose operand yields "Age". A reference-type member
                // such as x => x.Name is a MemberExpression directly.
                if (item.Body is UnaryExpression unaryExpression)
                {
                    // Throws InvalidCastException when the converted operand is not a member
                    // access, as in x => (object)(x.Age + 1).
                    name = ((MemberExpression)unaryExpression.Operand).Member.Name;
                }
                else if (item.Body is MemberExpression memberExpression)
                {
                    name = memberExpression.Member.Name;
                }
                else if (item.Body is ParameterExpression parameterExpression)
                {
                    // x => x itself yields the short type name of T.
                    name = parameterExpression.Type.Name;
                }
                // Any other body, such as a method call, leaves name empty, and an empty string is
                // added.
                propertyNames.Add(name);
            }
            return options.AddCellMerge<T>(propertyNames.ToArray());
        }
        //添加Word页眉
        /// <summary>
        /// 添加Word文本的页眉
        /// </summary>
        /// <param name="options"></param>
        /// <param name="header">页眉</param>
        /// <returns></returns>
        public static DocumentOptions AddWordHeader(this DocumentOptions options, string header)
        {
            // Header and footer text are stored as given, under separate keys.
            return options.AddKeyValue("WordHeader", header);
        }
        //添加Word页脚
        /// <summary>
        /// 添加Word文本的页脚
        /// </summary>
        /// <param name="options"></param>
        /// <param name="footer">页脚</param>
        /// <returns></returns>
        public static DocumentOptions AddWordFooter(this DocumentOptions options, string footer)
        {
            return options.AddKeyValue("WordFooter", footer);
        }
        //Word文档字段更新
        /// <summary>
        /// 设置Word文档字段自动更新
        /// </summary>
        /// <param name="options"></param>
        /// <returns></returns>
        public static DocumentOptions AddWordFieldsUpdate(this DocumentOptions options)
        {
            // Always writes "True"; no helper here turns field updating off.
            return options.AddKeyValue("WordFieldsUpdate", bool.TrueString);
        }
        //Word文档设置全局默认字体
        /// <summary>
        /// 设置Word文档点位符常量数据中如A.B.C.D.E点位符的C.D.E全局默认字体
        /// </summary>
        /// <param name="options"></param>
        /// <param name="fontName">全局默认字体名称</param>
        /// <returns></returns>
        public static DocumentOptions AddWordGlobalFont(this DocumentOptions options, string fontName)
        {
            return options.AddKeyValue("WordGloblaFont", fontName);
        }
        //添加动态表头，以Json格式写入，以便于解析Excel中的表头与数据对应关系
        /// <summary>
        /// 以Json格式写入DynamicHeader，以便于解析Excel中的表头与数据对应关系，
        /// Excel忽略大小写并会按Dictionary的键值进行查找属性，找到后会按值的显示名称进行表头生成
        /// </summary>
        /// <param name="options"></param>
        /// <param name="headerMap">字典&lt;Key:属性名称,Value:显示名称&gt;，即Dictionary&lt;propertyName,text&gt;</param>
        /// <returns></returns>
        public static DocumentOptions AddExcelDynamicHeader(this DocumentOptions options, IDictionary<string,string> headerMap)
        {
            // The map is serialized to JSON, e.g. {"Name":"Full name"}; a null map is stored as
            // the text null.
            return options.AddKeyValue("ExcelDynamicHeader", JsonConvert.SerializeObject(headerMap));
        }
        //保留值类型模块
        /// <summary>
        /// 保留值类型模块（VisualBasic的字符串等值类型）
        /// </summary>
        /// <param name="options"></param>
        /// <returns></returns>
        public static DocumentOptions AddKeepValueTypeModule(this DocumentOptions options)
        {
            // Enables the setting; the overload below can also store "False".
            return options.AddKeepValueTypeModule(true);
        }
        //保留值类型模块
        /// <summary>
        /// 保留值类型模块（VisualBasic的字符串等值类型），
        /// 开启后将保留常用的VisualBasic模块导入，能够使用字符串的示例方法，如 VB教程_3_常用内嵌函数 所写的常用函数
        /// </summary>
        /// <param name="options"></param>
        /// <param name="sw"></param>
        /// <returns></returns>
        public static DocumentOptions AddKeepValueTypeModule(this DocumentOptions options, bool sw)
        {
            return options.AddKeyValue("KeepValueType", sw.ToString());
        }
        //添加图像选项
        /// <summary>
        /// 添加位图或矢量图时的最大缩放图像
        /// </summary>
        /// <param name="options"></param>
        /// <param name="property">列属性名称，模板文本为填充的完整类型名称，列属性名称段添加</param>
        /// <param name="w">缩放宽度，值小于等于0时取图像原始宽度</param>
        /// <param name="h">缩放高度，值小于等于0时取图像原始高度</param>
        /// <returns></returns>
        public static DocumentOptions AddImageMaxSize<T>(this DocumentOptions options, Expression<Func<T, object>> property, float w, float h)
        {
            // The key becomes T's full name plus the member name, e.g. "Shop.Order.Photo" for x =>
            // x.Photo on type Order in namespace Shop.
            return AddImageMaxSize(options, GetPropertyFullName(property), w, h);
        }
        /// <summary>
        /// 添加位图或矢量图时的缩放图像，注意：此处是强制修改图像尺寸会造成图像变形
        /// </summary>
        /// <param name="options"></param>
        /// <param name="property">列属性名称，模板文本为填充的完整类型名称，列属性名称段添加</param>
        /// <param name="w">缩放宽度，值小于等于0时取图像原始宽度</param>
        /// <param name="h">缩放高度，值小于等于0时取图像原始高度</param>
        /// <returns></returns>
        public static DocumentOptions AddImageSize<T>(this DocumentOptions options, Expression<Func<T, object>> property, float w, float h)
        {
            return AddImageSize(options, GetPropertyFullName(property), w, h);
        }
        /// <summary>
        /// Uses the same member extraction as the expression overload of AddCellMerge, prefixed
        /// with typeof(T).FullName and a dot. x =&gt; x gives the full name followed by the short
        /// name, and an unsupported body leaves only the trailing dot.
        /// </summary>
        private static string GetPropertyFullName<T>(Expression<Func<T, object>> property)
        {
            string name = "";
            if (property.Body is UnaryExpression unaryExpression)
            {
                name = ((MemberExpression)unaryExpression.Operand).Member.Name;
            }
            else if (property.Body is MemberExpression memberExpression)
            {
                name = memberExpression.Member.Name;
            }
            else if (property.Body is ParameterExpression parameterExpression)
            {
                name = parameterExpression.Type.Name;
            }
            var typeName = typeof(T).FullName;
            return typeName + "." + name;
        }
        /// <summary>
        /// 添加位图或矢量图时的最大缩放图像
        /// </summary>
        /// <param name="options"></param>
        /// <param name="columnNameOrPropertyName">列标题名称或者属性名称</param>
        /// <param name="w">缩放宽度，值小于等于0时取图像原始宽度</param>
        /// <param name="h">缩放高度，值小于等于0时取图像原始高度</param>
        /// <returns></returns>
        public static DocumentOptions AddImageMaxSize(this DocumentOptions options, string columnNameOrPropertyName, float w, float h)
        {
            // Maximum sizes and forced sizes are kept in separate JSON maps under ImageMaxSize and
            // ImageSize, so setting one leaves the other untouched.
            return AddImageSizeInternal(options, "ImageMaxSize", columnNameOrPropertyName, w, h);
        }
        /// <summary>
        /// 添加图像列的缩放，此处为强制缩放尺寸会造成图像变形， 矢量图则是因矢量图自动设置为跟随URI图像缩放
        /// </summary>
        /// <param name="options"></param>
        /// <param name="columnNameOrPropertyName">列标题名称或者属性名称</param>
        /// <param name="w">缩放宽度，值小于等于0时取图像原始宽度</param>
        /// <param name="h">缩放高度，值小于等于0时取图像原始高度</param>
        /// <returns></returns>
        public static DocumentOptions AddImageSize(this DocumentOptions options, string columnNameOrPropertyName, float w, float h)
        {
            return AddImageSizeInternal(options, "ImageSize", columnNameOrPropertyName, w, h);
        }
        private static DocumentOptions AddImageSizeInternal(this DocumentOptions options, string key, string columnNameOrPropertyName, float w, float h)
        {
            // Reads the existing map for this key so that entries for other columns are kept.
            options.Options.TryGetValue(key, out var imageMaxSize);
            Dictionary<string, string> sizes;
            if (string.IsNullOrWhiteSpace(imageMaxSize))
            {
                sizes = new Dictionary<string, string>();
            }
            else
            {
                // Stored text that is not a JSON object of strings makes DeserializeObject throw.
                sizes = JsonConvert.DeserializeObject<Dictionary<string, string>>(imageMaxSize);
            }
            // Width and height are joined with ';' using culture-sensitive float formatting.
            // ("Photo", 120, 80) gives "120;80", while 1.5 may appear as "1,5" under a
            // comma-decimal culture. A later call for the same name replaces its size.
            sizes[columnNameOrPropertyName] = $"{w};{h}";
            return options.AddKeyValue(key, JsonConvert.SerializeObject(sizes));
        }
        /// <summary>
        /// 设置数据类型单元格内容对齐，为字符串数值类型的Excel单元格数据格式化，使数值单元格靠右对齐，提供为true时文本左对齐，数值右对齐（excel特性）
        /// </summary>
        /// <param name="options"></param>
        /// <returns></returns>
        public static DocumentOptions SetDataTypeConsistent(this DocumentOptions options, bool enabled)
        {
            // Stored as "True" or "False", so this helper can switch the setting off as well as
            // on.
            return options.AddKeyValue("IsDataTypeConsistent", enabled.ToString());
        }
    }
}

/*
 * Common base for document processors. It holds the data, template path and options that
 * DocumentBuilder fills in, and leaves reading, writing, appending and the supported-extension
 * list to subclasses. It also provides helpers for value formatting, color parsing, directory
 * creation and attribute lookup. Each instance copies its options from
 * DocumentOptions.GlobalOptions at construction, so later global changes do not reach it. The
 * culture is taken from the constructing thread and can be replaced with UseCulture, and the
 * default font name is read once per closed type T from a FontFamilyAttribute on T, or is null
 * when that attribute is absent.
 */
using WelleNo.Document.Abstractions;
using WelleNo.Document.Attributes.Common;
using WelleNo.Plugin.Extension;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace WelleNo.Document
{
    /// <summary>
    /// 文档处理器基类
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public abstract class DocumentProcessorBase<T> : IDocumentProcessor<T> where T : class
    {
        /// <summary>
        /// 获取或设置选项
        /// </summary>
        public DocumentOptions Options { get; set; } = DocumentOptions.CreateByGlobal();

        /// <summary>
        /// 获取当前类型的默认字体
        /// </summary>
        protected static string DefaultDocumentFontName { get; } = (typeof(T).GetCustomAttribute(typeof(FontFamilyAttribute)) as FontFamilyAttribute)?.FontName;

        /// <summary>
        /// 获取或设置区域文化
        /// </summary>
        protected CultureInfo CultureInfo { get; private set; } = Thread.CurrentThread.CurrentCulture;

        /// <summary>
        /// 读取文档数据
        /// </summary>
        /// <returns></returns>
        /// <exception cref="AggregateException">出现错误，并导出</exception>
        public abstract Task<IReadOnlyList<T>> ReadAsync();
        /// <summary>
        /// 写入数据到临时文件
        /// </summary>
        /// <param name="fileFullPath">保存的文件全路径，如E:/A/a.docx</param>
        public abstract Task<bool> WriteAsync(string fileFullPath);
        /// <summary>
        /// 该处理器支持的文件扩展名，如.xlsx,.docx
        /// </summary>
        public abstract IReadOnlyCollection<string> SupportedFileTypes { get; }
        /// <summary>
        /// 向数据文件内追加数据
        /// </summary>
        /// <param name="fileFullPath">写入的数据文件路径，如E:/行政日志.xlsx</param>
        public abstract Task<bool> AppendAsync(string fileFullPath);
        /// <summary>
        /// 获取或设置数据
        /// </summary>
        public T Data { get; set; }
        /// <summary>
        /// 获取或设置模板文件
        /// </summary>
        public string TemplateFile { get; set; }
        /// <summary>
        /// 默认都开启此处理
        /// </summary>
        protected bool IsIgnoreAttributeEnabled
        {
            // True only on an exact "True", which is what bool.ToString writes. A missing key
            // counts as off, which is the case when GlobalOptions was null at construction,
            // because the copied dictionary is then empty.
            get => Options.Options.TryGetValue("DocumentIgnoreAttributeEnabled", out var t) && t == bool.TrueString;
        }

        #region DocumentOptions编码解析
        /// <summary>
        /// Turns "#FF8000" or "FF8000" into (255, 128, 0). Any other length yields (0, 0, 0), and a
        /// pair that is not valid hex leaves only that component at 0, because TryParse writes 0 on
        /// failure.
        /// </summary>
        internal static (byte, byte, byte) ColorStringParse(string colorStr)
        {
            byte red = 0, green = 0, blue = 0;
            if (!string.IsNullOrEmpty(colorStr))
            {
                if (colorStr.Length == 7 && colorStr[0] == '#')
                {
                    colorStr = colorStr.Substring(1);
                }
                if (colorStr.Length == 6)
                {
                    byte.TryParse(colorStr.Substring(0, 2), System.Globalization.NumberStyles.HexNumber, null, out red);
                    byte.TryParse(colorStr.Substring(2, 2), System.Globalization.NumberStyles.HexNumber, null, out green);
                    byte.TryParse(colorStr.Substring(4, 2), System.Globalization.NumberStyles.HexNumber, null, out blue);
                }
            }
            return (red, green, blue);
        }

        /// <summary>
        /// 格式化文本
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        protected virtual string FormatValue(string value)
        {
            // With no options the value is returned unchanged, null included; otherwise null and
            // empty both become "".
            if (Options == null)
            {
                return value;
            }
            if (string.IsNullOrEmpty(value))
            {
                return "";
            }
            // Both numeric parses use the current thread culture. A value that parses as a number
            // takes this branch and never reaches the date formatting below, even when
            // datetime.format is set.
            if (Options.Options.TryGetValue("math.round", out string s) && int.TryParse(s, out var round) && double.TryParse(value, out var db))
            {
                // Text without '.' or 'E' is treated as an integer, so "42" is returned as is
                // unless integer padding is on.
                if (!value.Contains("E") && !value.Contains("."))//整数默认不做格式化，开启整数补0时才按小数位数格式化
                {
                    Options.Options.TryGetValue("IsIntegerComplementZeroEnabled", out var intKey);
                    if (intKey != bool.TrueString)
                    {
                        return value;
                    }
                }
                // Builds "0." followed by round zeros, so round 2 gives "0.00" and 3.14159 becomes
                // "3.14"; a negative round makes Enumerable.Range throw.
                var format = "0." + Enumerable.Range(0, round).Select(i => "0").Aggregate("", (x, y) => x + y);
                value = db.ToString(format);
            }
            else if (Options.Options.TryGetValue("datetime.format", out var dt) && DateTime.TryParse(value, out var time))
            {
                // dt can be any standard or custom DateTime format string; an invalid pattern
                // makes ToString throw FormatException.
                return time.ToString(dt);
            }
            return value;
        }

        /// <summary>
        /// 检测文件所在的文件夹是否存在，不存在则创建
        /// </summary>
        /// <param name="files"></param>
        protected void CheckFolderPath(string files)
        {
            // Accepts several paths separated by ';', skipping the empty segments left by doubled
            // or trailing separators. For each remaining path, the lambda creates the directory if
            // it is missing, along with any missing parent directories.
            files.Split(';')
                .Where(p => !string.IsNullOrEmpty(p))
                .ForEach(fileFullPath =>
                {
                    var dir = Path.GetDirectoryName(fileFullPath);
                    if (!Directory.Exists(dir))
                    {
                        Directory.CreateDirectory(dir);
                    }
                });
        }

        #region 反射特性帮助方法
        /// <summary>
        /// 获取属性的特性
        /// </summary>
        /// <typeparam name="TA"></typeparam>
        /// <param name="obj"></param>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        protected TA GetPropertyAttribute<TA>(object obj, string propertyName) where TA : Attribute
        {
            if (obj == null) return default;
            var type = obj.GetType();
            // Looks the property up on the runtime type of obj rather than on T, so subclass
            // properties are found too; a missing property or attribute yields null.
            var property = type.GetProperty(propertyName);
            if (property == null) return default;
            var firstAttribute = property.GetCustomAttribute(typeof(TA));
            return firstAttribute as TA;
        }
        /// <summary>
        /// 获取属性的特性
        /// </summary>
        /// <typeparam name="TA"></typeparam>
        /// <param name="obj"></param>
        /// <param name="property"></param>
        /// <returns></returns>
        protected TA GetPropertyAttribute<TA>(object obj, PropertyInfo property) where TA : Attribute
        {
            // obj is only checked for null here; the attribute is read from the given property.
            if (obj == null) return default;
            if (property == null) return default;
            var firstAttribute = property.GetCustomAttribute(typeof(TA));
            return firstAttribute as TA;
        }
        #endregion
        #endregion

        #region 文档处理
        /// <summary>
        /// 添加特定区域文化
        /// </summary>
        /// <param name="culture"></param>
        /// <returns></returns>
        public IDocumentProcessor<T> UseCulture(CultureInfo culture)
        {
            // Replaces the culture taken at construction and returns this processor for chaining.
            CultureInfo = culture;
            return this;
        }
        #endregion
    }
}

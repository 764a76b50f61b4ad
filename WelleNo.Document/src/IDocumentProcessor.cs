using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

namespace WelleNo.Document
{
    /// <summary>
    /// Direction of a processor: Read or Write.
    /// </summary>
    public enum DocumentProcessorType
    {
        Read,

        Write
    }
}

namespace WelleNo.Document.Abstractions
{
    /// <summary>
    /// Reads or writes documents for data of type T, using a template, options and a culture.
    /// </summary>
    public interface IDocumentProcessor<T> where T : class
    {
        /// <summary>
        /// 获取当前读取器支持的文件类型
        /// 比如 .docx .doc .xlsx .xls .dgml .htm .html .csv .txt .xml等
        /// </summary>
        IReadOnlyCollection<string> SupportedFileTypes { get; }

        /// <summary>
        /// 数据源
        /// </summary>
        T Data { get; set; }

        /// <summary>
        /// 当前模板文件
        /// </summary>
        string TemplateFile { get; set; }

        /// <summary>
        /// 当前文档选项配置
        /// </summary>
        /// <remarks>用于一些个性化的配置</remarks>
        DocumentOptions Options { get; set; }

        /// <summary>
        /// 用于设置文档语言文化
        /// 默认为当前系统文化
        /// </summary>
        /// <param name="culture">语言文化</param>
        /// <returns>当前读写器</returns>
        IDocumentProcessor<T> UseCulture(CultureInfo culture);

        /// <summary>
        /// 追加文件
        /// </summary>
        /// <param name="fileFullPath">目标文件路径</param>
        /// <returns>执行的异步任务</returns>
        Task<bool> AppendAsync(string fileFullPath);

        /// <summary>
        /// 向指定文件输出数据
        /// </summary>
        /// <param name="fileFullPath">目标文件路径</param>
        /// <returns>执行的异步任务</returns>
        Task<bool> WriteAsync(string fileFullPath);

        /// <summary>
        /// 从指定文件读取数据
        /// </summary>
        /// <remarks>通常情况下用来做文本识别</remarks>
        /// <returns>文档数据集合</returns>
        Task<IReadOnlyList<T>> ReadAsync();
    }
}

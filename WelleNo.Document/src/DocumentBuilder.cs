/*
 * Collects a data object, a template path and optional DocumentOptions through chained setters and
 * turns them into a ready document processor. The setters only store values in fields, and nothing
 * is checked until Build runs. Build takes the extension of the template path and gathers
 * IDocumentProcessor<T> instances from the plugin provider, creating the DevExpress Excel and Word
 * processors itself when none are found. It returns the first processor whose SupportedFileTypes
 * contains that extension, with the data, template and options copied onto it. The constructor
 * refuses WPF Window types for T.
 */
using WelleNo.Document.Abstractions;
using WelleNo.Plugin;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace WelleNo.Document
{
    /// <summary>
    /// 文档生成器，建造者模式
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class DocumentBuilder<T> : IDocumentBuilder<T> where T : class
    {
        /// <summary>
        /// Set by FillData and copied to the processor's Data in Build; null is allowed and passed
        /// on unchanged.
        /// </summary>
        T data;
        /// <summary>
        /// Either a real template path (for reading) or just an extension such as ".xlsx" (for
        /// writing); Build only uses its extension to pick the processor.
        /// </summary>
        string templateFile;
        /// <summary>
        /// Stays null unless SetOptions is called, and only then does Build replace the processor's
        /// own options.
        /// </summary>
        DocumentOptions options;
        public DocumentBuilder()
        {
            // Any T that is Window or derives from it throws here, before the builder can be used.
            if (typeof(System.Windows.Window).IsAssignableFrom(typeof(T)))
            {
                throw new InvalidOperationException($"泛型参数{typeof(T)}禁止使用Window及其子类，这可能会造成内存泄漏问题");
            }
        }
        /// <summary>
        /// 构造一个数据处理器
        /// </summary>
        /// <returns></returns>
        /// <exception cref="InvalidOperationException">当模板没有设置时</exception>
        public IDocumentProcessor<T> Build()
        {
            if (string.IsNullOrEmpty(templateFile))
            {
                throw new InvalidOperationException("未调用SetTemplate设置模板，如果要读取数据，请设置文件路径；如果写入数据，请设置文件扩展名，如.xlsx");
            }
            // Path.GetExtension keeps the dot, so "report.docx" gives ".docx" and a bare ".xlsx"
            // gives ".xlsx"; a path without an extension gives an empty string and fails the next
            // check.
            var ext = Path.GetExtension(templateFile);
            if (string.IsNullOrEmpty(ext) || !ext.Contains("."))
            {
                throw new ArgumentException($"模板文件{templateFile}中的扩展名不存在，无法判断使用哪个文档处理器");
            }
            //根据模板文件扩展名查找对应的数据处理器，目前支持word和execl两个处理器
            var documentProcessors = AppHost.Current?.PluginProvider.Gets<IDocumentProcessor<T>>().ToList();
            // When AppHost.Current is null the ?. chain yields null, so an empty list is used and
            // the fallback below fills it.
            if (documentProcessors == null) documentProcessors = new List<IDocumentProcessor<T>>(2);
            if (documentProcessors.Count == 0)
            {
                // Excel is checked before Word in this fallback list; without an AppHost the
                // logger and converter arguments are null.
                documentProcessors.Add(new DevExpressExcelDocumentProcessor<T>(AppHost.Current?.PluginProvider.Get<ILogger<DevExpressExcelDocumentProcessor<T>>>(), AppHost.Current?.PluginProvider.Get<IEnumerable<System.Windows.Data.IValueConverter>>()));
                documentProcessors.Add(new DevExpressWordDocumentProcessor<T>(AppHost.Current?.PluginProvider.Get<ILogger<DevExpressWordDocumentProcessor<T>>>(), AppHost.Current?.PluginProvider.Get<IEnumerable<System.Windows.Data.IValueConverter>>()));
            }
            // Matches with Contains on each processor's extension list, and the first match in
            // list order wins.
            var processor = documentProcessors.FirstOrDefault(p => p.SupportedFileTypes.Contains(ext));
            if (processor != null)
            {
                processor.Data = data;
                processor.TemplateFile = templateFile;
                //如果有选项则替换默认的
                if (options != null)
                {
                    // Without SetOptions the processor keeps whatever options it already holds.
                    processor.Options = options;
                }
                return processor;
            }
            throw new InvalidOperationException("不支持的文档处理类型：" + ext);
        }
        /// <summary>
        /// 设置数据
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public IDocumentBuilder<T> FillData(T data)
        {
            this.data = data;
            return this;
        }

        public IDocumentBuilder<T> SetOptions(DocumentOptions options)
        {
            this.options = options;
            return this;
        }

        public IDocumentBuilder<T> SetTemplate(string file)
        {
            this.templateFile = file;
            return this;
        }
    }
}

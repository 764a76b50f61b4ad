/*
 * Registers the DevExpress Excel and Word processors as transient open generics with the plugin
 * collection held by DocumentProcessorOptions.
 */
using WelleNo.Document.Abstractions;
using WelleNo.Plugin;
using System;

namespace WelleNo.Document
{
    /// <summary>
    /// 文档处理器扩展
    /// </summary>
    public static class DocumentProcessorExtensions
    {
        /// <summary>
        /// 添加DevExpress文档处理器(Excel和Word，服务以键值分类，通过DocumentBuilder创建使用)
        /// </summary>
        /// <param name="options"></param>
        /// <returns></returns>
        public static DocumentProcessorOptions AddDevExpressDocumentProcessor(this DocumentProcessorOptions options)
        {
            // Checked up front because an extension method can be called on a null reference.
            if (options == null) 
                throw new ArgumentNullException(nameof(options));

            options.Plugins.AddTransient(typeof(DevExpressExcelDocumentProcessor<>), typeof(DevExpressExcelDocumentProcessor<>));
            options.Plugins.AddTransient(typeof(DevExpressWordDocumentProcessor<>), typeof(DevExpressWordDocumentProcessor<>));
            // Both are registered under the IDocumentProcessor<> contract, which
            // DocumentBuilder.Build enumerates with Gets before choosing by file extension.
            options.Plugins.AddTransient(typeof(IDocumentProcessor<>), typeof(DevExpressExcelDocumentProcessor<>));
            options.Plugins.AddTransient(typeof(IDocumentProcessor<>), typeof(DevExpressWordDocumentProcessor<>));
            return options;
        }
    }
}

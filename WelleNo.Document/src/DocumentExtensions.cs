/*
 * Registers the generic document builder with the plugin collection, then lets the caller
 * configure processors and global options through a DocumentProcessorOptions that wraps the same
 * collection.
 */
using WelleNo.Document.Abstractions;
using WelleNo.Plugin;
using System;

namespace WelleNo.Document
{
    /// <summary>
    /// Document相关扩展
    /// </summary>
    public static class DocumentExtensions
    {
        /// <summary>
        /// 添加文档处理器
        /// </summary>
        /// <param name="plugins"></param>
        /// <param name="options"></param>
        /// <returns></returns>
        public static IPluginCollection AddDocumentProcessor(this IPluginCollection plugins, Action<DocumentProcessorOptions> options)
        {
            plugins.AddTransient(typeof(DocumentBuilder<>), typeof(DocumentBuilder<>));
            plugins.AddTransient(typeof(IDocumentBuilder<>), typeof(DocumentBuilder<>));
            var docOp = new DocumentProcessorOptions(plugins);
            // A null callback throws here, after the builder registrations have already been
            // added.
            options(docOp);
            return plugins;
        }
    }
}

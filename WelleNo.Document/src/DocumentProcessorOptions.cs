/*
 * Passes the plugin collection into the configuration callback of AddDocumentProcessor and lets
 * that callback edit the process-wide DocumentOptions.GlobalOptions.
 */
using WelleNo.Plugin;
using System;

namespace WelleNo.Document
{
    /// <summary>
    /// 文档处理选项
    /// </summary>
    public class DocumentProcessorOptions
    {
        /// <summary>
        /// 获取插件集合
        /// </summary>
        public IPluginCollection Plugins { get; }
        internal DocumentProcessorOptions(IPluginCollection plugins)
        {
            Plugins = plugins;
        }

        /// <summary>
        /// 添加全局设置，即DocumentOptions.GlobalOptions
        /// </summary>
        /// <param name="op"></param>
        /// <returns></returns>
        public DocumentProcessorOptions AddGlobalOptions(Action<DocumentOptions> op)
        {
            // Created on first use, and every call edits the same shared instance, so settings
            // from repeated calls accumulate; DocumentProcessorBase copies it only when a
            // processor is constructed.
            if (DocumentOptions.GlobalOptions == null)
            {
                DocumentOptions.GlobalOptions = new DocumentOptions();
            }
            op.Invoke(DocumentOptions.GlobalOptions);
            return this;
        }
    }
}

using System;

namespace WelleNo.Document
{
    /// <summary>
    /// 文档处理器处理一个实体后事件参数
    /// </summary>
    public class DocumentProcessEventArgs
    {
        /// <summary>
        /// 当前状态
        /// </summary>
        public DocumentProcessorType CurrentState { get; internal set; }

        /// <summary>
        /// 附加数据
        /// </summary>
        public object Source { get; internal set; }

        /// <summary>
        /// 发生异常时的异常
        /// </summary>
        public Exception Error { get; internal set; }

        /// <summary>
        /// 在重试时设为true
        /// </summary>
        public bool ReTry { get; set; }
    }
}

/*
 * Cross-process settings: the properties are static, so the fluent instance setters change values
 * shared by every IpcOptions object and by all code reading them.
 */
namespace WelleNo.Plugin
{
    using System.Runtime.Serialization.Formatters.Binary;
    using System.Text;

    /// <summary>
    /// 跨进程配置    
    /// </summary>
    public sealed class IpcOptions
    {
        internal IpcOptions(IPluginCollection plugins)
        {
            Plugins = plugins;
        }

        public IPluginCollection Plugins { get; }

        public static bool ThrowExceptionIfServerInterrupt { get; set; }

        public static bool IsMethodCallInMainThread { get; set; }

        public IpcOptions SetThrowExceptionIfServerInterrupt(bool enabled)
        {
            ThrowExceptionIfServerInterrupt = enabled;
            return this;
        }

        public IpcOptions SetIsMethodCallInMainThread(bool enabled)
        {
            IsMethodCallInMainThread = enabled;
            return this;
        }

        /// <summary>
        /// Defaults to 8192 and is changed through SetDefaultBuffSize or directly.
        /// </summary>
        public static int DefaultBuffSize { get; set; } = 8192;

        /// <summary>
        /// UTF-8 bytes of a fixed marker that IpcRequest and IpcRespond append after each
        /// serialized object.
        /// </summary>
        internal static byte[] Tag { get; } = Encoding.UTF8.GetBytes("IPC0612");

        public IpcOptions SetDefaultBuffSize(int size)
        {
            DefaultBuffSize = size;
            return this;
        }
    }
}

using System.Threading.Tasks;

namespace WelleNo.Plugin.Ipc
{
    /// <summary>
    /// Ipc消息
    /// </summary>
    public interface IIpcMessage
    {
        /// <summary>
        /// 发送消息
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        Task SendMessageAsync(string msg);
        /// <summary>
        /// 发送进度
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        Task SendProgressAsync(int value);
    }
}

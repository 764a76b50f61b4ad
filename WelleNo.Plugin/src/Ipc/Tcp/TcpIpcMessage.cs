/*
 * TCP counterpart of PipeIpcMessage that sends message and progress frames to one connected
 * client, putting the value in both Tag and Data with the matching status.
 */
using WelleNo.Plugin.Models;
using System;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace WelleNo.Plugin.Ipc.Tcp
{
    internal sealed class TcpIpcMessage : IIpcMessage
    {
        private readonly NetworkStream stream;
        public TcpIpcMessage(NetworkStream server)
        {
            this.stream = server;
        }
        public async Task SendMessageAsync(string msg)
        {
            await SendInternal(msg, (int)IpcResponseStatus.Message);
        }

        public async Task SendProgressAsync(int value)
        {
            await SendInternal(value, (int)IpcResponseStatus.Progress);
        }

        private async Task SendInternal(object value, int status)
        {
            // A stream that cannot be written, or a failed write, drops the frame without any
            // error reaching the caller.
            if (!stream.CanWrite) return;
            var memStr = new IpcRespond
            {
                Tag = value,
                Data = value,
                Status = status
            }.ToMemoryStream();
            try
            {
                await stream.WriteAsync(memStr.GetBuffer(), 0, (int)memStr.Length);
                await stream.FlushAsync();
            }
            catch (Exception) { }
        }
    }
}

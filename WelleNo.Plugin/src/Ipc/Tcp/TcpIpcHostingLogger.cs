/*
 * Forwards each log entry to one TCP client as an IpcRespond with Logger status, the level name in
 * Tag and the message text in Data; the client's ProcessIpcRespondStatus maps it back to a logger
 * level.
 */
using WelleNo.Plugin.Models;
using System;
using System.Net.Sockets;

namespace WelleNo.Plugin.Ipc.Tcp
{
    internal sealed class TcpIpcHostingLogger : Logger
    {
        private readonly NetworkStream stream;
        public TcpIpcHostingLogger(NetworkStream networkStream)
        {
            stream = networkStream;
        }

        /// <summary>
        /// Being async void, the caller does not wait for the write; a stream that cannot be
        /// written or a failed write drops the entry silently.
        /// </summary>
        protected override async void Log(string logType, object msg)
        {
            if (!stream.CanWrite) return;
            var memStr = new IpcRespond
            {
                Tag = logType,
                Data = msg?.ToString(),
                Status = (int)IpcResponseStatus.Logger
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

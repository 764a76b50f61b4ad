/*
 * Sends message and progress frames over a named pipe server stream to the connected client, for
 * server-side code reached through IIpcMessage. Each frame is an IpcRespond carrying the value in
 * both Tag and Data, with the Message or Progress status.
 */
using WelleNo.Plugin.Models;
using System;
using System.IO.Pipes;
using System.Threading.Tasks;

namespace WelleNo.Plugin.Ipc.Pipe
{
    internal sealed class PipeIpcMessage : IIpcMessage
    {
        private readonly NamedPipeServerStream server;
        public PipeIpcMessage(NamedPipeServerStream server)
        {
            this.server = server;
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
            // A pipe that cannot be written turns the send into a silent no-op, and write failures
            // are swallowed too, so callers are never told that a frame was lost.
            if (!server.CanWrite) return;
            var memStr = new IpcRespond
            {
                Tag = value,
                Data = value,
                Status = status
            }.ToMemoryStream();
            try
            {
                // GetBuffer can be longer than the data, so only Length bytes are written.
                await server.WriteAsync(memStr.GetBuffer(), 0, (int)memStr.Length);
                await server.FlushAsync();
            }
            catch (Exception) { }
        }
    }
}

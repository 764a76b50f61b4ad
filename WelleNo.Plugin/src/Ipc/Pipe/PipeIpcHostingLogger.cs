/*
 * Logger that sends each log entry to the connected pipe client as an IpcRespond with Status
 * Logger, with the log type as Tag, so the client can tell log output from request replies.
 */
using WelleNo.Plugin.Models;
using System;
using System.IO.Pipes;

namespace WelleNo.Plugin.Ipc.Pipe
{
    internal sealed class PipeIpcHostingLogger : Logger
    {
        private readonly NamedPipeServerStream server;

        public PipeIpcHostingLogger(NamedPipeServerStream server)
        {
            this.server = server;
        }

        protected override async void Log(string logType, object msg)
        {
            // Nothing is sent once the pipe can no longer be written, and exceptions from the
            // write or flush are caught and ignored.
            if (!server.CanWrite)
                return;
            var respond = new IpcRespond
            {
                Tag = logType,
                Data = msg?.ToString(),
                Status = (int)IpcResponseStatus.Logger
            };
            var ms = respond.ToMemoryStream();
            try
            {
                await server.WriteAsync(ms.GetBuffer(), 0, (int)ms.Length);
                await server.FlushAsync();
            }
            catch (Exception)
            {

            }
        }
    }
}

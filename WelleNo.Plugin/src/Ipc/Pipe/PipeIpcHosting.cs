/*
 * Serves IPC requests over a single-instance named pipe. AcceptClient waits for a client, then
 * forwards application log output to it and registers an IIpcMessage singleton for that
 * connection. Each loop pass reads a request, runs it through the base class and writes back any
 * non-null reply. A request that cannot be read drops the connection through ReConnect, which
 * replaces the server, logger and message and waits for the next client. On cancellation both
 * registrations are removed and the static state is cleared.
 */
using WelleNo.Plugin.Models;
using System;
using System.IO.Pipes;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;

namespace WelleNo.Plugin.Ipc.Pipe
{
    internal sealed class PipeIpcHosting : IpcHosting
    {
        internal static string CurrentPipeName { get; private set; }

        private NamedPipeServerStream Server { get; set; }

        internal static PipeIpcHosting Current { get; private set; }

        public PipeIpcHosting(string pipeName, int buffSize)
        {
            CurrentPipeName = pipeName;
            BuffSize = buffSize;
        }

        public async void AcceptClient(CancellationToken token)
        {
            // maxNumberOfServerInstances is 1, so only one client is served at a time, and each
            // reconnection creates a fresh server stream.
            Server = new NamedPipeServerStream(CurrentPipeName, PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
            await Server.WaitForConnectionAsync();
            Current = this;
            logger = new PipeIpcHostingLogger(Server);
            AppHost.Current.Logger += logger;
            ipcMessage = new PipeIpcMessage(Server);
            IPluginCollectionExtension.AddSingleton<IIpcMessage>(AppHost.Current.PluginProvider.PluginDescriptors, ipcMessage);
            data = new byte[BuffSize];
            // The token is checked only between requests; a pending read sees it through the
            // ReadAsync call.
            while (!token.IsCancellationRequested)
            {
                try
                {
                    var receivedBytes = await ProcessRespondStreamAsync(data, b => Server.ReadAsync(b, 0, b.Length, token));
                    IpcRequest request = null;
                    try
                    {
                        request = IpcRequest.FromMemoryStream(receivedBytes);
                        if (request == null)
                        {
                            // A request that deserializes to null or throws SerializationException
                            // ends this connection, and the loop resumes reading from the next
                            // client.
                            await ReConnect();
                            continue;
                        }
                    }
                    catch (SerializationException)
                    {
                        await ReConnect();
                        continue;
                    }
                    var respond = await ProcessIpcRequestInvokeAsync(request);
                    if (respond == null)
                        continue;
                    var ms = respond.ToMemoryStream();
                    // GetBuffer returns the whole backing array, so only the first Length bytes
                    // are written.
                    await Server.WriteAsync(ms.GetBuffer(), 0, (int)ms.Length);
                    await Server.FlushAsync();
                    request = null;
                }
                catch (Exception ex)
                {
                    // Other failures are logged at Debug level and the loop keeps the same
                    // connection.
                    AppHost.Current.Logger.Debug(ex);
                }
            }
            AppHost.Current.Logger -= logger;
            AppHost.Current.PluginProvider.PluginDescriptors.Remove(ipcMessage);
            logger = null;
            ipcMessage = null;
            Server.Close();
            Server.Dispose();
            Server = null;
            CurrentPipeName = null;
            Current = null;
        }

        private byte[] data;
        private PipeIpcHostingLogger logger;
        private PipeIpcMessage ipcMessage;

        private async Task ReConnect()
        {
            // The receive buffer is zeroed so bytes from the failed request do not remain when the
            // next client writes.
            Array.Clear(data, 0, data.Length);
            AppHost.Current.Logger -= logger;
            IPluginCollectionExtension.Remove(AppHost.Current.PluginProvider.PluginDescriptors, ipcMessage);
            Server.Close();
            Server.Dispose();
            Server = new NamedPipeServerStream(CurrentPipeName, PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
            logger = new PipeIpcHostingLogger(Server);
            AppHost.Current.Logger += logger;
            ipcMessage = new PipeIpcMessage(Server);
            IPluginCollectionExtension.AddSingleton<IIpcMessage>(AppHost.Current.PluginProvider.PluginDescriptors, ipcMessage);
            await Server.WaitForConnectionAsync();
        }


    }
}

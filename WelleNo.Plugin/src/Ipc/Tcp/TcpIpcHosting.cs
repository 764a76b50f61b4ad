/*
 * Runs the server side of the TCP transport. A listener accepts clients in a loop and serves each
 * one on its own task, which reads framed requests, invokes them through the IpcHosting base and
 * writes back each non-null response. While a connection is open, a logger and an IIpcMessage
 * bound to its stream are registered with AppHost, so server-side logs and messages reach that
 * client as side-channel frames. The static Current, CurrentIp and CurrentPort describe the
 * running host and are reset when the accept loop ends.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace WelleNo.Plugin.Ipc.Tcp
{
    internal sealed class TcpIpcHosting : IpcHosting
    {
        internal static string CurrentIp { get; private set; }
        internal static int CurrentPort { get; private set; }
        private TcpListener Server { get; set; }
        internal static TcpIpcHosting Current { get; private set; }
        public TcpIpcHosting(string ip, int port, int buffSize)
        {
            // "*" listens on every local interface; any other value must parse as an IP address.
            Server = new TcpListener(ip == "*" ? IPAddress.Any : IPAddress.Parse(ip), port);
            CurrentIp = ip;
            CurrentPort = port;
            this.BuffSize = buffSize;
        }

        /// <summary>
        /// Shared by all connection tasks so that their additions to and removals from the global
        /// logger and the plugin descriptors do not interleave.
        /// </summary>
        private static readonly object locker = new object();

        /// <summary>
        /// Being async void, this cannot be awaited by callers; an error that ends the accept loop
        /// is logged at Debug level rather than passed on. Cancellation is checked only between
        /// accepted clients.
        /// </summary>
        public async void AcceptClient(CancellationToken token)
        {
            Server.Start();
            Current = this;
            try
            {
                while (!token.IsCancellationRequested)
                {
                    var client = await Server.AcceptTcpClientAsync();
                    // The task is not awaited, so the loop goes straight back to accepting; each
                    // connection gets its own buffer, logger and message sender.
                    Task.Run(async () =>
                    {
                        var stream = client.GetStream();
                        byte[] data = new byte[BuffSize];
                        var logger = new TcpIpcHostingLogger(stream);
                        var ipcMessage = new TcpIpcMessage(stream);
                        lock (locker)
                        {
                            AppHost.Current.Logger += logger;
                            AppHost.Current.PluginProvider.PluginDescriptors.AddSingleton<IIpcMessage>(ipcMessage);
                        }
                        while (!token.IsCancellationRequested)
                        {
                            try
                            {
                                var ms = await ProcessRespondStreamAsync(data, b => stream.ReadAsync(b, 0, b.Length, token));
                                var req = IpcRequest.FromMemoryStream(ms);
                                // A null request ends this connection; a null response sends
                                // nothing back and waits for the next request.
                                if (req == null) break;
                                var respone = await ProcessIpcRequestInvokeAsync(req);
                                if (respone == null) continue;
                                ms = respone.ToMemoryStream();

                                await stream.WriteAsync(ms.GetBuffer(), 0, (int)ms.Length);
                                await stream.FlushAsync();
                            }
                            catch (Exception)
                            {
                                // Any read, invoke or write error closes only this connection, and
                                // the accept loop keeps running.
                                break;
                            }
                        }
                        // Unregistered before the stream closes, so later logs and messages from
                        // this host no longer target this connection.
                        lock (locker)
                        {
                            AppHost.Current.Logger -= logger;
                            AppHost.Current.PluginProvider.PluginDescriptors.Remove(ipcMessage);
                        }
                        stream.Close();
                        stream.Dispose();
                        stream = null;
                        client.Close();
                        client.Dispose();
                        client = null;
                    }).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                AppHost.Current.Logger.Debug(ex);
            }
            Server.Stop();
            Current = null;
            CurrentIp = null;
            CurrentPort = 0;
        }
    }
}

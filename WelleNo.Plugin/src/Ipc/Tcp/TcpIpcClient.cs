/*
 * TCP transport for IpcStreamClient that connects a TcpClient to the stored IP and port, exposes
 * its NetworkStream, and closes both on teardown.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace WelleNo.Plugin.Ipc.Tcp
{
    internal sealed class TcpIpcClient<T> : IpcStreamClient<T, TcpClient, NetworkStream> where T : class
    {
        public int Port { get; }
        public string Ip { get; }
        public TcpIpcClient(string ip, int port)
        {
            Ip = ip;
            Port = port;
        }

        protected override async Task<TcpClient> InitClientAsync()
        {
            var client = new TcpClient();
            // A Timeout of 0 keeps TcpClient's default timeouts; a positive value applies to both
            // sending and receiving.
            if (Timeout > 0)
            {
                client.SendTimeout = client.ReceiveTimeout = Timeout;
            }
            // IPAddress.Parse accepts only a literal address, so a host name throws
            // FormatException.
            await client.ConnectAsync(IPAddress.Parse(Ip), Port);
            return client;
        }
        protected override Task<NetworkStream> GetStreamAsync()
        {
            return Task.FromResult(Client.GetStream());
        }

        protected override void CloseClient()
        {
            // Closes the stream before the client; the null checks allow teardown when either one
            // was never created.
            Stream?.Close();
            Stream?.Dispose();
            Client?.Close();
            Client?.Dispose();
        }
    }
}

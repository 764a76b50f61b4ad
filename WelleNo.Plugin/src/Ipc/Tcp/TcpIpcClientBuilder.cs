/*
 * Builds a TcpIpcClient from a connection string made of an IP address and a port joined by a
 * colon.
 */
using System;

namespace WelleNo.Plugin.Ipc.Tcp
{
    internal sealed class TcpIpcClientBuilder<T> : IpcClientBuilder<T> where T : class
    {
        public override IIpcClient<T> Build()
        {
            if (string.IsNullOrWhiteSpace(ConnectionString))
            {
                throw new ArgumentNullException(nameof(ConnectionString));
            }
            // Exactly one colon is required, so an IPv6 literal, which contains several, is
            // rejected; a port part that is not a number makes int.Parse throw.
            var ipPort = ConnectionString.Split(':');
            if (ipPort.Length != 2)
            {
                throw new ArgumentException(ConnectionString);
            }
            return new TcpIpcClient<T>(ipPort[0], int.Parse(ipPort[1]));
        }
    }
}

/*
 * Named-pipe client that connects to a pipe by name and uses the one connected stream for both
 * reading and writing, as GetStreamAsync returns Client itself.
 */
using System.IO.Pipes;
using System.Threading.Tasks;

namespace WelleNo.Plugin.Ipc.Pipe
{
    /// <summary>
    /// Ipc消息客户端
    /// </summary>
    internal sealed class PipeIpcClient<T> : IpcStreamClient<T, NamedPipeClientStream, NamedPipeClientStream>
        where T : class
    {
        private readonly string pipeName;

        public PipeIpcClient(string pipeName)
        {
            this.pipeName = pipeName;
        }

        protected override void CloseClient()
        {
            Client?.Close();
            Client?.Dispose();
        }

        protected override Task<NamedPipeClientStream> GetStreamAsync() => Task.FromResult(Client);

        protected override async Task<NamedPipeClientStream> InitClientAsync()
        {
            var pipeClient = new NamedPipeClientStream("localhost", pipeName, PipeDirection.InOut, PipeOptions.Asynchronous);
            if (Timeout > 0)
                pipeClient.ReadTimeout = pipeClient.WriteTimeout = Timeout;
            // Waits Timeout milliseconds when set, otherwise 30000 ms, before ConnectAsync gives
            // up with a TimeoutException.
            await pipeClient.ConnectAsync(Timeout > 0 ? Timeout : 30000);
            return pipeClient;
        }
    }
}

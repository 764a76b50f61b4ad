/*
 * Builds a named-pipe client that uses ConnectionString as the pipe name; a null, empty or
 * whitespace name throws ArgumentNullException.
 */
namespace WelleNo.Plugin.Ipc.Pipe
{
    /// <summary>
    /// Ipc管道客户端生成器
    /// </summary>
    internal sealed class PipeIpcClientBuilder<T> : IpcClientBuilder<T> where T : class
    {
        public override IIpcClient<T> Build()
        {
            if (string.IsNullOrWhiteSpace(ConnectionString))
                throw new System.ArgumentNullException(nameof(ConnectionString));
            return new PipeIpcClient<T>(ConnectionString);
        }
    }
}

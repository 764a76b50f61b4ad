/*
 * Fluent builder: UseConnectionString returns the builder for chaining, and Build produces the
 * client.
 */
namespace WelleNo.Plugin.Ipc
{
    /// <summary>
    /// Ipc客户端构建者
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public interface IIpcClientBuilder<T> where T : class
    {
        IIpcClientBuilder<T> UseConnectionString(string connectionString);
        IIpcClient<T> Build();
    }
}

/*
 * Base for transport builders that stores a connection string through a chainable setter and
 * leaves creating the client to each subclass's Build.
 */
namespace WelleNo.Plugin.Ipc
{
    public abstract class IpcClientBuilder<T> : IIpcClientBuilder<T> where T : class
    {
        protected string ConnectionString { get; private set; }
        public IIpcClientBuilder<T> UseConnectionString(string connectionString)
        {
            ConnectionString = connectionString;
            return this;
        }

        public abstract IIpcClient<T> Build();
    }
}

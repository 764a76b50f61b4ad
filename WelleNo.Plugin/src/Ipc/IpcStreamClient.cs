/*
 * Stream-based IPC client. Subclasses say how to open a client, get its stream and close it.
 * SendRequestAsync opens both lazily on first use, writes the serialized request, then reads
 * tag-terminated responses until one succeeds. A write or read failure tears the connection down
 * through Clear, so the next request reconnects.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using WelleNo.Plugin.Models;

namespace WelleNo.Plugin.Ipc
{
    internal abstract class IpcStreamClient<T, TClient, TStream> : IpcClient<T>
        where T : class
        where TClient : class
        where TStream : Stream
    {
       
        protected abstract Task<TClient> InitClientAsync();

        protected abstract Task<TStream> GetStreamAsync();

        protected abstract void CloseClient();

        /// <summary>
        /// 客户端
        /// </summary>
        protected TClient Client { get; set; }

        /// <summary>
        /// 通讯流
        /// </summary>
        protected TStream Stream { get; set; }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            Clear();
        }

        /// <summary>
        /// 清理资源
        /// </summary>
        private void Clear()
        {
            // Zeroes the shared Buff, closes the client and nulls both references. A null Client
            // is what triggers reinitialization on the next send.
            Array.Clear(Buff,0,Buff.Length);
            CloseClient();
            Client = default;
            Stream = default;
        }

        /// <summary>
        /// 内部初始化
        /// </summary>
        /// <returns></returns>
        private async Task InternalInitAsync()
        {
            // Client is assigned before GetStreamAsync runs, so an implementation can build the
            // stream from Client.
            Client = await InitClientAsync();
            Stream = await GetStreamAsync();
        }

        /// <summary>
        /// 发送请求
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        protected override async Task<IpcRespond> SendRequestAsync<TResult>(IpcRequest request)
        {
            if (Client == null)
            {
                await InternalInitAsync();
            }
            var ipcRespond = new IpcRespond
            {
                Status = IpcStatus.NotFoundMethod
            };
            var ms = request.ToMemoryStream();
            try
            {
                // Only the first Length bytes of the backing buffer hold the request.
                await Stream.WriteAsync(ms.GetBuffer(), 0, (int)ms.Length);
                await Stream.FlushAsync();
            }
            catch
            {
                // Cleanup before rethrowing lets the next call start with a fresh connection.
                Clear();
                throw;
            }
            while (true)
            {
                try
                {
                    // Non-success responses go to ProcessIpcRespondStatus and the loop waits for
                    // another message. The only other way out is a read failure, which returns
                    // status Break after cleanup.
                    ms = await ProcessRespondStreamAsync(data => Stream.ReadAsync(data, 0, data.Length));
                }
                catch (Exception e)
                {
                    AppHost.Current.Logger.Debug(e);
                    ipcRespond.Status = IpcStatus.Break;
                    Clear();
                    break;
                }
                var ipcCallbackResult = IpcRespond.FromMemoryStream(ms);
                if (ipcCallbackResult.IsSuccessStatusCode())
                {
                    return ipcCallbackResult;
                }
                ProcessIpcRespondStatus(ipcCallbackResult);
            }

            return ipcRespond;
        }


    }
}

/*
 * IPC client for T, where each call arrives as an expression tree that describes the method and
 * its arguments. Overloads cover task-returning, value-returning and void methods, alongside
 * timeout, buffer size, the last response, and progress and message events.
 */
using WelleNo.Plugin.Models;
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace WelleNo.Plugin.Ipc
{
    public interface IIpcClient<T> : IDisposable where T : class
    {
        int Timeout { get; set; }
        int BuffSize { get; set; }
        IpcRespond LastRespond { get; }
        Task<TResult> InvokeAsync<TResult>(Expression<Func<T, Task<TResult>>> methodInvokeExpression);
        Task<TResult> InvokeAsync<TResult>(Expression<Func<T, TResult>> methodInvokeExpression);
        Task InvokeAsync(Expression<Action<T>> methodInvokeExpression);
        event EventHandler<int> ProgressChanged;
        event EventHandler<string> MessageReceived;
    }
}

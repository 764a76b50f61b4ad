/*
 * Method attribute that shows a wait window around an intercepted call and reaches the wait helper
 * only through reflection. The static constructor binds the StartWaiting and CloseWaiting methods
 * once. Intercept then calls start, runs the call, and calls close either at once or, for a Task
 * result that is still running, when that task finishes. An exception thrown synchronously closes
 * the window before it is rethrown.
 */
using System;
using System.IO;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace WelleNo.Plugin.Aspect.Attributes
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public class WaitWindowAttribute : Interceptor
    {
        static readonly MethodInfo waitWindowStart;
        static readonly MethodInfo waitWindowClose;
        /// <summary>
        /// Resolves the wait helper once per process by reflection, so this assembly needs no
        /// compile-time reference to WelleNo.Controls; a missing file makes the type initializer
        /// throw and every later use of this attribute fails.
        /// </summary>
        static WaitWindowAttribute()
        {
            var waitdllpath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WelleNo.Controls.dll");
            if (!File.Exists(waitdllpath))
            {
                throw new FileNotFoundException("请先引入WelleNo.Controls NuGet包", waitdllpath);
            }
            var waitdll = Assembly.LoadFrom(waitdllpath);
            var waitType = waitdll.GetType("WelleNo.Controls.WaitHelper");
            waitWindowStart = waitType.GetMethod("StartWaiting", BindingFlags.Static | BindingFlags.Public, null, Type.EmptyTypes, null);
            waitWindowClose = waitType.GetMethod("CloseWaiting", BindingFlags.Static | BindingFlags.Public, null, Type.EmptyTypes, null);
        }

        public override void Intercept(IInvocation invocation)
        {
            try
            {
                waitWindowStart.Invoke(null, null);
                invocation.Proceed();
                // A non-Task result, or a Task that has already finished, closes the window right
                // away. An unfinished Task closes it in a continuation, which runs whether the
                // task succeeds, faults or is cancelled, so a failing async method still closes
                // the window.
                if (invocation.ReturnValue is Task task && !task.IsCompleted)
                {
                    task.ContinueWith(p => waitWindowClose.Invoke(null, null));
                }
                else
                {
                    waitWindowClose.Invoke(null, null);
                }
            }
            catch (Exception e)
            {
                waitWindowClose.Invoke(null, null);
                throw e;
            }
        }
    }
}

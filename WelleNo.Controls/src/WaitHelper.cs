/*
 * Shows a modal wait window on its own STA thread with its own dispatcher, so it keeps animating
 * while the caller's UI thread is busy. The static locker flag allows only one wait window at a
 * time. StartWaiting sets the flag and starts the thread. CloseWaiting waits briefly for the
 * window to exist, closes it through its dispatcher and clears the shared fields. SetText sends
 * text to the window's thread.
 */
using DevExpress.Mvvm.UI;
using DevExpress.Xpf.Core;
using WelleNo.Plugin;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace WelleNo.Controls
{
    public sealed class WaitHelper
    {
        private static long locker = 0;
        private static WindowWait _mWindowWait;
        private static Thread _newWaitingThread;

        private WaitHelper()
        {
        }

        public static void StartWaiting()
        {
            // Exchange returns the previous value, so a non-zero result means a wait window is
            // already pending or shown and this call does nothing.
            if (Interlocked.Exchange(ref locker, 1) != 0)
                return;
            _newWaitingThread = new Thread(() =>
            {
                try
                {
                    SynchronizationContext.SetSynchronizationContext(
                       new DispatcherSynchronizationContext(Dispatcher.CurrentDispatcher));
                    _mWindowWait = Models.WaitWindowOption.Current != null ? new WindowWait(Models.WaitWindowOption.Current) : new WindowWait();
                    _mWindowWait.ShowInTaskbar = false;
                    // Shutting down this thread's dispatcher when the window closes lets the
                    // Dispatcher.Run after ShowDialog return, so the thread can finish.
                    _mWindowWait.Closed += (sender, e) => Dispatcher.CurrentDispatcher.BeginInvokeShutdown(DispatcherPriority.Background);
                    _mWindowWait.ShowDialog();
                    System.Windows.Threading.Dispatcher.Run();
                }
                catch (Exception ex)
                {
                    AppHost.Current.PluginProvider.Get<ILogger<WaitHelper>>().Error(ex);
                }
            });
            // As a background thread it does not keep the process alive. STA is needed because the
            // thread hosts a WPF window.
            _newWaitingThread.IsBackground = true;
            _newWaitingThread.SetApartmentState(ApartmentState.STA);
            _newWaitingThread.Start();
        }

        [Obsolete]
        public static void StartWaiting(Window window = null)
        {
            StartWaiting();
        }

        /// <summary>
        /// 设置等待中的文本提示
        /// </summary>
        public static void SetText(string waitText)
        {
            // Text set before the window thread has created the window is dropped.
            if (_mWindowWait == null)
                return;
            // The window belongs to the waiting thread, so the assignment must run on that
            // window's dispatcher.
            _mWindowWait.Dispatcher.Invoke(new Func<string>(() => _mWindowWait.Text = waitText));
        }

        /// <summary>
        /// 关闭等待窗口
        /// </summary>
        public static void CloseWaiting()
        {
            try
            {
                if (Interlocked.Read(ref locker) == 1)
                {
                    int ab = 0;
                    // Polls 20 times at 100 ms, about 2 seconds. If the window still does not
                    // exist by then, the method clears the flag and returns without closing
                    // anything.
                    while (_mWindowWait == null)
                    {
                        Thread.Sleep(100);
                        ab++;
                        if (ab >= 20)
                        {
                            Interlocked.Exchange(ref locker, 0);
                            return;
                        }
                    }
                    _mWindowWait.Dispatcher.Invoke(() =>
                    {
                        _mWindowWait.Close();
                    });
                    // The fields are cleared before the flag is reset, so a StartWaiting after the
                    // reset begins with empty state.
                    _mWindowWait = null;
                    _newWaitingThread.DisableComObjectEagerCleanup();
                    _newWaitingThread = null;
                    Interlocked.Exchange(ref locker, 0);
                }
            }
            catch (Exception ex)
            {
                AppHost.Current.PluginProvider.Get<ILogger<WaitHelper>>().Error(ex);
            }
        }
    }
}

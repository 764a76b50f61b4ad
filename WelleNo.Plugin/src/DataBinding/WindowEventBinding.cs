/*
 * An event handler that binds a control's event to opening a window or user control registered
 * with the plugin provider. SetEvent strips any "#suffix" from the handler text and looks for a
 * descriptor whose type's full or short name matches and which is a Window or UserControl. If it
 * finds one, it attaches a handler to the named event. When the event fires, the handler finds its
 * entry in the control's Tag, then passes a window-opening request through MiddlewareEngine. That
 * request resolves the window, wraps a UserControl in a new Window, copies the main window's
 * theme, and shows the window modeless for "#Show" or modal otherwise. If no matching type or
 * event exists, SetEvent logs an error and returns false.
 */
using DevExpress.Xpf.Core;
using WelleNo.Plugin.Extension;
using WelleNo.Plugin.Middleware;
using WelleNo.Plugin.Models;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Forms.Integration;

namespace WelleNo.Plugin.DataBinding
{
    internal class WindowEventBinding : IEventHandler
    {
        public bool SetEvent(object control, string eventName, string handler)
        {
            // A "#Show" suffix chooses modeless display later; LastIndexOf removes only the final
            // segment, so the rest matches a type name.
            if (handler.Contains("#"))
            {
                handler = handler.Substring(0, handler.LastIndexOf('#'));
            }
            // Matches either the full name, e.g. "App.Views.OrderWindow", or the short name
            // "OrderWindow"; the first match wins.
            var windescriptor = AppHost.Current?.PluginProvider.PluginDescriptors.FirstOrDefault(p => p.ImplementationType.FullName == handler || p.ImplementationType.Name == handler);
            if (windescriptor != null)
            {
                if (typeof(Window).IsAssignableFrom(windescriptor.ImplementationType)
                    || typeof(System.Windows.Controls.UserControl).IsAssignableFrom(windescriptor.ImplementationType))
                {
                    EventInfo eventInfo = control.GetType().GetRuntimeEvent(eventName);
                    if (eventInfo != null)
                    {
                        Action<object, object> action = (s, e) =>
                         {
                             // The control's Tag must hold its ControlItem, whose ControlEvents
                             // list supplies the event names and the handler texts.
                             var ci = ExpressionAccessor.GetValue(s, "Tag") as ControlItem;
                             var stackTrace = new StackTrace().ToString();
                             // The shared handler does not know which event fired, so it picks the
                             // entry whose event name appears in the current call stack text.
                             var eventItem = ci.ControlEvents.FirstOrDefault(cev => stackTrace.Contains(cev.Event));
                             if (eventItem == null)
                             {
                                 try
                                 {
                                     // Fallback for routed events: the RoutedEvent name from the
                                     // args is matched exactly; args without one, or a failing
                                     // read, leave eventItem null, and the handler then does
                                     // nothing.
                                     var eventNameObj = ExpressionAccessor.GetValue(e, "RoutedEvent");
                                     if (eventNameObj != null)
                                     {
                                         string eventname = ((dynamic)eventNameObj).Name as string;
                                         eventItem = ci.ControlEvents.FirstOrDefault(cev => cev.Event == eventname);
                                     }
                                 }
                                 catch (Exception)
                                 {
                                 }
                             }
                             if (eventItem != null)
                             {
                                 // The window-opening code is wrapped as a RequestHandler and
                                 // passed to MiddlewareEngine.Build; the built delegate is then
                                 // invoked with the sender.
                                 RequestHandler requestDelegate = new RequestHandler(_ =>
                                 {
                                     // Re-read from the entry that fired rather than the outer
                                     // handler, so each event on the control opens its own window.
                                     var windowtypestr = eventItem.Handler;
                                     if (windowtypestr.Contains("#"))
                                     {
                                         windowtypestr = windowtypestr.Substring(0, windowtypestr.LastIndexOf('#'));
                                     }
                                     //打开窗体之前触发事件
                                     ControlAutoGeneratorOption.Current.RaiseCreating(windowtypestr, EventArgs.Empty);

                                     var winDescriptor = AppHost.Current.PluginProvider.PluginDescriptors.FirstOrDefault(p => p.ImplementationType.FullName == windowtypestr || p.ImplementationType.Name == windowtypestr);
                                     // A registered instance is reused; otherwise the provider is
                                     // asked to create one. A null result raises the create-error
                                     // notification and opens nothing.
                                     var target = winDescriptor.ImplementationInstance ?? AppHost.Current.PluginProvider.Get(winDescriptor.ImplementationType);
                                     if (target == null)
                                     {
                                         //窗体无法打开
                                         ControlAutoGeneratorOption.Current.RaiseCreateError(windowtypestr, EventArgs.Empty);
                                         return;
                                     }
                                     Window win = null;
                                     if (typeof(Window).IsAssignableFrom(target.GetType()))
                                     {
                                         win = (Window)target;
                                     }
                                     else if (typeof(System.Windows.Controls.UserControl).IsAssignableFrom(target.GetType()))
                                     {
                                         //如果是UserControl类型，则生成外围Window
                                         win = new Window
                                         {
                                             Content = target
                                         };
                                     }
                                     //窗体已打开
                                     ControlAutoGeneratorOption.Current.RaiseOnShow(win, EventArgs.Empty);
                                     // The main window becomes the owner only if no owner is set
                                     // already; an exception thrown while assigning it is ignored.
                                     if (ControlAutoGeneratorOption.Current.AutoSetWindowOwner && win.Owner == null)
                                     {
                                         try
                                         {
                                             win.Owner = Application.Current.MainWindow;
                                         }
                                         catch (Exception)
                                         {
                                         }
                                     }

                                     // Activates the owner while closing so focus returns to it
                                     // rather than to another application.
                                     win.Closing += new CancelEventHandler(delegate (object ss, CancelEventArgs aa)
                                     {
                                         ((Window)ss).Owner?.Activate();
                                     });
                                     win.Closed += new EventHandler(delegate (object ss, EventArgs aa)
                                     {
                                         //窗体已关闭
                                         ControlAutoGeneratorOption.Current.RaiseClosed(win, EventArgs.Empty);
                                         // When automatic disposal is on, every hosted Windows
                                         // Forms child is disposed and detached before its host is
                                         // disposed. Errors are logged so they do not escape the
                                         // Closed event.
                                         if (ControlAutoGeneratorOption.Current.IsAutoDisposeControl)
                                         {
                                             try
                                             {
                                                 var hosts = win.GetChildren<WindowsFormsHost>();
                                                 foreach (var host in hosts)
                                                 {
                                                     if (host.Child != null)
                                                     {
                                                         if (!host.Child.IsDisposed)
                                                         {
                                                             host.Child.Dispose();
                                                         }
                                                         host.Child = null;
                                                     }
                                                     host.Dispose();
                                                 }
                                             }
                                             catch (Exception ex)
                                             {
                                                 HostOptions.Current.Log("[Error][WindowEventBinding][AutoDisposeControl] " + ex.Message + Environment.NewLine + ex.StackTrace);
                                             }

                                         }
                                     });
                                     // Applies the main window's DevExpress theme so the new
                                     // window matches it.
                                     var theme = ThemeManager.GetTheme(Application.Current.MainWindow as DependencyObject);
                                     if (theme != null)
                                     {
                                         ThemeManager.SetTheme(win as DependencyObject, theme);
                                     }
                                     // Show returns at once; ShowDialog blocks until the window
                                     // closes.
                                     if (eventItem.Handler.EndsWith("#Show"))
                                     {
                                         win.Show();
                                     }
                                     else
                                     {
                                         win.ShowDialog();
                                     }
                                 });
                                 AppHost.Current.PluginProvider.Get<MiddlewareEngine>().Build(requestDelegate).Invoke(s);

                             }
                         };
                        // Created as the event's exact handler type so AddEventHandler accepts it;
                        // true is returned once the handler is attached.
                        Delegate d = Delegate.CreateDelegate(eventInfo.EventHandlerType, null, action.Method);
                        eventInfo.AddEventHandler(control, d);
                        return true;
                    }
                }
            }
            // Reached when no descriptor matches, the type is neither a Window nor a UserControl,
            // or the control has no event with this name.
            HostOptions.Current.Log($"[Error][WindowEventBinding] 无法找到{handler}");
            return false;
        }
    }
}

/*
 * Wires a named control event to a member of the control's DataContext, found by name when
 * SetEvent runs. A property handler is treated as a command. The attached delegate re-reads Tag
 * and DataContext each time the event fires, finds the configured ControlEvent and runs the
 * command through a MiddlewareEngine pipeline. If AutoSetControlStatus is on, the sender is
 * disabled while an IAsyncCommand runs. A method handler gets two delegates on the event: an empty
 * pipeline run followed by the DataContext method itself.
 */
using DevExpress.Mvvm;
using WelleNo.Plugin.Middleware;
using WelleNo.Plugin.Models;
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;

namespace WelleNo.Plugin.DataBinding
{
    /// <summary>
    /// 绑定控件事件
    /// </summary>
    internal class DataContextEventBinding : IEventHandler
    {
        /// <summary>
        /// DataContext must already be set when this runs, and eventName must be an event of the
        /// control's type; otherwise nothing is attached and the result is false.
        /// </summary>
        public bool SetEvent(object control, string eventName, string handler)
        {
            object dataContext = ExpressionAccessor.GetValue(control, "DataContext");
            if (dataContext == null)
                return false;

            EventInfo matchedEvent = control.GetType().GetRuntimeEvent(eventName);
            if (matchedEvent == default(EventInfo))
                return false;

            // GetMember returns public members by name; the first one decides whether the handler
            // is a property or a method.
            MemberInfo matchedHandler = dataContext.GetType().GetMember(handler).FirstOrDefault();
            if (matchedHandler == default(MemberInfo))
                return false;

            try
            {
                // Only property and method members attach anything; a field, event or other member
                // kind falls out of the switch and returns false.
                switch (matchedHandler.MemberType)
                {
                    // A property handler does not attach the command directly: a lambda for this
                    // event is attached, and it finds the command again through the control's Tag
                    // at raise time.
                    case MemberTypes.Property:
                        // 通常我们会使用DataContext里的Command，但是有些模块是继续自原来的窗体，并没有用到MVVM，这个时候我们通过搜索事件的Handler中是包括我们定义的事件
                        // 也可以执行相应的操作，只是需要多检索几次
                        Action<object, object> eventAction1 = (s, e) =>
                        {
                            // Read at raise time, so a DataContext replaced after binding is used
                            // by later events.
                            object eventDataContext = ExpressionAccessor.GetValue(s, "DataContext");
                            ControlItem controlItem = ExpressionAccessor.GetValue(s, "Tag") as ControlItem;

                            // Tag must hold a ControlItem here; the lambda reads its ControlEvents
                            // without a null check. The event that fired is the one this lambda
                            // was attached to.
                            ControlEvent controlEvent = controlItem.ControlEvents.FirstOrDefault(cev => cev.Event == eventName);
                            if (controlEvent == null)
                            {
                                try
                                {
                                    // Fallback for routed events: the event name is read from
                                    // RoutedEventArgs when no configured event matched; any
                                    // failure just leaves controlEvent null.
                                    object routedEvent = ExpressionAccessor.GetValue(e, "RoutedEvent");
                                    if (routedEvent != null)
                                    {
                                        string eventname = ((dynamic)routedEvent).Name as string;
                                        controlEvent = controlItem.ControlEvents.FirstOrDefault(cev => cev.Event == eventname);
                                    }

                                }
                                catch (Exception)
                                {
                                    // do nothing
                                }
                            }

                            if (controlEvent != null)
                            {
                                // The ControlEvent's Handler names the member read from the
                                // DataContext. A value that is not an ICommand becomes null, and
                                // the pipeline below then runs without executing anything.
                                ICommand command = ExpressionAccessor.GetValue(eventDataContext, controlEvent.Handler) as ICommand;
                                // Only an IAsyncCommand gets the enable/disable handling; a plain
                                // ICommand, or any command with the option off, runs through
                                // Execute(null) below.
                                if (DataBindingOptions.Current.AutoSetControlStatus && command is IAsyncCommand asyncCommand)
                                {
                                    // A pipeline is built on each raise and invoked with the
                                    // sender.
                                    AppHost.Current.PluginProvider.Get<MiddlewareEngine>().Build(async sender =>
                                    {
                                        var ui = sender as UIElement;
                                        var cui = sender as ContentElement;
                                        // UIElement and ContentElement each expose IsEnabled
                                        // without a shared base for it, so both are tried; any
                                        // other sender is left unchanged.
                                        if (ui != null) { ui.IsEnabled = false; }
                                        else if (cui != null) { cui.IsEnabled = false; }

                                        try
                                        {
                                            // The command parameter is always null.
                                            await asyncCommand?.ExecuteAsync(null);
                                        }
                                        finally
                                        {
                                            // The sender is re-enabled whether ExecuteAsync
                                            // completes normally or throws.
                                            if (ui != null) { ui.IsEnabled = true; }
                                            else if (cui != null) { cui.IsEnabled = true; }
                                        }
                                    }).Invoke(s);
                                }
                                else
                                {
                                    AppHost.Current.PluginProvider.Get<MiddlewareEngine>().Build(_ => command?.Execute(null)).Invoke(s);
                                }
                            }
                        };

                        // The lambda's method is bound to its own target and converted to the
                        // event's own handler type so it can be attached to any event signature.
                        Delegate dataContextEvent = Delegate.CreateDelegate(
                            matchedEvent.EventHandlerType,
                            eventAction1.Target,
                            eventAction1.Method);

                        matchedEvent.AddEventHandler(control, dataContextEvent);
                        // Returns true once attached, even though a later raise may find no
                        // ControlEvent or command.
                        return true;

                    // GetMethod throws AmbiguousMatchException for an overloaded name, and the
                    // catch below logs it.
                    case MemberTypes.Method:
                        // 目前我们用得到的事件处理函数已经都是使用的DataContext混合形式，但是一些遗留项目还是用的类似`if (SelectedItem != null)`语法的自制MVVM结构，因此这种形式的保留
                        MethodInfo methodHandler = dataContext.GetType().GetMethod(handler);

                        Action<object, object> eventAction2 = (s, e) =>
                        {
                            AppHost.Current.PluginProvider.Get<MiddlewareEngine>().Build(_ => { }).Invoke(s);
                        };

                        // Attached ahead of the real handler, so the middleware pipeline runs
                        // before the DataContext method on each raise.
                        Delegate mockEvent = Delegate.CreateDelegate(
                            matchedEvent.EventHandlerType,
                            null,
                            eventAction2.Method);
                        matchedEvent.AddEventHandler(control, mockEvent);

                        // The DataContext method must match the event's handler type. Otherwise
                        // CreateDelegate throws and the error is logged, with the first delegate
                        // already attached.
                        Delegate realEvent = Delegate.CreateDelegate(
                            matchedEvent.EventHandlerType,
                            dataContext,
                            methodHandler);
                        matchedEvent.AddEventHandler(control, realEvent);
                        return true;
                }
            }
            catch (Exception ex)
            {
                // Logs only the exception message, then returns false.
                HostOptions.Current.Log("[WelleNo.Plugin.DataBinding.ControlEventBinding][事件绑定出错]" + ex.Message);
            }
            return false;
        }
    }
}

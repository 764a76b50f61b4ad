/*
 * Attaches a control's event, found by name, to a handler written as "Namespace.Class.Member",
 * where the class must be a registered plugin implementation type with a public method or an
 * ICommand property of that member name. SetEvent checks the handler and attaches a delegate. When
 * the event fires, the delegate reads the ControlItem from the sender's Tag, picks the matching
 * ControlEvents entry, and runs that entry's method or command inside a MiddlewareEngine pipeline.
 * Static members are called with no instance. Instance members use the descriptor's
 * ImplementationInstance, or a new instance from DependencyInjectionActivator.
 */
using System;
using System.Diagnostics;
using WelleNo.Plugin.Middleware;
using System.Linq;
using WelleNo.Plugin.Extension;
using WelleNo.Plugin.DIReflection;
using WelleNo.Plugin.Models;
using System.Windows.Input;
using System.Reflection;

namespace WelleNo.Plugin.DataBinding
{
    internal class CommandMethodBinding: IEventHandler
    {
        /// <summary>
        /// Staticness is read from the getter, falling back to the setter for a write-only
        /// property, because PropertyInfo has no IsStatic of its own.
        /// </summary>
        private static bool CheckPropertyStatic(PropertyInfo propertyInfo)
        {
            var getMethod = propertyInfo.GetMethod;
            return getMethod != null ? getMethod.IsStatic : propertyInfo.SetMethod.IsStatic;
        }
        #region IEventHandler 成员
        /// <summary>
        /// Returns true only when the handler resolves and the control has a public event named
        /// eventName; otherwise it returns false and attaches nothing. The handler argument is used
        /// only for this check; when the event fires, the handler is read again from the matching
        /// ControlEvents entry.
        /// </summary>
        public bool SetEvent(object control, string eventName, string handler)
        {
            // A handler with no dot cannot be split into class and member, so it is rejected at
            // once.
            if (!handler.Contains("."))
                return false;
            // Splitting at the last dot turns "App.Vm.MainVm.Save" into class "App.Vm.MainVm" and
            // member "Save".
            var classFullName = handler.Substring(0, handler.LastIndexOf('.'));
            var methodName = handler.Substring(handler.LastIndexOf('.') + 1);
            // If AppHost.Current is null, typeDescriptor is null and the method returns false.
            var typeDescriptor = AppHost.Current?.PluginProvider.PluginDescriptors.FirstOrDefault(p => p.ImplementationType.FullName == classFullName);
            // A missing property gives a null PropertyType, and IsAssignableFrom(null) returns
            // false, so only an ICommand-typed property can stand in for a method.
            if (typeDescriptor != null && typeDescriptor.ImplementationType.IsClass &&
                (typeDescriptor.ImplementationType.GetMethod(methodName) != null ||
                typeof(ICommand).IsAssignableFrom(typeDescriptor.ImplementationType.GetProperty(methodName)?.PropertyType)))
            {
                EventInfo eventInfo = control.GetType().GetRuntimeEvent(eventName);
                if (eventInfo != null)
                {
                    Action<object, object> eventAction = (s, e) =>
                    {
                        var controlItem = ExpressionAccessor.GetValue(s, "Tag") as ControlItem;
                        #region 如果已经注册过控件事件，则不读取EventArgs.RoutedEvent属性，防止递归
                        // The current stack trace is searched for each registered event name, so
                        // one entry can match by text alone, without reading the event args.
                        string st = new StackTrace().ToString();
                        var eventItem = controlItem.ControlEvents.FirstOrDefault(cev => st.Contains(cev.Event));
                        #endregion
                        if (eventItem == null)
                        {
                            try
                            {
                                // The event name is taken from the args' RoutedEvent, if there is
                                // one. Any exception while reading it is swallowed, so an event
                                // that is not routed simply finds no entry.
                                var eventargs = ExpressionAccessor.GetValue(e, "RoutedEvent");
                                if (eventargs != null)
                                {
                                    var eventname = ((dynamic)eventargs).Name as string;
                                    eventItem = controlItem.ControlEvents.FirstOrDefault(cev => cev.Event == eventname);
                                }
                            }
                            catch (Exception)
                            {

                            }

                        }

                        // If no entry matches, the event does nothing.
                        if (eventItem != null)
                        {
                            var middlewareEngine = AppHost.Current.PluginProvider.Get<MiddlewareEngine>();
                            // The member call is the innermost step of the pipeline, and the
                            // pipeline is run with the sender.
                            middlewareEngine.Build((_) =>
                            {
                                int lastIndex = eventItem.Handler.LastIndexOf('.');
                                var className = eventItem.Handler.Substring(0, lastIndex);
                                var methodName = eventItem.Handler.Substring(lastIndex + 1);
                                var typeDescriptor = AppHost.Current.PluginProvider.PluginDescriptors.FirstOrDefault(p => p.ImplementationType.FullName == className);
                                // A public method wins over a property of the same name, and it is
                                // invoked with no arguments.
                                var methodInfo = typeDescriptor.ImplementationType.GetMethod(methodName);
                                if (methodInfo != null)
                                {
                                    if (methodInfo.IsStatic)
                                    {
                                        methodInfo.Invoke(null, null);
                                    }
                                    else
                                    {
                                        // The registered instance is reused when present;
                                        // otherwise a fresh instance is built on each firing.
                                        var obj = typeDescriptor.ImplementationInstance ?? new DependencyInjectionActivator(AppHost.Current.PluginProvider).CreateTypeInstance(typeDescriptor.ImplementationType);
                                        methodInfo.Invoke(obj, null);
                                    }

                                }
                                else
                                {
                                    var propertyInfo = typeDescriptor.ImplementationType.GetProperty(methodName);
                                    if (CheckPropertyStatic(propertyInfo))
                                    {
                                        var command = propertyInfo.GetValue(null) as ICommand;
                                        command?.Execute(null);

                                    }
                                    else
                                    {
                                        var obj = typeDescriptor.ImplementationInstance ?? new DependencyInjectionActivator(AppHost.Current.PluginProvider).CreateTypeInstance(typeDescriptor.ImplementationType);
                                        // Any value that is not an ICommand is skipped, and the
                                        // command is run with a null parameter.
                                        var command = ExpressionAccessor.GetValue(obj, methodName) as ICommand;
                                        command?.Execute(null);
                                    }
                                }


                            }).Invoke(s);
                        }

                    };
                    // Converts the action to the event's own handler type so that AddEventHandler
                    // accepts it.
                    Delegate handleDelegate = eventAction.Method.CreateDelegate(eventInfo.EventHandlerType, null);
                    eventInfo.AddEventHandler(control, handleDelegate);
                    return true;

                }
            }
            return false;
        }

        #endregion
    }
}

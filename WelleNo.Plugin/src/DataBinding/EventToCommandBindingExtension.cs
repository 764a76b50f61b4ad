/*
 * Turns a XAML event, or an attached event's static Add method, into a delegate that finds an
 * ICommand by name on the sender's DataContext and runs it. Lookup falls back in order:
 * DataContext itself, then a grid cell's column DataContext, otherwise the DataContext's Row
 * property. ParseEventArgsToCommand and EventArgsSource choose the parameter. With
 * DataBindingOptions.Current.AutoSetControlStatus on, an IAsyncCommand disables the sender while
 * it is awaited.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;
using DevExpress.Mvvm;
using WelleNo.Plugin.Models;
using DevExpress.Xpf.Grid;

namespace WelleNo.Plugin.DataBinding
{
    public class EventToCommandBindingExtension : MarkupExtension
    {
        readonly string commandName;
        /// <summary>
        /// Each read builds a new lambda; ProvideValue uses only its Method, bound to this
        /// instance.
        /// </summary>
        Action<object, object> targetAction
        {
            get
            {
                return async (s, e) =>
                {

                    // If the sender has no DataContext property, or its DataContext is null, the
                    // event is ignored.
                    var host = s.GetType().GetProperty("DataContext")?.GetValue(s);
                 
                    if (host != null)
                    {
                        var command = host.GetType().GetProperty(commandName)?.GetValue(host) as ICommand;
                        // EditGridCellData is cast to GridColumnData to reach the column, whose
                        // DataContext is then searched.
                        if (command == null && host is EditGridCellData gridCellData)
                        {
                            host = ((GridColumnData)gridCellData).Column.DataContext;
                            command = host.GetType().GetProperty(commandName)?.GetValue(host) as ICommand;

                        }
                        else if (command == null)
                        {
                            // Other hosts are searched through a Row property, for example a row
                            // wrapper whose Row holds the view model.
                            host = host.GetType().GetProperty("Row")?.GetValue(host);
                            command = host.GetType().GetProperty(commandName)?.GetValue(host) as ICommand;
                        }
                        if (command != null)
                        {
                            // Only an IAsyncCommand gets the disable step; a synchronous command
                            // goes straight to Execute.
                            if (DataBindingOptions.Current.AutoSetControlStatus)
                            {
                                if (command is IAsyncCommand asyncCommand)
                                {
                                    UIElement ui = s as UIElement;
                                    ContentElement cui = s as ContentElement;
                                    if (ui != null)
                                    {
                                        ui.IsEnabled = false;
                                    }
                                    else if (cui != null)
                                    {
                                        cui.IsEnabled = false;
                                    }
                                    // With ParseEventArgsToCommand set, EventArgsSource.FromArgs
                                    // passes the event args and any other value passes the sender;
                                    // otherwise CommandParameter is passed.
                                    await asyncCommand.ExecuteAsync(this.ParseEventArgsToCommand ? (this.EventArgsSource == EventArgsSource.FromArgs ? e : s) : CommandParameter);
                                    if (ui != null)
                                    {
                                        ui.IsEnabled = true;
                                    }
                                    else if (cui != null)
                                    {
                                        cui.IsEnabled = true;
                                    }
                                    // Returning here keeps the command from also running through
                                    // Execute below.
                                    return;
                                }
                            }
                            command.Execute(this.ParseEventArgsToCommand ? (this.EventArgsSource == EventArgsSource.FromArgs ? e : s) : CommandParameter);
                        }
                        else
                            throw new InvalidOperationException(string.Format("不支持在{0}类型中使用EventToCommandBinding：{1}", s, commandName));
                    }
                };
            }
        }

        /// <summary>
        /// The name is only stored here; it is resolved on each firing, so the DataContext may
        /// change after load.
        /// </summary>
        public EventToCommandBindingExtension(string command)
        {

            commandName = command;
        }

        public bool ParseEventArgsToCommand { get; set; }
        public EventArgsSource EventArgsSource { get; set; }
        public object CommandParameter { get; set; }
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            IProvideValueTarget provideValueTarget = serviceProvider.GetService(typeof(IProvideValueTarget)) as IProvideValueTarget;
            var eventInfo = provideValueTarget.TargetProperty as EventInfo;
            // For an ordinary event, the handler delegate is built directly for that event's
            // handler type.
            if (eventInfo != null)
                return Delegate.CreateDelegate(eventInfo.EventHandlerType, this, targetAction.Method);
            // 处理附加属性的Command绑定
            var methodInfo = provideValueTarget.TargetProperty as MethodInfo;
            // Attached events appear as a static method taking a DependencyObject and a delegate,
            // and the delegate type is the second parameter.
            if (methodInfo != null && methodInfo.IsStatic)
            {
                var parameters = methodInfo.GetParameters();
                if (parameters.Length == 2 && typeof(DependencyObject).IsAssignableFrom(parameters[0].ParameterType) &&
                    typeof(MulticastDelegate).IsAssignableFrom(parameters[1].ParameterType))
                {
                    return Delegate.CreateDelegate(parameters[1].ParameterType, this, targetAction.Method);
                }
            }
            // Any other kind of target cannot take a handler, so it throws.
            throw new InvalidOperationException(string.Format("无法将{0}绑定到命令上", provideValueTarget.TargetProperty));
        }
    }
}

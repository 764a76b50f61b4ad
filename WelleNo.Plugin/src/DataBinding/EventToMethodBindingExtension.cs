/*
 * A markup extension that, placed on a WPF event or on an attached event's static add method,
 * supplies a handler that calls a named method on the sender's DataContext. The handler finds that
 * method by reflection. If the DataContext lacks it, the handler tries the column's DataContext
 * for a DevExpress grid cell, or else a Row property. It then fills the method's parameters from
 * the sender, the event args, MethodParameter or the plugin provider, depending on how many
 * parameters there are. If the DataContext is null, nothing happens; if no method or no parameter
 * list can be matched, an InvalidOperationException is thrown.
 */
using WelleNo.Plugin.DataBinding;
using WelleNo.Plugin.Models;
using DevExpress.Xpf.Grid;
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Markup;

namespace WelleNo.Plugin.DataBinding
{
    public class EventToMethodBindingExtension : MarkupExtension
    {
        /// <summary>
        /// Set once by the constructor and looked up with GetMethod(string), which sees public
        /// methods only and throws AmbiguousMatchException when the name is overloaded.
        /// </summary>
        private readonly string methodName;

        /// <summary>
        /// Each read builds a fresh async lambda; ProvideValue uses only its Method, bound to this
        /// instance, so methodName and MethodParameter are read from this extension when the event
        /// fires.
        /// </summary>
        private Action<object, object> targetAction
        {
            get
            {
                return async (s, e) =>
                {
                    // Read by reflection so any sender that has a DataContext property works; a
                    // sender without one yields null and the event is ignored.
                    var dataContext = s.GetType().GetProperty("DataContext")?.GetValue(s);
                    if (dataContext != null)
                    {
                        var executer = dataContext.GetType().GetMethod(methodName);
                        if (executer == null)
                        {
                            // For a grid cell the DataContext is the cell data, not the view
                            // model, so the method is looked up again on the column's DataContext.
                            if (dataContext is EditGridCellData editgriddata)
                            {
                                dataContext = editgriddata.Column.DataContext;
                                executer = dataContext.GetType().GetMethod(methodName);
                            }
                            else
                            {
                                // Other wrappers are tried through a Row property; if there is
                                // none, dataContext becomes null and the throw below is reached.
                                dataContext = dataContext.GetType().GetProperty("Row")?.GetValue(dataContext);
                                executer = dataContext?.GetType().GetMethod(methodName);
                            }
                        }
                        if (executer != null)
                        {
                            var exePars = executer.GetParameters();
                            object invokeResult = null;
                            // A parameterless method is invoked directly and ignores the sender
                            // and args.
                            if (exePars.Length == 0)
                            {
                                invokeResult = executer.Invoke(dataContext, Array.Empty<object>());
                            }
                            else if (exePars.Length == 1)
                            {
                                // A MethodParameter set in XAML takes priority whenever its
                                // runtime type fits the single parameter.
                                if (MethodParameter != null && exePars[0].ParameterType.IsAssignableFrom(MethodParameter.GetType()))
                                {
                                    invokeResult = executer.Invoke(dataContext, [MethodParameter]);
                                }
                                else if (exePars[0].ParameterType.IsAssignableFrom(s.GetType())
                                    && exePars[0].ParameterType.IsAssignableFrom(e.GetType()))
                                {
                                    // When both sender and args fit, for example a parameter typed
                                    // object, the parameter name decides: s, sender, c, control or
                                    // any name starting with win receives the sender, and every
                                    // other name receives the args. So Save(object sender) gets
                                    // the control, and Save(object args) gets the event args.
                                    if (exePars[0].Name.Equals("s", StringComparison.OrdinalIgnoreCase)
                                        || exePars[0].Name.Equals("sender", StringComparison.OrdinalIgnoreCase)
                                        || exePars[0].Name.Equals("c", StringComparison.OrdinalIgnoreCase)
                                        || exePars[0].Name.Equals("control", StringComparison.OrdinalIgnoreCase)
                                        || exePars[0].Name.StartsWith("win", StringComparison.OrdinalIgnoreCase))
                                    {
                                        invokeResult = executer.Invoke(dataContext, [s]);
                                    }
                                    else
                                    {
                                        invokeResult = executer.Invoke(dataContext, [e]);
                                    }
                                }
                                else if (exePars[0].ParameterType.IsAssignableFrom(s.GetType()))
                                {
                                    invokeResult = executer.Invoke(dataContext, [s]);
                                }
                                else if (exePars[0].ParameterType.IsAssignableFrom(e.GetType()))
                                {
                                    invokeResult = executer.Invoke(dataContext, [e]);
                                }
                                else
                                {
                                    // Reached when neither MethodParameter, the sender nor the
                                    // args can be assigned to the single parameter.
                                    throw new InvalidOperationException($"不支持在{s}类型中使用EventToMethodBinding：{executer.Name}方法参数无法解析");
                                }
                            }
                            else if (exePars.Length == 2)
                            {
                                // The classic (sender, args) signature, matched by position and
                                // type.
                                if (exePars[0].ParameterType.IsAssignableFrom(s.GetType())
                                    && exePars[1].ParameterType.IsAssignableFrom(e.GetType()))
                                {
                                    invokeResult = executer.Invoke(dataContext, new object[] { s, e });
                                }
                                else
                                {
                                    // Otherwise both parameters are resolved by type from the
                                    // plugin provider. Unresolved ones are dropped as null, so a
                                    // count of 2 means both were found.
                                    var ioc = AppHost.Current.PluginProvider;
                                    object[] pars = exePars.Select(p =>
                                    {
                                        return ioc.Get(p.ParameterType);
                                    }).Where(p => p != null).ToArray();
                                    if (pars.Length == 2)
                                    {
                                        invokeResult = executer.Invoke(dataContext, pars);
                                    }
                                    else
                                    {
                                        throw new InvalidOperationException($"不支持在{s}类型中使用EventToMethodBinding：{executer.Name}方法参数无法解析");
                                    }
                                }
                            }
                            else if (exePars.Length > 2)
                            {
                                // For three or more parameters, if the first two fit sender and
                                // args they fill slots 0 and 1, and resolution starts at index 2.
                                // For example, Handle(object s, RoutedEventArgs e, IService svc)
                                // is called with [s, e, svc].
                                object[] pars = new object[exePars.Length];
                                var startIndex = 0;
                                if (exePars[0].ParameterType.IsAssignableFrom(s.GetType())
                                    && exePars[1].ParameterType.IsAssignableFrom(e.GetType()))
                                {
                                    pars[0] = s;
                                    pars[1] = e;
                                    startIndex = 2;
                                }
                                var ioc = AppHost.Current.PluginProvider;
                                object[] ps = exePars.Skip(startIndex)
                                    .Select(p =>
                                    {
                                        return ioc.Get(p.ParameterType);
                                    })
                                    .Where(p => p != null)
                                    .ToArray();

                                // Resolved services are copied in order from startIndex. If one is
                                // unresolved, later values move left and the trailing slots stay
                                // null.
                                for (int i = 0; i < ps.Length; i++)
                                {
                                    pars[i + startIndex] = ps[i];
                                }

                                // Dropping nulls and then comparing lengths means the call is made
                                // only when every parameter slot received a value; any unresolved
                                // parameter ends in the throw below.
                                pars = pars.Where(p => p != null).ToArray();
                                if (pars.Length == exePars.Length)
                                {
                                    invokeResult = executer.Invoke(dataContext, pars);
                                }
                                else
                                {
                                    throw new InvalidOperationException($"不支持在{s}类型中使用EventToMethodBinding：{executer.Name}方法参数无法解析");
                                }
                            }

                            // For a returned Task the sender is disabled until the task completes,
                            // blocking repeated triggering; the control is re-enabled however the
                            // task ends.
                            if (invokeResult != null && DataBindingOptions.Current.AutoSetControlStatus)
                            {
                                if (invokeResult is Task task)
                                {
                                    // UIElement and ContentElement each declare IsEnabled
                                    // separately with no shared base, so both casts are tried.
                                    var ui = s as UIElement;
                                    var cui = s as ContentElement;
                                    if (ui != null)
                                    {
                                        ui.IsEnabled = false;
                                    }
                                    else if (cui != null)
                                    {
                                        cui.IsEnabled = false;
                                    }
                                    try
                                    {
                                        // Exceptions from the task surface here, after the finally
                                        // block has re-enabled the control.
                                        await task;
                                    }
                                    finally
                                    {
                                        if (ui != null)
                                        {
                                            ui.IsEnabled = true;
                                        }
                                        else if (cui != null)
                                        {
                                            cui.IsEnabled = true;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Raised when neither the DataContext nor either fallback exposes a
                            // public method with this name.
                            throw new InvalidOperationException($"不支持在{s}类型中使用EventToMethodBinding：{methodName}");
                        }
                    }

                };
            }
        }

        /// <summary>
        /// The positional XAML argument, e.g. {EventToMethodBinding Save}, is the method name.
        /// </summary>
        public EventToMethodBindingExtension(string method)
        {
            methodName = method;
        }

        /// <summary>
        /// Optional value passed to a one-parameter method when its type fits, in place of the
        /// sender or args.
        /// </summary>
        public object MethodParameter { get; set; }

        //返回表示作为此标记扩展结果返回的对象的值。
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            IProvideValueTarget target = serviceProvider.GetService(typeof(IProvideValueTarget)) as IProvideValueTarget;
            // 支持用在事件
            if (target.TargetProperty is EventInfo eventInfo)
            {
                // For a CLR event, the delegate is created as the event's exact handler type so
                // XAML can attach it.
                return Delegate.CreateDelegate(eventInfo.EventHandlerType, this, targetAction.Method);
            }
            else if (target.TargetProperty is MethodInfo methodInfo)
            {
                //支持附加事件，方法必须是静态的，必须有2个参数，第一个参数是DependencyObject类型，第2个参数是MulticastDelegate类型，即事件处理程序
                if (methodInfo.IsStatic)
                {
                    // An attached event resolves to a static Add…Handler(DependencyObject,
                    // handler) method, and the second parameter's type is the delegate type to
                    // create.
                    var targetParams = methodInfo.GetParameters();
                    if (targetParams.Length == 2)
                    {
                        if (typeof(DependencyObject).IsAssignableFrom(targetParams[0].ParameterType)
                            && typeof(MulticastDelegate).IsAssignableFrom(targetParams[1].ParameterType))
                        {
                            return Delegate.CreateDelegate(targetParams[1].ParameterType, this, targetAction.Method);
                        }
                    }
                }
            }
            // Any other target, or a static method whose shape does not match, cannot take this
            // extension.
            throw new InvalidOperationException($"无法将{target.TargetProperty}绑定到命令上");
        }
    }
}

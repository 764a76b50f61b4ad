/*
 * Supplies the current time, formatted with Format, as a XAML markup value for a dependency
 * property, and can refresh it every second. ProvideValue stores the target object and property in
 * fields that the tick handler and the unload action read later. When IsAutoUpdate is set and the
 * target has an Unloaded event, a one-second DispatcherTimer rewrites the value on each Tick.
 * Unloaded stops the timer and unhooks Tick.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Threading;

namespace WelleNo.Plugin.DataBinding
{
    public class DateTimeNowBindingExtension : MarkupExtension
    {
        DispatcherTimer dispatcherTimer = null;
        object targetControl = null;
        DependencyProperty dp = null;
        public DateTimeNowBindingExtension() : this(null)
        { }
        public DateTimeNowBindingExtension(string format)
        {
            // A null format selects the default year/month/day hour:minute:second pattern.
            Format = format ?? "yyyy/MM/dd HH:mm:ss";

        }
        Action<object, object> unloadAction = null;
        public string Format { get; set; }

        private void DispatcherTimer_Tick(object sender, EventArgs e)
        {
            var str = DateTime.Now.ToString(Format);
            var propName = dp.Name;
            // The new text is set through a public CLR property named after the dependency
            // property, so the target must have such a property that accepts a string.
            targetControl.GetType().GetProperty(propName).SetValue(targetControl, str);
        }

        public bool IsAutoUpdate { get; set; }
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            IProvideValueTarget provideValueTarget = serviceProvider.GetService(typeof(IProvideValueTarget)) as IProvideValueTarget;
            targetControl = provideValueTarget.TargetObject;
            // Any target that is not a dependency property throws ArgumentException.
            dp = provideValueTarget.TargetProperty as DependencyProperty ?? throw new ArgumentException("只能在依赖属性上设置Binding");
            if (IsAutoUpdate)
            {
                // If the target has no Unloaded event, no timer is created, and the value stays
                // fixed even when IsAutoUpdate is set.
                var eventInfo = targetControl.GetType().GetEvent("Unloaded");
                if (eventInfo != null)
                {
                    unloadAction = (s, e) =>
                    {
                        dispatcherTimer.Stop();
                        dispatcherTimer.Tick -= DispatcherTimer_Tick;
                    };
                    Delegate handleDelegate = unloadAction.Method.CreateDelegate(eventInfo.EventHandlerType, this);
                    eventInfo.AddEventHandler(targetControl, handleDelegate);
                    dispatcherTimer = new DispatcherTimer
                    {
                        Interval = TimeSpan.FromSeconds(1)
                    };
                    dispatcherTimer.Tick += DispatcherTimer_Tick;
                    dispatcherTimer.Start();
                }
            }

            // The first value is returned at once, in the same format that the timer later writes.
            return DateTime.Now.ToString(Format);
        }
    }
}

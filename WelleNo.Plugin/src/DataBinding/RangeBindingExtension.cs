/*
 * A markup extension that produces an int array of the inclusive range From to To. It works only
 * when the target accepts an IEnumerable or object. The target's value type comes from the
 * dependency property, from a CLR property, or from the second parameter of an attached property's
 * static setter. Any other target throws InvalidOperationException.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Markup;

namespace WelleNo.Plugin.DataBinding
{
    public class RangeBindingExtension : MarkupExtension
    {
        public int From { get; set; }

        public int To { get; set; }

        /// <summary>
        /// A single argument means a range from 0 to the given value.
        /// </summary>
        public RangeBindingExtension(int to)
            : this(0, to) { }

        public RangeBindingExtension(int from, int to)
        {
            From = from;
            To = to;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            bool canSet = false;
            IProvideValueTarget target = serviceProvider.GetService(typeof(IProvideValueTarget)) as IProvideValueTarget;

            if (target.TargetProperty is DependencyProperty p)
            {
                // 属性
                if (typeof(IEnumerable).IsAssignableFrom(p.PropertyType) || p.PropertyType == typeof(object))
                {
                    canSet = true;
                }
            }
            else
            {
                // 附加属性
                Type valueType = target.TargetProperty is PropertyInfo pi ? pi.PropertyType
                    : target.TargetProperty is MethodInfo mi && mi.GetParameters().Length == 2 ? mi.GetParameters()[1].ParameterType
                    : target.TargetProperty?.GetType();
                // Outside dependency properties, the value type is taken from the PropertyInfo or
                // from the setter's value parameter; otherwise the type of the target object
                // itself is checked.
                if (typeof(IEnumerable).IsAssignableFrom(valueType) || valueType == typeof(object))
                {
                    canSet = true;
                }
            }
            if (canSet)
            {
                if (From != To)
                {
                    // The count To - From + 1 is clamped at 0, so From=2, To=5 gives [2, 3, 4, 5]
                    // and From=5, To=2 gives an empty array.
                    return Enumerable.Range(From, Math.Max(To - From + 1, 0)).ToArray();
                }
                return new int[0];
            }

            throw new InvalidOperationException($"无法在属性{target.TargetProperty}上设置范围绑定");
        }
    }
}

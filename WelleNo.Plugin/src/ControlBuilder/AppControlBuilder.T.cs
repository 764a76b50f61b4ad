/*
 * Generic IControlBuilder whose behaviour comes from up to three optional delegates, with
 * fallbacks based on T when one is missing. The type name falls back to T's full name, creation
 * walks a chain of instance sources, and property setting succeeds only through the delegate.
 * Every constructor overload funnels into the three-argument one.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace WelleNo.Plugin.ControlBuilder
{
    public class AppControlBuilder<T> : IControlBuilder where T : class
    {
        /// <summary>
        /// Static fields exist per closed type, so each T checks for a public parameterless
        /// constructor once. Initializers run in textual order, so this is set before the compiled
        /// factory below reads it.
        /// </summary>
        private static bool CanUseExpression = typeof(T).GetConstructor(Type.EmptyTypes) != null;
        private static Func<T> CreateInstanceExp = CanUseExpression ? Expression.Lambda<Func<T>>(Expression.New(typeof(T))).Compile() : null;

        private readonly RequestControlDelegate<T> requestControl;
        private readonly RequestControlTypeDelegate requestControlType;
        private readonly SetControlPropertyDelegate<T> setControlProperty;


        /// <summary>
        /// All delegates stay null, so CreateControl relies entirely on the fallback chain and
        /// SetProperty always returns false.
        /// </summary>
        public AppControlBuilder()
        {
        }

        public AppControlBuilder(RequestControlTypeDelegate requestControlType)
          : this(requestControlType, (RequestControlDelegate<T>)null, (SetControlPropertyDelegate<T>)null)
        {
        }

        public AppControlBuilder(RequestControlDelegate<T> requestControly)
          : this((RequestControlTypeDelegate)null, requestControly)
        {
        }

        public AppControlBuilder(SetControlPropertyDelegate<T> setControlProperty)
          : this((RequestControlTypeDelegate)null, (RequestControlDelegate<T>)null, setControlProperty)
        {
        }

        public AppControlBuilder(RequestControlTypeDelegate requestControlType, RequestControlDelegate<T> requestControly)
          : this(requestControlType, requestControly, (SetControlPropertyDelegate<T>)null)
        {
        }

        public AppControlBuilder(RequestControlTypeDelegate requestControlType, SetControlPropertyDelegate<T> setControlProperty)
          : this(requestControlType, (RequestControlDelegate<T>)null, setControlProperty)
        {
        }

        public AppControlBuilder(RequestControlTypeDelegate requestControlType, RequestControlDelegate<T> requestControl, SetControlPropertyDelegate<T> setControlProperty)
        {
            this.requestControlType = requestControlType;
            this.requestControl = requestControl;
            this.setControlProperty = setControlProperty;
        }

        public virtual string CanCreateControlType
        {
            get
            {
                // A null or empty name from the delegate falls back to T's full name.
                var type = this.requestControlType?.Invoke();
                if (string.IsNullOrEmpty(type))
                    return typeof(T).FullName;
                return type;
            }
        }

        public virtual object CreateControl()
        {
            // A null from any source moves on to the next: the delegate, the compiled new T(), the
            // plugin provider of AppHost.Current, then Activator.
            return (this.requestControl?.Invoke() ?? (CreateInstanceExp?.Invoke() ?? AppHost.Current?.PluginProvider.Get<T>() ?? Activator.CreateInstance<T>()));
        }

        public virtual bool SetProperty(object control, string propertyName, string propertyValue)
        {
            // A control that is not a T reaches the delegate as null.
            return this.setControlProperty != null && this.setControlProperty(control as T, propertyName, propertyValue);
        }
    }
}

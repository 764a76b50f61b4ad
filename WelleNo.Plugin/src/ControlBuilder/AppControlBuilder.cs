/*
 * Non-generic IControlBuilder that only forwards to caller-supplied delegates and has no
 * fallbacks. A missing delegate yields an empty type name, a null control, or false from
 * SetProperty.
 */
namespace WelleNo.Plugin.ControlBuilder
{
    public class AppControlBuilder : IControlBuilder
    {
        private readonly RequestControlDelegate requestControl;
        private readonly RequestControlTypeDelegate requestControlType;
        private readonly SetControlPropertyDelegate setControlProperty;

        public AppControlBuilder(RequestControlTypeDelegate requestControlType, RequestControlDelegate requestControly)
          : this(requestControlType, requestControly, (SetControlPropertyDelegate)null)
        {
        }

        /// <summary>
        /// Any of the three delegates may be null. The two-argument overload passes null for the
        /// property setter, so such a builder handles no properties.
        /// </summary>
        public AppControlBuilder(RequestControlTypeDelegate requestControlType, RequestControlDelegate requestControl, SetControlPropertyDelegate setControlProperty)
        {
            this.requestControlType = requestControlType;
            this.requestControl = requestControl;
            this.setControlProperty = setControlProperty;
        }

        public string CanCreateControlType
        {
            get
            {
                RequestControlTypeDelegate requestControlType = this.requestControlType;
                return requestControlType != null ? requestControlType() : string.Empty;
            }
        }

        public object CreateControl()
        {
            RequestControlDelegate requestControl = this.requestControl;
            return requestControl != null ? requestControl() : null;
        }

        public bool SetProperty(object control, string propertyName, string propertyValue)
        {
            SetControlPropertyDelegate setControlProperty = this.setControlProperty;
            return setControlProperty != null && setControlProperty(control, propertyName, propertyValue);
        }
    }
}

/*
 * Pairs a property name with a value for binding, such as in a property grid. Setting Value
 * reports the change through a static event and then stores the value.
 */
using DevExpress.Mvvm;
using WelleNo.Plugin;

namespace WelleNo.GaltaTec.Lib.Models
{
    public class KeyValueModel : BindableBase
    {
        public string Property
        {
            get => property;
            set => SetProperty(ref property, value, () => RaisePropertyChanged(nameof(Property)));
        }
        private string property;

        public delegate void ValueChangeDelegate(bool ifChange, string field, object value);

        /// <summary>
        /// The event is static, so one handler hears every instance. Handlers tell the instances
        /// apart by the field name they receive.
        /// </summary>
        public static event ValueChangeDelegate OnValueChangeEvent;


        public object Value {
            get => value;
            set
            {
                // Compares by value, as SetProperty does: two equal boxed numbers count as
                // unchanged.
                if (!Equals(this.value, value))
                {
                    // The event fires before the value is stored, so a handler that reads this
                    // instance's Value still sees the old one.
                    OnValueChangeEvent?.Invoke(true, Property, value);
                }
                else
                {
                    // Unchanged assignments are reported too, with ifChange false. Setting null
                    // over null counts as unchanged.
                    OnValueChangeEvent?.Invoke(false, Property, value);
                }
                SetProperty(ref this.value, value, () => RaisePropertyChanged(nameof(Value)));
            }
        }
        private object value;

    }
}

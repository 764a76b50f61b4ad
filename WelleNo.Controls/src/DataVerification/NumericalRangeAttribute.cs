/*
 * Property-only attribute that stores a maximum and a minimum as doubles, both fixed when it is
 * built.
 */
using System;

namespace WelleNo.Controls.DataVerification
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class NumericalRangeAttribute : Attribute
    {
        public double MaxValue { get; }

        public double MinValue { get; }

        /// <summary>
        /// Arguments are stored as given, with the maximum first: (100, 0) gives MaxValue 100 and
        /// MinValue 0.
        /// </summary>
        public NumericalRangeAttribute(double maxValue, double minValue)
        {
            MaxValue = maxValue;
            MinValue = minValue;
        }
    }
}

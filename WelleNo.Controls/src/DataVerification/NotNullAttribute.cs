/*
 * Property-only marker attribute, allowed once per property and inherited, that holds no values.
 */
using System;

namespace WelleNo.Controls.DataVerification
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class NotNullAttribute : Attribute
    {
        public NotNullAttribute()
        {
           
        }
    }
}

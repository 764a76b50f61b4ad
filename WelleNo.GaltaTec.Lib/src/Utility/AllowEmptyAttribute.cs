/*
 * Marks a string property that Validate may leave null or empty.
 */
using System;

namespace WelleNo.GaltaTec.Lib.Utility
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    class AllowEmptyAttribute : Attribute
    {
    }
}

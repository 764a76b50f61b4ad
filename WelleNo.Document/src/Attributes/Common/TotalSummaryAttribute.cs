/*
 * Class-level attribute holding a summary title. The parameterless form chains to the string
 * constructor with a fixed default title.
 */
using System;

namespace WelleNo.Document.Attributes.Common
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class TotalSummaryAttribute : Attribute
    {
        public string TotalSummaryTitle { get; }

        public TotalSummaryAttribute() : this("汇总")
        {
        }

        public TotalSummaryAttribute(string title)
        {
            TotalSummaryTitle = title;
        }
    }
}

/*
 * Class-level attribute carrying one title string, stored as given, one per class.
 */
using System;

namespace WelleNo.Document.Attributes.Excel
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class ExcelTitleAttribute : Attribute
    {
        public string Title { get; }

        public ExcelTitleAttribute(string title)
        {
            Title = title;
        }
    }
}

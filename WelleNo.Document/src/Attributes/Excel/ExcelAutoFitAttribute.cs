/*
 * Class-level marker with no data, one per class, inherited by subclasses.
 */
using System;

namespace WelleNo.Document.Attributes.Excel
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class ExcelAutoFitAttribute : Attribute
    {
        public ExcelAutoFitAttribute()
        { }
    }
}

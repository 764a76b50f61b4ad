/*
 * Class-level marker carrying no data, one per class, inherited by subclasses.
 */
using System;

namespace WelleNo.Document.Attributes.Word
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class WordFieldsUpdateAttribute : Attribute
    {
        public WordFieldsUpdateAttribute()
        { }
    }
}

/*
 * Holds header text. Without AttributeUsage it can target any element, once each.
 */
using System;

namespace WelleNo.Document.Attributes.Word
{
    public class WordHeaderAttribute : Attribute
    {
        public string Header { get; }

        public WordHeaderAttribute(string header)
        {
            Header = header;
        }
    }
}

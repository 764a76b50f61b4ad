/*
 * Holds footer text. Without AttributeUsage it can target any element, once each.
 */
using System;

namespace WelleNo.Document.Attributes.Word
{
    public class WordFooterAttribute : Attribute
    {
        public string Footer { get; }

        public WordFooterAttribute(string footer)
        {
            Footer = footer;
        }
    }
}

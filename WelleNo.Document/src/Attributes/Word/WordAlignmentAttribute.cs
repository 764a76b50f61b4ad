/*
 * Paragraph alignment choices, plus an attribute that stores one of them and can be placed only on
 * properties.
 */
using System;

namespace WelleNo.Document.Attributes.Word
{
    public enum WordParagraphAlignment
    {
        /// <summary>
        /// Left comes first, so it is the enum's value 0 and its default.
        /// </summary>
        Left,
        Right,
        Center,
        Justify,
        JustifyMedium,
        JustifyHigh,
        JustifyLow,
        Distribute,
        ThaiDistribute
    }

    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class WordAlignmentAttribute : Attribute
    {
        public WordParagraphAlignment Alignment { get; }

        public WordAlignmentAttribute(WordParagraphAlignment alignment)
        {
            Alignment = alignment;
        }
    }
}

/*
 * Attribute holding one read-only text value, set once by its constructor.
 */
using System;

namespace FennoLin.VMux.Core.Attributes
{
    public class EnumTextAttribute : Attribute
    {
        public string Name { get; }

        public EnumTextAttribute(string enumText)
        {
            // Stored unchecked, so null or empty text is kept as given.
            Name = enumText;
        }
    }
}

/*
 * Holds a description with its new-line string; Clone returns a separate item with both values
 * copied.
 */
using System;

namespace FennoLin.VMux.Infrastructure.Models
{
    public class NewLineItem : ICloneable
    {
        public string Description { get; set; }
        public string NewLineString { get; set; }

        public object Clone()
        {
            return new NewLineItem { Description = Description, NewLineString = NewLineString };
        }
    }
}

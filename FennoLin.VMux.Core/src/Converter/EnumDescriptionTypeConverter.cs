using System;
using System.ComponentModel;
using System.Globalization;

namespace FennoLin.VMux.Core.Converter
{
    /// <summary>
    /// Shows an enum value by its Description attribute, else by its name.
    /// </summary>
    public class EnumDescriptionTypeConverter : EnumConverter
    {
        public EnumDescriptionTypeConverter(Type type) : base(type)
        {
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value != null)
            {
                var field = value.GetType().GetField(value.ToString());
                if (field != null && Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute)) is DescriptionAttribute attribute)
                    return attribute.Description;
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}

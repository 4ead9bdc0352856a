/*
 * Markup extension that supplies every value of an enum type, for example as an items source; the
 * constructor rejects null or non-enum types with a NullReferenceException.
 */
using System;
using System.Windows.Markup;

namespace FennoLin.VMux.Infrastructure.Extensions
{
	public class EnumBindingExtension : MarkupExtension
	{
		public Type EnumType { get; private set; }

		public EnumBindingExtension(Type enumType)
		{
			if (enumType == null || !enumType.IsEnum)
			{
				throw new NullReferenceException($@"enumType {Properties.Resources.EnumNullReferenceException}");
			}

			EnumType = enumType;
		}
		public override object ProvideValue(IServiceProvider serviceProvider)
		{
			return Enum.GetValues(EnumType);
		}
	}
}

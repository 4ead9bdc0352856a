/*
 * Returns an enum value's EnumTextAttribute name. It falls back to the Unknown resource when the
 * attribute is missing or no member matches, as for an undefined value such as 99, whose ToString
 * is "99".
 */
using System;
using System.Linq;
using System.Reflection;
using FennoLin.VMux.Core.Attributes;
using FennoLin.VMux.Infrastructure.Properties;

namespace FennoLin.VMux.Infrastructure.Extensions
{
	public static class EnumExtension
	{
		public static string GetEnumNameDescription(this Enum enumValue)
		{
			return enumValue.GetType().GetMember(enumValue.ToString()).FirstOrDefault()
				?.GetCustomAttribute<EnumTextAttribute>()?.Name ?? Resources.Unknown;
		}
	}
}

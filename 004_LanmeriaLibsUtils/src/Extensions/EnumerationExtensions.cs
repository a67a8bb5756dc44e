using System;
using System.ComponentModel;
using System.Reflection;

namespace Lanmeria.Libs.Utils.Extensions
{
	/// <summary>
	/// Enumeration extensions
	/// </summary>
	public static class EnumerationExtensions
	{
		/// <summary>
		/// Gets a description for a value in a given enumeration
		/// </summary>
		public static string GetDescription(this Enum value)
		{
			// Combined flag values or undefined values give no field, so null is returned.
			var fi = value.GetType().GetField(value.ToString());
			if (fi == null)
				return null;
			var attributes = (DescriptionAttribute[])
				fi.GetCustomAttributes(typeof(DescriptionAttribute), false);
			return attributes.Length > 0 ? attributes[0].Description : null;
		}
	}
}

using System;
using System.Globalization;
using System.Text;

namespace Lanmeria.Libs.Utils.Extensions
{
	/// <summary>
	/// extensions for string
	/// </summary>
	public static class StringExtensions
	{
		/// <summary>
		/// substring from start of at most max characters; shorter strings give what is there
		/// </summary>
		public static string SubStringMax(this string value, int start, int max)
		{
			if (value == null || start >= value.Length)
				return "";
			return value.Substring(start, Math.Min(max, value.Length - start));
		}

		/// <summary>
		/// date as the card data writes it: yyyyMMdd, yyyyMMddHHmm or yyyyMMddHHmmss
		/// </summary>
		public static DateTime ParseReverseDateTimeString(this string value)
		{
			return DateTime.ParseExact(value, new[] { "yyyyMMdd", "yyyyMMddHHmm", "yyyyMMddHHmmss" }, CultureInfo.InvariantCulture, DateTimeStyles.None);
		}

		/// <summary>
		/// SHA1 of the UTF-8 bytes as uppercase hex
		/// </summary>
		public static string CreateSHA1(this string value)
		{
			return HashTools.CreateSHA1String(Encoding.UTF8.GetBytes(value));
		}
	}
}

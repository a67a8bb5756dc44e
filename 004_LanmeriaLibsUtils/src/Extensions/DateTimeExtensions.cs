using System;

namespace Lanmeria.Libs.Utils.Extensions
{
	/// <summary>
	/// extensions for DateTime
	/// </summary>
	public static class DateTimeExtensions
	{
		/// <summary>
		/// calculation of UnixTimestamp as int
		/// </summary>
		/// <param name="value">current datetime</param>
		public static long AsUnixTimestamp(this DateTime value)
		{
			// The epoch is built with unspecified kind, so the value is counted in its own clock
			// and not turned into UTC.
			DateTime dateTime = new DateTime(1970, 1, 1);
			TimeSpan timeSpan = new TimeSpan(value.Ticks - dateTime.Ticks);
			// Convert.ToInt64 rounds to whole seconds.
			return Convert.ToInt64(timeSpan.TotalSeconds);
		}

	}
}

using System;

namespace Lanmeria.Libs.Utils.Extensions
{
	/// <summary>
	/// extensions for DateTime
	/// </summary>
	public static class DateTimeExtensions
	{
		/// <summary>
		/// calculation of UnixTimestamp as long
		/// </summary>
		/// <param name="value">current datetime</param>
		public static long AsUnixTimestamp(this DateTime value)
		{
			// The epoch is built with unspecified kind, so the value is counted in its own clock
			// and not turned into UTC.
			DateTime dateTime = new DateTime(1970, 1, 1);
			TimeSpan timeSpan = new TimeSpan(value.Ticks - dateTime.Ticks);
			// Whole seconds; a fraction of a second is cut off, not rounded.
			return timeSpan.Ticks / TimeSpan.TicksPerSecond;
		}

	}
}

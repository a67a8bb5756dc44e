/*
 * Date helpers: QuartalFromDate maps a date to its calendar quarter by testing the month against
 * four ranges, and ConvertIso8601ToDateTime adds an XML-schema duration to the current local time.
 */
using System;
using System.Xml;

namespace TI.StaticClasses
{
    public static class DateTools
    {
        /// <summary>
        /// Returns (quarter 1 to 4, first day, last day at 00:00, quarter key yyq). For example, 14
        /// May 2024 gives quarter 2, 01.04 to 30.06, key 242. Null is unreachable because the month
        /// is always 1 to 12.
        /// </summary>
        public static Tuple<int, DateTime, DateTime, int> QuartalFromDate(DateTime dateTime)
        {
            if (dateTime.Month >= 1 && dateTime.Month <= 3) {
                // The bounds are built as dotted day.month.year strings and read by DateTime.Parse
                // under the current culture, so they parse as intended only where that culture
                // reads the day first.
                return new Tuple<int, DateTime, DateTime, int>(1, DateTime.Parse(string.Format("01.01.{0} 00:00", dateTime.Year)), DateTime.Parse(string.Format("31.03.{0} 00:00", dateTime.Year)), ((dateTime.Year) - 2000) * 10 + 1);
            }
            if (dateTime.Month > 3 && dateTime.Month <= 6) {
                return new Tuple<int, DateTime, DateTime, int>(2, DateTime.Parse(string.Format("01.04.{0} 00:00", dateTime.Year)), DateTime.Parse(string.Format("30.06.{0} 00:00", dateTime.Year)), ((dateTime.Year) - 2000) * 10 + 2);
            }
            if (dateTime.Month > 6 && dateTime.Month <= 9) {
                return new Tuple<int, DateTime, DateTime, int>(3, DateTime.Parse(string.Format("01.07.{0} 00:00", dateTime.Year)), DateTime.Parse(string.Format("30.09.{0} 00:00", dateTime.Year)), ((dateTime.Year) - 2000) * 10 + 3);
            }
            if (dateTime.Month > 9 && dateTime.Month <= 12) {
                return new Tuple<int, DateTime, DateTime, int>(4, DateTime.Parse(string.Format("01.10.{0} 00:00", dateTime.Year)), DateTime.Parse(string.Format("31.12.{0} 00:00", dateTime.Year)), ((dateTime.Year) - 2000) * 10 + 4);
            }
            return null;
        }

        public static DateTime ConvertIso8601ToDateTime(string iso8601String)
        {
            // XmlConvert.ToTimeSpan takes an xs:duration such as PT1H30M, which yields now plus 90
            // minutes. A leading minus gives a time in the past, and malformed text throws
            // FormatException.
            TimeSpan duration = XmlConvert.ToTimeSpan(iso8601String);
            return DateTime.Now.Add(duration);
        }
    }
}

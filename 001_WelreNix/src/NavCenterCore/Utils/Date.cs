/*
 * Formats dates with the invariant culture, so month and day names stay English on any device. It
 * also computes inclusive ranges as the first and last second of a day or month.
 */
using System;
using System.Globalization;

namespace NavCenterCore.Utils
{
    public static class Date
    {
        public static string GetShortDateTimeWithoutYear(DateTime date)
        {
            return date.ToString("MMM dd HH:mm", CultureInfo.InvariantCulture);
        }

        public static string GetShortDateWithDayString(DateTime date)
        {
            return date.ToString("yyyy-MM-dd ddd", CultureInfo.InvariantCulture);
        }

        public static string GetLongDateWithDayString(DateTime date)
        {
            return date.ToString("dddd, MMMM dd, yyyy", CultureInfo.InvariantCulture);
        }

        public static string GetLongDateTimeWithDayString(DateTime date)
        {
            return date.ToString("dddd, MMMM dd, yyyy HH:mm:ss", CultureInfo.InvariantCulture);
        }

        public static string GetAsHHMMSS(DateTime date)
        {
            return date.ToString("HH:mm:ss", CultureInfo.InvariantCulture);
        }

        public static Tuple<DateTime, DateTime> GetBoundaries(DateTime date)
        {
            // The end is one second before the next midnight; for example, any time on the 5th
            // gives 00:00:00 to 23:59:59 that day.
            return new Tuple<DateTime, DateTime>(date.Date, date.Date.AddDays(1).AddSeconds(-1));
        }

        public static Tuple<DateTime, DateTime> GetMonthBoundaries(DateTime date)
        {
            var first = new DateTime(date.Year, date.Month, 1);
            return new Tuple<DateTime, DateTime>(first, first.AddMonths(1).AddSeconds(-1));
        }

        public static Tuple<DateTime, DateTime> GetPreviousMonthBoundaries(DateTime date)
        {
            // Steps back from the 1st of the month, so a January date yields December of the year
            // before.
            return GetMonthBoundaries(new DateTime(date.Year, date.Month, 1).AddMonths(-1));
        }

        public static string GetInHUISOFormat(this DateTime date)
        {
            // ISO 8601 layout without fractional seconds or a time zone offset.
            return date.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
        }
    }
}

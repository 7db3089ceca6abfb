/*
 * Converts between .NET time values and SMPP time strings. There are two forms: an absolute one of
 * thirteen date-time digits followed by a two-digit count of quarter hours and a sign, and a
 * relative one ending in R. The Format overloads build these strings, and TryParse reads them
 * back; TryParse also accepts 12- and 13-digit strings with no zone part. A relative string splits
 * a span's whole days into calendar years, months and days against an anchor date through
 * CalculateDifference. Parsing a relative string adds those fields in turn to the current UTC
 * time.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Solsanex.SMPP.Common
{
    public abstract class SmppTime
    {
        public static string Format(DateTime dateTime)
        {
            int quarters;

            // A Utc value yields a zero offset. Local and Unspecified values are both treated as
            // local, so this gives the machine's local offset at that moment.
            var offset = dateTime - dateTime.ToUniversalTime();

            quarters = Convert.ToInt16(offset.TotalMinutes / 15);

            var sign = "+";

            if (quarters < 0)
            {
                sign = "-";
                quarters = -quarters;
            }

            // The f specifier adds one digit of tenths of a second. At +03:00 the result ends in
            // "12+", which makes 16 characters in all.
            return $"{dateTime:yyMMddHHmmssf}{quarters:D2}{sign}";
        }

        public static string Format(DateTimeOffset dateTime)
        {
            int quarters;

            var offset = dateTime.Offset;

            // Unlike the DateTime overload, the offset here is the one stored in the value, not
            // the machine's zone.
            quarters = Convert.ToInt16(offset.TotalMinutes / 15);

            var sign = "+";

            if (quarters < 0)
            {
                sign = "-";
                quarters = -quarters;
            }

            return $"{dateTime:yyMMddHHmmssf}{quarters:D2}{sign}";
        }

        public static string Format(TimeSpan timeSpan, DateTime localTime)
        {
            // Spans longer than 10000 days are rejected before any calendar arithmetic is done.
            if (timeSpan.Days > 10000)
                throw new ArgumentNullException(nameof(timeSpan), "Invalid time span");

            // Only whole days go through the calendar; hours, minutes and seconds are written
            // straight from the span. For example, 40 days from Jan 1 reach Feb 10, which gives
            // "000109" followed by hh, mm, ss and "000R".
            var dtLocal = localTime.Date.AddDays(timeSpan.Days);

            CalculateDifference(dtLocal, localTime.Date, out var years, out var months, out var days);

            return $"{years:D2}{months:D2}{days:D2}{timeSpan.Hours:D2}{timeSpan.Minutes:D2}{timeSpan.Seconds:D2}000R";
        }

        public static string Format(TimeSpan timeSpan)
        {
            // The relative form is anchored on today's UTC date.
            return Format(timeSpan, DateTime.UtcNow);
        }

        /// <summary>
        /// Разбор формата даты SMPP
        /// </summary>
        /// <param name="dateValue">строковое представление даты</param>
        /// <param name="data">время в формате DateTimeOffset</param>
        public static bool TryParse(
            string dateValue,
            out DateTimeOffset data)
        {
            data = DateTimeOffset.MinValue;

            if (string.IsNullOrEmpty(dateValue))
                return false;

            // Shorter strings cannot hold a full yyMMddHHmmss value.
            if (dateValue.Length < 12)
                return false;

            if (dateValue.Length == 12)
                return DateTimeOffset.TryParseExact(
                    dateValue.Substring(0, 12),
                    "yyMMddHHmmss",
                    CultureInfo.InvariantCulture,
                    DateTimeStyles.AssumeLocal,
                    out data);

            if (dateValue.Length == 13)
                return DateTimeOffset.TryParseExact(
                    dateValue.Substring(0, 13),
                    "yyMMddHHmmssf",
                    CultureInfo.InvariantCulture,
                    DateTimeStyles.AssumeLocal,
                    out data);

            // The zone part is searched for after the 13 date digits. A 14-character string leaves
            // one character here, so the match fails and the method returns false.
            var suffix = Regex.Match(
                dateValue.Substring(13),
                @"(\d{2})([-+R])",
                RegexOptions.Compiled);

            if (!suffix.Success)
                return false;

            // Parsing cannot fail here, because the group matched exactly two digits.
            var multiplier = int.Parse(suffix.Groups[1].Value);
            var sign = suffix.Groups[2].Value;

            // A zone offset is at most 14 hours, which is 56 quarters.
            if (multiplier > 56)
                return false;

            if (sign == "+")
            {
                if (!DateTime.TryParseExact(
                    dateValue.Substring(0, 13),
                    "yyMMddHHmmssf",
                    CultureInfo.InvariantCulture,
                    DateTimeStyles.None,
                    out var dateTime))
                {
                    return false;
                }

                // DateTimeStyles.None leaves the parsed value Unspecified, which lets any offset
                // be attached. For example, "2403051430456" with "12+" gives an offset of +03:00.
                data = new DateTimeOffset(
                    dateTime,
                    TimeSpan.FromMinutes(15 * multiplier));
                return true;
            }

            if (sign == "-")
            {
                if (!DateTime.TryParseExact(
                    dateValue.Substring(0, 13),
                    "yyMMddHHmmssf",
                    CultureInfo.InvariantCulture,
                    DateTimeStyles.None,
                    out var dt))
                {
                    return false;
                }

                data = new DateTimeOffset(
                    dt,
                    TimeSpan.FromMinutes(-15 * multiplier));
                return true;
            }

            if (sign == "R")
            {
                // The tenths digit and the quarter-hour digits are ignored for relative times;
                // only the six two-digit fields are read.
                var match = Regex.Match(
                    dateValue.Substring(0, 12),
                    @"(\d{2})(\d{2})(\d{2})(\d{2})(\d{2})(\d{2})",
                    RegexOptions.Compiled);

                if (!match.Success)
                    return false;

                var time = DateTime.UtcNow;

                // Drops the sub-second ticks so the result starts on a whole second.
                time = time.AddTicks(-(time.Ticks % TimeSpan.TicksPerSecond));

                // Fields are added from the largest to the smallest, so months and days follow the
                // calendar, matching how CalculateDifference split them.
                time = time.AddYears(
                    int.Parse(
                    match.Groups[1].Value));

                time = time.AddMonths(
                    int.Parse(
                    match.Groups[2].Value));

                time = time.AddDays(
                    int.Parse(
                    match.Groups[3].Value));

                time = time.AddHours(
                    int.Parse(
                    match.Groups[4].Value));

                time = time.AddMinutes(
                    int.Parse(
                    match.Groups[5].Value));

                time = time.AddSeconds(
                    int.Parse(
                    match.Groups[6].Value));

                // The value is UTC, so the resulting DateTimeOffset carries a zero offset.
                data = time;

                return true;
            }

            return false;
        }

        /// <summary>
        /// Splits the time from start to end into whole years, months and leftover days, borrowing
        /// from the larger unit when a smaller one would go negative.
        /// </summary>
        private static void CalculateDifference(
            DateTime end,
            DateTime start,
            out int years,
            out int months,
            out int days)
        {
            years = end.Year - start.Year;

            if (end.Month < start.Month)
            {
                years--;
                // Borrows a year for the months. For example, start in November and end in
                // February give 12 - 11 + 2 = 3 months.
                months = 12 - start.Month + end.Month;
            }
            else
                months = end.Month - start.Month;

            if (end.Day < start.Day)
            {
                months--;

                // Borrows a year when no whole month is left. For example, Jan 15 to Jan 10 of
                // the next year is 11 months.
                if (months < 0)
                {
                    years--;
                    months = 11;
                }

                // Borrowed days come from the month before end's month. For example, start = Jan 15
                // and end = Mar 10 in a non-leap year give 1 month and 28 - 15 + 10 = 23 days.
                var last = start.AddYears(years).AddMonths(months);

                days = DateTime.DaysInMonth(last.Year, last.Month) - start.Day + end.Day;
            }
            else
            { 
                days = end.Day - start.Day;
            }
        }
    }
}

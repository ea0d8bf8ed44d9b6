/*
 * Computes week numbers and week start dates for DateTime values.
 */
using System;
using System.Globalization;

public static class DateTimeExtensions
{
    public static int WeekNumber(this DateTime value)
    {
        CultureInfo cultureInfo = CultureInfo.CurrentCulture;
        // Days before the year's first full week that starts on a Monday fall in the previous
        // year's last week.
        return cultureInfo.Calendar.GetWeekOfYear(value, CalendarWeekRule.FirstFullWeek, DayOfWeek.Monday);
    }

    public static DateTime StartOfWeek(this DateTime dt, DayOfWeek startOfWeek)
    {
        // For a Wednesday with a Monday start, 3 − 1 = 2, which gives that Monday at midnight. A
        // Sunday gives −1, which wraps to 6.
        int diff = dt.DayOfWeek - startOfWeek;
        if (diff < 0) {
            diff += 7;
        }

        return dt.AddDays(-1 * diff).Date;
    }

}

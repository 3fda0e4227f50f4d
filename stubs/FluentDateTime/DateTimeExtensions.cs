// Stand-in for the FluentDateTime library: a small working replacement written from this project's callers.
using System;

namespace FluentDateTime
{
    public static class DateTimeExtensions
    {
        // Steps one day at a time, skipping Saturday and Sunday; a negative count goes back.
        public static DateTime AddBusinessDays(this DateTime current, int days)
        {
            int step = Math.Sign(days);
            for (int i = Math.Abs(days); i > 0; i--)
                do current = current.AddDays(step);
                while (current.DayOfWeek == DayOfWeek.Saturday || current.DayOfWeek == DayOfWeek.Sunday);
            return current;
        }
    }
}

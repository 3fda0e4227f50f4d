/*
 * Keeps holiday dates and the Friday and Saturday open flags stored in EFTSettings, and uses both
 * to find the next working day. Single holidays live in the Holidays table. The weekly flags are
 * string settings read as booleans, and a missing or unparsable value means the day is closed.
 * GetAvailableWorkingDay reads both sources on each call, so saved changes take effect at once.
 */
using System;
using System.Linq;
using EFT_Proj.DAL.EFTModel;
using EFT_Proj.Utilities;

namespace EFT_Proj.DAL.Repo
{
    public class HolidayRepository : RepositoryBase
    {
        /// <summary>
        /// Builds an HTML fragment: a heading, then one line per holiday of that year in date
        /// order, shown as day-month-year plus weekday name. A non-numeric year or a database error
        /// yields the string Error.
        /// </summary>
        internal string GetHolidayList(string year)
        {
            var s = String.Concat("<b>Holidays in ", year, "</b><br>");
            try
            {
                var yr = int.Parse(year);
                foreach (var h in DB.Holidays.Where(h => h.DateOff.Year == yr).OrderBy(h => h.DateOff))
                {
                    s = s + String.Concat(String.Format("{0:dd-MMM-yyyy dddd}", h.DateOff), "<br>");
                }
                return s;
            }
            catch (Exception)
            {
                return "Error";
            }
        }

        /// <summary>
        /// No check is made for an existing entry, so a date can be stored twice, and any failure
        /// is swallowed.
        /// </summary>
        internal void AddHoliday(DateTime settDate)
        {
            try
            {
                DB.Holidays.Add(new Holiday { DateOff = settDate });
                DB.SaveChanges();
            }
            catch (Exception) { }
        }

        internal void DeleteHoliday(DateTime holiday)
        {
            try
            {
                // Matches an entry within 24 hours of the given value, so a stored time on that
                // day still matches; only the first match is removed.
                DateTime next = holiday.AddDays(1);
                var holData = DB.Holidays.Where(a => a.DateOff >= holiday && a.DateOff < next).FirstOrDefault();
                if (holData != null)
                {
                    DB.Holidays.Remove(holData);
                    DB.SaveChanges();
                }
            }
            catch (Exception) { }
        }

        public void GetWeeklyHoliday(out String fri, out String sat)
        {
            var dayF = DB.EFTSettings.FirstOrDefault(s => s.Name == DALSettings.IsFridayOpen);
            var daySat = DB.EFTSettings.FirstOrDefault(s => s.Name == DALSettings.IsSaturdayOpen);
            // A missing row is reported as the text false; stored values are returned raw, not
            // parsed.
            fri = dayF != null ? dayF.Value : "false";
            sat = daySat != null ? daySat.Value : "false";
        }

        public void UpdateWeeklyHoliday(string day, string selectedValue)
        {
            // day is the setting name itself. A missing row is created, and an existing row is
            // saved only when its value changes.
            var isHoliday = DB.EFTSettings.FirstOrDefault(s => s.Name == day);
            if(isHoliday == null)
            {
                DB.EFTSettings.Add(new EFTSetting() { Name = day, Value = selectedValue });
                SaveAll();
                return;
            }

            if(isHoliday.Value != selectedValue)
            {
                isHoliday.Value = selectedValue;
                SaveAll();
            }
        }

        public DateTime GetAvailableWorkingDay(DateTime startDate, int initialDateIncCount = 0)
        {
            var startDay = startDate.Date;
            var holidayData = DB.Holidays.Where(h => h.DateOff >= startDay).OrderBy(h => h.DateOff).ToList();
            var daySetFriday = DB.EFTSettings.FirstOrDefault(s => s.Name == DALSettings.IsFridayOpen);
            var daySetSaturday = DB.EFTSettings.FirstOrDefault(s => s.Name == DALSettings.IsSaturdayOpen);
            bool isFridayOpen;
            bool isSaturdayOpen;
            if (daySetFriday == null || String.IsNullOrEmpty(daySetFriday.Value) || !bool.TryParse(daySetFriday.Value, out isFridayOpen))
            {
                isFridayOpen = false;
            }
            if (daySetSaturday == null || String.IsNullOrEmpty(daySetSaturday.Value) || !bool.TryParse(daySetSaturday.Value, out isSaturdayOpen))
            {
                isSaturdayOpen = false;
            }
            while (true)
            {
                // Steps one day at a time from startDate plus the offset, skipping closed Fridays,
                // closed Saturdays and listed holidays; for example a Thursday holiday, with both
                // weekend days closed, lands on Sunday.
                if (((isFridayOpen || startDate.AddDays(initialDateIncCount).Date.DayOfWeek != DayOfWeek.Friday))
                 && (isSaturdayOpen || startDate.AddDays(initialDateIncCount).Date.DayOfWeek != DayOfWeek.Saturday)
                 && !holidayData.Any(x => x.DateOff.Date.Equals(startDate.AddDays(initialDateIncCount).Date)))
                {
                    break;
                }
                initialDateIncCount++;
            }

            return startDate.AddDays(initialDateIncCount).Date;
        }
    }
}

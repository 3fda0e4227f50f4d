/*
 * Writes and queries action-log rows through the DB context inherited from RepositoryBase. AddLog
 * stores one entry stamped with local time. The read methods filter by type, user, a date window
 * or text inside Details, matching patterns such as an "<id>:" prefix, an "ID: <id>" fragment or a
 * trailing settlement date. Date windows are widened to whole days.
 */
using EFT_Proj.DAL.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using EFT_Proj.DAL.EFTModel;

namespace EFT_Proj.DAL.Repo
{
    public class LogRepository : RepositoryBase
    {

        /// <summary>
        /// Any exception, including one from SaveAll, is swallowed, so callers only learn success
        /// from the returned flag; userName goes through CommonExtensions.subStringOurs with 60
        /// before it is stored.
        /// </summary>
        internal bool AddLog(string details, Utilities.ActionType type, string userName)
        {
            try
            {
                DB.ActionLogs.Add(new ActionLog { ActionTime = DateTime.Now, Details = details, Type = (int)type, UserName = Utilities.CommonExtensions.subStringOurs(userName, 60) });
                SaveAll();
                return true;
            }
            catch (Exception) { return false; }
        }

        internal IEnumerable<ActionLog> GetLog(DateTime time, DateTime to, int type, List<string> userName)
        {
            time = time.Date;
            // Moving the upper bound to the next midnight makes both ends whole days: a range from
            // 14:30 on one day to 09:00 two days later matches midnight of the first day up to,
            // but not including, midnight after the last day.
            to = to.Date.AddDays(1);
            // A type of -1 disables the type filter, and an empty userName list matches nothing.
            return DB.ActionLogs.Where(i => i.ActionTime >= time && i.ActionTime < to
                      && (type == -1 || i.Type == type)
                      && userName.Contains(i.UserName)
                      ).OrderByDescending(i => i.ActionTime).ToList();
        }

        internal int GetLogCount(DateTime time, DateTime to, int type)
        {
            time = time.Date;
            to = to.Date.AddDays(1);
            // Unlike GetLog, -1 is not a wildcard here, so only entries of exactly this type are
            // counted.
            return DB.ActionLogs.Where(i => i.ActionTime >= time && i.ActionTime < to &&  i.Type == type).Count();
        }
        internal IEnumerable<ActionLog> GetLogLatest(int type, string contains,string contains2, string userName = "0")
        {
            // Nothing is materialized here: the caller receives a deferred query, newest first. A
            // userName of "0" skips the user filter, and an entry matches when Details contains
            // either string.
            return DB.ActionLogs.Where(i
                => (type == -1 || i.Type == type) && (userName=="0"|| i.UserName==userName) && (i.Details.Contains(contains) || i.Details.Contains(contains2))).OrderByDescending(i => i.ActionTime);
        }
        internal IEnumerable<ActionLog> GetLogOfBatch(string id)
        {
            try
            {
                // Matches entries whose Details equals the id or contains "ID: " plus the id,
                // restricted to types 20, 21 or 3, in no set order; a failure returns null rather
                // than an empty list.
                return DB.ActionLogs.Where(i => ((i.Details == id) || i.Details.Contains("ID: " + id))
                && (i.Type == 20 || i.Type == 21 || i.Type == 3)
                ).ToList();
            }
            catch (Exception) { return null; }
        }
        internal IEnumerable<ActionLog> GetLogOfInwardPrint(DateTime settdate)
        {
            // The "/" in a custom .NET date format becomes the current culture's date separator,
            // so the suffix that is matched depends on the culture the process runs under.
            var settDateStr = settdate.ToString("dd/MM/yyyy");
            return DB.ActionLogs.Where(i => i.Type == 31 && i.Details.EndsWith(settDateStr)).OrderByDescending(i => i.ActionTime).ToList();
        }
        internal string GetBenefBranchChangeLog(string edrinid)
        {
            var logs = DB.ActionLogs.Where(a => a.Type == 51 && a.Details.StartsWith(edrinid + ":"));
            var concatenated = "";
            foreach (var l in logs)
                concatenated += l.Details.Split(':')[1] + " - " + l.UserName + " - " + l.ActionTime.ToString("dd-MM-yy HH:mm:ss") + "\r\n";
            return concatenated;
        }
    }
}

/*
 * Reads and writes named settings kept as name/value rows in DB.EFTSettings, using the DB context
 * and SaveAll inherited from RepositoryBase. The FTP and local-path getters fill ref parameters
 * and return false on any failure. The setters change the tracked rows and then call SaveAll once.
 * It also builds an hour-minute stamp and a one-character modifier from a database sequence, and
 * compares a branch limit held in application state with the number of branches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using EFT_Proj.Utilities;
using EFT_Proj.DAL.EFTModel;

namespace EFT_Proj.DAL.Repo
{
    public class SettingsRepository : RepositoryBase
    {
        internal bool getFtpSettings(ref string ip, ref string name, ref string pass, ref string outPath, ref string outRetPath)
        {
            try
            {                               
                IEnumerable<EFTSetting> res = DB.EFTSettings;
                // The name uses First, so a missing FTP_name row throws and the method returns
                // false. The other values use FirstOrDefault, so a missing row leaves that ref
                // parameter null.
                name = res.Where(s => s.Name == Utilities.DALSettings.FTP_name).Select(s => s.Value).First();
                pass = res.Where(s => s.Name == Utilities.DALSettings.FTP_pass).Select(s => s.Value).FirstOrDefault();
                ip = res.Where(s => s.Name == Utilities.DALSettings.FTP_ip).Select(s => s.Value).FirstOrDefault();
                outPath = res.Where(s => s.Name == Utilities.DALSettings.FTP_pathOutward).Select(s => s.Value).FirstOrDefault();
                outRetPath = res.Where(s => s.Name == Utilities.DALSettings.FTP_pathOutReturn).Select(s => s.Value).FirstOrDefault();
                return true;
            }
            catch
            {
                return false;
            }
        }

        internal bool getLocalPaths(ref string outPath, ref string outRetPath, ref string complete)
        {
            try
            {
                // MapPath needs a current HTTP request; without one HttpContext.Current is null
                // and the method returns false.
                string rootPath = HttpContext.Current.Server.MapPath("~");

                IEnumerable<EFTSetting> res = DB.EFTSettings;
                outPath = rootPath + res.Where(s => s.Name == Utilities.DALSettings.PATH_outward).Select(s => s.Value).FirstOrDefault();
                outRetPath = rootPath + res.Where(s => s.Name == Utilities.DALSettings.PATH_out_return).Select(s => s.Value).FirstOrDefault();
                // Unlike the two outward paths, complete is stored as read, with no root prefix.
                complete = res.Where(s => s.Name == Utilities.DALSettings.PATH_complete).Select(s => s.Value).FirstOrDefault();
                return true;
            }
            catch
            {
                return false;
            }
        }

        internal string setFtpSettings(string ip, string name, string pass, string FtpOutEntryPath, string FtpOutRet)
        {
            try
            {
                // Each row is matched by exact name. A missing row gives null, so setting Value
                // throws, SaveAll is not reached and the exception message is returned instead of
                // "Success".
                var ipField = DB.EFTSettings.Where(s => s.Name == Utilities.DALSettings.FTP_ip).FirstOrDefault();
                ipField.Value = ip;
                var namefield = DB.EFTSettings.Where(s => s.Name == Utilities.DALSettings.FTP_name).FirstOrDefault();
                namefield.Value = name;
                var passField = DB.EFTSettings.Where(s => s.Name == Utilities.DALSettings.FTP_pass).FirstOrDefault();
                passField.Value = pass;
                var outField = DB.EFTSettings.Where(s => s.Name == Utilities.DALSettings.FTP_pathOutward).FirstOrDefault();
                outField.Value = FtpOutEntryPath;
                var outRetField = DB.EFTSettings.Where(s => s.Name == Utilities.DALSettings.FTP_pathOutReturn).FirstOrDefault();
                outRetField.Value = FtpOutRet;
                SaveAll();
                return "Success";
            }
            catch (Exception exc)
            {
                return exc.Message;
            }
        }

        #region settingsValues

        internal string GetSettingsValue(string name)
        {
            try
            {
                // Both sides are lowercased, so the match ignores case. No match makes First
                // throw, which is turned into an empty string.
                var result = DB.EFTSettings.Where(s => s.Name.ToLower() == name.ToLower()).Select(s => s.Value);
                return result.First();
            }
            catch (Exception exc)
            {
                return string.Empty;
            }
        }

        internal bool SetSettingsValue(string name, string value)
        {
            try
            {
                // Rows with a null Name are skipped before lowercasing. When no row matches,
                // nothing is inserted and false is returned.
                var result = DB.EFTSettings.Where(s => s.Name != null && s.Name.ToLower() == name.ToLower()).FirstOrDefault();
                if (result == null) return false;
                // The stored value first passes through subStringOurs(200).
                result.Value = value.subStringOurs(200);
                SaveAll();
                return true;
            }
            catch (Exception exc)
            {
                return false;
            }
        }

        internal bool SetSettingsValueInsertIfNameNotExists(string name, string value)
        {
            try
            {
                // Same case-insensitive lookup as SetSettingsValue, but a new row is added with
                // the name exactly as given when none matches.
                var result = DB.EFTSettings.Where(s => s.Name != null && s.Name.ToLower() == name.ToLower()).FirstOrDefault();
                if (result == null)
                {
                    DB.EFTSettings.Add(new DAL.EFTModel.EFTSetting { Name = name, Value = value.subStringOurs(200) });
                }
                else
                    result.Value = value.subStringOurs(200);

                SaveAll();
                return true;
            }
            catch (Exception exc)
            {
                return false;
            }
        }

        #endregion

        internal bool GetFileCreationTimeAndModifier(out string time, out string modifier)
        {
            try
            {
                // The "filetime" sequence picks the modifier in a cycle of 36: 0–25 map to 'A'–'Z'
                // and 26–35 map to '0'–'9'. For example, 40 % 36 = 4 gives 'E', and 29 % 36 = 29
                // gives '3'.
                var createNum = (int)DB.GetSequenceNumber("filetime", 1);
                var modNum = createNum % 36;
                if (modNum >= 26)
                {
                    modifier = ((char)(modNum - 26 + '0')).ToString();
                }
                else
                {
                    modifier = ((char)(modNum + 'A')).ToString();
                }
                // Every call blocks the thread for three seconds before the clock is read.
                System.Threading.Thread.Sleep(3000);
                var build = DateTime.Now;
                var minute = build.Minute;
                var hour = build.Hour;
                // Hour and minute are padded to four digits, so 9:05 gives "0905".
                time = hour.ToString().PadLeft(2, '0') + minute.ToString().PadLeft(2, '0');
                return true;
            }
            catch
            {
                time = "";
                modifier = "";
                return false;
            }
        }

        internal int BranchLimit(HttpApplicationState application)
        {
            try
            {
                // A value that cannot be converted is caught and gives 0.
                return Convert.ToInt32(application[Settings.MaxBranch]);
            }
            catch
            {
                return 0;
            }
        }

        internal bool BranchLimitExceeded(HttpApplicationState application)
        {
            var _count = BranchLimit(application);
            // No exception handling here, so database errors reach the caller. With a limit of 5,
            // seven branches gives 6 < 7, which is true, while six branches gives false.
            return _count + 1 < DB.Branches.Count();
        }


    }
}

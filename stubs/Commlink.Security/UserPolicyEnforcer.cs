// Stand-in for the maker's login-policy library (Commlink.Security): login lockout, password expiry,
// password rules and history, a small working replacement written from this project's callers.
// State lives in the ClAspUserProfile table (rows created on demand per user name) and in
// ClAspPasswordHistory (SHA-256 hashes) of the database given to Configurator.Init (src/App_Data/eft.sql).
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Commlink.Security.CustomTypes;

namespace Commlink.Security.User
{
    public static class UserPolicyEnforcer
    {
        class Profile { public DateTime PasswordLastSetOn; public int Status, LoginAttempt; public bool Locked; }

        public static ResultBase CheckAndValidateLogin(ILoginProvider provider, string userName, string password, bool forAll)
        {
            try
            {
                var policy = Configurator.Policy;
                using (var con = Open())
                {
                    var p = Load(con, userName);
                    if (p != null && p.Locked) return Fail(ErrorCode.ProfileLocked, "Profile is locked. Please contact the administrator.");
                    var code = provider.LoginUser(userName, password, forAll);
                    if (code == LoginErrorCode.UserNameNotFount) return Fail(ErrorCode.Username_Not_Found, "User Not Found");
                    p = p ?? Create(con, userName);
                    if (code == LoginErrorCode.InvalidPassword)
                    {
                        int attempts = Math.Min(p.LoginAttempt + 1, 255);
                        bool lockNow = policy.MaxLoginAttempt > 0 && attempts >= policy.MaxLoginAttempt;
                        Exec(con, "UPDATE ClAspUserProfile SET LoginAttempt = @p0, AccountLockedOn = @p1 WHERE LoginId = @p2",
                            attempts, lockNow ? (object)DateTime.Now : null, userName);
                        return lockNow ? Fail(ErrorCode.ProfileLocked, "Too many failed attempts. Profile is locked.")
                            : Fail(ErrorCode.Password_Invalid, "Invalid Password");
                    }
                    Exec(con, "UPDATE ClAspUserProfile SET LoginAttempt = 0 WHERE LoginId = @p0", userName);
                    if (p.Status == (int)UserProfileStatus.PasswordResetPending)
                        return Fail(ErrorCode.PasswordChangeRequired, "Password was reset. Please change your password.");
                    if (policy.PasswordValidityPeriodInDays > 0 && p.PasswordLastSetOn.AddDays(policy.PasswordValidityPeriodInDays) < DateTime.Now)
                        return Fail(ErrorCode.PasswordChangeRequired, "Password expired. Please change your password.");
                    return new ResultBase();
                }
            }
            catch (Exception ex)
            {
                return Fail(ErrorCode.Exception, ex.Message);
            }
        }

        public static ResultBase DoesPasswordComplyWithPolicy(string password, string userName, bool checkHistory)
        {
            try
            {
                var policy = Configurator.Policy;
                if (password.Length < policy.PasswordMinLength)
                    return Fail(ErrorCode.Password_Invalid, "Password must have at least " + policy.PasswordMinLength + " characters.");
                string pattern = policy.PasswordCombinationPatternString ?? "";
                if (pattern.Count(c => Meets(c, password)) < Math.Min(policy.MatchCriteriaAtLeast, pattern.Length))
                    return Fail(ErrorCode.Password_Invalid, "Password must contain: " + string.Join(", ", pattern.Select(Describe)) + ".");
                int n = policy.AllowSamePasswordAfterNoOfChanges;
                if (checkHistory && n > 0)
                {
                    using (var con = Open())
                    {
                        string hash = Hash(password);
                        using (var cmd = Cmd(con, "SELECT PasswordHash FROM ClAspPasswordHistory WHERE LoginId = @p0 ORDER BY rowid DESC LIMIT @p1", userName, n))
                        using (var r = cmd.ExecuteReader())
                            while (r.Read())
                                if (r.GetString(0) == hash)
                                    return Fail(ErrorCode.Password_Invalid, "Password must differ from the last " + n + " passwords.");
                    }
                }
                return new ResultBase();
            }
            catch (Exception ex)
            {
                return Fail(ErrorCode.Exception, ex.Message);
            }
        }

        public static void AddPasswordHistoryInUserProfile(string userName, string password)
        {
            using (var con = Open())
            {
                if (Load(con, userName) == null) Create(con, userName);
                var now = DateTime.Now;
                Exec(con, "INSERT INTO ClAspPasswordHistory (LoginId, PasswordHash, ChangedOn) VALUES (@p0, @p1, @p2)", userName, Hash(password), now);
                Exec(con, "UPDATE ClAspUserProfile SET PasswordLastSetOn = @p0, Status = @p1 WHERE LoginId = @p2", now, (int)UserProfileStatus.Active, userName);
            }
        }

        public static bool UnlockProfile(string userName, out string message)
        {
            try
            {
                using (var con = Open())
                {
                    var p = Load(con, userName);
                    if (p == null || !p.Locked)
                    {
                        message = "Profile is not locked.";
                        return false;
                    }
                    Exec(con, "UPDATE ClAspUserProfile SET AccountLockedOn = NULL, LoginAttempt = 0 WHERE LoginId = @p0", userName);
                    message = "Profile unlocked.";
                    return true;
                }
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }
        }

        public static void UpdateProfileStatus(string userName, UserProfileStatus status)
        {
            using (var con = Open())
            {
                if (Load(con, userName) == null) Create(con, userName);
                Exec(con, "UPDATE ClAspUserProfile SET Status = @p0 WHERE LoginId = @p1", (int)status, userName);
            }
        }

        // Pattern letters: what each asks for and the test a character must pass.
        static readonly Dictionary<char, Tuple<string, Func<char, bool>>> Criteria = new Dictionary<char, Tuple<string, Func<char, bool>>>
        {
            { 'U', Tuple.Create("an upper case letter", (Func<char, bool>)char.IsUpper) },
            { 'L', Tuple.Create("a lower case letter", (Func<char, bool>)char.IsLower) },
            { 'N', Tuple.Create("a number", (Func<char, bool>)char.IsDigit) },
            { 'S', Tuple.Create("a special character", (Func<char, bool>)(c => !char.IsLetterOrDigit(c))) },
        };

        static bool Meets(char criterion, string password)
        {
            Tuple<string, Func<char, bool>> c;
            return !Criteria.TryGetValue(char.ToUpperInvariant(criterion), out c) || password.Any(c.Item2);
        }

        static string Describe(char criterion)
        {
            Tuple<string, Func<char, bool>> c;
            return Criteria.TryGetValue(char.ToUpperInvariant(criterion), out c) ? c.Item1 : criterion.ToString();
        }

        static ResultBase Fail(ErrorCode code, string message)
        {
            return new ResultBase { IsError = true, ErrorCode = code, ErrorMessage = message };
        }

        static string Hash(string password)
        {
            using (var sha = SHA256.Create())
                return BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(password))).Replace("-", "");
        }

        static Profile Load(DbConnection con, string userName)
        {
            using (var cmd = Cmd(con, "SELECT PasswordLastSetOn, RegisteredOn, Status, LoginAttempt, AccountLockedOn FROM ClAspUserProfile WHERE LoginId = @p0", userName))
            using (var r = cmd.ExecuteReader())
            {
                if (!r.Read()) return null;
                return new Profile
                {
                    PasswordLastSetOn = Date(r.IsDBNull(0) ? r.GetValue(1) : r.GetValue(0)),
                    Status = Convert.ToInt32(r.GetValue(2)),
                    LoginAttempt = Convert.ToInt32(r.GetValue(3)),
                    Locked = !r.IsDBNull(4)
                };
            }
        }

        static Profile Create(DbConnection con, string userName)
        {
            var now = DateTime.Now;
            Exec(con, "INSERT INTO ClAspUserProfile (LoginId, PasswordLastSetOn, Status, AccountLockedOn, RegisteredOn, LoginAttempt) VALUES (@p0, @p1, @p2, NULL, @p1, 0)",
                userName, now, (int)UserProfileStatus.Active);
            return new Profile { PasswordLastSetOn = now };
        }

        static DateTime Date(object value)
        {
            return value is DateTime ? (DateTime)value : Convert.ToDateTime(value, CultureInfo.InvariantCulture);
        }

        static DbConnection Open()
        {
            var con = DbProviderFactories.GetFactory("System.Data.SQLite").CreateConnection();
            con.ConnectionString = Configurator.ConnectionString;
            con.Open();
            return con;
        }

        static DbCommand Cmd(DbConnection con, string sql, params object[] values)
        {
            var cmd = con.CreateCommand();
            cmd.CommandText = sql;
            for (int i = 0; i < values.Length; i++)
            {
                var p = cmd.CreateParameter();
                p.ParameterName = "@p" + i;
                p.Value = values[i] ?? DBNull.Value;
                cmd.Parameters.Add(p);
            }
            return cmd;
        }

        static void Exec(DbConnection con, string sql, params object[] values)
        {
            using (var cmd = Cmd(con, sql, values)) cmd.ExecuteNonQuery();
        }
    }
}

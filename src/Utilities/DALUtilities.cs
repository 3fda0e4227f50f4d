/*
 * Shared helpers for the web layer. ReloadAppSettings loads bank details, return reasons,
 * transaction and change codes, districts and the password policy into HttpApplicationState. The
 * lookup helpers (IsDebit and the bank and change-code getters) later read those same keys, so
 * they depend on the reload having run first. The other members cover cryptographic random numbers
 * and strings, SHA-256 password hashing, weighted check digits for nine-digit routing numbers,
 * enum-to-list conversion, amounts in words grouped by crore and lac, batch numbers, date-range
 * parsing and LDAP login.
 */
using EFT_Proj.DAL.EFTModel;
using EFT_Proj.DAL.Entities;
using EFT_Proj.DAL.Repo;
using Timer = System.Timers.Timer;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Entity.Core.EntityClient;
using System.Data.SqlClient;
using System.DirectoryServices.Protocols;
using System.Dynamic;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web;

using EFT_Proj.DAL;

using DataRow = System.Data.DataRow;
using DataTable = System.Data.DataTable;
using Commlink.Security.CustomTypes;
using Commlink.Security;


namespace EFT_Proj.Utilities
{
    public static class DALUtilities
    {
        /// <summary>
        /// Static, so every request in the process shares it. It maps a user id to a single session
        /// id, so a user can hold only one entry.
        /// </summary>
        public static Dictionary<long, string> ActiveSession = new Dictionary<long, string>();
        /*Returns active sessionId against a userId*/
        public static string GetActiveSessionId(long userId)
        {
            string sessionId = null;
            // TryGetValue leaves sessionId null when the user has no entry, so callers get null
            // rather than an exception.
            if (ActiveSession.TryGetValue(userId, out sessionId))
                return sessionId;
            return null;
        }
        /*Is used to reload application*/
        public static void ReloadAppSettings(HttpApplicationState Application)
        {
            // Locking keeps other requests from reading a half-replaced set of settings while the
            // keys below are rewritten; the UnLock at the end releases it.
            Application.Lock();
            BranchRepo al = new BranchRepo();
            // The ApplicationRepository is handed the same DB object as the BranchRepo, so both
            // read through one context.
            ApplicationRepository rr = RepositoryBase.GetNew<ApplicationRepository>(al.DB);
            Application["bank_details"] = al.GetBankDetail();
            Application[Settings.RETURN_REASONS] = rr.GetReturnReasonsDictionaryByCode();
            Application[Settings.TRANSACTION_BY_APP] = rr.GetAllowedTransactionDetailByApplication();
            Application[Settings.TRANSACTION_CODES_DICT] = rr.GetTransactionCodesDictionary();
            Application[Settings.CHANGE_CODES] = rr.GetChangeCodesDictionary();
            Application[Settings.DISTRICT] = rr.GetDistrictList();
            Application[Settings.PassPolicy] = rr.GetPasswordPolicy();

            var connectionString = ConfigurationManager.ConnectionStrings["EFT_NewEntities"];
            PasswordPolicySettings ppSetting = new PasswordPolicySettings();
            var passwordPolicyString = Application[Settings.PassPolicy] as string;
            // The policy string must be semicolon-separated with at least five fields in this
            // order: minimum length, changes before a password may be reused, validity in days, a
            // combination pattern, and maximum login attempts. Fewer fields throw
            // IndexOutOfRangeException. A missing or non-string value is null after the "as" cast
            // and throws on Split.
            var passwordPolicyArray = passwordPolicyString.Split(';');
            ppSetting.PasswordMinLength = Convert.ToInt32(passwordPolicyArray[0]);
            ppSetting.AllowSamePasswordAfterNoOfChanges = Convert.ToInt32(passwordPolicyArray[1]);
            ppSetting.PasswordValidityPeriodInDays = Convert.ToInt32(passwordPolicyArray[2]);
            ppSetting.PasswordCombinationPatternString = passwordPolicyArray[3];
            // The count of criteria to match is the pattern field's character count; for example,
            // a pattern "aA1" gives 3.
            ppSetting.MatchCriteriaAtLeast = passwordPolicyArray[3].Length;
            ppSetting.MaxLoginAttempt = Convert.ToInt32(passwordPolicyArray[4]);
            // The configured string is in Entity Framework's entity format; the builder extracts
            // the provider connection string inside it, which Configurator.Init receives along
            // with the policy.
            EntityConnectionStringBuilder entityBuilder = new EntityConnectionStringBuilder(connectionString.ConnectionString);
            string conStr = entityBuilder.ProviderConnectionString;
            Configurator.Init(conStr, ppSetting);
            Application.UnLock();
        }

        /*Returns a random integer in [minValue, maxValue) from a cryptographic generator*/
        private static int NextSecureInt(RandomNumberGenerator rng, int minValue, int maxValue)
        {
            // Four random bytes are read as an unsigned 32-bit value and reduced modulo the range
            // width, so maxValue must exceed minValue; equal bounds make the divisor zero and
            // throw. For example, min 10 and max 99 give width 89, so the result lies in 10..98.
            byte[] buffer = new byte[4];
            rng.GetBytes(buffer);
            uint value = BitConverter.ToUInt32(buffer, 0);
            return minValue + (int)(value % (uint)(maxValue - minValue));
        }
        
        /*Returns a random number with length in parameter*/
        public static string GetRandomNumber(int length = 6)
        {
            RandomNumberGenerator rand = new RNGCryptoServiceProvider();
            string s = "";
            // The number is built from six-digit chunks plus one shorter chunk for the remainder.
            // For example, length 8 gives one chunk from [100000, 999999) and then, with n = 10,
            // one from [10, 99): eight digits in all. Every chunk starts with a nonzero digit, and
            // length 0 returns an empty string.
            for (int i = 0; i < length / 6; i++)
            {
                s = s + NextSecureInt(rand, 100000, 999999);
            }
            if (length % 6 != 0)
            {
                // n is the smallest number with (length % 6) digits, so the range [n, n*10 - 1)
                // yields exactly that many digits.
                int n = (int)Math.Pow(10d, (length % 6) - 1);
                s = s + NextSecureInt(rand, n, n * 10 - 1);
            }
            return s;
        }

        /*Returns a random string with length in parameter*/
        public static string GetRandomString(int length = 6)
        {
            RandomNumberGenerator rand = new RNGCryptoServiceProvider();
            string availableChar = "LabU8cAdeH7fghBi6PjGklXmC4noNpJq5DrKstE0uvZwFxyz1I2M9O3QRSTVWY";
            string s = "";
            for (int i = 0; i < length; i++)
            {
                // Each position draws an index in [0, availableChar.Length), so any character of
                // availableChar can be chosen; the result has exactly length characters.
                s = s + availableChar[NextSecureInt(rand, 0, availableChar.Length)];
            }
            return s;
        }
        /*Returns passwork bytes from string object*/
        public static byte[] GetPasswordByteArray(string passwd)
        {
            SHA256 sha = new SHA256Managed();
            // Characters outside ASCII are encoded as '?' before hashing, and the SHA-256 digest
            // returned is always 32 bytes.
            byte[] plainPassword = ASCIIEncoding.ASCII.GetBytes(passwd);
            byte[] cipherPassword = sha.ComputeHash(plainPassword);
            return cipherPassword;
        }
        /*Returns bool value if two byte arrays are the same*/
        public static bool CompareBytes(byte[] a, byte[] b)
        {
            bool b1 = true;
            // Arrays of different length are unequal at once; a null argument throws
            // NullReferenceException here.
            if (a.Length != b.Length)
                return false;

            // Once a mismatch is found b1 stays false, but the loop still visits every byte before
            // returning.
            for (int i = 0; i < a.Length; i++)
            {
                if (b1 && !a[i].Equals(b[i]))
                    b1 = false;
            }
            return b1;
        }
        /*Verifies routing number*/
        public static bool VerifyCheckDigit(this string routing)
        {
            try
            {
                // The weights 5, 7, 1 repeat over nine digits, and the number passes when the
                // weighted sum is a multiple of 10. For example, "123456786" gives
                // 5+14+3+20+35+6+35+56+6 = 180, so true. Only the first nine characters are read;
                // a null or shorter string throws inside the try and yields false.
                var r = routing.ToCharArray();
                int[] assign = { 5, 7, 1, 5, 7, 1, 5, 7, 1 };
                int count = 0;

                for (int i = 0; i < 9; i++)
                {
                    // Subtracting '0' turns a digit character into its value; other characters are
                    // not rejected and simply add their offset from '0'.
                    count += (r[i] - '0') * assign[i];
                }

                return (count % 10 == 0);
            }
            catch
            {
                return false;
            }
        }
        /*Calculates check digit in a routingnumber without it*/
        public static string CalculateCheckDigit(string routing)
        {
            try
            {
                var r = routing.ToCharArray();
                // These are VerifyCheckDigit's first eight weights, and its ninth weight is 1, so
                // the digit that lifts the sum to a multiple of 10 is the check digit. For
                // example, "12345678" sums to 174, and (10 - 4) % 10 gives "6".
                int[] assign = { 5, 7, 1, 5, 7, 1, 5, 7 };
                int count = 0;

                for (int i = 0; i < 8; i++)
                {
                    count += (r[i] - '0') * assign[i];
                }
                
                // The outer % 10 turns a sum already ending in 0 into "0" instead of "10".
                return (((10 - count % 10) % 10)).ToString();
            }
            catch
            {
                // A null input or one shorter than eight characters ends here with an empty
                // string.
                return string.Empty;
            }
        }

        /*Returns list of enumNames and enums from a enum*/
        public static List<Enum2NameValue> getNameValueFromEnum(this Type enumType)
        {
            List<Enum2NameValue> lst = new List<Enum2NameValue>();
            // Enum.GetNames and Enum.GetValues list members in the same order, so index i pairs
            // each name with its value. Unboxing to int throws InvalidCastException for enums
            // whose underlying type is not int.
            var strings = System.Enum.GetNames(enumType).ToList();
            Array enumarr = System.Enum.GetValues(enumType);
            for (int i = 0; i < strings.Count; i++)
            {
                lst.Add(new Enum2NameValue() { name = strings[i], value = (int)enumarr.GetValue(i) });
            }
            return lst;
        }

        /*Returns list of enumNames and enums from a enum excluding the enums in parameter list of integers*/
        public static List<Enum2NameValue> getNameValueFromEnum(this Type enumType, List<int> exclude)
        {
            // A null or empty exclude list excludes nothing, so the full list comes back.
            if (exclude == null || exclude.Count < 1)
                return getNameValueFromEnum(enumType);
            List<Enum2NameValue> lst = new List<Enum2NameValue>();
            var strings = System.Enum.GetNames(enumType).ToList();
            Array enumarr = System.Enum.GetValues(enumType);
            for (int i = 0; i < strings.Count; i++)
            {
                int ev = (int)enumarr.GetValue(i);
                if (!exclude.Contains(ev))
                    lst.Add(new Enum2NameValue() { name = strings[i], value = ev });
            }
            return lst;
        }

        /*Returns list of enumNames and enums from a enum including only the enums in parameter list of integers*/
        public static List<Enum2NameValue> getNameValueFromEnumInclude(Type enumType, List<int> include)
        {
            // Unlike the exclude overload, a null or empty include list yields an empty list, not
            // every member.
            if (include == null || include.Count < 1)
                return new List<Enum2NameValue>();
            List<Enum2NameValue> lst = new List<Enum2NameValue>();
            var strings = System.Enum.GetNames(enumType).ToList();
            Array enumarr = System.Enum.GetValues(enumType);
            for (int i = 0; i < strings.Count; i++)
            {
                int ev = (int)enumarr.GetValue(i);
                if (include.Contains(ev))
                    lst.Add(new Enum2NameValue() { name = strings[i], value = ev });
            }
            return lst;
        }

        public static bool IsDebit(string transactionCode, HttpApplicationState applicationState)
        {
            return IsDebit(Convert.ToInt32(transactionCode), applicationState);
        }

        public static bool IsDebit(this int transactionCode, HttpApplicationState applicationState)
        {
            // This needs the dictionary stored by ReloadAppSettings. A code missing from it throws
            // KeyNotFoundException, and a missing dictionary throws NullReferenceException.
            Dictionary<int, TransactionCode> txnCodeList = (Dictionary<int, TransactionCode>)applicationState[Settings.TRANSACTION_CODES_DICT];
            return txnCodeList[transactionCode].IsDebit;
        }

        #region get bank-list dictionary from app_state separate function just in case

        public static Dictionary<string, BankDetail> GetBankListFromApplication(this HttpApplicationState application)
        {
            return (Dictionary<string, BankDetail>)application["bank_details"];
        }

        public static string GetBankNameFromAppBankList(HttpApplicationState application, string bankCode)
        {
            try
            {
                // On any failure, such as an unknown bank code or bank details not yet loaded, the
                // code itself is returned, so callers still have text to show.
                return ((Dictionary<string, BankDetail>)application["bank_details"])[bankCode].ShortName;
            }
            catch { return bankCode; }
        }

        public static BankDetail GetBankDetailFromAppBankList(this HttpApplicationState application, string bankCode)
        {
            try
            {
                // Unlike GetBankNameFromAppBankList, failures here give null, so callers must
                // check the result before use.
                return ((Dictionary<string, BankDetail>)application["bank_details"])[bankCode];
            }
            catch { return null; }
        }

        #endregion

        #region ChangeCodes from Dictionary
        public static ChangeCode GetChangeCodesFromApp(HttpApplicationState application, string changeCode)
        {
            try
            {
                // An unknown change code or a missing dictionary gives null.
                return ((Dictionary<string, ChangeCode>)application[Settings.CHANGE_CODES])[changeCode];
            }
            catch { return null; }
        }

        #endregion
        /* Utility class to convert amount in number to Word */
        #region ConvertAmountToText
        public static class ConvertAmountToText
        {
            public static string changeToWordsNew(string numb)
            {
                string val = "";
                try
                {
                    // A dot at index 0 fails the test, and the whole string is then treated as a
                    // whole number. For example, "12.5" gives "Twelve" for the whole part; the
                    // fraction "5" is padded to "50", producing "Twelve Taka Fifty Paisa Only".
                    int dotindex = numb.IndexOf(".");
                    if (dotindex > 0)
                    {
                        val = translateWholeNumberNew(numb.Substring(0, dotindex));
                        // Padding makes a single fraction digit count as tens of paisa; with more
                        // than two fraction digits, Oneto99 reads only the last two.
                        string poissaString = numb.Substring(dotindex + 1).PadRight(2, '0');
                        string poisha = Oneto99(poissaString);
                        return (val == "" ? "" : (val + " Taka ")) + (poisha == "" ? "" : (poisha + "Paisa Only"));
                    }
                    else
                    {
                        val = translateWholeNumberNew(numb);
                        return (val == "" ? "" : (val + "Taka Only"));
                    }
                }
                catch
                {
                }

                // When an exception occurs, such as a non-digit reaching Convert.ToInt32, the
                // method returns whatever val held at that moment. That is empty if the whole part
                // itself failed.
                return val;
            }
            public static string translateWholeNumberNew(string number)
            {
                string word = "";
                // Padding to nine digits lines the number up, from the right, as units (2),
                // hundred (1), thousand (2), lac (2) and crore (2). For example, "123456789"
                // becomes "Twelve Crore Thirty Four Lac Fifty Six Thousand Seven Hundred Eighty
                // Nine". PadLeft never truncates, but the substrings count from the end, so digits
                // beyond the ninth from the right are ignored.
                number = number.PadLeft(9, '0');
                int num = number.Length;
                word = Oneto99(number.Substring((num - 2), 2)) + word;
                string hundred = ones(number.Substring((num - 3), 1));
                word = (hundred == "" ? "" : (hundred + " Hundred ")) + word;
                string thousand = Oneto99(number.Substring((num - 5), 2));
                word = (thousand == "" ? "" : (thousand + " Thousand ")) + word;
                string lacs = Oneto99(number.Substring((num - 7), 2));
                word = (lacs == "" ? "" : (lacs + " Lac ")) + word;
                string crore = Oneto99(number.Substring((num - 9), 2));
                word = (crore == "" ? "" : (crore + " Crore ")) + word;
                return word;
            }

            private static string Oneto99(string number)
            {
                string toword = "";
                // Only the last two characters are read. A tens digit of 0 gives just the unit
                // word ("05" becomes "Five", "00" becomes ""), and 1 gives a teen from tens.
                // Otherwise the tens and unit words are joined by a space, so "20" becomes "Twenty
                // " with a trailing space.
                int num = number.Length;
                //'use substring instead charmethods (error)
                if (number.Substring((num - 2), 1) == "0")
                {
                    toword = ones(number.Substring((num - 1), 1));
                }
                else if (number.Substring((num - 2), 1) == "1")
                {
                    toword = tens(number.Substring((num - 2), 2));
                }
                else
                {
                    toword = tens(number.Substring((num - 2), 1) + "0") + " " + ones(number.Substring((num - 1), 1));
                }

                return toword;
            }
            private static string tens(string digit)
            {
                // Cases cover 10 to 19 and whole tens; any other positive value is split into a
                // tens word and a ones word, and 0 leaves name null.
                int digts = Convert.ToInt32(digit);
                string name = null;
                switch (digts)
                {
                    case 10:
                        name = "Ten";
                        break;
                    case 11:
                        name = "Eleven";
                        break;
                    case 12:
                        name = "Twelve";
                        break;
                    case 13:
                        name = "Thirteen";
                        break;
                    case 14:
                        name = "Fourteen";
                        break;
                    case 15:
                        name = "Fifteen";
                        break;
                    case 16:
                        name = "Sixteen";
                        break;
                    case 17:
                        name = "Seventeen";
                        break;
                    case 18:
                        name = "Eighteen";
                        break;
                    case 19:
                        name = "Nineteen";
                        break;
                    case 20:
                        name = "Twenty";
                        break;
                    case 30:
                        name = "Thirty";
                        break;
                    case 40:
                        name = "Fourty";
                        break;
                    case 50:
                        name = "Fifty";
                        break;
                    case 60:
                        name = "Sixty";
                        break;
                    case 70:
                        name = "Seventy";
                        break;
                    case 80:
                        name = "Eighty";
                        break;
                    case 90:
                        name = "Ninety";
                        break;
                    default:
                        if (digts > 0)
                        {
                            name = tens(digit.Substring(0, 1) + "0") + " " + ones(digit.Substring(1));
                        }
                        break;
                }
                return name;
            }
            private static string ones(string digit)
            {
                // Zero and any value outside 0 to 9 map to an empty string, which is how zero
                // groups drop out of the wording.
                int digts = Convert.ToInt32(digit);
                string name = "";
                switch (digts)
                {
                    case 0:
                        name = "";
                        break;
                    case 1:
                        name = "One";
                        break;
                    case 2:
                        name = "Two";
                        break;
                    case 3:
                        name = "Three";
                        break;
                    case 4:
                        name = "Four";
                        break;
                    case 5:
                        name = "Five";
                        break;
                    case 6:
                        name = "Six";
                        break;
                    case 7:
                        name = "Seven";
                        break;
                    case 8:
                        name = "Eight";
                        break;
                    case 9:
                        name = "Nine";
                        break;
                }
                return name;
            }

        }
        #endregion
        #region Batch Number
        public static string GetBatchNumber(EFT_NewEntities DB)
        {
            try
            {
                // The branch code comes from the session of the current Page. Outside a Page
                // request the cast gives null, the access throws, and the catch returns an empty
                // string.
                var branchCode = (string)((HttpContext.Current.CurrentHandler as System.Web.UI.Page).Session["branch_code"]);
                var k = DALExtension.GetSequenceNumber(DB, "BatchOut", 1) + "";
                // The result is the current date as day, abbreviated month and two-digit year,
                // then the branch code, then the sequence value padded to seven digits; for
                // example, 42 ends the batch number with "-0000042".
                var batchNo = (string.Format("{0:ddMMMyy}-{1}-{2}", DateTime.Now, branchCode, k.PadLeft(7, '0')));
                return batchNo;
            }
            catch { }
            return string.Empty;
        }
        #endregion
        #region getModifierFileId
        internal static string GetFileIdModifier(int sec)
        {
            // A seconds value becomes one character. Values 50 and above map to a digit ('0' for
            // 50, '9' for 59). Below 50, each pair of seconds shares a capital letter: 0 and 1
            // give 'A', and 48 and 49 give 'Y'.
            if (sec >= 50)
            {
                var getChar = (char)(sec - 50 + 48);
                return getChar.ToString();
            }
            return ((char)((sec / 2) + 65)).ToString();

        }
        #endregion

        internal static bool GetDateFromTo(string dateTextFrom, string dateTextTo, out DateTime settDateFrom, out DateTime settDateTo)
        {
            // getDateFromString is passed DateTime.MinValue, and a MinValue result is treated as
            // an unparseable date, so the call returns false.
            settDateFrom = CommonExtensions.getDateFromString(DateTime.MinValue, dateTextFrom);
            settDateTo = DateTime.MinValue;

            if (settDateFrom == DateTime.MinValue)
            {
                return false;
            }

            // An empty 'to' text makes the range a single day equal to the 'from' date; a
            // non-empty but unparseable one fails the whole call.
            if (!string.IsNullOrWhiteSpace(dateTextTo))
            {
                settDateTo = CommonExtensions.getDateFromString(settDateTo, dateTextTo);

                if (settDateTo == DateTime.MinValue)
                {
                    return false;
                }
            }
            else
            {
                settDateTo = settDateFrom;
            }

            return true;
        }

        public static T GetEnumValue<T>(this string s) where T : struct
        {
            T returnEnum;

            // Enum.TryParse here is case-sensitive and also accepts numeric strings, so "5"
            // succeeds even if no member has that value; only unparseable text reaches the throw.
            var hasParsed = Enum.TryParse<T>(s, out returnEnum);
            if (!hasParsed) throw new Exception(string.Format("Invalid {0} value: {1}", typeof(T).Name, s));

            return returnEnum;
        }

        #region Ad Login

        public static ResultBase AdLogin(string ipAndPort, string name, string password)
        {
            try
            {
                // A null or empty password is turned away before any connection is opened.
                if (string.IsNullOrEmpty(password))
                    return new ResultBase { ErrorCode = ErrorCode.Exception, ErrorMessage = "Password is required.", IsError = true };
                using (var connection = new LdapConnection(ipAndPort))
                {
                    connection.AuthType = AuthType.Basic;
                    connection.SessionOptions.ProtocolVersion = 3;
                    // The first Bind uses the connection's default credentials, and the second
                    // binds as the given user. Reaching the return means both succeeded; any
                    // failure comes back through the catches with IsError set and the exception
                    // message.
                    connection.Bind();
                    connection.Bind(new NetworkCredential(name, password));
                    return new ResultBase
                    {
                        IsError = false
                    };
                }
            }
            catch (LdapException ex)
            {
                return new ResultBase
                {
                    ErrorCode = ErrorCode.Exception,
                    ErrorMessage = ex.Message,
                    IsError = true
                };
            }
            catch (Exception ex)
            {
                return new ResultBase
                {
                    ErrorCode = ErrorCode.Exception,
                    ErrorMessage = ex.Message,
                    IsError = true
                };
            }
        }

        #endregion
    }
}

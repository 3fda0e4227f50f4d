/*
 * Settings is one static holder for session-key names and for values read from web.config
 * appSettings and the MailerConfig section. The values are read once, by static field
 * initializers, the first time any member is touched. Initializers run in textual order, so a
 * field that reads another (rootPath, configOutSenderAcc, mailerConfiguration, SessionsBACH1/2,
 * OutwardCurrency) must stay below it. A missing required key or an unparsable value throws during
 * type initialization. That surfaces as TypeInitializationException and leaves the class unusable
 * for the rest of the app domain.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.UI;
using EFT_Proj.DAL.Entities;
using EFT_Proj.Utilities;
using System.Text.RegularExpressions;
using System.Web.Configuration;
using log4net;
using System.Collections.Specialized;

namespace EFT_Proj.Utilities
{
    /// <summary>
    /// Every member is static, so values are shared by all requests and users. The first access
    /// must happen inside a web request, because rootPath calls HttpContext.Current.Server during
    /// initialization.
    /// </summary>
    public static class Settings
    {
        #region Overall Utilities

        /// <summary>
        /// Length limits kept as compile-time constants, so code that uses them takes the value
        /// when it is compiled, not from config.
        /// </summary>
        public const int MaxEmailBodyLen = 300;
        public const int MaxEmailSubjectLen = 100;
        /// <summary>
        /// String names used as keys in per-user stores such as session state; GetOwnBank below
        /// reads Session[BANK_RT]. Entries are told apart only by these string values, so giving
        /// two constants the same text would make them share one slot.
        /// </summary>
        public const string MACHINE_IP = "machine_ip";
        public const string SignatureCardUrlFormatKey = "SignatureCardUrlFormat";
        public const string NOTIFICATION_MESSAGE = "notify_message";
        public const string USER_ID = "user_id";
        public const string USER_NAME = "user_name";
        public const string USER_ROLE = "user_role";
        public const string USER_ROLE_ID = "user_role_id";
        public const string BRANCH_NAME = "branch_name";
        public const string BRANCH_ID = "branch_id";
        public const string BRANCH_IS_AD = "branch_is_ad";
        public const string BRANCH_CODE = "branch_code";
        public const string BANK_RT = "bank_rt";
        public const string UserLimitList = "UserLimitList";
        public const string PAGE_LIST = "page_list";
        public const string MENU = "menu";
        public const string BRANCH_GL_ACCOUNTS = "gl_accounts";
        public const string USER_FULLNAME = "user_full_name";
        public const string BRANCH_RT = "branch_rt";
        public const string ADMIN = "admin";
        public const string SecStatus = "SecStatus";
        public const string GLACCOUNT = "glaccount";
        public const string OPERATION_STATUS = "op_status";
        /// <summary>
        /// These "false"/"true" strings are also the defaults for several text-typed switches
        /// further down (OutAccUpdate, CompanyInfoInOutwardExcel, MakerCanCheck, Zone, InwardCSV).
        /// Those switches therefore hold text, not bool.
        /// </summary>
        public const string OPERATION_FAILURE = "false";
        public const string OPERATION_SUCCESS = "true";
        public const string sessionlistRecipient = "sessionlistRecipient";
        public const string SessionExcelTrList = "SessionExcelTrList";
        public const string sessionEVoucherList = "evoucher";
        public const string Invoice_ID = "Invoice_ID";
        public const string EMTS_Code = "EMTS_Code";
        public const string SessionDDICBSDateTrList = "SessionDDICBSDateTrList";
        public const string WORK_IN_PROCESS = "work_in_process";
        public const string BANK_DETAILS = "bank_details";
        public const string RB_RETURN_CODES = "RB RETURN CODES";
        public const string OB_AUTOMATED_DISHONOURED_RETURN_ENTRIES = "OB AUTOMATED DISHONOURED RETURN ENTRIES";
        public const string RB_AUTOMATED_CONTESTED_DISHONOURED_RETURN_ENTRIES = "RB AUTOMATED CONTESTED DISHONOURED RETURN ENTRIES";
        public const string BEFTN_OPERATOR_RETURN_CODES = "BEFTN OPERATOR RETURN CODES";
        public const string NOTIFICATION_OF_CHANGE_CODE = "NOTIFICATION OF CHANGE CODES";
        public const string REFUSED_NOTIFICATION_OF_CHANGE_CODES = "REFUSED NOTIFICATION OF CHANGE CODES";
        /// <summary>
        /// Returns the routing value stored in session under BANK_RT, or "" when nothing is stored.
        /// The `as string` turns a stored non-string into null rather than throwing.
        /// HttpContext.Current and its Session must both exist, otherwise the member access throws
        /// NullReferenceException, for example outside a request or in a handler without session
        /// state.
        /// </summary>
        public static string GetOwnBank()
        {
            string own_bank = (HttpContext.Current.Session[BANK_RT] ?? "") as string;
            return own_bank;
        }

        #endregion

        #region Overall Settings
        /// <summary>
        /// Matches one or more consecutive characters from the single bracketed set of punctuation
        /// (slashes, backslash, brackets, braces, '.', ',', '-', '_', '+', '=' and others). For
        /// example, in "a.b--c" it matches "." and then "--". Letters, digits and whitespace never
        /// match. Compiled builds it once at type initialization, and a Regex instance can be used
        /// for matching from many threads.
        /// </summary>
        public static Regex regexSpecialChar = new Regex("[/\\\\~!@#$%^&*()\\[\\]\\{\\};:.,'|\\-_+=]+", RegexOptions.Compiled | RegexOptions.Multiline | RegexOptions.IgnorePatternWhitespace | RegexOptions.IgnoreCase);

        /// <summary>
        /// Empty string, not null, when the key is absent, so callers can concatenate or compare
        /// without a null check.
        /// </summary>
        public static string BBGLAccBdt = System.Configuration.ConfigurationManager.AppSettings["BBGLAccBdt"] ?? String.Empty;
        public static string HOGLAccBdt = System.Configuration.ConfigurationManager.AppSettings["HOGLAccBdt"] ?? String.Empty;

        /// <summary>
        /// Physical path of the application root, captured once when the type initializes. It needs
        /// a live HttpContext at that moment.
        /// </summary>
        public static string rootPath = HttpContext.Current.Server.MapPath("~");
        /// <summary>
        /// Plain string concatenation with no separator added. If the InwardPath key is missing,
        /// the null concatenates as empty and inwardPath equals rootPath.
        /// </summary>
        public static string inwardPath = rootPath + System.Configuration.ConfigurationManager.AppSettings["InwardPath"];
        public static string InwardReturnPath = rootPath + System.Configuration.ConfigurationManager.AppSettings["InwardReturnPath"];
        public static string Complete = "Complete";
        #endregion

        #region CBS Settings

        /// <summary>
        /// The CBS keys in this block have no fallback, so any missing key leaves its field null.
        /// Code using them must handle null.
        /// </summary>
        public static string T_GetAcUrl = System.Configuration.ConfigurationManager.AppSettings["T_GetAcUrl"];
        public static string T_FTUrl = System.Configuration.ConfigurationManager.AppSettings["T_FTUrl"];
        public static string T_LoginId = System.Configuration.ConfigurationManager.AppSettings["T_LoginId"];
        public static string T_Password = System.Configuration.ConfigurationManager.AppSettings["T_Password"];
        public static string T_RssGetAc = System.Configuration.ConfigurationManager.AppSettings["T_RssGetAc"];
        public static string T_RssI = System.Configuration.ConfigurationManager.AppSettings["T_RssI"];
        public static string T_RssA = System.Configuration.ConfigurationManager.AppSettings["T_RssA"];
        public static string T_RssR = System.Configuration.ConfigurationManager.AppSettings["T_RssR"];
        public static string T_RssD = System.Configuration.ConfigurationManager.AppSettings["T_RssD"];
        public static string T_FtVersionZero = System.Configuration.ConfigurationManager.AppSettings["T_FtVersionZero"];
        public static string T_FtVersionAuth = System.Configuration.ConfigurationManager.AppSettings["T_FtVersionAuth"];
        public static string T_FtVersionMakeCheck = System.Configuration.ConfigurationManager.AppSettings["T_FtVersionMakeCheck"];
        public static string T_FtTxType = System.Configuration.ConfigurationManager.AppSettings["T_FtTxType"];
        public static string T_FtSuccess = System.Configuration.ConfigurationManager.AppSettings["T_FtSuccess"];
        public static string T_ErrorToken = System.Configuration.ConfigurationManager.AppSettings["T_ErrorToken"];
        public static string T_ErrorParser = System.Configuration.ConfigurationManager.AppSettings["T_ErrorParser"];
        public static string T_HOParkingAcc = System.Configuration.ConfigurationManager.AppSettings["T_HOParkingAcc"];
        public static string T_BranchId = System.Configuration.ConfigurationManager.AppSettings["T_BranchId"];
        public static string T_LogResponse = System.Configuration.ConfigurationManager.AppSettings["T_LogResponse"];

        public static string T_ChargeCode = System.Configuration.ConfigurationManager.AppSettings["T_ChargeCode"];
        public static string T_ChargeCodeWaive = System.Configuration.ConfigurationManager.AppSettings["T_ChargeCodeWaive"];

        public static string T_ChargeType = System.Configuration.ConfigurationManager.AppSettings["T_ChargeType"];

        public static string FtpOn = System.Configuration.ConfigurationManager.AppSettings["FtpOn"];

        public static string T_SmsUrl = System.Configuration.ConfigurationManager.AppSettings["T_SmsUrl"];
        public static string T_LoginIdSms = System.Configuration.ConfigurationManager.AppSettings["T_LoginIdSms"];
        public static string T_PasswordSms = System.Configuration.ConfigurationManager.AppSettings["T_PasswordSms"];
        /// <summary>
        /// Convert.ToBoolean accepts "true"/"false" in any case with surrounding whitespace. Any
        /// other text, such as "1" or "yes", throws FormatException during type initialization.
        /// This holds for every bool setting in this class.
        /// </summary>
        public static bool CBSIsSSL = Convert.ToBoolean(System.Configuration.ConfigurationManager.AppSettings["CBSIsSSL"] ?? "False");

        /// <summary>
        /// A key name, not a config value, despite sitting in the CBS block.
        /// </summary>
        public static string SessionIceFileList = "SessionIceFileList";
        #endregion

        #region Session Parameters
        /// <summary>
        /// Session key names, held in non-const static fields, unlike the constant block above.
        /// </summary>
        public static string BATCH_NO = "batchno";
        public static string EFT_ITEMS = "checkinfo";
        public static string EDR_ID = "edrId";
        public static string TYPE = "type";
        public static string BATCH_ID = "batchId";
        public static string CURRENT_INDEX = "curindex";

        //return inward entry
        public static string RETURN_REASONS = "return_reason";
        public static string TRANSACTION_BY_APP = "transaction_by_app";
        public static string TRANSACTION_CODES_DICT = "transaction_codes_dict";
        public static string CHANGE_CODES = "change_codes";
        public static string DISTRICT = "district";

        public static string PassPolicy = "PassPolicy";
        public static string Role_Type = "roleType";
        public static string MaxBranch = "MaxBranch";
        //Outward Creation Info
        public static string Message_Type = "msgType";

        public static string OwnBankName = System.Configuration.ConfigurationManager.AppSettings["OwnBankName"];
        /// <summary>
        /// Fixed branch code "000", not read from config.
        /// </summary>
        public static string DefaultBranch = "000";
        public static string BangladeshBank = System.Configuration.ConfigurationManager.AppSettings["BB"];
        public static string OutSendAfterCreate = System.Configuration.ConfigurationManager.AppSettings["OutSendAfterCreate"];
        public static string ContactPdf = System.Configuration.ConfigurationManager.AppSettings["Contact"] ?? "";
        public static string ContactMail = System.Configuration.ConfigurationManager.AppSettings["ContactMail"] ?? "";
        public static string InwardPdfHeader = System.Configuration.ConfigurationManager.AppSettings["InwardPdfHeader"] ?? "";
        public static string OutSenderInfo = System.Configuration.ConfigurationManager.AppSettings["OutSenderInfo"] ?? "";
        /// <summary>
        /// Raw config text for the sender account length, defaulting to "20". It must stay declared
        /// before OutSenderAcc. If it came later, it would still be null when read there,
        /// Convert.ToInt32(null) would give 0, and OutSenderAcc would end up null.
        /// </summary>
        static string configOutSenderAcc = System.Configuration.ConfigurationManager.AppSettings["OutSenderAcc"] ?? "20";
        /// <summary>
        /// Caps the configured value at 20 but keeps the original text when it is within the cap.
        /// "25" becomes "20", "15" stays "15", and " 15" stays " 15" because Convert.ToInt32
        /// tolerates the spaces. Negative numbers pass through unchanged. Non-numeric text throws
        /// FormatException at type initialization.
        /// </summary>
        public static string OutSenderAcc = Convert.ToInt32(configOutSenderAcc) > 20 ? "20" : configOutSenderAcc;
        static string configOutReceiverAccLen = System.Configuration.ConfigurationManager.AppSettings["OutReceiverAccLen"] ?? "17";
        /// <summary>
        /// Same clamping as above, with 17 as both default and maximum. "30" becomes "17" and "12"
        /// stays "12".
        /// </summary>
        public static string OutReceiverAccLen = Convert.ToInt32(configOutReceiverAccLen) > 17 ? "17" : configOutReceiverAccLen;
        /// <summary>
        /// Defaults to the text "30" but, unlike the two fields above, is not parsed or capped
        /// here.
        /// </summary>
        public static string OutSenderName = System.Configuration.ConfigurationManager.AppSettings["OutSenderName"] ?? "30";
        /// <summary>
        /// Text-valued switch whose default is the OPERATION_FAILURE string "false".
        /// </summary>
        public static string OutAccUpdate = System.Configuration.ConfigurationManager.AppSettings["OutAccUpdate"] ?? OPERATION_FAILURE;
        /// <summary>
        /// Kept as text. Any numeric parsing happens in the code that reads it.
        /// </summary>
        public static string EmailMaxLength = System.Configuration.ConfigurationManager.AppSettings["EmailMaxLength"] ?? "100";
        public static string ReportRdlcPath = System.Configuration.ConfigurationManager.AppSettings["ReportRdlcPath"] ?? "";
        public static string ReportExclude = System.Configuration.ConfigurationManager.AppSettings["ReportExclude"] ?? "";

        /// <summary>
        /// Both row limits are held as strings defaulting to "500". Callers parse them.
        /// </summary>
        public static string MaxOutExcel = System.Configuration.ConfigurationManager.AppSettings["MaxOutExcel"] ?? "500";
        public static string MaxOutExcelOne2Many = System.Configuration.ConfigurationManager.AppSettings["MaxOutExcelOne2Many"] ?? "500";

        public static string CompanyInfoInOutwardExcel = System.Configuration.ConfigurationManager.AppSettings["CompanyInfoInOutwardExcel"] ?? OPERATION_SUCCESS;

        /// <summary>
        /// MakerCanCheck is a string switch defaulting to "true", while MakerCheckerLimit right
        /// below is a real bool defaulting to false.
        /// </summary>
        public static string MakerCanCheck = System.Configuration.ConfigurationManager.AppSettings["MakerCanCheck"] ?? OPERATION_SUCCESS;
        public static bool MakerCheckerLimit = Convert.ToBoolean(System.Configuration.ConfigurationManager.AppSettings["MakerCheckerLimit"] ?? "False");


        public static string Zone = System.Configuration.ConfigurationManager.AppSettings["Zone"] ?? OPERATION_FAILURE;

        public static string InwardCSV = System.Configuration.ConfigurationManager.AppSettings["InwardCSV"] ?? OPERATION_FAILURE;

        /// <summary>
        /// Defaults to the text "off" rather than a true/false value.
        /// </summary>
        public static string PasswordPolicyEnforce = System.Configuration.ConfigurationManager.AppSettings["PasswordPolicy"] ?? "off";

        /// <summary>
        /// Parsed to int at initialization, with 1 when the key is absent. A non-numeric value
        /// throws FormatException.
        /// </summary>
        public static int OutRetMaxDay = Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["OutRetMaxDay"] ?? "1");

        public static string ADServer = System.Configuration.ConfigurationManager.AppSettings["ADServer"] ?? String.Empty;
        /// <summary>
        /// Each bool here defaults to false when its key is absent. ConfigureBACH1 also decides
        /// which session list becomes Sessions further down.
        /// </summary>
        public static bool ConcurrentLoginAllowed = Convert.ToBoolean(System.Configuration.ConfigurationManager.AppSettings["ConcurrentLoginAllowed"] ?? "False");
        public static bool NeedCBSIntegrationOutward = Convert.ToBoolean(System.Configuration.ConfigurationManager.AppSettings["NeedCBSIntegrationOutward"] ?? "False");
        public static bool NeedCBSIntegrationInward = Convert.ToBoolean(System.Configuration.ConfigurationManager.AppSettings["NeedCBSIntegrationInward"] ?? "False");
        public static bool ConfigureBACH1 = Convert.ToBoolean(System.Configuration.ConfigurationManager.AppSettings["ConfigureBACH1"] ?? "False");
        public static bool ConfigureSenderMailer = Convert.ToBoolean(System.Configuration.ConfigurationManager.AppSettings["ConfigureSenderMailer"] ?? "False");
        public static bool ConfigureReceiverMailer = Convert.ToBoolean(System.Configuration.ConfigurationManager.AppSettings["ConfigureReceiverMailer"] ?? "False");
        public static string ApiDataInsertingBranchRt = System.Configuration.ConfigurationManager.AppSettings["ApiDataInsertingBranchRt"] ?? string.Empty;
        public static bool CBSAccConverterAPIActive = Convert.ToBoolean(System.Configuration.ConfigurationManager.AppSettings["CBSAccConverterAPIActive"] ?? "False");
        public static string CBSAccConverterAPI = System.Configuration.ConfigurationManager.AppSettings["CBSAccConverterAPI"] ?? string.Empty;
        public static string CBSAccConverterAPIKey = System.Configuration.ConfigurationManager.AppSettings["CBSAccConverterAPIKey"] ?? string.Empty;
        /// <summary>
        /// Relative page used when no HomePageLink is configured.
        /// </summary>
        public static string HomePageLink = System.Configuration.ConfigurationManager.AppSettings["HomePageLink"] ?? "About.aspx";
        /// <summary>
        /// Stored as text in the "5:00pm" style. Nothing here parses it into a time.
        /// </summary>
        public static string DayClosingTime = System.Configuration.ConfigurationManager.AppSettings["DayClosingTime"] ?? "5:00pm";
        public static string CBSRoutineId = System.Configuration.ConfigurationManager.AppSettings["CBSRoutineId"] ?? "eft_ac";
        #endregion

        #region Mailer Configuration

        /// <summary>
        /// Reads the custom MailerConfig section and casts it to NameValueCollection. If the
        /// section is absent, GetSection returns null and the first indexer below throws
        /// NullReferenceException during type initialization. If the handler returns another type,
        /// the cast throws InvalidCastException. It must stay declared above every field that reads
        /// it.
        /// </summary>
        private static NameValueCollection mailerConfiguration = (NameValueCollection)ConfigurationManager.GetSection("MailerConfig");

        public static string SMTPHost = mailerConfiguration["SMTPHost"] ?? "";
        /// <summary>
        /// Port 0 when not configured. Parsed at initialization, so non-numeric text throws.
        /// </summary>
        public static int SMTPPort = Convert.ToInt32(mailerConfiguration["SMTPPort"] ?? "0");


        public static string DefaultMailSenderAddr = mailerConfiguration["DefaultMailSenderAddr"] ?? "";
        public static string DefaultMailSenderDisplayName = mailerConfiguration["DefaultMailSenderDisplayName"] ?? "";
        /// <summary>
        /// Every mail setting in this region falls back to "" when its key is missing. A blank
        /// value therefore cannot be told apart from an absent one.
        /// </summary>
        public static string DefaultMailSenderPass = mailerConfiguration["DefaultMailSenderPass"] ?? "";

        public static bool MailerSSL = Convert.ToBoolean(mailerConfiguration["MailerSSL"] ?? "False");

        public static string MailSubject = mailerConfiguration["MailSubject"] ?? "";
        public static string MailGreeting = mailerConfiguration["MailGreeting"] ?? "";

        /// <summary>
        /// Numbered _1/_2 entries are stored as separate strings. How each pair is combined is
        /// decided by the code that reads them.
        /// </summary>
        public static string MailSenderOutCredit_1 = mailerConfiguration["MailSenderOutCredit_1"] ?? "";
        public static string MailSenderOutCredit_2 = mailerConfiguration["MailSenderOutCredit_2"] ?? "";
        public static string MailSenderOutDebit_1 = mailerConfiguration["MailSenderOutDebit_1"] ?? "";
        public static string MailSenderOutDebit_2 = mailerConfiguration["MailSenderOutDebit_2"] ?? "";
        public static string MailSenderInCredit_1 = mailerConfiguration["MailSenderInCredit_1"] ?? "";
        public static string MailSenderInCredit_2 = mailerConfiguration["MailSenderInCredit_2"] ?? "";
        public static string MailSenderInRetCredit_1 = mailerConfiguration["MailSenderInRetCredit_1"] ?? "";
        public static string MailSenderInRetCredit_2 = mailerConfiguration["MailSenderInRetCredit_2"] ?? "";
        public static string MailSenderInRetDebit_1 = mailerConfiguration["MailSenderInRetDebit_1"] ?? "";
        public static string MailSenderInRetDebit_2 = mailerConfiguration["MailSenderInRetDebit_2"] ?? "";

        public static string MailReceiverOutCredit_1 = mailerConfiguration["MailReceiverOutCredit_1"] ?? "";
        public static string MailReceiverOutCredit_2 = mailerConfiguration["MailReceiverOutCredit_2"] ?? "";
        public static string MailReceiverOutDebit_1 = mailerConfiguration["MailReceiverOutDebit_1"] ?? "";
        public static string MailReceiverOutDebit_2 = mailerConfiguration["MailReceiverOutDebit_2"] ?? "";

        public static string MailReceiverInRetDebit_1 = mailerConfiguration["MailReceiverInRetDebit_1"] ?? "";
        public static string MailReceiverInRetDebit_2 = mailerConfiguration["MailReceiverInRetDebit_2"] ?? "";

        public static string MailSenderFooter = mailerConfiguration["MailSenderFooter"] ?? "";
        public static string MailReceiverFooter = mailerConfiguration["MailReceiverFooter"] ?? "";

        public static string MailGreetingEFTUserCreateUpdateReset = mailerConfiguration["MailGreetingEFTUserCreateUpdateReset"] ?? "";

        public static string MailSubjectEFTUserPasswordReset = mailerConfiguration["MailSubjectEFTUserPasswordReset"] ?? "";
        public static string EFTUserPasswordReset_1 = mailerConfiguration["EFTUserPasswordReset_1"] ?? "";
        public static string EFTUserPasswordReset_2 = mailerConfiguration["EFTUserPasswordReset_2"] ?? "";
        public static string MailFooterEFTUserPasswordReset = mailerConfiguration["MailFooterEFTUserPasswordReset"] ?? "";

        public static string MailSubjectEFTUserCreate = mailerConfiguration["MailSubjectEFTUserCreate"] ?? "";
        public static string MailSubjectEFTUserUpdate = mailerConfiguration["MailSubjectEFTUserUpdate"] ?? "";
        public static string EFTUserCreate_1 = mailerConfiguration["EFTUserCreate_1"] ?? "";
        public static string EFTUserUpdate_1 = mailerConfiguration["EFTUserUpdate_1"] ?? "";
        public static string EFTUserCreateUpdate_2 = mailerConfiguration["EFTUserCreateUpdate_2"] ?? "";
        public static string MailFooterEFTUserCreateUpdate = mailerConfiguration["MailFooterEFTUserCreateUpdate"] ?? "";

        public static string MailSubjectEFTUserUnlock = mailerConfiguration["MailSubjectEFTUserUnlock"] ?? "";
        public static string EFTUserUnlock = mailerConfiguration["EFTUserUnlock"] ?? "";
        #endregion

        /// <summary>
        /// Parses the required "Session" appSetting; if the key is missing, Split throws on null.
        /// Entries are separated by ';' and each entry by '-' into exactly five parts: int Value,
        /// Name, From, To, and a comma list of currencies. From and To use TimeSpan format "g" with
        /// invariant culture. For example, "1-First-9:00:00-12:00:00-BDT,USD" gives Value 1, Name
        /// "First", 09:00 to 12:00, and currencies ["BDT","USD"]. A trailing ';' creates an empty
        /// entry and Convert.ToInt32("") throws. A '-' inside a name shifts every later part.
        /// ToList forces parsing now, at type initialization.
        /// </summary>
        private static List<SessionEft> SessionsBACH2 = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Select(System.Configuration.ConfigurationManager.AppSettings["Session"].Split(';'),
            a => new SessionEft()
            {
                Value = Convert.ToInt32(a.Split('-')[0]),
                Name = a.Split('-')[1],
                From = TimeSpan.ParseExact(a.Split('-')[2], "g", System.Globalization.CultureInfo.InvariantCulture),
                To = TimeSpan.ParseExact(a.Split('-')[3], "g", System.Globalization.CultureInfo.InvariantCulture),
                Currencies = System.Linq.Enumerable.ToList(a.Split('-')[4].Split(','))
            }));

        /// <summary>
        /// Same format as above, read from "SessionBACH1". Both lists are parsed eagerly even
        /// though Sessions keeps only one, chosen by ConfigureBACH1. Both keys must therefore be
        /// present and valid even when one list is never used.
        /// </summary>
        private static List<SessionEft> SessionsBACH1 = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Select(System.Configuration.ConfigurationManager.AppSettings["SessionBACH1"].Split(';'),
            a => new SessionEft()
            {
                Value = Convert.ToInt32(a.Split('-')[0]),
                Name = a.Split('-')[1],
                From = TimeSpan.ParseExact(a.Split('-')[2], "g", System.Globalization.CultureInfo.InvariantCulture),
                To = TimeSpan.ParseExact(a.Split('-')[3], "g", System.Globalization.CultureInfo.InvariantCulture),
                Currencies = System.Linq.Enumerable.ToList(a.Split('-')[4].Split(','))
            }));
        //List of sessions from config file
        public static List<SessionEft> Sessions = ConfigureBACH1 ? SessionsBACH1 : SessionsBACH2;

        //the list of currency for outward
        private static string OutwardCurrency = System.Configuration.ConfigurationManager.AppSettings["OutwardCurrency"] ?? "BDT,USD,GBP,EUR,JPY,CAD";
        /// <summary>
        /// Splits on ',' without trimming, so "BDT, USD" yields " USD" with a leading space. The
        /// default gives six codes. An empty configured value is not null, so the default is
        /// skipped and the list holds one empty string.
        /// </summary>
        public static List<string> OutwardCurrencyList = System.Linq.Enumerable.ToList(OutwardCurrency.Split(','));

    }


}

/*
 * Wraps HTTP GET calls to a core banking service: account lookup, new fund transfer input, and
 * authorise, reverse or delete of an existing transfer. Each call puts fixed login settings plus a
 * password read from the ASP.NET session into the query string, downloads the text reply, logs it,
 * and turns it into a response object. Replies containing the configured error token are split on
 * the error parser. Other replies are split on '~' for accounts, or on ',' and '/' for transfers.
 * Exceptions, including index errors from short replies, are caught and returned as unsuccessful
 * responses instead of thrown.
 */
using EFT_Proj.DAL.Entities.T24Entities;
using EFT_Proj.DAL.Repo;
using EFT_Proj.Utilities;
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using System.Web;

namespace EFT_Proj.Helper
{
    public class T24
    {
        /// <summary>
        /// Runs once before the first use of T24 and changes ServicePointManager for the whole app
        /// domain, so every WebClient or HttpWebRequest in the process gets these rules, not only
        /// the calls below.
        /// </summary>
        static T24()
        {
            // A server certificate is accepted only when Settings.CBSIsSSL is true and the chain
            // reports no policy errors; with CBSIsSSL false the callback returns false for every
            // certificate.
            ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) => Settings.CBSIsSSL && sslPolicyErrors == SslPolicyErrors.None;
            ServicePointManager.Expect100Continue = true;
            // This is an assignment, not an OR, so outgoing connections are limited to TLS 1.2
            // alone.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
        }

        /// <summary>
        /// Needs HttpContext.Current with a session, because the inputer password is read from it.
        /// An empty reply, an error-token reply and any exception all give Success = false; only
        /// the error-token case fills ErrorCode.
        /// </summary>
        public static GetAccResponse GetAccount(string accNo)
        {
            try
            {
                using (WebClient client = new WebClient())
                {
                    string rss = (string)HttpContext.Current.Session[DALSettings.CBS_Inputer_Pass];
                    client.QueryString.Add("loginId", Settings.T_LoginId);
                    client.QueryString.Add("password", Settings.T_Password);
                    client.QueryString.Add("rss", rss);
                    client.QueryString.Add("routineId", Settings.CBSRoutineId);
                    client.QueryString.Add("routineParam", accNo);
                    string result = client.DownloadString(Settings.T_GetAcUrl);
                    // Trim also catches whitespace-only replies; the throw is caught below, so the
                    // caller gets "Empty Response: Invalid Account" as ErrorMessage.
                    if (string.IsNullOrEmpty(result.Trim()))
                    {
                        throw new Exception("Empty Response: Invalid Account");
                    }

                    // Logged before the reply is judged, so error replies are written too.
                    Log(result, client.QueryString);
                    if (result.Contains(Settings.T_ErrorToken))
                    {
                        // ErrorCode is the text after the first parser occurrence, up to the next
                        // one. With a parser of '|', "x|E12|y" gives "E12"; a reply without the
                        // parser gives "N/A".
                        string[] data = result.Split(new string[] { Settings.T_ErrorParser }, StringSplitOptions.None);
                        return new GetAccResponse()
                        {
                            Success = false,
                            ErrorCode = data.Count() > 1 ? data[1] : "N/A",
                            ErrorMessage = result
                        };
                    }

                    // Fields are read by position and field 1 is skipped. Mobile and email come
                    // from the end, so extra middle fields do not shift them:
                    // "123~x~Ann~C~Addr~50~p~017~a@b" gives Balance "50", MobileNo "017", Email
                    // "a@b". A reply with fewer than six fields throws IndexOutOfRangeException,
                    // which the catch turns into a failed response.
                    string[] strs = result.Split(new char[] { '~' }, StringSplitOptions.None);
                    return new GetAccResponse()
                    {
                        Success = true,
                        AccNo = strs[0],
                        Name = strs[2],
                        Currency = strs[3],
                        Address = strs[4],
                        Balance = strs[5],
                        MobileNo = strs[strs.Length - 2],
                        Email = strs[strs.Length - 1]
                    };
                }
            }
            catch (Exception ex)
            {
                Log("ERROR ::: ", ex.Message);
                return new GetAccResponse()
                {
                    Success = false,
                    ErrorMessage = ex.Message
                };
            }
        }

        /// <summary>
        /// Writes one entry per request when T_LogResponse is "1": a timestamp, the query rebuilt
        /// as key=value pairs, then the raw reply. The file is T24Log plus today's yyyyMMdd, placed
        /// in the first path returned by getLocalPaths.
        /// </summary>
        private static void Log(string result, NameValueCollection queryString)
        {
            if (Settings.T_LogResponse.Equals("1"))
            {
                try
                {
                    SettingsRepository repo = new SettingsRepository();
                    string logpath = "", logpath2 = "", sqlquerypath = "";
                    repo.getLocalPaths(ref logpath, ref logpath2, ref sqlquerypath);
                    System.IO.File.AppendAllText(System.IO.Path.Combine(logpath, string.Format(@"T24Log{0}.txt", DateTime.Now.ToString("yyyyMMdd"))),
                        DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss ::") +
                        queryString.AllKeys.Aggregate("",
                            (current, key) => current + $"{key}={(key == "password" || key == "rss" ? "***" : queryString[key])}&") +
                        "\r\n" +
                        result +
                        "\r\n"
                    );
                }
                catch (Exception ex)
                {
                    // A failed write is passed to the other Log overload, which drops its own
                    // exceptions, so the write error does not reach the banking call.
                    Log("ERROR ::: ", ex.Message);
                }
            }
        }

        /// <summary>
        /// Used for error text. It writes the timestamp, type and logStr with no separator between
        /// them, so "ERROR ::: " supplies its own spacing. It uses the same switch and file as the
        /// other overload, and any exception while writing is dropped.
        /// </summary>
        public static void Log(string type, string logStr)
        {
            if (Settings.T_LogResponse.Equals("1"))
            {
                try
                {
                    SettingsRepository repo = new SettingsRepository();
                    string logpath = "", logpath2 = "", sqlquerypath = "";
                    repo.getLocalPaths(ref logpath, ref logpath2, ref sqlquerypath);
                    System.IO.File.AppendAllText(System.IO.Path.Combine(logpath, string.Format(@"T24Log{0}.txt", DateTime.Now.ToString("yyyyMMdd"))),
                        DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss ::") +
                        type +
                        logStr +
                        "\r\n"
                    );
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Returns the T24 transaction id on success. BridgeError is true for an error-token reply
        /// or an exception. It is false when a transfer reply was parsed, whatever status that
        /// reply reported.
        /// </summary>
        public static FtResponse FundTransfer(
            string ftVersion,
            string ftMode,
            string drAcc,
            string crAcc,
            string txId,
            string cbsBranchId,
            string currency,
            string amount,
            string details,
            string t24TxId,
            bool includeChargeParams,
            bool shouldCharge,
            string traceNo,
            string bankname,
            string otherBranch,
            string account,
            string name,
            bool isInward = false,
            bool isOneToMany = false)
        {
            try
            {
                // Matches runs of / \ ~ ! @ # $ % ^ & * ( ) ; : . , ' | - _ + = so they can be
                // deleted from ids, accounts and free text. Since '~' separates the paymentDetails
                // fields, removing it from traceNo and details keeps those values from adding
                // fields.
                var regex = new Regex("[/\\\\~!@#$%^&*();:.,'|\\-_+=]+", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Compiled | RegexOptions.IgnorePatternWhitespace);
                // Trim on a null traceNo, bankname, otherBranch or name throws, ending in the
                // catch with BridgeError = true.
                traceNo = regex.Replace(traceNo.Trim(), "").subStringOurs(34);
                bankname = bankname.Trim().subStringOurs(34);
                otherBranch = otherBranch.Trim().subStringOurs(34);
                name = regex.Replace(name.Trim(), "").subStringOurs(34);
                // details is cleaned of the matched characters only; it is not trimmed or passed
                // through subStringOurs here, and the one-to-many branch sends it as is.
                details = regex.Replace(details, "");
                using (WebClient client = new WebClient())
                {
                    string rss = (string)HttpContext.Current.Session[DALSettings.CBS_Inputer_Pass];
                    client.QueryString.Add("loginId", Settings.T_LoginId);
                    client.QueryString.Add("password", Settings.T_Password);
                    client.QueryString.Add("rss", rss);
                    client.QueryString.Add("ftVersion", ftVersion);
                    // This method always sends "I", the one value DelRevAuth refuses.
                    client.QueryString.Add("ftFunction", "I");
                    client.QueryString.Add("ftMode", ftMode);
                    client.QueryString.Add("requestId", regex.Replace(txId, ""));
                    client.QueryString.Add("transactionType", Settings.T_FtTxType);
                    client.QueryString.Add("ftCompanyId", regex.Replace(cbsBranchId, ""));
                    client.QueryString.Add("debitAccount", regex.Replace(drAcc.Trim(), ""));
                    client.QueryString.Add("debitCurrency", currency);
                    client.QueryString.Add("creditAccount", regex.Replace(crAcc.Trim(), ""));
                    client.QueryString.Add("amount", amount);
                    client.QueryString.Add("debitNarration", isInward ? "EFT Inward" : "EFT Outward");
                    client.QueryString.Add("creditNarration", isInward ? "EFT Inward" : "EFT Outward");
                    if (isOneToMany)
                    {
                        // Sends four '~'-separated fields: details, or "BLANK" when empty,
                        // followed by three "." fields, e.g. "Salary~.~.~.".
                        client.QueryString.Add("paymentDetails", string.IsNullOrEmpty(details) ? $"{"BLANK"}~.~.~." : $"{details}~.~.~.");
                    }
                    else
                    {
                        // The four fields are details (inward) or account (outward), then bank
                        // name, branch, and trace number or "." when empty. An outward call with
                        // account "123", bank "B", branch "Br" and no trace gives "123~B~Br~.".
                        client.QueryString.Add("paymentDetails", $"{(isInward ? details.subStringOurs(30) : account.subStringOurs(30))}~{bankname.subStringOurs(30)}~{otherBranch.subStringOurs(30)}~{(string.IsNullOrEmpty(traceNo) ? "." : traceNo.subStringOurs(30))}");
                    }

                    if (!string.IsNullOrEmpty(t24TxId))
                    {
                        client.QueryString.Add("txnId", t24TxId);
                    }

                    // With includeChargeParams false no charge keys are sent; when it is true,
                    // shouldCharge picks either the full charge set billed to drAcc or only the
                    // waive charge code.
                    if (includeChargeParams)
                    {
                        if (shouldCharge)
                        {
                            client.QueryString.Add("chargesAcctNo", drAcc);
                            client.QueryString.Add("chargeCode", Settings.T_ChargeCode);
                            client.QueryString.Add("chargeType", Settings.T_ChargeType);
                        }
                        else
                        {
                            client.QueryString.Add("chargeCode", Settings.T_ChargeCodeWaive);
                        }
                    }

                    string result = client.DownloadString(Settings.T_FTUrl);
                    Log(result, client.QueryString);
                    if (result.Contains(Settings.T_ErrorToken))
                    {
                        string[] data = result.Split(new string[] { Settings.T_ErrorParser }, StringSplitOptions.None);
                        return new FtResponse()
                        {
                            Success = false,
                            BridgeError = true,
                            ErrorCode = data.Count() > 1 ? data[1] : "N/A",
                            ErrorMessage = result
                        };
                    }

                    // Replies are read as "id/x/status,message". "FT1/a/S,ok" gives T24TxId "FT1"
                    // when "S" equals T_FtSuccess; otherwise it gives ErrorCode "S" and
                    // ErrorMessage "ok". Fewer than three '/' parts, or a failing reply with no
                    // comma, throws and comes back through the catch with BridgeError = true.
                    string[] items = result.Split(new char[] { ',' }, StringSplitOptions.None);
                    string[] strs = items[0].Split(new char[] { '/' });
                    if (strs[2] == Settings.T_FtSuccess)
                    {
                        return new FtResponse()
                        {
                            Success = true,
                            BridgeError = false,
                            T24TxId = strs[0]
                        };
                    }

                    return new FtResponse()
                    {
                        Success = false,
                        BridgeError = false,
                        ErrorCode = strs[2],
                        ErrorMessage = items[1]
                    };
                }
            }
            catch (Exception ex)
            {
                Log("ERROR ::: ", ex.Message);
                return new FtResponse()
                {
                    BridgeError = true,
                    Success = false,
                    ErrorMessage = ex.Message
                };
            }
        }

        /// <summary>
        /// Acts on an existing transfer named by t24TxId, using the authorizer password from the
        /// session rather than the inputer one. "I" and an empty t24TxId are rejected before any
        /// request and end as failed responses through the catch. Unlike FundTransfer, values are
        /// sent without the punctuation cleanup, and BridgeError is not set in any branch here.
        /// </summary>
        public static FtResponse DelRevAuth(string ftFunction, string txId, string cbsBranchId, string t24TxId)
        {
            try
            {
                if (ftFunction == "I")
                {
                    throw new Exception("Invalid FtFunction Value (A-R-D)");
                }

                if (string.IsNullOrEmpty(t24TxId))
                {
                    throw new Exception("Empty txnId");
                }

                using (WebClient client = new WebClient())
                {
                    string rss = (string)HttpContext.Current.Session[DALSettings.CBS_Authorizer_Pass];
                    client.QueryString.Add("loginId", Settings.T_LoginId);
                    client.QueryString.Add("password", Settings.T_Password);
                    client.QueryString.Add("rss", rss);
                    // A and D both send T_FtVersionAuth and R sends T_FtVersionZero; any other
                    // value adds no ftVersion, yet ftFunction is still sent as given.
                    switch (ftFunction)
                    {
                        case "A":
                            {
                                client.QueryString.Add("ftVersion", Settings.T_FtVersionAuth);
                                break;
                            }
                        case "R":
                            {
                                client.QueryString.Add("ftVersion", Settings.T_FtVersionZero);
                                break;
                            }
                        case "D":
                            {
                                client.QueryString.Add("ftVersion", Settings.T_FtVersionAuth);
                                break;
                            }
                    }

                    client.QueryString.Add("ftFunction", ftFunction);
                    client.QueryString.Add("ftCompanyId", cbsBranchId);
                    client.QueryString.Add("txnId", t24TxId);
                    client.QueryString.Add("requestId", txId);
                    string result = client.DownloadString(Settings.T_FTUrl);
                    Log(result, client.QueryString);
                    if (result.Contains(Settings.T_ErrorToken))
                    {
                        string[] data = result.Split(new string[] { Settings.T_ErrorParser }, StringSplitOptions.None);
                        return new FtResponse()
                        {
                            Success = false,
                            ErrorCode = data.Count() > 1 ? data[1] : "N/A",
                            ErrorMessage = result
                        };
                    }

                    // Same "id/x/status,message" parsing as FundTransfer; index errors from a
                    // short reply end in the catch.
                    string[] items = result.Split(new char[] { ',' }, StringSplitOptions.None);
                    string[] strs = items[0].Split(new char[] { '/' });
                    if (strs[2] == Settings.T_FtSuccess)
                    {
                        return new FtResponse()
                        {
                            Success = true,
                            T24TxId = strs[0]
                        };
                    }

                    return new FtResponse()
                    {
                        Success = false,
                        ErrorCode = strs[2],
                        ErrorMessage = items[1]
                    };
                }
            }
            catch (Exception ex)
            {
                Log("ERROR ::: ", ex.Message);
                return new FtResponse()
                {
                    Success = false,
                    ErrorMessage = ex.Message
                };
            }
        }
    }
}

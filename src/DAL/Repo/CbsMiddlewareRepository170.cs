/*
 * Sends balance queries, fund transfers and delete, reverse or authorize actions to the T24 core
 * through the T24 helper. For inward traffic, when the converter setting is on, an account number
 * is first replaced by one from an HTTP account-converter service. If that call throws or its
 * reply is not accepted, the original number is kept. Before the T24 call, a transfer request has
 * its payment narrative cleaned and shortened in place, so the caller's request object is changed.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using EFT_Proj.DAL.Entities.T24Entities;
using EFT_Proj.DAL.Extra;
using EFT_Proj.Helper;
using EFT_Proj.Utilities;

namespace EFT_Proj.DAL.Repo
{
    public class CbsMiddlewareRepository170
    {
        public static GetAccResponse QueryBalance(string accountNumber, bool isInward = false, string branchCode = "")
        {
            // Conversion applies only to inward queries; outward queries go to T24 with the number
            // as given.
            if (isInward && Settings.CBSAccConverterAPIActive)
            {
                bool yes;
                var val = RequetAccountConverterHttpGet(accountNumber, branchCode, out yes);
                if (yes)
                {
                    accountNumber = val;
                }
            }
            
            return T24.GetAccount(accountNumber);
        }

        public static FtResponse SendFtProcessOrValidaeRequest(CbsFtRequestModel mblCbsFtRequest, bool isInward = false, string branchCode = "", bool isDebit = false)
        {
            if (isInward && Settings.CBSAccConverterAPIActive)
            {
                // isDebit picks which side of the transfer is converted; the other account is left
                // as it is.
                var accountNumber = isDebit ? mblCbsFtRequest.DebitAccount : mblCbsFtRequest.CreditAccount;
                bool yes;
                var val = RequetAccountConverterHttpGet(accountNumber, branchCode, out yes);
                if (yes)
                {
                    if (isDebit)
                    {
                        mblCbsFtRequest.DebitAccount = val;
                    }
                    else
                    {
                        mblCbsFtRequest.CreditAccount = val;
                    }
                }
            }

            // Removes whitespace and the characters @ & ' ( ) < > #, puts in a default narrative
            // when nothing is left, and cuts the result to 16 characters; for example 'Pay (rent)
            // #12' becomes 'Payrent12'.
            mblCbsFtRequest.PaymentDetailsOrInfo = Regex.Replace(mblCbsFtRequest.PaymentDetailsOrInfo ?? "", @"(\s+|@|&|'|\(|\)|<|>|#)", "");

            mblCbsFtRequest.PaymentDetailsOrInfo = String.IsNullOrEmpty(mblCbsFtRequest.PaymentDetailsOrInfo) ? "BEFTN TXN" : mblCbsFtRequest.PaymentDetailsOrInfo;
            mblCbsFtRequest.PaymentDetailsOrInfo = mblCbsFtRequest.PaymentDetailsOrInfo.Substring(0, Math.Min(mblCbsFtRequest.PaymentDetailsOrInfo.Length, 16));

            return T24.FundTransfer(mblCbsFtRequest.FtVersion, mblCbsFtRequest.FtMode, mblCbsFtRequest.DebitAccount, mblCbsFtRequest.CreditAccount, mblCbsFtRequest.txId,
                mblCbsFtRequest.CBSBranchOrCompanyId, mblCbsFtRequest.CurrencyName, mblCbsFtRequest.Amount, mblCbsFtRequest.PaymentDetailsOrInfo, mblCbsFtRequest.t24TxId,
                mblCbsFtRequest.IncludeChargeParams, mblCbsFtRequest.ShouldCharge, mblCbsFtRequest.TraceNumber, mblCbsFtRequest.BankName, mblCbsFtRequest.OtherBranch, mblCbsFtRequest.Account,
                mblCbsFtRequest.Name, mblCbsFtRequest.IsInward, mblCbsFtRequest.IsOneToMany);
        }
        /// <summary>
        /// Passes the function code and identifiers straight to T24, with no account conversion or
        /// narrative cleanup.
        /// </summary>
        public static FtResponse SendFtDelRevAuthRequest(string ftFunction, string txId, string cbsBranchId, string t24TxId)
        {
            return T24.DelRevAuth(ftFunction, txId, cbsBranchId, t24TxId);
        }

        /// <summary>
        /// Returns the converted number and sets isSuccess true only when the reply contains no
        /// ':'. Any exception gives null with isSuccess false, which callers treat as no
        /// conversion.
        /// </summary>
        private static string RequetAccountConverterHttpGet(string accountNumber,string branchCode, out bool isSuccess)
        {
            isSuccess = false;
            try
            {
                string url = string.Format(Settings.CBSAccConverterAPI, accountNumber, branchCode, Settings.CBSAccConverterAPIKey);
                // A second URL, with the key replaced by ***, is built only for logging, so the
                // key stays out of the log.
                string logUrl = string.Format(Settings.CBSAccConverterAPI, accountNumber, branchCode, "***");
                T24.Log(" Requesting AccountConverterApiUrl::: ", logUrl);
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
                httpWebRequest.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
                using (HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse())
                {
                    using (Stream stream = httpWebResponse.GetResponseStream())
                    {
                        using (StreamReader streamReader = new StreamReader(stream))
                        {
                            string resultStr = streamReader.ReadToEnd();
                            T24.Log(" Response AccountConverterApi::: ", resultStr);
                            if (!resultStr.Contains(':'))
                            {
                                isSuccess = true;
                            }
                            // Drops the text before the first '~' and joins the rest, so 'A~12~34'
                            // yields '1234'; this value is returned even when isSuccess is false.
                            return  String.Join("", resultStr.Split('~').Skip(1)).Trim();
                        }
                    }
                    
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}

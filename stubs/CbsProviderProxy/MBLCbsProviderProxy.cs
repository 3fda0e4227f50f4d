// Stand-in for the maker's core-banking middleware proxy: a small working replacement written from
// this project's callers. Each call is an HTTP GET to the core-banking stand-in (stubs/CbsServer) at
// the URLs of the appSettings T_GetAcUrl (balance) and T_FTUrl (transfer, delete, authorise).
// Transfers are keyed by the caller's trace id, prefixed OUT/IN so outward and inward ids can't clash.
// A CBS error is thrown as an Exception carrying the CBS message.
using System;
using System.Configuration;
using System.Globalization;
using System.Net;
using Commlink.Bacps.CbsMiddleware.CbsProviderProxy.Types.MBL;

namespace Commlink.Bacps.CbsMiddleware.CbsProviderProxy.ProxyBL
{
    public class MBLCbsProviderProxy
    {
        public MblCbsFtResponse SendOutwardFundTransferRequest(MblCbsFtRequest request)
        {
            return Transfer(request, "OUT", "1");
        }

        // Replaces the earlier transfer of the same trace id, if one is still unauthorised.
        public MblCbsFtResponse SendOutwardFundTransferEditRequest(MblCbsFtRequest request)
        {
            string answer = Call("T_FTUrl", "ftFunction", "D", "requestId", "OUT" + request.CallerTraceIdId, "ftCompanyId", request.InternalBranchCode);
            if (answer.StartsWith("ERROR") && !answer.Contains("TXN_NOT_FOUND")) Check(answer);
            return Transfer(request, "OUT", "1");
        }

        public MblCbsFtResponse SendOutwardFundTransferValidateRequest(MblCbsFtRequest request)
        {
            return Transfer(request, "OUT", "0");
        }

        public void SendOutwardDeleteRequest(string callerTraceId, string internalBranchCode)
        {
            Act("D", "OUT" + callerTraceId, internalBranchCode);
        }

        public void SendOutwardAuthorizationRequest(string callerTraceId, string internalBranchCode)
        {
            Act("A", "OUT" + callerTraceId, internalBranchCode);
        }

        // An uncleared collection drops the transfer; a cleared one waits for its authorisation.
        public void SendOutwardCollectionRequest(string callerTraceId, string internalBranchCode, bool isCleared)
        {
            if (!isCleared) Act("D", "OUT" + callerTraceId, internalBranchCode);
        }

        public void SendOutwardCollectionAuthorizationRequest(string callerTraceId, string internalBranchCode)
        {
            Act("A", "OUT" + callerTraceId, internalBranchCode);
        }

        public MblCbsFtResponse SendInwardFundTransferRequest(MblCbsFtRequest request)
        {
            return Transfer(request, "IN", "1");
        }

        public void SendInwardAuthorizationRequest(string callerTraceId, string internalBranchCode)
        {
            Act("A", "IN" + callerTraceId, internalBranchCode);
        }

        public MblBalanceQueryResponse QueryBalance(string accountNumber, string internalBranchCode)
        {
            string[] fields = Check(Call("T_GetAcUrl", "routineParam", accountNumber)).Split('~');
            return new MblBalanceQueryResponse { T24AccountNumber = fields[0], AccountHolderName = fields[2], AccountBalance = fields[5] };
        }

        static MblCbsFtResponse Transfer(MblCbsFtRequest request, string prefix, string mode)
        {
            string answer = Check(Call("T_FTUrl", "ftFunction", "I", "ftMode", mode, "requestId", prefix + request.CallerTraceIdId,
                "ftCompanyId", request.InternalBranchCode, "debitAccount", request.DebitAccount, "creditAccount", request.CreditAccount,
                "debitCurrency", request.CurrencyName.ToString(), "amount", request.Amount.ToString("0.00", CultureInfo.InvariantCulture)));
            return new MblCbsFtResponse { CbsFtNo = answer.Split('/')[0] };
        }

        static void Act(string function, string requestId, string internalBranchCode)
        {
            Check(Call("T_FTUrl", "ftFunction", function, "requestId", requestId, "ftCompanyId", internalBranchCode));
        }

        // Answers are "ERROR|code|message" or, for transfers, "txnId/requestId/1,message".
        static string Check(string answer)
        {
            if (string.IsNullOrWhiteSpace(answer) || answer.StartsWith("ERROR"))
                throw new Exception("CBS: " + answer.Substring(answer.LastIndexOf('|') + 1));
            return answer;
        }

        static string Call(string urlSetting, params string[] query)
        {
            using (var client = new WebClient())
            {
                for (int i = 0; i < query.Length; i += 2)
                    client.QueryString.Add(query[i], query[i + 1] ?? "");
                return client.DownloadString(ConfigurationManager.AppSettings[urlSetting]);
            }
        }
    }
}

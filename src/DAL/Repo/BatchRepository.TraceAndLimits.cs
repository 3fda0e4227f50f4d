/*
 * Builds outgoing DDI entries with their trace numbers, and looks up transaction codes, active
 * users and user limits through the shared DB context. A trace number joins the own bank's routing
 * number, read from the application-level bank list through HttpContext, with the next value of
 * the "edr_trace" sequence. GetTraceNumber and AddDDIItemsToBatch170 both build it the same way,
 * so both need a live HTTP request. AddDDIItemsToBatch170 queues every entry, saves them together
 * and reports the outcome through its out message.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using System.Data;
using EFT_Proj.DAL.EFTModel;
using EFT_Proj.Utilities;
using System.Data.Entity;
using System.Transactions;
using EFT_Proj.DAL.Entities;
using System.Web;
using System.Web.Hosting;
using log4net;

namespace EFT_Proj.DAL.Repo
{
    public partial class BatchRepository : RepositoryBase
    {
        public string GetTraceNumber()
        {
            #region Trace Generation

            // HttpContext.Current is null outside a web request, and reading Application from it
            // then throws.
            string ownBank = DALUtilities.GetBankDetailFromAppBankList(HttpContext.Current.Application, Settings.GetOwnBank()).RoutingNo;
            string seq = DB.GetSequenceNumber("edr_trace", 1).ToString();
            // A sequence value of 42 pads to "0000042" and follows subStringOurs(8) of the routing
            // number. PadLeft never shortens, so a value longer than seven digits makes a longer
            // trace.
            string trace = ownBank.subStringOurs(8) + seq.PadLeft(7, '0');
            return trace;

            #endregion
        }

        public List<DDIOut> AddDDIItemsToBatch170(List<EdrOutExcel> trList, DDIBatchOut newBatch, long BranchId, Dictionary<string, BankDetail> bankList, out string mess)
        {
            var ddis = new List<DDIOut>();
            try
            {
                foreach (EdrOutExcel tr in trList)
                {
                    int addNot = 0, cAdr = 0;
                    DDIOut ddi;

                    // AdrCount and AdrIndicator become 1 only when the row has payment info;
                    // otherwise both stay 0.
                    if (!string.IsNullOrEmpty(tr.PaymentInfo))
                    {
                        addNot = 1;
                        cAdr = 1;
                    }
                    // The receiving bank's short name is looked up by the first three characters
                    // of ReceivingBankRt. A missing key throws, and the catch below then ends the
                    // whole call. PaymentInfo always gets the sender prefix, even when the row's
                    // info is empty.
                    ddi = new DDIOut
                    {
                        DfiAccountNumber = tr.DfiAccountNumber,
                        ReceivingBankRt = tr.ReceivingBankRt,
                        AdrCount = cAdr,
                        AdrIndicator = addNot,
                        BranchIdFK = BranchId,
                        Status = 1,
                        DDIBatchOutIdFK
                            = newBatch.DDIBatchOutId,
                        TransactionCode = tr.TransactionCode,
                        ReceiverId = tr.ReceiverId,
                        ReceiverName = tr.ReceiverName,
                        PaymentInfo = "Sender " + tr.SenderName + ": " + tr.PaymentInfo,
                        CreationDate = DateTime.Now,
                        SettlementDate = newBatch.EffectiveEntryDate,
                        RecvBankName = bankList[tr.ReceivingBankRt.Substring(0, 3)].ShortName,
                        RecvBranchName = tr.ReceiverBranchName,
                        SenderName = tr.SenderName,
                        AccountFrom = tr.SenderAcc,
                        AdviceNo = tr.AdviceNo,
                        SenderEmail = tr.SenderEmail,
                        ReceiverEmail = tr.ReceiverEmail,
                        Amount = tr.AmountDr
                    };

                    // The sender prefix is added before subStringOurs(80) runs, so the prefix
                    // counts toward that length.
                    ddi.PaymentInfo = ddi.PaymentInfo.subStringOurs(80);
                    string ownBank = DALUtilities.GetBankDetailFromAppBankList(HttpContext.Current.Application, Settings.GetOwnBank()).RoutingNo;
                    // The sequence is called once per entry, so each entry gets its own trace
                    // value.
                    string seq = DB.GetSequenceNumber("edr_trace", 1).ToString();

                    ddi.TraceNumber = ownBank.subStringOurs(8) + seq.PadLeft(7, '0');
                    DB.DDIOuts.Add(ddi);
                    ddis.Add(ddi);
                }

                // The loop only adds entries to the context. This single save writes them all, and
                // a failure here also goes to the catch.
                SaveAll();
            }
            catch (Exception ex)
            {
                // On failure the method returns null, and mess holds the error text plus one level
                // of inner exception message.
                mess = ex.Message;
                if (ex.InnerException != null)
                {
                    mess += " >> " + ex.InnerException.Message;
                }

                return null;
            }
            mess = "Success";
            return ddis;
        }

        internal bool GetIsDebitByTransactionCode(int transactionCode)
        {
            try
            {
                // For an unknown code FirstOrDefault gives null, and reading IsDebit then throws.
                // The catch turns that, and any database error, into false.
                return DB.TransactionCodes.Where(x => x.Code == transactionCode).FirstOrDefault().IsDebit;
            }
            catch (Exception)
            {
                return false;
            }
        }

        internal UserEFT GetUserByUserName(string userName)
        {
            // Only users whose ActivityStatus equals ACTIVITY_STATUS_YES match; with no match it
            // returns null.
            return DB.UserEFTs.Where(x => x.Name == userName && x.ActivityStatus == GlobalValues.ACTIVITY_STATUS_YES).FirstOrDefault();
        }

        internal UserLimit GetUserLimitByUserIdAndCurrency(long userId, string currencyText)
        {
            // Returns the first limit that matches both user and currency, or null if none does.
            return DB.UserLimits.Where(x => x.UserId == userId && x.Currency == currencyText).FirstOrDefault();
        }
    }
}

/*
 * Finalizes outgoing batches and reads, checks and creates the EdrOut items inside them, all
 * through the shared DB context and SaveAll. AddItemsToBatch and AddItemsToBatch140 store
 * spreadsheet rows as items in MakerPosted status, after ValidateEdrOutItem has checked each row.
 * At checker time a batch goes back to MakerRemake if any item needs remaking, otherwise to
 * ReadyToSend. The one-to-many variant first posts a single CBS transfer and then mails senders
 * and receivers. FinalizeRemakeBatch returns a batch to CheckerReady once no item is left in
 * MakerRemake.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using EFT_Proj.DAL.EFTModel;
using EFT_Proj.DAL.Entities;
using EFT_Proj.DAL.Extra;
using EFT_Proj.Mailer;
using EFT_Proj.Utilities;

namespace EFT_Proj.DAL.Repo
{
    public partial class BatchRepository : RepositoryBase
    {
        /// <summary>
        /// Returns true with error holding "Success: " plus the outcome, or false with "Failed: "
        /// plus the exception message. An empty batch is deleted. With CBS integration on, the
        /// whole batch is sent to CBS as one transfer before the batch becomes ReadyToSend.
        /// </summary>
        internal bool FinalizeCheckerBatchOneToMany170(long batchid, long checkerId, string ownBankName, out string error)
        {
            error = "Success: ";
            try
            {
                // The list is materialized once because it is enumerated several times below:
                // counted, filtered, summed and looped over for mail.
                var edroutlist = DB.EdrOuts.Where(e => e.BatchOutIdFK == batchid).ToList() as IEnumerable<EdrOut>;
                // Returns before SaveAll is reached, so DeleteBatchOut alone handles an empty
                // batch.
                if (edroutlist.Count() == 0)//empty batch
                {
                    DeleteBatchOut(batchid);
                    error += "Empty Batch Deleted.";
                    return true;
                }

                var dbatch = GetBatchOutById(batchid);
                // A single item marked MakerRemake sends the whole batch back, and in that case
                // nothing is posted to CBS.
                if (edroutlist.Where(i => i.Status == (int)EDROutStatus.MakerRemake).Count() > 0) //goto maker remake
                {
                    dbatch.Status = (int)BatchOutStatus.MakerRemake;
                    dbatch.Locked = false;
                    error += BatchOutStatus.MakerRemake.ToString();
                }
                else
                {
                    if (Settings.NeedCBSIntegrationOutward)
                    {
                        //send money to CBS
                        var edrout = edroutlist.FirstOrDefault();

                        var currencyofBatch = dbatch.Currency;
                        var glOfThisCurrency = CommonUtils.GetGlAccount170(currencyofBatch, 1);
                        // A missing GL record or an empty GL number throws before any request is
                        // sent. The outer catch then reports Failed and no status is saved.
                        if (glOfThisCurrency == null || string.IsNullOrEmpty(glOfThisCurrency.GlAccountNumber))
                        {
                            throw new Exception("No GL Account found for CBS.");
                        }


                        CbsFtRequestModel request = new CbsFtRequestModel();

                        request.FtVersion = Settings.T_FtVersionMakeCheck;
                        // The same request object is sent twice. It goes first with FtMode "0" and
                        // then with "1" further down, and the second send happens only if the
                        // first succeeded.
                        request.FtMode = "0";
                        request.DebitAccount = edrout.AccountFrom;
                        request.CreditAccount = glOfThisCurrency.GlAccountNumber; //Bank GL Account
                        request.txId = edrout.TraceNumber;

                        request.CBSBranchOrCompanyId = glOfThisCurrency.CompanyId;

                        request.CurrencyName = ((Currency)currencyofBatch).ToString();

                        // Credits are summed and printed with two decimals, so items of 100.5 and
                        // 20 give "120.50".
                        request.Amount = edroutlist.Sum(a => a.AmountCr).ToString("0.00");

                        request.PaymentDetailsOrInfo = dbatch.BatchNumberOut;

                        request.t24TxId = null;
                        request.IncludeChargeParams = false;

                        request.ShouldCharge = false;

                        request.TraceNumber = edrout.TraceNumber;//to hold traceno temporarily
                        request.BankName = edrout.RecvBankName;
                        request.OtherBranch = edrout.ReceivingBankRt;
                        // A null account number or receiver name throws here and ends in the
                        // Failed result.
                        request.Account = edrout.DfiAccountNumber.Trim();
                        request.Name = edrout.ReceiverName.Trim();
                        request.IsInward = false; //true for inward ft
                        request.IsOneToMany = true;

                        var ftResponse = CbsMiddlewareRepository170.SendFtProcessOrValidaeRequest(request, false, "", false);

                        if (!ftResponse.Success)
                        {
                            throw new Exception("Acc to Ho Parking-0 Failed:: " + ftResponse.ErrorMessage);
                        }

                        request.FtMode = "1";

                        ftResponse = CbsMiddlewareRepository170.SendFtProcessOrValidaeRequest(request, false, "", false);
                        if (!ftResponse.Success)
                        {
                            throw new Exception("Acc to Ho Parking-1 Failed:: " + ftResponse.ErrorMessage);
                        }

                        // Every item in the batch is tagged with the checker and the T24
                        // transaction id taken from the second response.
                        AddMultipleEdrOutExtraDataForCheckerAndFt(edroutlist.Select(x => x.EdrOutId).ToList(), checkerId, ftResponse.T24TxId, false);
                    }

                    // This point is reached with or without CBS integration, so without it the
                    // batch goes straight to ReadyToSend.
                    dbatch.Status = (int)BatchOutStatus.ReadyToSend;
                    dbatch.Locked = false;
                    error += BatchOutStatus.ReadyToSend.ToString();
                }
                // Status is saved before mails are sent, so a mail failure is noted in the message
                // but still returns true, because the batch has already moved on.
                SaveAll();
                // Mail goes out only when CBS integration is on and the batch is ready to send, with
                // one sender mail and one receiver mail per item. Missing extra data gives an empty address.
                if (Settings.NeedCBSIntegrationOutward && dbatch.Status == (int)BatchOutStatus.ReadyToSend)
                {
                    try
                    {
                    foreach (var edrOut in edroutlist)
                    {
                        // The extra data is looked up per item and supplies both the sender and
                        // the receiver email addresses.
                        var sender = GetEdrOutExtraDataById(edrOut.EdrOutId);
                        var tmailModel = new MailingModel()
                        {
                            TransactionId = edrOut.TraceNumber,
                            BankName = edrOut.RecvBankName,
                            BranchName = edrOut.RecvBranchName,
                            TransactionReceiverName = edrOut.ReceiverName,
                            TransectionAccountNumber = edrOut.DfiAccountNumber,
                            TransactionReference = edrOut.FtNo,
                            InitiationDate = edrOut.CreationDate,
                            TransactionAmount = edrOut.AmountCr,
                            TransactionCurrency = edrOut.BatchOut.Currency,
                            TransactionPaymentInfo = edrOut.PaymentInfo,
                            MailReceiverName = edrOut.SenderName,
                            MailReceiverEmailAddress = sender != null ? sender.SenderEmail : ""
                        };

                        MailDistributor.SendMailToSpecific(tmailModel, checkerId, MailingType.SenderOutCredit);

                        // The receiver mail copies the sender model and overrides only the
                        // originator, the recipient name and the recipient address.
                        MailDistributor.SendMailToSpecific(new MailingModel(tmailModel)
                        {
                            Originator = ownBankName,
                            MailReceiverName = edrOut.ReceiverName,
                            MailReceiverEmailAddress = sender != null ? sender.ReceiverEmail : ""
                        }, checkerId, MailingType.ReceiverOutCredit);
                    }
                    }
                    catch (Exception mailEx)
                    {
                        // The try wraps the whole loop, so the first mail failure skips all
                        // remaining mails, while the method still returns true.
                        error += " Mail not sent: " + mailEx.Message;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                // The message is replaced rather than appended, which drops the "Success: " prefix
                // and any text added before the failure.
                error = "Failed: " + ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Makes the same empty, remake or ready decision as the one-to-many version but posts
        /// nothing to CBS and sends no mail. Here the items are kept as a query instead of a
        /// materialized list.
        /// </summary>
        internal bool FinalizeCheckerBatch(long batchid, out string error)
        {
            error = "Success: ";
            try
            {
                var edroutlist = DB.EdrOuts.Where(e => e.BatchOutIdFK == batchid);
                if (edroutlist.Count() == 0)//empty batch
                {
                    DeleteBatchOut(batchid);
                    error += "Empty Batch Deleted.";
                    return true;
                }

                var dbatch = GetBatchOutById(batchid);
                if (edroutlist.Where(i => i.Status == (int)EDROutStatus.MakerRemake).Count() > 0) //goto maker remake
                {
                    dbatch.Status = (int)BatchOutStatus.MakerRemake;
                    dbatch.Locked = false;
                    error += BatchOutStatus.MakerRemake.ToString();
                }
                else
                {
                    dbatch.Status = (int)BatchOutStatus.ReadyToSend;
                    dbatch.Locked = false;
                    error += BatchOutStatus.ReadyToSend.ToString();
                }
                SaveAll();
                return true;
            }
            catch (Exception ex)
            {
                error = "Failed: " + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Only succeeds when no item of the batch is still in MakerRemake, and then hands the
        /// batch back to the checker unlocked.
        /// </summary>
        internal bool FinalizeRemakeBatch(long batchid, out string error)
        {
            error = "Success: ";
            try
            {
                var edroutlist = DB.EdrOuts.Where(e => e.BatchOutIdFK == batchid);
                // The batch is reached through the first item. A batch with no items makes this
                // null, which throws and is reported as Failed.
                var dbatch = edroutlist.FirstOrDefault().BatchOut;

                if (edroutlist.Count(i => i.Status == (int)EDROutStatus.MakerRemake) > 0)
                {
                    // Returns false with a plain message and no "Success: " prefix, leaving the
                    // batch status untouched.
                    error = "There are still items to Remake";
                    return false;
                }

                //back to checker
                dbatch.Status = (int)BatchOutStatus.CheckerReady;
                dbatch.Locked = false;

                SaveAll();
                // The status text is appended only after SaveAll, so a save failure yields just
                // the Failed message.
                error += BatchOutStatus.CheckerReady.ToString();
                return true;
            }
            catch (Exception ex)
            {
                error = "Failed: " + ex.Message;
                return false;
            }
        }




        /// <summary>
        /// Returns every item of the batch regardless of status, as a materialized list that is
        /// empty when nothing matches.
        /// </summary>
        internal IEnumerable<EdrOut> GetItemsOfABatch(long batchid)
        {
            var batchmembers = DB.EdrOuts.Where(b => b.BatchOutIdFK == batchid).ToList() as IEnumerable<EdrOut>;
            return batchmembers;
        }

        /// <summary>
        /// Filters the batch's items by status and fills CBSRefNumber on each one for display. The
        /// batch itself is handed back through batchOut.
        /// </summary>
        internal IEnumerable<EdrOut> GetItemsOfABatch(long batchid, EDROutStatus edrStatus, out BatchOut batchOut)
        {
            batchOut = DB.BatchOuts.Where(b => b.BatchOutId == batchid).FirstOrDefault();
            var returnitems = batchOut.EdrOuts.Where(e => e.Status == (int)edrStatus).ToList();

            //Collecting additional CBS Ref Number for maker-show-item-details
            if (returnitems != null)
            {
                foreach (var item in returnitems)
                {
                    // The profile's TraceId holds the item id as text, so item 42 is matched
                    // against "42". Items with no matching profile show "N/A".
                    var t24cbstrace = DB.T24CbsTraceIdWiseTransactionProfile.FirstOrDefault(x => x.TraceId == item.EdrOutId.ToString());
                    if (t24cbstrace != null)
                        item.CBSRefNumber = t24cbstrace.CbsFtTxNo;
                    else
                        item.CBSRefNumber = "N/A";
                }
            }

            return returnitems;
        }

        /// <summary>
        /// Unlike the overload above, this version adds no CBS reference and returns an empty list
        /// with a null batchOut when the batch id is unknown.
        /// </summary>
        internal IEnumerable<EdrOut> GetItemsOfABatch170(long batchid, EDROutStatus edrStatus, out BatchOut batchOut)
        {
            batchOut = DB.BatchOuts.Where(b => b.BatchOutId == batchid).FirstOrDefault();
            if (batchOut != null)
            {
                return batchOut.EdrOuts.Where(e => e.Status == (int)edrStatus).ToList();
            }
            return new List<EdrOut>();
        }

        /// <summary>
        /// Reports through the returned text only: "Status Updated to " plus the status on success,
        /// or the exception message, for example when the id is not found and edr is null.
        /// </summary>
        internal string UpdateEdrOutStatus(long edrOutId, EDROutStatus eDROutStatus)
        {
            try
            {
                var edr = GetEdrOutById(edrOutId);
                edr.Status = (int)eDROutStatus;
                SaveAll();
                return "Status Updated to " + eDROutStatus;

            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// Returns null both when no item has the id and when the query throws.
        /// </summary>
        public EdrOut GetEdrOutById(long edrOutId)
        {
            try
            {
                return DB.EdrOuts.Where(i => i.EdrOutId == edrOutId).FirstOrDefault();
            }
            catch (Exception ex)
            {
                return null;
            }
        }
        /// <summary>
        /// Returns the items whose ids appear in the list, an empty list if none match, and null if
        /// the query throws.
        /// </summary>
        public List<EdrOut> GetEdrOutListByIdList(List<long> edrOutIdList)
        {
            try
            {
                return DB.EdrOuts.Where(i => edrOutIdList.Any(x => x == i.EdrOutId)).ToList();
            }
            catch (Exception ex)
            {
                return null;
            }
        }
        /// <summary>
        /// Builds a separate EdrOut from the listed fields of the stored one, so changes made to
        /// the result do not touch the loaded item. Fields not listed, such as FtNo, are left at
        /// their defaults. An unknown id makes ret null, and the exception is turned into a null
        /// return.
        /// </summary>
        public EdrOut GetEdrOutByIdMemberWise(long edrOutId)
        {
            try
            {
                var ret = DB.EdrOuts.Where(i => i.EdrOutId == edrOutId).FirstOrDefault();
                var out1 = new EdrOut()
                {
                    EdrOutId = ret.EdrOutId,
                    DfiAccountNumber = ret.DfiAccountNumber,
                    ReceivingBankRt = ret.ReceivingBankRt,
                    AdrCount = ret.AdrCount,
                    AdrIndicator = ret.AdrIndicator,
                    BranchIdFK = ret.BranchIdFK,
                    Status = ret.Status,
                    BatchOutIdFK = ret.BatchOutIdFK,
                    TransactionCode = ret.TransactionCode,
                    ReceiverId = ret.ReceiverId,
                    ReceiverName = ret.ReceiverName,
                    PaymentInfo = ret.PaymentInfo,
                    CreationDate = ret.CreationDate,
                    SettlementDate = ret.SettlementDate,
                    RecvBankName = ret.RecvBankName,
                    RecvBranchName = ret.RecvBranchName,
                    SenderName = ret.SenderName,
                    AccountFrom = ret.AccountFrom,
                    AdviceNo = ret.AdviceNo,
                    AmountDr = ret.AmountDr,
                    AmountCr = ret.AmountCr,
                    TraceNumber = ret.TraceNumber,
                };

                return out1;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// There is no try here, and the method returns null when no item has the id.
        /// </summary>
        internal EdrOut GetItemDetails(long edrOutid)
        {
            var ret = DB.EdrOuts.Where(b => b.EdrOutId == edrOutid).FirstOrDefault();
            return ret;
        }

        /// <summary>
        /// Only clears the lock and leaves the batch status as it is. An unknown id throws and is
        /// reported with the "Failed:" prefix.
        /// </summary>
        public bool UnlockBatchOut(long batchOutId, out string error)
        {
            error = "Success: ";
            try
            {
                var batch = GetBatchOutById(batchOutId);
                batch.Locked = false;
                DB.SaveChanges();
                return true;
            }
            catch (Exception ex)
            {
                error = "Failed:" + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Runs its checks in order and stops at the first failure, returning false with a message.
        /// Exceptions, such as null text fields, come back as their own message.
        /// </summary>
        internal bool ValidateEdrOutItem(EdrOutExcel edr, string AppType, out string error)
        {
            try
            {
                //one to one check and amount and advice;
                //bank routing;
                error = "";
                // Exactly one of the two amounts must be positive and their sum must be positive.
                // Debit 0 and credit 50 passes, debit 10 and credit 5 fails, both zero fails, and
                // credit 50 with debit -60 fails on the sum of -10.
                if ((edr.AmountDr <= 0.0 && edr.AmountCr <= 0.0) || (edr.AmountDr > 0.0 && edr.AmountCr > 0.0) || (edr.AmountDr + edr.AmountCr <= 0.0))
                {
                    error = string.Format("Invalid Amount ({0},{1})", edr.AmountCr, edr.AmountDr);
                    return false;
                }
                if (edr.AdviceNo < 1)
                {
                    error = string.Format("Invalid Advice No ({0})", edr.AdviceNo);
                    return false;
                }

                // The bank is looked up in the bank list kept in application state, using
                // subStringOurs(3) of the routing number.
                var bankfound = DALUtilities.GetBankDetailFromAppBankList(HttpContext.Current.Application, edr.ReceivingBankRt.subStringOurs(3)) != null;
                if (bankfound == false)
                {
                    error = string.Format("Invalid Bank ({0})", edr.ReceivingBankRt);
                    return false;
                }

                // The message prints the name after "Length" and then its length, for example
                // "Receiver Name LengthABC:3".
                if (CheckRecvName(AppType, edr.ReceiverName))
                {
                    error = string.Format("Receiver Name Length{1}:{0}. Maximum: CCD=22 ,CIE=15 ,CTX=16, PPD=22", edr.ReceiverName.Length, edr.ReceiverName);
                    return false;
                }
                if (edr.ReceiverId.Length > 15)
                {
                    error = string.Format("Receiver Id Length:{0}. Maximum 15", edr.ReceiverId.Length);
                    return false;
                }
                if (edr.DfiAccountNumber.Length > 17)
                {
                    error = string.Format("Receiver A/C Length:{0}. Maximum 17", edr.DfiAccountNumber.Length);
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                error = ex.Message;
                return false;
            }

        }
        /// <summary>
        /// Returns true when the name is too long for the entry type. For example, 23 characters
        /// fails for PPD but 22 passes. Any type other than the four listed always counts as too
        /// long.
        /// </summary>
        private bool CheckRecvName(string appType, string recvName)
        {
            switch (appType)
            {

                case "CCD":
                case "PPD":
                    return recvName.Length > 22;
                case "CIE":
                    return recvName.Length > 15;
                case "CTX":
                    return recvName.Length > 16;
                default:
                    return true;

            }
        }
        /// <summary>
        /// Adds one MakerPosted item per row to an existing batch, whose BatchOutId must already be
        /// set, and saves once after the loop. A failure on any row therefore returns false before
        /// SaveAll runs.
        /// </summary>
        internal bool AddItemsToBatch(List<EdrOutExcel> trList, BatchOut newBatch, long BranchId, Dictionary<string, BankDetail> bankList, out string mess)
        {
            try
            {
                foreach (var edr in trList)
                {
                    int adrIndicator = 0;
                    int adrcnt = 0;
                    // Any payment info sets both the indicator and the count to 1, even though the
                    // stored text below always gains a sender prefix.
                    if (!string.IsNullOrEmpty(edr.PaymentInfo))
                    {
                        adrIndicator = 1; adrcnt = 1; //no multiple info here enough one for cbs
                    }

                    // RecvBankName uses the first three characters of the routing number as a key
                    // into bankList. A missing key throws and ends in a false result.
                    var edroutitem = new EdrOut()
                    {
                        DfiAccountNumber = edr.DfiAccountNumber,
                        ReceivingBankRt = edr.ReceivingBankRt,
                        RecvBranchName = edr.ReceiverBranchName,
                        AdrCount = adrcnt,
                        AdrIndicator = adrIndicator,
                        BranchIdFK = BranchId,
                        Status = (int)EDROutStatus.MakerPosted,
                        BatchOutIdFK = newBatch.BatchOutId,
                        TransactionCode = edr.TransactionCode,
                        ReceiverId = edr.ReceiverId,
                        ReceiverName = edr.ReceiverName,
                        PaymentInfo = "Sender " + edr.SenderName + ": " + edr.PaymentInfo,
                        CreationDate = DateTime.Now,
                        SettlementDate = newBatch.EffectiveEntryDate,
                        RecvBankName = bankList[edr.ReceivingBankRt.Substring(0, 3)].ShortName,
                        SenderName = edr.SenderName,
                        AccountFrom = edr.SenderAcc,
                        AdviceNo = edr.AdviceNo
                    };
                    // The "Sender name: info" text is passed through subStringOurs(80) after it is
                    // built, so the prefix counts toward that limit.
                    edroutitem.PaymentInfo = edroutitem.PaymentInfo.subStringOurs(80);
                    edroutitem.AmountDr = edr.AmountDr;
                    edroutitem.AmountCr = edr.AmountCr;

                    // Each item draws a new value from the "edr_trace" sequence. The trace number
                    // is subStringOurs(8) of the own bank's routing number followed by that value
                    // padded to seven digits, so 123 becomes "0000123".
                    var ownBank = DALUtilities.GetBankDetailFromAppBankList(HttpContext.Current.Application, Settings.GetOwnBank());
                    var tracenoint = DB.GetSequenceNumber("edr_trace", 1);
                    var tracenoo = tracenoint + "";
                    edroutitem.TraceNumber = ownBank.RoutingNo.subStringOurs(8) + tracenoo.PadLeft(7, '0');

                    DB.EdrOuts.Add(edroutitem);
                }
                SaveAll();
            }
            catch (Exception ex)
            {
                mess = ex.Message;
                // The inner exception's message is appended after " >> ", because it often carries
                // the underlying database error.
                if (ex.InnerException != null) mess += " >> " + ex.InnerException.Message;
                return false;
            }

            mess = "Success";
            return true;
        }



        /// <summary>
        /// Builds and saves items exactly as AddItemsToBatch does, but returns the created items in
        /// row order, or null on any failure.
        /// </summary>
        internal List<EdrOut> AddItemsToBatch140(List<EdrOutExcel> trList, BatchOut newBatch, long BranchId, Dictionary<string, BankDetail> bankList, out string mess)
        {
            List<EdrOut> results = new List<EdrOut>();
            try
            {
                foreach (var edr in trList)
                {
                    int adrIndicator = 0;
                    int adrcnt = 0;
                    if (!string.IsNullOrEmpty(edr.PaymentInfo))
                    {
                        adrIndicator = 1; adrcnt = 1; //no multiple info here enough one for cbs
                    }

                    var edroutitem = new EdrOut()
                    {
                        DfiAccountNumber = edr.DfiAccountNumber,
                        ReceivingBankRt = edr.ReceivingBankRt,
                        RecvBranchName = edr.ReceiverBranchName,
                        AdrCount = adrcnt,
                        AdrIndicator = adrIndicator,
                        BranchIdFK = BranchId,
                        Status = (int)EDROutStatus.MakerPosted,
                        BatchOutIdFK = newBatch.BatchOutId,
                        TransactionCode = edr.TransactionCode,
                        ReceiverId = edr.ReceiverId,
                        ReceiverName = edr.ReceiverName,
                        PaymentInfo = "Sender " + edr.SenderName + ": " + edr.PaymentInfo,
                        CreationDate = DateTime.Now,
                        SettlementDate = newBatch.EffectiveEntryDate,
                        RecvBankName = bankList[edr.ReceivingBankRt.Substring(0, 3)].ShortName,
                        SenderName = edr.SenderName,
                        AccountFrom = edr.SenderAcc,
                        AdviceNo = edr.AdviceNo
                    };
                    edroutitem.PaymentInfo = edroutitem.PaymentInfo.subStringOurs(80);
                    edroutitem.AmountDr = edr.AmountDr;
                    edroutitem.AmountCr = edr.AmountCr;

                    var ownBank = DALUtilities.GetBankDetailFromAppBankList(HttpContext.Current.Application, Settings.GetOwnBank());
                    var tracenoint = DB.GetSequenceNumber("edr_trace", 1);
                    var tracenoo = tracenoint + "";
                    edroutitem.TraceNumber = ownBank.RoutingNo.subStringOurs(8) + tracenoo.PadLeft(7, '0');

                    DB.EdrOuts.Add(edroutitem);
                    results.Add(edroutitem);
                }
                SaveAll();
            }
            catch (Exception ex)
            {
                mess = ex.Message;
                if (ex.InnerException != null) mess += " >> " + ex.InnerException.Message;
                return null;
            }

            mess = "Success";
            return results;
        }
    }
}

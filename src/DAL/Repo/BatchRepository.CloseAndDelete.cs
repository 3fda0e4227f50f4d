/*
 * Builds, settles, closes and deletes outward and inward EFT batches and their entry rows through
 * the shared DB context, and logs user actions. AddItemsToBatch170 turns spreadsheet rows into
 * saved EdrOut entries. CloseOutwardBatch (or its variants) then sets the batch status and service
 * class code. FinalizeOutwardBatch or the settlement-date updaters stamp dates on batch and items.
 * ChangeBatchOutToRemake reverses generation so a batch can be rebuilt. Most helpers report
 * failure by returning false or null instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EFT_Proj.Utilities;
using System.Web.Http;
using System.Net.Http;
using System.Data.Entity;
using EFT_Proj.DAL.EFTModel;
using System.Reflection;
using System.Web;
using EFT_Proj.DAL.Entities;

namespace EFT_Proj.DAL.Repo
{
    public partial class BatchRepository : RepositoryBase
    {
        #region new abstractiosn for EFT

        /// <summary>
        /// Converts each spreadsheet row into an EdrOut attached to newBatch, saves them all, then
        /// writes the extra email data per entry. On any exception it returns null with the
        /// exception message (plus the inner message after " &gt;&gt; ") in mess; otherwise mess is
        /// "Success". Entries saved before a failure in the extra-data loop stay saved.
        /// </summary>
        internal List<EdrOut> AddItemsToBatch170(List<EdrOutExcel> trList, BatchOut newBatch, long BranchId, Dictionary<string, BankDetail> bankList, out string mess)
        {

            var edrOutList = new List<EdrOut>();

            try
            {
                foreach (var item in trList)
                {
                    // An addenda record is flagged only when the row carries payment info; both
                    // the indicator and the count then become 1.
                    int AdrIndicator = 0;
                    int AdrCount = 0;

                    if (!string.IsNullOrEmpty(item.PaymentInfo))
                    {
                        AdrIndicator = 1;
                        AdrCount = 1;
                    }

                    // RecvBankName is looked up by the first three characters of the receiving
                    // routing number. A routing number shorter than three characters or a prefix
                    // missing from bankList throws, which lands in the catch below.
                    EdrOut newEdr = new EdrOut
                    {
                        DfiAccountNumber = item.DfiAccountNumber,
                        ReceivingBankRt = item.ReceivingBankRt,

                        RecvBranchName = item.ReceiverBranchName,
                        AdrCount = AdrCount,
                        AdrIndicator = AdrIndicator,

                        BranchIdFK = BranchId,
                        Status = 1,// valid
                        BatchOutIdFK = newBatch.BatchOutId,

                        TransactionCode = item.TransactionCode,

                        ReceiverId = item.ReceiverId,
                        ReceiverName = item.ReceiverName,
                        PaymentInfo = "Sender " + item.SenderName + ": " + item.PaymentInfo,
                        CreationDate = DateTime.Now,
                        SettlementDate = newBatch.EffectiveEntryDate,
                        RecvBankName = bankList[item.ReceivingBankRt.Substring(0, 3)].ShortName,
                        SenderName = item.SenderName,
                        AccountFrom = item.SenderAcc,

                        AdviceNo = item.AdviceNo,

                        SenderEmail = item.SenderEmail,
                        ReceiverEmail = item.ReceiverEmail
                    };

                    // The "Sender name: " prefix is added before this call, so long sender names
                    // leave less room for the payment text itself.
                    newEdr.PaymentInfo = newEdr.PaymentInfo.subStringOurs(80);

                    newEdr.AmountDr = item.AmountDr;
                    newEdr.AmountCr = item.AmountCr;

                    // The trace number is the own bank's routing number passed through
                    // subStringOurs(8), followed by the next "edr_trace" sequence value
                    // left-padded with zeros to seven digits. For example, sequence 42 becomes
                    // "0000042".
                    var traceNum = HttpContext.Current.Application.GetBankDetailFromAppBankList(Settings.GetOwnBank()).RoutingNo;
                    var sequence = DB.GetSequenceNumber("edr_trace", 1).ToString();
                    newEdr.TraceNumber = traceNum.subStringOurs(8) + sequence.PadLeft(7, '0');

                    DB.EdrOuts.Add(newEdr);
                    edrOutList.Add(newEdr);
                }

                // Entries are saved before the loop below because it reads each EdrOutId from the
                // saved entities.
                SaveAll();

                //add edrout extra data
                foreach (var item in edrOutList)
                {
                    AddOrUpdateEroutExtraData(item.EdrOutId, item.SenderEmail, item.ReceiverEmail);
                }

            }
            catch (Exception ex)
            {
                mess = ex.Message;

                if (ex.InnerException != null)
                {
                    mess += " >> " + ex.InnerException.Message;
                }

                return null;
            }

            mess = "Success";
            return edrOutList;
        }

        /// <summary>
        /// set settlement date of batch(usually called after generation) to SettlementDate property of batch
        /// </summary>
        /// <param name="batchID">ID of batch to update</param>
        public void FinalizeOutwardBatch(long batchID, DateTime settDate)
        {
            try
            {
                var batch = DB.BatchOuts.Where(b => b.BatchOutId == batchID).FirstOrDefault();

                if (batch == null)
                    throw new Exception(String.Format("No batch found for id={0}", batchID));

                batch.SettlementDate = settDate;

                batch.Status = 31;

                foreach (var item in batch.EdrOuts)
                    if (item.ItemType == 0)
                        item.SettlementDate = settDate;

                SaveAll();
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("Problem in Batch with id={0}\n{1}", batchID, ex.Message));
            }
        }

        /// <summary>
        /// Unlike FinalizeOutwardBatch, this touches only the ItemType 0 items and leaves the
        /// batch's own SettlementDate and Status unchanged. A non-numeric id throws from
        /// Convert.ToInt64.
        /// </summary>
        internal bool UpdateOutSettlementDate(string id, DateTime settDate)
        {

            var batch = GetBatchOutById(Convert.ToInt64(id));

            foreach (var item in batch.EdrOuts)
                if (item.ItemType == 0)
                    item.SettlementDate = settDate;

            SaveAll();

            return true;
        }
        /// <summary>
        /// The inward counterpart sets the batch date and the date of items with ItemType 10.
        /// </summary>
        internal bool UpdateInSettlementDate(string id, DateTime settDate)
        {

            var batch = GetBatchInById(Convert.ToInt64(id));


            batch.SettlementDate = settDate;

            foreach (var item in batch.EdrIns)
                if (item.ItemType == 10)
                    item.SettlementDate = settDate;

            SaveAll();

            return true;
        }

        /// <summary>
        /// Sets any batch property by name through reflection. An unknown name (GetProperty returns
        /// null) or a value of the wrong type throws inside the try, so the caller just gets false.
        /// </summary>
        internal bool ChangeBatchOutFields(string id, string fieldName, object newValue)
        {
            try
            {
                var batch = GetBatchOutById(Convert.ToInt64(id));

                PropertyInfo prop = batch.GetType().GetProperty(fieldName); // Get the property with the name given
                prop.SetValue(batch, newValue, null); // Set the value of the batch field to new value

                SaveChanges();


                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The session argument defaults to -1, which means keep the batch's current SessionEft and
        /// change only the status.
        /// </summary>
        internal bool FinalizeOutBatch(long id, int status, int session = -1)
        {
            try
            {
                var batch = GetBatchOutById(id);

                batch.Status = status;

                if (session != -1)
                {
                    batch.SessionEft = session;
                }

                SaveChanges();

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Sets the same status on every item of the batch and saves once, so the items change
        /// together or not at all.
        /// </summary>
        internal bool ChangeBatchItemsStatus(string id, int status)
        {
            try
            {
                var batch = GetBatchOutById(Convert.ToInt64(id));

                foreach (var edritem in batch.EdrOuts)
                {
                    edritem.Status = status;
                }
                SaveChanges();

                return true;
            }
            catch (Exception)
            {

                return false;
            }
        }

        internal bool ChangeBatchInFields(string id, string fieldName, object newValue)
        {
            try
            {
                var batch = GetBatchInById(Convert.ToInt64(id));

                PropertyInfo prop = batch.GetType().GetProperty(fieldName); // Get the property with the name given
                prop.SetValue(batch, newValue, null); // Set the value of the batch field to new value

                SaveChanges();


                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void DeleteEdrOutItem(long edrOutId)
        {
            var edrOut = DB.EdrOuts.Where(o => o.EdrOutId == edrOutId).FirstOrDefault();
            DB.EdrOuts.Remove(edrOut);

            DB.SaveChanges();
        }
        /// <summary>
        /// Items are removed before their batch, and one SaveChanges call persists both removals.
        /// </summary>
        public void DeleteBatchWithEdrOutItemList(long batchOutId)
        {
            var edrOuts = DB.EdrOuts.Where(o => o.BatchOutIdFK == batchOutId).ToList();
            DB.EdrOuts.RemoveRange(edrOuts);

            var batchOut = DB.BatchOuts.Where(o => o.BatchOutId == batchOutId).FirstOrDefault();
            DB.BatchOuts.Remove(batchOut);

            DB.SaveChanges();
        }
        public void DeleteEdrOutItemByObj(EdrOut edrOut)
        {
            DB.EdrOuts.Remove(edrOut);
            DB.SaveChanges();
        }

        public void DeleteEdrOutListAndBatch(BatchOut batch, List<EdrOut> edrOuts)
        {
            DB.EdrOuts.RemoveRange(edrOuts);

            DB.BatchOuts.Remove(batch);

            DB.SaveChanges();
        }

        public void DeleteBatchOut(long batchId)
        {
            var batchOut = DB.BatchOuts.Where(o => o.BatchOutId == batchId).FirstOrDefault();

            DB.BatchOuts.Remove(batchOut);

            DB.SaveChanges();
        }

        /// <summary>
        /// An empty batch is deleted and still reports true. Otherwise the debit and credit items
        /// are counted, and the batch is unlocked and set to status 20.
        /// </summary>
        public bool CloseOutwardBatch(long batchId)
        {
            var itemCount = DB.EdrOuts.Where(o => o.BatchOutIdFK == batchId).Count();

            if (itemCount == 0)
            {
                DeleteBatchOut(batchId);
                return true;
            }

            var countAdv = DB.EdrOuts.Where(o => o.BatchOutIdFK == batchId && o.AmountDr > 0.00).Count();
            var countCredit = DB.EdrOuts.Where(o => o.BatchOutIdFK == batchId && o.AmountCr > 0.00).Count();

            var batch = DB.BatchOuts.Where(b => b.BatchOutId == batchId).FirstOrDefault();

            batch.Status = 20; // awaiting approval
            batch.Locked = false;

            // Service class follows the counts. Both kinds present gives 200, debits only gives
            // 225, credits only gives 220. For example, two items with AmountDr and one with
            // AmountCr give 200. If no item has a positive amount, the existing code is kept.
            if (countAdv > 0 && countCredit > 0)
            {
                batch.ServiceClassCode = 200.ToString();
            }
            else if (countAdv > 0 && countCredit == 0)
            {
                batch.ServiceClassCode = 225.ToString();
            }
            else if (countAdv == 0 && countCredit > 0)
            {
                batch.ServiceClassCode = 220.ToString();
            }

            SaveAll();

            return true;
        }
        /// <summary>
        /// Same steps as the overload above, but also hands back the batch's items. On an empty
        /// batch it returns that empty list after deleting the batch.
        /// </summary>
        public bool CloseOutwardBatch(long batchId, out List<EdrOut> edrOutList)
        {
            edrOutList = DB.EdrOuts.Where(o => o.BatchOutIdFK == batchId).ToList();

            if (edrOutList != null && edrOutList.Count == 0)
            {
                DeleteBatchOut(batchId);
                return true;
            }

            var countAdv = DB.EdrOuts.Where(o => o.BatchOutIdFK == batchId && o.AmountDr > 0).Count();
            var countCredit = DB.EdrOuts.Where(o => o.BatchOutIdFK == batchId && o.AmountCr > 0).Count();

            var batch = DB.BatchOuts.Where(b => b.BatchOutId == batchId).FirstOrDefault();

            batch.Status = 20; // awaiting approval
            batch.Locked = false;

            if (countAdv > 0 && countCredit > 0)
            {
                batch.ServiceClassCode = 200.ToString();
            }
            else if (countAdv > 0 && countCredit == 0)
            {
                batch.ServiceClassCode = 225.ToString();
            }
            else if (countAdv == 0 && countCredit > 0)
            {
                batch.ServiceClassCode = 220.ToString();
            }

            SaveAll();

            return true;
        }

        /// <summary>
        /// Differs from CloseOutwardBatch only in setting status 30 instead of 20; the service
        /// class rules are the same.
        /// </summary>
        public bool CloseOutwardBatchForApiparser(long batchId, out List<EdrOut> edrOutList)
        {
            edrOutList = DB.EdrOuts.Where(o => o.BatchOutIdFK == batchId).ToList();

            if (edrOutList != null && edrOutList.Count == 0)
            {
                DeleteBatchOut(batchId);
                return true;
            }

            var countAdv = DB.EdrOuts.Where(o => o.BatchOutIdFK == batchId && o.AmountDr > 0).Count();
            var countCredit = DB.EdrOuts.Where(o => o.BatchOutIdFK == batchId && o.AmountCr > 0).Count();

            var batch = DB.BatchOuts.Where(b => b.BatchOutId == batchId).FirstOrDefault();

            batch.Status = 30;
            batch.Locked = false;

            if (countAdv > 0 && countCredit > 0)
            {
                batch.ServiceClassCode = 200.ToString();
            }
            else if (countAdv > 0 && countCredit == 0)
            {
                batch.ServiceClassCode = 225.ToString();
            }
            else if (countAdv == 0 && countCredit > 0)
            {
                batch.ServiceClassCode = 220.ToString();
            }

            SaveAll();

            return true;
        }


        /// <summary>
        /// True only when one branch row matches both the name and the routing number.
        /// </summary>
        internal bool CheckRecvBranch(string receiverRt, string recvBranch)
        {
            var branch = DB.OtherBranches.Where(i => i.BranchName == recvBranch && i.RoutingNo == receiverRt).FirstOrDefault();

            if (branch == null)
                return false;

            return true;
        }

        internal string GetRecvBranchName(string receiverRt)
        {
            var recvBranchName = string.Empty;

            try
            {
                // When no branch has this routing number, FirstOrDefault returns null and reading
                // BranchName throws. The empty catch then leaves the result as an empty string.
                recvBranchName = DB.OtherBranches.Where(i => i.RoutingNo == receiverRt).FirstOrDefault().BranchName;
            }
            catch (Exception)
            {
            }

            return recvBranchName;
        }

        /// <summary>
        /// Returns null both when no branch matches and when the query fails.
        /// </summary>
        internal Branch GetOwnBranchByRt(string receiverRt)
        {
            try
            {
                var recvBranchName = DB.Branches.Where(i => i.RoutingNumber == receiverRt).FirstOrDefault();

                return recvBranchName;
            }
            catch (Exception)
            {
            }

            return null;
        }

        internal Bank GetOwnBankByRt(string receiverRt)
        {
            try
            {
                var bank = DB.Banks.Where(i => i.DefaultRoutingNo == receiverRt).FirstOrDefault();

                return bank;
            }
            catch (Exception)
            {
            }

            return null;
        }

        internal Bank GetBankByBankCode(string BankCode)
        {
            try
            {
                var bank = DB.Banks.Where(i => i.BankCode == BankCode).FirstOrDefault();

                return bank;
            }
            catch (Exception)
            {
            }

            return null;
        }

        /// <summary>
        /// A batch counts as generated once FileNameBatch is non-empty. A batch id that does not
        /// exist also returns true, so callers treat it as not generatable.
        /// </summary>
        internal bool CheckIfAlreadyGenerated(long batchID)
        {
            var batchOut = DB.BatchOuts.Where(b => b.BatchOutId == batchID).FirstOrDefault();

            if (batchOut == null)
                return true;

            if (String.IsNullOrEmpty(batchOut.FileNameBatch))
                return false;
            else
                return true;
        }
        
        /// <summary>
        /// Stores the action type as its int value and passes the user name through
        /// subStringOurs(60). Returns false instead of throwing if the save fails.
        /// </summary>
        internal bool AddLog(string details, ActionType type, string userName)
        {
            try
            {
                DB.ActionLogs.Add(new ActionLog
                {
                    ActionTime = DateTime.Now,
                    Details = details,
                    Type = (int)type,
                    UserName = userName.subStringOurs(60)
                });

                SaveAll();

                return true;
            }
            catch (Exception)
            {

                return false;
            }
        }

        /// <summary>
        /// Returns false when this user already has a log of this type whose Details equal the
        /// batch id as text, as written by AddLog with the id as details. A query failure also
        /// returns false.
        /// </summary>
        internal bool IsCheckerAccessible(long batchId, ActionType _type, string username)
        {
            var batchidstr = String.Format("{0}", batchId);
            var type = (int)_type;
            try
            {
                if (DB.ActionLogs.Any(i => i.Details.Equals(batchidstr) && i.Type == type && i.UserName.Equals(username)))
                    return false;

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The steps run in order and each saves on its own: items to status 3, then FileNameBatch
        /// cleared, then batch status 11. Clearing the file name makes CheckIfAlreadyGenerated
        /// return false again. A failure in a later step leaves the earlier changes saved and
        /// returns false.
        /// </summary>
        internal bool ChangeBatchOutToRemake(string batchIdStr)
        {
            var status60 = 11;// wait till fix an resend for accun bank file
            var status81 = 3;// invalid for all other files


            var itemRes = ChangeBatchItemsStatus(batchIdStr, status81);

            if (itemRes)
            {
                var nullifyFilenameRes = ChangeBatchOutFields(batchIdStr, "FileNameBatch", null);

                if (nullifyFilenameRes)
                {
                    var statusRes = ChangeBatchOutFields(batchIdStr, "Status", status60);

                    if (statusRes)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        #endregion
    }
}

/*
 * Persists outward EDR and DDI items and their batches through the shared context DB. It cancels
 * and deletes batches, updates items while keeping their stored trace numbers, and records maker
 * and checker ids and times in extra-data rows. It also writes transaction numbers into FtNo,
 * creates DDI items and batches with generated trace and batch numbers, and closes DDI batches.
 * Errors are handled in mixed ways: some methods return null, 0, false or an empty string, some
 * report through IsError and Message, and others let exceptions reach the caller. Methods with an
 * isNeedToSave flag let a caller queue several changes and save them together later.
 */
using EFT_Proj.DAL.EFTModel;
using EFT_Proj.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace EFT_Proj.DAL.Repo
{
    public partial class BatchRepository : RepositoryBase
    {
        /// <summary>
        /// delete  batchoutlist , associated with edr list to discard.<param name="batchId"></param>
        /// </summary>
        /// <returns></returns>
        public bool CancelOutwardBatch(long batchId)
        {
            // Both lookups run outside the try, so a failing query reaches the caller, while any
            // exception from removing or saving only turns into a false result.
            BatchOut batchOut = DB.BatchOuts.Where(o => o.BatchOutId == batchId).FirstOrDefault();
            List<EdrOut> edrOutList = DB.EdrOuts.Where(o => o.BatchOutIdFK == batchId).ToList();
            try
            {
                // The batch and its items are removed in one SaveChanges, so either both deletions
                // are stored or neither is.
                DB.BatchOuts.Remove(batchOut);
                DB.EdrOuts.RemoveRange(edrOutList);
                DB.SaveChanges();
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Remove the item from the
        /// EdrOut table <param name="edrOutList"></param>
        /// </summary>
        /// <returns></returns>
        public void DeleteEdrOutItemList(List<EdrOut> edrOutList)
        {
            // The whole list is deleted with a single SaveChanges; an exception from it reaches
            // the caller.
            DB.EdrOuts.RemoveRange(edrOutList);
            DB.SaveChanges();
        }

        /// <summary>
        /// Update EdrOut Record in database 
        /// </summary>
        /// <param name="edrOut"></param>
        /// <returns></returns>
        internal EdrOut UpdateEdrOut(EdrOut edrOut)
        {
            try
            {
                // Find looks the row up by key; if none exists, currentEdrOut is null, the next
                // access throws, and the catch returns null.
                EdrOut currentEdrOut = DB.EdrOuts.Find(edrOut.EdrOutId);
                //Saving the TraceNumber for Discard/Reject scenario
                var traceN = currentEdrOut.TraceNumber;
                // SetValues copies every scalar property of edrOut onto the tracked entity,
                // including TraceNumber, which is why the value read just before is written back
                // afterwards.
                DB.Entry(currentEdrOut).CurrentValues.SetValues(edrOut);
                currentEdrOut.TraceNumber = traceN;
                DB.SaveChanges();
                return currentEdrOut;
            }
            catch
            {
                return null;
            }
        }
        
        /// <summary>
        /// Save pending changes and return the already created EDR from database
        /// </summary>
        /// <param name="edrOut"></param>
        /// <param name="orginRT"></param>
        /// <returns></returns>
        internal EdrOut UpdateEdrOutMemberwise(EdrOut edrOut, string orginRT)
        {
            try
            {
                // No values from edrOut are copied here; the call stores whatever changes the
                // context already tracks and returns the entity found by key, or null if saving
                // fails.
                EdrOut currentEdrOut = DB.EdrOuts.Find(edrOut.EdrOutId);

                DB.SaveChanges();

                return currentEdrOut;
            }
            catch
            {
                return null;
            }
        }

        internal string GetSettingValueByKey(string key)
        {
            try
            {
                // Returns the Value of the first setting whose Name matches key. A missing setting
                // and a failed query both give an empty string, so callers cannot tell them apart.
                EFTSetting s = DB.EFTSettings.Where(x => x.Name.Equals(key)).FirstOrDefault();
                if (s != null)
                {
                    return s.Value;
                }
                else
                {
                    return "";
                }
            }
            catch (Exception ex)
            {
                return "";
            }
        }

        internal void AddMultipleEdrOutExtraDataForMaker(List<long> edrOutIdList, long makerId)
        {
            try
            {
                // Each id is upserted: an existing extra-data row gets the maker fields, otherwise
                // a new row is added. Every row takes its own DateTime.Now reading in local time.
                foreach (var item in edrOutIdList)
                {
                    // The query reads the database, not pending additions, so an id listed twice
                    // with no stored row adds two new rows.
                    EdrOutExtraData edrOutExtradata = DB.EdrOutExtraDatas.Where(x => x.EdrOutId == item).FirstOrDefault();
                    if (edrOutExtradata != null)
                    {
                        edrOutExtradata.MakerId = makerId;
                        edrOutExtradata.MakerTime = DateTime.Now;
                    }
                    else
                    {
                        DB.EdrOutExtraDatas.Add(new EdrOutExtraData() {  EdrOutId = item, MakerId = makerId, MakerTime = DateTime.Now});
                    }
                }
                // All upserts are saved together. Because the catch below swallows errors, a
                // failure saves nothing and the caller is not told.
                DB.SaveChanges();
            }
            catch (Exception ex)
            {                
            }
        }

        internal void AddMultipleEdrOutExtraDataForChecker(List<long> edrOutIdList, long checkerId, bool isNeedToSave = true)
        {
            // Same upsert as the maker version but for the checker fields, with no try, so
            // exceptions reach the caller.
            foreach (var item in edrOutIdList)
            {
                EdrOutExtraData edrOutExtradata = DB.EdrOutExtraDatas.Where(x => x.EdrOutId == item).FirstOrDefault();
                if (edrOutExtradata != null)
                {
                    edrOutExtradata.CheckerId = checkerId;
                    edrOutExtradata.CheckerTime = DateTime.Now;
                }
                else
                {
                    DB.EdrOutExtraDatas.Add(new EdrOutExtraData() { EdrOutId = item, CheckerId = checkerId, CheckerTime = DateTime.Now });
                }
            }
            // With isNeedToSave false the changes stay pending in DB until the caller saves,
            // letting them commit together with other work.
            if (isNeedToSave)
            {
                DB.SaveChanges();
            }
        }

        //// Checker used for adding FtNum
        internal void AddMultipleEdrOutExtraDataForCheckerAndFt(List<long> edrOutIdList, long checkerId, string t24FtNo, bool isNeedToSave = true)
        {
            // For each id, the EdrOut gets FtNo set and the extra-data row gets the checker
            // fields. All rows in the list share the same t24FtNo value.
            foreach (var itemId in edrOutIdList)
            {
                EdrOutExtraData edrOutExtradata = DB.EdrOutExtraDatas.Where(x => x.EdrOutId == itemId).FirstOrDefault();
                // The EdrOut must exist for every id, since FtNo is set without a null check;
                // a missing id throws, the exception reaches the caller, and nothing is saved
                // for any item in the list.
                var currentEdrOut = DB.EdrOuts.Where(x => x.EdrOutId == itemId).FirstOrDefault();
                currentEdrOut.FtNo = t24FtNo;
                if (edrOutExtradata != null)
                {
                    edrOutExtradata.CheckerId = checkerId;
                    edrOutExtradata.CheckerTime = DateTime.Now;
                }
                else
                {
                    DB.EdrOutExtraDatas.Add(new EdrOutExtraData() { EdrOutId = itemId, CheckerId = checkerId, CheckerTime = DateTime.Now });
                }
            }
            // Nothing is written until this save, so with isNeedToSave false the FtNo and checker
            // changes wait for a later SaveChanges on the same context.
            if (isNeedToSave)
            {
                DB.SaveChanges();
            }
        }
        /// <summary>
        /// Single-item form that takes the EdrOut itself instead of loading it by id.
        /// </summary>
        internal void AddMultipleEdrOutExtraDataForCheckerAndFt(EdrOut item, long checkerId, string t24FtNo, bool isNeedToSave = true)
        {
            var itemId = item.EdrOutId;
            EdrOutExtraData edrOutExtradata = DB.EdrOutExtraDatas.Where(x => x.EdrOutId == itemId).FirstOrDefault();
            // The FtNo change reaches the database through SaveChanges only when item is tracked
            // by DB.
            item.FtNo = t24FtNo;
            if (edrOutExtradata != null)
            {
                edrOutExtradata.CheckerId = checkerId;
                edrOutExtradata.CheckerTime = DateTime.Now;
            }
            else
            {
                DB.EdrOutExtraDatas.Add(new EdrOutExtraData() { EdrOutId = itemId, CheckerId = checkerId, CheckerTime = DateTime.Now });
            }
            if (isNeedToSave)
            {
                DB.SaveChanges();
            }
        }

        internal EdrOutExtraData GetEdrOutExtraDataById(long edrOutId)
        {
            try
            {
                // Returns null both when no row exists and when the query fails.
                return DB.EdrOutExtraDatas.Where(x => x.EdrOutId == edrOutId).FirstOrDefault();
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// The outcome is reported through IsError and Message rather than by return value or
        /// exception, so callers must read those properties after the call.
        /// </summary>
        public void UpdateEdrOutCbsTxIdParking(long edrOutId, string t24TxId)
        {
            try
            {
                // A missing item is turned into an exception so it takes the same path as other
                // failures and sets Message to "Item Not Found".
                EdrOut item = GetEdrOutById(edrOutId);
                if (item == null)
                {
                    throw new Exception("Item Not Found");
                }
                item.FtNo = t24TxId;
                SaveAll();
                IsError = false;
                Message = "Update Successful";

            }
            catch (Exception ex)
            {
                IsError = true;
                Message = ex.Message;
            }

        }

        /// <summary>
        /// Keys of addedCBSReqs identify the items: TraceNumber text when isTraceTrack is true,
        /// EdrOutId text otherwise. Each value is the number written into that item's FtNo.
        /// </summary>
        public void UpdateEdrOutCbsTxIdParkingForMultipleItems(Dictionary<string, string> addedCBSReqs, bool isTraceTrack = false)
        {
            try
            {
                List<EdrOut> items = new List<EdrOut>();
                if (isTraceTrack)
                {
                    // Matches each row whose trace number, as a string, equals one of the
                    // dictionary keys.
                    items = DB.EdrOuts.Where(i => addedCBSReqs.Keys.Any(y => y == i.TraceNumber.ToString())).ToList();
                }
                else
                {
                    items = DB.EdrOuts.Where(i => addedCBSReqs.Keys.Any(y => y == i.EdrOutId.ToString())).ToList();
                }
                // Each key must match exactly one row. For example, 3 keys with only 2 rows found
                // throws "Some items not found." before any FtNo is changed, and the error lands
                // in Message.
                if (items.Count != addedCBSReqs.Count)
                {
                    throw new Exception("Some items not found.");
                }
                foreach (var item in items)
                {
                    if (isTraceTrack)
                    {
                        // Looks the value up by the same string form used for matching, so the key
                        // must match the item's string form exactly.
                        item.FtNo = addedCBSReqs[item.TraceNumber.ToString()];
                    }
                    else
                    {
                        item.FtNo = addedCBSReqs[item.EdrOutId.ToString()];
                    }
                }
                SaveAll();
                IsError = false;
                Message = "Update Successful";

            }
            catch (Exception ex)
            {
                IsError = true;
                Message = ex.Message;
            }

        }

        /// <summary>
        /// Shared result state for this repository instance: the parking methods and SetError
        /// overwrite it, and it keeps the last outcome until the next such call.
        /// </summary>
        public bool IsError { set; get; }
        public string Message { set; get; }

        /// <summary>
        /// Sets the Error flag and messages for the repository
        /// </summary>
        /// <param name="isError"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        public void SetError(bool isError, string message)
        {
            IsError = isError;
            Message = message;
        }

        /// <summary>
        /// Retrieve the DDI batch out instance based on the Locked =1 and 
        /// UserName with the status of the batch 
        /// </summary>
        /// <param name="UserName"></param>
        /// <param name="DDIBatchOutStatus"></param>
        /// <returns></returns>
        internal DDIBatchOut GetLockedOutDDIBatchWithStatus(string UserName, DDIBatchOutStatus DDIBatchOutStatus)
        {
            // Finds the first batch that is locked by this user and in the given status, comparing
            // the status as its integer value.
            return DB.DDIBatchOuts.Where(b => b.UserName.Equals(UserName) && b.Locked == true && b.Status == ((int)DDIBatchOutStatus)).FirstOrDefault();
        }

        public DDIOut GetDDIOutByIdMemberWise(long DDIOutId)
        {
            try
            {
                // A missing id leaves ddiouts null, so the copy below throws and the catch returns
                // null.
                var ddiouts = DB.DDIOuts.Where(i => i.DDIOutId == DDIOutId).FirstOrDefault();

                // Copies the scalar fields into a new object that is not added to DB, so changes
                // made to the copy are not saved by later SaveChanges calls. Navigation properties
                // are not copied.
                DDIOut ret = new DDIOut()
                {
                    DDIOutId = ddiouts.DDIOutId,

                    DfiAccountNumber = ddiouts.DfiAccountNumber,
                    ReceivingBankRt = ddiouts.ReceivingBankRt,
                    AdrCount = ddiouts.AdrCount,
                    AdrIndicator = ddiouts.AdrIndicator,
                    BranchIdFK = ddiouts.BranchIdFK,
                    Status = ddiouts.Status,

                    DDIBatchOutIdFK = ddiouts.DDIBatchOutIdFK,

                    TransactionCode = ddiouts.TransactionCode,
                    ReceiverId = ddiouts.ReceiverId,
                    ReceiverName = ddiouts.ReceiverName,
                    PaymentInfo = ddiouts.PaymentInfo,
                    CreationDate = ddiouts.CreationDate,

                    SettlementDate = ddiouts.SettlementDate,
                    RecvBankName = ddiouts.RecvBankName,
                    RecvBranchName = ddiouts.RecvBranchName,
                    SenderName = ddiouts.SenderName,
                    AccountFrom = ddiouts.AccountFrom,
                    AdviceNo = ddiouts.AdviceNo,
                    Amount = ddiouts.Amount,
                    TraceNumber = ddiouts.TraceNumber

                };

                return ret;




            }
            catch (Exception ex)
            {
                return null;
            }
        }



        /// <param name="DDIbatchID">Method Parameter</param>
        /// <returns>DDIbatchOut</returns>
        public DDIBatchOut GetDDIBatchOutById(long DDIbatchID)
        {
            // Returns null when no batch has this id.
            return DB.DDIBatchOuts.Where(b => b.DDIBatchOutId == DDIbatchID).FirstOrDefault();
        }

        public long CreateDDIOutward(DDIOut DDIOut, string orginRT)
        {
            try
            {
                // Takes the next value of the "edr_trace" sequence for this item.
                string netTraceNumber = DALExtension.GetSequenceNumber(DB, "edr_trace").ToString();
                // The trace number is the shortened routing number followed by the sequence value
                // padded to seven digits; for example, 42 becomes 0000042. Values longer than
                // seven digits are not cut.
                DDIOut.TraceNumber = orginRT.subStringOurs(8) + netTraceNumber.PadLeft(7, '0');
                DB.DDIOuts.Add(DDIOut);

                DB.SaveChanges();
                // DDIOutId is read after SaveChanges, and 0 signals that the insert failed.
                return DDIOut.DDIOutId;
            }
            catch (Exception ex)
            {
                return 0;
            }
        }


        /// <summary>
        ///  Update DDIOut Record in database 
        /// </summary>
        /// <param name="DDIOut"></param>
        /// <returns></returns>
        internal DDIOut UpdateDDIOut(DDIOut DDIOut)
        {
            try
            {
                // Same approach as UpdateEdrOut: the stored TraceNumber is kept while all other
                // scalar values are replaced. A missing row or a failed save returns null.
                DDIOut currentDDIOut = DB.DDIOuts.Find(DDIOut.DDIOutId);
                //Saving the TraceNumber for Discard/Reject scenario
                var traceN = currentDDIOut.TraceNumber;
                DB.Entry(currentDDIOut).CurrentValues.SetValues(DDIOut);
                currentDDIOut.TraceNumber = traceN;
                DB.SaveChanges();
                return currentDDIOut;
            }
            catch (Exception ex)
            {
                return null;
            }


        }

        internal IEnumerable<DDIOut> GetDDIItemsOfABatch(long DDIbatchid, DDIOutStatus DDIStatus, out DDIBatchOut DDIbatchOut)
        {
            // There is no try, so an unknown batch id leaves DDIbatchOut null and the next line
            // throws to the caller.
            DDIbatchOut = DB.DDIBatchOuts.Where(b => b.DDIBatchOutId == DDIbatchid).FirstOrDefault();
            // Filters the batch's DDIOuts collection in memory by status, comparing the enum's
            // integer value.
            List<DDIOut> ddiItems = DDIbatchOut.DDIOuts.Where(
                e => (e.Status == ((int)DDIStatus))).ToList();
            return ddiItems;

        }

        /// <summary>
        /// Create DDI Out Batch in database with Batch Number
        /// </summary>
        /// <param name="DDIbatchOut"></param>
        /// <returns></returns>
        public long CreateDDIBatchOutward(DDIBatchOut DDIbatchOut)
        {
            try
            {
                // An empty batch number stops creation and returns 0 without adding anything, the
                // same result as a failure, so callers check for 0.
                string num = DALUtilities.GetBatchNumber(DB);
                if (string.IsNullOrEmpty(num))
                {
                    return 0;
                }
                DDIbatchOut.BatchNumberOut = num;
                // FileNameBatch starts empty when the batch is created.
                DDIbatchOut.FileNameBatch = "";
                DB.DDIBatchOuts.Add(DDIbatchOut);
                DB.SaveChanges();
                return DDIbatchOut.DDIBatchOutId;
            }
            catch (Exception ex)
            {
                return 0;
            }

        }

        /// <summary>
        /// Deletes the batch if it has no items, else sets the batch status to 103 (processed),
        /// unlocks it and sets its service class code to debits
        /// </summary>
        /// <param name="DDIbatchId"></param> 
        /// <returns>bool</returns>
        public bool CloseOutwardBatchDDI170(long DDIbatchId, out List<DDIOut> DDIOutList)
        {
            // The items are loaded first and handed back through the out parameter on both paths,
            // so the caller gets the list whether or not the batch is deleted.
            DDIOutList = DB.DDIOuts.Where(o => o.DDIBatchOutIdFK == DDIbatchId).ToList();
            if (DDIOutList != null && DDIOutList.Count == 0)
            {
                DeleteDDIBatchOut(DDIbatchId);
                return true;
            }
            else
            {
                DDIBatchOut DDIbatchOut = DB.DDIBatchOuts.Where(b => b.DDIBatchOutId == DDIbatchId).FirstOrDefault();
                // Both paths return true; any exception from the delete or the update reaches the
                // caller instead.
                DDIbatchOut.Status = ((int)Utilities.DDIBatchOutStatus.Batchprocessed);
                DDIbatchOut.Locked = false;
                DDIbatchOut.ServiceClassCode = ((int)ServiceClassCodes.Debits).ToString();
                SaveAll();
                return true;

            }
        }

        public void DeleteDDIBatchOut(long DDIbatchId)
        {
            // A batch that does not exist is not checked for here, so removing it fails and the
            // exception reaches the caller.
            DDIBatchOut DDIbatchOut = DB.DDIBatchOuts.Where(o => o.DDIBatchOutId == DDIbatchId).FirstOrDefault();

            DB.DDIBatchOuts.Remove(DDIbatchOut);
            DB.SaveChanges();
            return;
        }

        public DDIOut GetDDIOutById(long DDIOutId)
        {
            try
            {
                // Returns null both when the item is missing and when the query fails.
                return DB.DDIOuts.Where(i => i.DDIOutId == DDIOutId).FirstOrDefault();
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Remove the DDI Item from the DDIOut table <param name="DDIOut"></param>
        /// </summary>
        /// <returns></returns>
        public void DeleteDDIOutItemByObj(DDIOut DDIOut)
        {
            // The entity passed in must belong to this context for Remove to succeed.
            DB.DDIOuts.Remove(DDIOut);
            DB.SaveChanges();
        }

        /// <summary>
        /// delete  batchoutlist , associated with DDIOut list to discard.<param name="DDIbatchId"></param>
        /// </summary>
        /// <returns></returns>
        public bool CancelDDIOutwardBatch(long DDIbatchId)
        {
            // Mirrors CancelOutwardBatch for DDI batches: lookups run outside the try, and the
            // batch and its items are removed in one SaveChanges.
            DDIBatchOut DDIBatchOut = DB.DDIBatchOuts.Where(o => o.DDIBatchOutId == DDIbatchId).FirstOrDefault();
            List<DDIOut> DDIOutList = DB.DDIOuts.Where(o => o.DDIBatchOutIdFK == DDIbatchId).ToList();
            try
            {
                DB.DDIBatchOuts.Remove(DDIBatchOut);
                DB.DDIOuts.RemoveRange(DDIOutList);
                DB.SaveChanges();
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }


        /// <summary>
        /// Remove the item from the
        /// DDIOut table <param name="DDIOutList"></param>
        /// </summary>
        /// <returns></returns>
        public void DeleteDDIOutItemList(List<DDIOut> DDIOutList)
        {
            // Deletes the whole list in one SaveChanges; an exception from it reaches the caller.
            DB.DDIOuts.RemoveRange(DDIOutList);
            DB.SaveChanges();
        }
    }
}

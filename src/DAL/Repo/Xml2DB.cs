/*
 * Imports EFT files, already parsed into EFT, Batch and Item objects, into the database through
 * Entity Framework. InsertEFT handles inward entry and NOC batches, and InsertReturnItems handles
 * returns, dishonoured returns, contested dishonoured returns and NOC items. Both loop over
 * batches and items, create at most one BatchIn and one BatchOut per batch through CreateBatchIn
 * and CreateBatchOut, and pass each item to a Parse method that adds EdrIn or EdrOut rows linked
 * to that batch. Settlement dates come from batch header fields and are moved back to a working
 * day by GetLastWorkingDate, which uses the holiday list and weekend flags loaded in the
 * constructor. Item-level EftExceptions are collected as text, while any other exception discards
 * the file's pending changes; each run ends by writing an ActionLog row.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Validation;
using System.Linq;
using System.Web;
using EFT_Proj.DAL.Entities;
using EFT_Proj.DAL.EFTModel;
using EFT_Proj.Utilities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Transactions;
using Allavo.Bacps.CbsMiddleware.CbsProviderProxy.Types.TALLATOR;

namespace EFT_Proj.DAL.Repo
{
    /// <summary>
    /// Holds the bank lookup and holiday calendar used while importing a file. Methods queue
    /// entities on the DB context it uses and commit them through SaveAll or SaveChanges.
    /// </summary>
    public class XML2DB : RepositoryBase
    {
        /// <summary>
        /// Kept so DALUtilities.IsDebit can use the application state to decide which amount column
        /// each transaction code fills.
        /// </summary>
        private readonly HttpApplicationState _applicationState;

        /// <summary>
        /// Holiday dates loaded by GetHolidays and read by GetLastWorkingDate, so the list must be
        /// filled before any batch is created.
        /// </summary>
        private List<DateTime> _holidays;

        /// <summary>
        /// True only when the weekly holiday setting for that day is exactly the lowercase string
        /// "true". When it is false, GetLastWorkingDate steps over that weekday.
        /// </summary>
        public bool IsFridayOpen;
        public bool IsSaturdayOpen;

        /// <summary>
        /// Bank details keyed by the first three characters of the originating bank number.
        /// CreateBatchIn and CreateBatchOut index it directly, so an unknown prefix raises
        /// KeyNotFoundException and aborts the whole file.
        /// </summary>
        private readonly Dictionary<string, BankDetail> _bankList;


        /// <summary>
        /// Loads the bank list from application state and the holiday calendar once, so a single
        /// instance reuses both for every batch it imports.
        /// </summary>
        public XML2DB(HttpApplicationState applicationState)
        {
            _applicationState = applicationState;
            _bankList = applicationState.GetBankListFromApplication();
            GetHolidays();
        }

        /// <summary>
        /// Refreshes the holiday list and the weekend flags. The filter is strict, so a run in year
        /// Y keeps holidays after 1 December of year Y-1. Holidays are later matched by exact
        /// DateTime equality, so a DateOff carrying a time part never matches the midnight dates
        /// tested by GetLastWorkingDate.
        /// </summary>
        public void GetHolidays()
        {
            var lastDec1 = new DateTime( DateTime.Now.Year - 1, 12, 1);
            _holidays = DB.Holidays.Where(d => d.DateOff > lastDec1).Select(i => i.DateOff).ToList();
            // HolidayRepository is given this repository's DB, so it reads the weekly setting
            // through the same context.
            var rep = new HolidayRepository {DB = this.DB};
            string fri, sat;
            rep.GetWeeklyHoliday(out fri, out sat);
            IsFridayOpen = fri == "true";
            IsSaturdayOpen = sat == "true";
        }

        /// <summary>
        /// Imports inward entry batches and NOC batches from one file. Returns the error lines
        /// followed by a summary of each batch and item. An EftException from one item is appended
        /// to the error text and the loop moves on. Any other exception, including those raised by
        /// CreateBatchIn or CreateBatchOut, leaves the loop, discards pending changes, logs the
        /// partial summary and is rethrown as EftException. allowDuplicateTrace narrows the
        /// duplicate check to rows with the same file name.
        /// </summary>
        public string InsertEFT(EFT eft, string fileName, string userName, long branchId, int currency, int session, bool  allowDuplicateTrace = false)
        {
            // bank check
            var ownBank = Settings.GetOwnBank();
            // Unfiltered branch set. GetBranchToAssign searches it by routing number and falls
            // back to the bank's default branch when the match is missing or has a non-zero
            // Rowstate.
            var myBranchs = DB.Branches;
            IEnumerable<Zone> myZones = null;

            // Zones are loaded only when the Zone setting is the string "true"; otherwise null is
            // passed on.
            if (Settings.Zone.Equals("true"))
                myZones = DB.Zones;

      
            // errorsStr collects per-item failures, and finalStr collects batch header lines and
            // per-item summaries. Both go into the action log and the return value.
            var errorsStr = "";
            var finalStr = "";

            var hasError = false;
            try
            {
                foreach (var batch in eft.Batch)
                {
                    // Each batch gets at most one BatchIn and one BatchOut. They are created on
                    // the first item that needs them and reused by the rest of that batch's items.
                    BatchIn batchIn = null;
                    BatchOut batchOut = null;
                    foreach (var item in batch.Item)
                    {
                        try
                        {
                            // NOC items with a refused code go to ParseRefusedNOCItem against a
                            // BatchIn. All other NOC items become EdrOut change entries under a
                            // BatchOut, which ParseNOCItem adds to the context itself.
                            if (batch.BHR.SECC == "NOC")
                            {

                                // NOC yes changes
                                if (item.ADR[0].RefusedCORCode != null)
                                {

                                    if (batchIn == null)
                                        batchIn = CreateBatchIn(batch, fileName, currency, session);
                                    ParseRefusedNOCItem(item, batchIn);

                                }
                                else
                                {
                                    if (batchOut == null)
                                        batchOut = CreateBatchOut(batch, fileName, userName, branchId, currency, session);
                                    ParseNOCItem(item, batchOut);
                                }

                            }
                            else if (batch.BHR.SECC == "RET")
                            {
                                // RET batches are skipped here. InsertReturnItems handles returns
                                // by checking which addenda field is set rather than the SECC.
                                continue;
                            }
                            else
                            {
                                // Any other SECC is treated as an inward entry batch. Only this
                                // path adds the BatchIn to the context directly. It writes one
                                // header line per batch with the batch number, the originating
                                // bank short name and the settlement date as dd/MM/yyyy.
                                if (batchIn == null)
                                {
                                    batchIn = CreateBatchIn(batch, fileName, currency, session);
                                    DB.BatchIns.Add(batchIn);
                                    finalStr += "File: " + fileName + "\r\nBatch: " + batchIn.BatchNumber + " From: " +
                                                batchIn.OrigBankName + " Sett: " + batchIn.SettlementDate.ToString("dd/MM/yyyy") +
                                                "\r\n";
                                }
                                // A duplicate trace number comes back as an ERROR:: line in
                                // finalStr rather than as an exception, so it does not set
                                // hasError.
                                finalStr += ParseEFTItem(item, fileName, batchIn, myBranchs, myZones, allowDuplicateTrace);
                            }
                        }
                        catch (EftException ex)
                        {
                            // Only EftException is caught per item. A parse, index or key error in
                            // one item escapes to the outer handler and stops the whole file.
                            errorsStr += "Item TN: " + item.EDR.TraceNumber + " ERROR:" + ex.Message;
                            hasError = true;
                        }
                    }
                }

                // Commits the batches, items and CBS info rows queued so far. ParseEFTItem has
                // already saved each EdrIn with its own SaveChanges call.
                SaveAll();

               

                // The log is written in its own save and any failure is swallowed, so a logging
                // error cannot fail an import that has already been committed. Type is 100 when
                // any item failed and 0 otherwise.
                try
                { 
                    DB.ActionLogs.Add(new ActionLog()
                    {
                        ActionTime = DateTime.Now,
                        Details = finalStr.Replace("\r\n", "<br>") + "<br>" + errorsStr.Replace("\r\n", "<br>"),
                        Type = hasError ? 100 : 0,
                        UserName = userName.subStringOurs(60),
                    });
                    SaveAll();
                }
                catch{}

                // Error lines come first, separated from the summary by an HTML line break.
                return errorsStr + "<br/>" + finalStr;
            }
            catch (Exception ex)
            {
                // Pending changes are discarded before the failure log is added, so the following
                // SaveAll writes only the log row. Items that ParseEFTItem saved one by one were
                // committed before this point.
                DiscardChanges();
                try
                {
                    DB.ActionLogs.Add(new ActionLog()
                    {
                        ActionTime = DateTime.Now,
                        Details = finalStr + ex.Message,
                        Type = 100,
                        UserName = userName.subStringOurs(60),
                    });
                    SaveAll();
                }catch {}

                // The wrapped message joins the partial summary, the error and its inner message,
                // so callers can see how far the file got.
                throw new EftException(finalStr + " " + ex.Message + (ex.InnerException != null ? ex.InnerException.Message : ""), ex);
            }
        }

        /// <summary>
        /// Imports return-side items from one file and returns the combined error and
        /// return-summary text. Each item is routed by the first match in this order: NOC SECC,
        /// then DishonouredReturnReason, then ContestedDishonouredRRC, then ReturnReason. An item
        /// matching none of these is skipped without a message. Failure handling matches InsertEFT,
        /// except that an outer failure writes no log row.
        /// </summary>
        public string InsertReturnItems(EFT eft, string fileName, string userName, long branchId, int currency, int session)
        {
            // bank check
            var ownBank = Settings.GetOwnBank();
            // Only active branches of this bank are loaded, and the default branch must be among
            // them. When it is missing, the method throws before any batch is read, and nothing is
            // logged.
            var myBranchs = DB.Branches.Where(o => o.Bank.BankCode == ownBank && o.Rowstate == 0).ToList();
            var defBranch = myBranchs.Where(o => o.BranchCode == Settings.DefaultBranch).FirstOrDefault();
            if(defBranch == null)
            {
                throw new EftException("Default Branch Not Found: Bank-" + ownBank + " Branch-" + Settings.DefaultBranch);
            }


            var errorsStr = "";

            var hasError = false;
            try
            {
                foreach (var batch in eft.Batch)
                {
                    BatchIn batchIn = null;
                    BatchOut batchOut = null;
                   
                    foreach (var item in batch.Item)
                    {
                        try
                        {
                            // item.ADR[0] is read without a count check. An item with no addenda
                            // therefore throws an exception other than EftException, which aborts
                            // the file.
                            if (batch.BHR.SECC == "NOC")
                            {

                                // NOC yes changes
                                if (item.ADR[0].RefusedCORCode != null)
                                {
                                    if (batchIn == null)
                                        batchIn = CreateBatchIn(batch, fileName, currency, session);
                                    ParseRefusedNOCItem(item, batchIn);

                                }
                                else
                                {
                                    if (batchOut == null)
                                        batchOut = CreateBatchOut(batch, fileName, userName, branchId, currency,
                                            session);
                                    ParseNOCItem(item, batchOut);
                                }

                            }
                           
                           
                            else if (item.ADR[0].DishonouredReturnReason != null)
                            {
                                // Dishonoured returns become EdrIn rows with ItemType 12. Their
                                // BatchIn is not added to the context here; it reaches the context
                                // through the new EdrIn's BatchIn reference when that row is
                                // added.
                                if(batchIn == null)
                                    batchIn = CreateBatchIn(batch, fileName, currency, session);
                                ParseDishonouredReturn(item, batchIn, myBranchs, defBranch, 12);        
                           
                            }
                            else if (item.ADR[0].ContestedDishonouredRRC != null)
                            {
                                // Contested dishonoured returns become EdrOut rows with ItemType
                                // 3, under a BatchOut built in normal mode.
                                if (batchOut == null)
                                    batchOut = CreateBatchOut(batch, fileName, userName, branchId, currency,
                                        session);
                                ParseContestedDishonouredInwardReturn(item, batchOut, myBranchs, defBranch, 3);
                            }
                                       
                            else if (item.ADR[0].ReturnReason != null)
                            {
                                // Returns use a BatchOut built in return mode. Its settlement date
                                // comes from EffectiveEntryDate, and its originating bank may have
                                // a check digit appended.
                                if (batchOut == null)
                                    batchOut = CreateBatchOut(batch, fileName, userName, branchId, currency, session, eft.FHR.CreationDate,true);
                                // ParseInwardReturn's summary line is appended to errorsStr, which
                                // is the only text this method returns, so successes and failures
                                // share it.
                                errorsStr += ParseInwardReturn(item, batchOut, 1);
                            }


                        }
                        catch (EftException ex)
                        {
                            errorsStr += "Item TN: " + item.EDR.TraceNumber + " ERROR:" + ex.Message;
                            hasError = true;
                        }
                    }
                }

                SaveAll();

                try
                {
                    // Type is 101 when any item failed and 5 otherwise. As in InsertEFT, a logging
                    // failure is swallowed.
                    DB.ActionLogs.Add(new ActionLog()
                    {
                        ActionTime = DateTime.Now,
                        Details = errorsStr.Replace("\r\n", "<br>") + "<br>",
                        Type = hasError ? 101 : 5,
                        UserName = userName.subStringOurs(60),
                    });
                    SaveAll();
                }
                catch {}

                return errorsStr;
            }
            catch (Exception ex)
            {
                // Unlike InsertEFT, no failure log row is written before rethrowing.
                DiscardChanges();
                throw new EftException(ex.Message + (ex.InnerException != null ? ex.InnerException.Message : ""), ex);
            }
        }

        /// <summary>
        /// Copies a batch header onto a new BatchOut with a fresh outgoing batch number from
        /// DALUtilities.GetBatchNumber and a checked settlement date. Throws a plain Exception when
        /// SettlementJDate is empty, even in modes that never read it, or when the settlement date
        /// falls before the last working date as of yesterday. Callers catch only EftException per
        /// item, so these exceptions abort the file.
        /// </summary>
        private BatchOut CreateBatchOut(Batch bat, string fileName, string userName, long branchId, int currency,
            int session ,string SettDateNew = null,bool isReturn = false)
        {
            if (string.IsNullOrEmpty(bat.BHR.SettlementJDate))
            {
                throw new Exception("SettlementJDate Empty.");
            }
           
            var batchOut = new BatchOut()
            {
                BatchNumber = bat.BHR.BatchNumber,
                CompanyDiscretionaryData = bat.BHR.CompanyDiscretionaryData,
                CompanyEntryDesc = bat.BHR.CompanyEntryDesc,
                CompanyId = bat.BHR.CompanyId,
                CompanyName = bat.BHR.CompanyName,
                EffectiveEntryDate = DateFromStringYMD(bat.BHR.EffectiveEntryDate),
                FileNameBatch = fileName,
                OrigBank = bat.BCR.OriginBank,
                OrigBankName = _bankList[bat.BHR.OrigBank.Substring(0, 3)].ShortName,
                OrigStatusCode = int.Parse(bat.BHR.OrigStatusCode),
                Secc = bat.BHR.SECC,
                ServiceClassCode = bat.BHR.ServiceClassCode,
                BatchNumberOut = DALUtilities.GetBatchNumber(DB),
                OperationDate = DateTime.Now,
                UserName = userName,
                BranchIdFK = branchId,
                Currency = currency,
                SessionEft = session

            };

            // In return mode, when the originating bank is this bank, OrigBank is replaced by the
            // header's OrigBank with the check digit from DALUtilities.CalculateCheckDigit
            // appended.
            if (isReturn && batchOut.OrigBank.StartsWith(Settings.GetOwnBank()))
            {
                batchOut.OrigBank = bat.BHR.OrigBank + DALUtilities.CalculateCheckDigit(bat.BHR.OrigBank);
            }


            // The nested ifs have no braces: the first else binds to !isReturn and the second to
            // ConfigureBACH1. The Julian date is therefore used only under ConfigureBACH1 for a
            // non-return batch. Every other case takes EffectiveEntryDate, which DateFromStringYMD
            // turns into DateTime.MinValue when it cannot be parsed.
            if (Settings.ConfigureBACH1)
            if (!isReturn )
            {

                // Counts from 1 January of the current year with an offset of 2, which gives the
                // day before the Julian day. For example, "032" gives 1 January plus 30 days,
                // which is 31 January. GetLastWorkingDate then moves that date back over closed
                // weekdays and holidays.
                var SettDate = new DateTime(DateTime.Now.Year, 1, 1)
                    .AddDays(int.Parse(bat.BHR.SettlementJDate) - 2);
                    
                batchOut.SettlementDate = GetLastWorkingDate(SettDate.Date);
            }
            else
            {
                batchOut.SettlementDate =
                DateFromStringYMD(bat.BHR.EffectiveEntryDate);
            }
            else
            {
                batchOut.SettlementDate =
                DateFromStringYMD(bat.BHR.EffectiveEntryDate);
            }

            // A settlement date of DateTime.MinValue always fails this check. Example with Friday
            // and Saturday closed: on a Sunday run, yesterday is Saturday, which steps back to
            // Thursday, so Thursday or later is accepted.
            if (batchOut.SettlementDate < GetLastWorkingDate(DateTime.Now.Date.AddDays(-1)))
            {
                throw new Exception("Settlement Date Older than Last Working Date" );
            }

            return batchOut;
        }

        /// <summary>
        /// Builds a BatchIn with the same settlement rules as CreateBatchOut's non-return path. The
        /// difference is that a missing EffectiveEntryDate falls back to DateTime.Now, both for
        /// EffectiveEntryDate and, when ConfigureBACH1 is off, for the settlement date. The caller
        /// decides whether to add the batch to the context.
        /// </summary>
        private BatchIn CreateBatchIn(Batch bat, string fileName, int currency, int session)
        {
            if (string.IsNullOrEmpty(bat.BHR.SettlementJDate))
            {
                throw new Exception("SettlementJDate Empty.");
            }
            var batchIn = new BatchIn()
            {
                BatchNumber = bat.BHR.BatchNumber,
                CompanyDiscretionaryData = bat.BHR.CompanyDiscretionaryData,
                CompanyEntryDesc = bat.BHR.CompanyEntryDesc,
                CompanyId = bat.BHR.CompanyId,
                CompanyName = bat.BHR.CompanyName,
                EffectiveEntryDate = string.IsNullOrEmpty(bat.BHR.EffectiveEntryDate) ? DateTime.Now : DateFromStringYMD(bat.BHR.EffectiveEntryDate),
                FileNameBatch = fileName,
                OrigBank = bat.BCR.OriginBank,
                OrigBankName = _bankList[bat.BHR.OrigBank.Substring(0, 3)].ShortName,
                OrigStatusCode = int.Parse(bat.BHR.OrigStatusCode),
                Secc = bat.BHR.SECC,
                ServiceClassCode = bat.BHR.ServiceClassCode,
                Currency = currency,
                SessionEft = session

            };

            if (Settings.ConfigureBACH1)
            {
                var SettDate = new DateTime(DateTime.Now.Year, 1, 1)
                    .AddDays(int.Parse(bat.BHR.SettlementJDate) - 2);

                batchIn.SettlementDate = GetLastWorkingDate(SettDate.Date);
            }
            else
            {
                batchIn.SettlementDate =
                string.IsNullOrEmpty(bat.BHR.EffectiveEntryDate)
                ? DateTime.Now
                : DateFromStringYMD(bat.BHR.EffectiveEntryDate);
            }

            // This is the same cutoff as in CreateBatchOut. The DateTime.Now fallback keeps its
            // time part, so it always passes.
            if (batchIn.SettlementDate < GetLastWorkingDate(DateTime.Now.Date.AddDays(-1)))
            {
                throw new Exception("Settlement Date Older than Last Working Date" );
            }
            return batchIn;
        }

        
        /// <summary>
        /// Walks back one day at a time from the given date and stops at the first day that is
        /// neither a closed Friday or Saturday nor a listed holiday. Returns that day's date part.
        /// Only holidays later than 30 days before the start date are considered, and they are
        /// matched by exact equality, so callers pass dates with no time part. Example with both
        /// weekend days closed and Thursday a holiday: Saturday steps to Friday, then to Thursday,
        /// and Wednesday is returned.
        /// </summary>
        public DateTime GetLastWorkingDate(DateTime dateTime)
        {

            var date = dateTime;
            var lastHolidays = new List<DateTime>(_holidays.Where(h => h.Date > date.Date.AddDays(-30)).ToList());

            var isMatch = false;
            while (!isMatch)
            {
                if (dateTime.DayOfWeek == DayOfWeek.Saturday)
                {
                    if (IsSaturdayOpen)
                        isMatch = true;
                    else
                        dateTime = dateTime.AddDays(-1);
                }
                else if (dateTime.DayOfWeek == DayOfWeek.Friday)
                {
                    if (IsFridayOpen)
                        isMatch = true;
                    else
                        dateTime = dateTime.AddDays(-1);
                }
                else if (lastHolidays.Contains(dateTime))
                    dateTime = dateTime.AddDays(-1);
                else
                    isMatch = true;
            }
            return dateTime.Date;
        }

        /// <summary>
        /// Picks the branch whose RoutingNumber starts with the full routing number. When there is
        /// none, or the match has a non-zero Rowstate, it falls back to the branch with the bank
        /// code from subStringOurs(3) and the configured default BranchCode. Returns null when
        /// neither is found or when any step throws; ParseEFTItem turns null into an EftException.
        /// </summary>
        private Branch GetBranchToAssign(string routingNo, IEnumerable<Branch> myBranchs)
        {
            try
            {

                var bank_code = routingNo.subStringOurs(3);


                var branch = myBranchs.Where(o => o.RoutingNumber.StartsWith(routingNo)).FirstOrDefault();

                if ((branch == null) || (branch.Rowstate != 0))
                {
                    branch = myBranchs.Where(o => o.BankCode == bank_code && o.BranchCode == Settings.DefaultBranch)
                            .FirstOrDefault();
                }
                return branch;
            }
            catch
            {
                return null;
            }
            
        }

        /// <summary>
        /// Turns one inward entry into an EdrIn under batchIn, saves it at once, optionally adds
        /// data from the CBS balance query, and returns a one-line summary ending in a line break.
        /// A trace number already stored for the same settlement date returns an ERROR:: line
        /// instead; with allowDupTrace set, the match must also have the same file name. This check
        /// runs before the branch check, so a duplicate never throws.
        /// </summary>
        private string ParseEFTItem(Item item, string filename, BatchIn batchIn, IEnumerable<Branch> myBranchs,
            IEnumerable<Zone> zoneList, bool allowDupTrace = false)
        {
            var ret = "";
            var RTNoToCompare = "";
            var checkBranch = "";
            // ADV batches are routed by the advice routing number and all other batches by the
            // receiving bank.
            RTNoToCompare = (batchIn.Secc == EftSecCode.ADV.ToString()) ? item.EDR.AdviceRT : item.EDR.ReceivingBank;
            checkBranch = RTNoToCompare.subStringOurs(3);

            var branch = GetBranchToAssign(RTNoToCompare, myBranchs);

            if (allowDupTrace)
            {
              if (DB.EdrIns.Any(i => i.SettlementDate == batchIn.SettlementDate && i.TraceNumber == item.EDR.TraceNumber && i.FilenameItem == filename))
                  return "ERROR::Already Parsed: " + item.EDR.TraceNumber + "\r\n";
            }else if (DB.EdrIns.Any(i => i.SettlementDate == batchIn.SettlementDate && i.TraceNumber == item.EDR.TraceNumber))
                return "ERROR::Already Parsed: " + item.EDR.TraceNumber + "\r\n";


            if (branch == null)
            {
                throw new EftException("ERROR::File: " + filename + " Branch Not Found. RT: " + item.EDR.ReceivingBank + item.EDR.CheckDigit);
            }

            // Stored as item type 10 with status 0. AdrCount stays 0, and payment info is taken
            // only from the first addenda record when one exists.
            var itemToAdd = new EdrIn
            {
                AdrCount = 0,
                AdrIndicator = int.Parse(item.EDR.ADRIndicator),
                DfiAccountNumber = item.EDR.DFIAccountNum,
                DiscretionaryData = item.EDR.DiscretionaryData,
                FilenameItem = filename,
                AdviceRT = item.EDR.AdviceRT,
                ReceivingBankRt = item.EDR.ReceivingBank + item.EDR.CheckDigit,
                TraceNumber = item.EDR.TraceNumber,
                TransactionCode = int.Parse(item.EDR.TransactionCode),
                SettlementDate = batchIn.SettlementDate,
                CreationDate = DateTime.Now,
                Status = 0,
                BatchIn = batchIn,
                ItemType = 10
            };

            if (item.ADR != null)
            {
                //ADR
                if (item.ADR.Count() > 0)
                {
                    itemToAdd.PaymentInfo = item.ADR[0].PaymentInfo;
                }
            }
            // Receiver fields depend on the SECC. CCD, CTX and TRX use IdNumber, while PPD and CIE
            // use IndividualId, each paired with its own name field. Empty values become "0" and
            // "empty". Any SECC outside these five, such as ADV, leaves both fields unset.
            if (batchIn.Secc == EftSecCode.CCD.ToString())
            {
                itemToAdd.ReceiverId = string.IsNullOrEmpty(item.EDR.IdNumber) ? "0" : item.EDR.IdNumber.subStringOurs(15);
                itemToAdd.ReceiverName = string.IsNullOrEmpty(item.EDR.ReceiverName) ? "empty" : item.EDR.ReceiverName;
            }
            else if (batchIn.Secc == EftSecCode.CIE.ToString())
            {
                itemToAdd.ReceiverName = string.IsNullOrEmpty(item.EDR.ReceiverName) ? "empty" : item.EDR.ReceiverName.subStringOurs(15);
                itemToAdd.ReceiverId = string.IsNullOrEmpty(item.EDR.IndividualId) ? "0" : item.EDR.IndividualId;
            }
            else if (batchIn.Secc == EftSecCode.CTX.ToString())
            {
                itemToAdd.ReceiverId = string.IsNullOrEmpty(item.EDR.IdNumber) ? "0" : item.EDR.IdNumber.subStringOurs(15);
                itemToAdd.ReceiverName = string.IsNullOrEmpty(item.EDR.ReceivingCompanyId) ? "empty" : item.EDR.ReceivingCompanyId;
            }
            else if (batchIn.Secc == EftSecCode.PPD.ToString())
            {
                itemToAdd.ReceiverId = string.IsNullOrEmpty(item.EDR.IndividualId) ? "0" : item.EDR.IndividualId.subStringOurs(15);
                itemToAdd.ReceiverName = string.IsNullOrEmpty(item.EDR.IndividualName) ?  "empty" : item.EDR.IndividualName;
            }
            else if (batchIn.Secc == EftSecCode.TRX.ToString())
            {
                itemToAdd.ReceiverId = string.IsNullOrEmpty(item.EDR.IdNumber) ? "0" : item.EDR.IdNumber.subStringOurs(15);
                itemToAdd.ReceiverName = string.IsNullOrEmpty(item.EDR.ReceivingCompanyId) ? "empty" : item.EDR.ReceivingCompanyId;
            }
            // Amounts arrive in hundredths, so "12345" is stored as 123.45. It goes into AmountDr
            // when DALUtilities.IsDebit reports a debit transaction code and into AmountCr
            // otherwise.
            if (DALUtilities.IsDebit(item.EDR.TransactionCode, _applicationState))
            {
                itemToAdd.AmountDr = double.Parse(item.EDR.Amount) / 100;
            }
            else
            {
                itemToAdd.AmountCr = double.Parse(item.EDR.Amount) / 100;
            }
            itemToAdd.Branch = branch;
            ret += "Br: " + branch.BranchName + " TN: " + itemToAdd.TraceNumber + " TK: " + (double.Parse(item.EDR.Amount) / 100.0) + " A/C: " + itemToAdd.DfiAccountNumber;


            DB.EdrIns.Add(itemToAdd);
            // Saving here writes the batch and this item immediately. This makes the generated
            // EdrInId available for the CBS info row below, and lets the next item's duplicate
            // check see this row.
            DB.SaveChanges();
            // When NeedCBSIntegrationInward is on, the account is queried by account number and
            // branch code. Missing values become "N/A", and an existing EdrInCBSInfo row is
            // updated rather than duplicated. Any failure is only appended to the summary, so the
            // item stays imported. The CBS row is committed by the caller's SaveAll.
            if (Settings.NeedCBSIntegrationInward)
            {
                try
                {
                    var returnRespone = CbsMiddlewareRepository.QueryBalance(itemToAdd.DfiAccountNumber, itemToAdd.Branch.BranchCode);

                    TallatorBalanceQueryResponse apiFetchResultModel = returnRespone;

                    if (apiFetchResultModel != null)
                    {
                        var accountName = string.IsNullOrEmpty(apiFetchResultModel.AccountHolderName) ? "N/A" : apiFetchResultModel.AccountHolderName;
                        var t24AccNumber = string.IsNullOrEmpty(apiFetchResultModel.T24AccountNumber) ? "N/A" : apiFetchResultModel.T24AccountNumber;

                        var existCBSInfo = DB.EdrInCBSInfoes.Where(x => x.EdrInId == itemToAdd.EdrInId).FirstOrDefault();
                        if (existCBSInfo != null)
                        {
                            existCBSInfo.AccountHolderName = accountName;
                            existCBSInfo.T24AccountNumber = t24AccNumber;
                        }
                        else
                        {
                            var edrIncbsDo = new EdrInCBSInfo() { EdrInId = itemToAdd.EdrInId, AccountHolderName = accountName, T24AccountNumber = t24AccNumber };
                            DB.EdrInCBSInfoes.Add(edrIncbsDo);
                        }

                        ret += " AccountHolderName: " + accountName;
                        ret += " T24AccountNumber: " + t24AccNumber;
                    }

                    ret += "\r\n";
                }
                catch (Exception ex)
                {
                    ret += " Error: " + ex.Message + "\r\n";
                }
            }
            else
            {
                ret += "\r\n";
            }

            return ret;
        }


        /// <summary>
        /// Records a contested dishonoured return as a child EdrOut of the outgoing entry named by
        /// DishonouredRTN. That entry must exist and must itself have a parent; otherwise an
        /// EftException rejects only this item. The new row takes the referenced entry's branch. A
        /// batch without a settlement date gives DateTime.MinValue.
        /// </summary>
        private void ParseContestedDishonouredInwardReturn(Item item, BatchOut batchIn, IEnumerable<Branch> myBranchs, Branch defBranch,int itemType)
        {
            var dishonouredReturnTraceNumber = item.ADR[0].DishonouredRTN;
            var edrOut = DB.EdrOuts.Where(o => o.TraceNumber.Equals(dishonouredReturnTraceNumber)).FirstOrDefault();
            if (edrOut == null)
            {

                throw new EftException(string.Format("No valid return entry found with trace no: ({0}).", dishonouredReturnTraceNumber));
            }
            if (edrOut.EdrOutParent == null)
            {

                throw new EftException(string.Format("The return entry with trace no: ({0}) is not valid.", dishonouredReturnTraceNumber));
            }


            var itemToAdd = new EdrOut
            {
                TransactionCode = Int32.Parse(item.EDR.TransactionCode),
                ReceivingBankRt = item.EDR.ReceivingBank + item.EDR.CheckDigit,
                DfiAccountNumber = item.EDR.DFIAccountNum,
                ReceiverId = item.EDR.IdNumber,
                ReceiverName = item.EDR.ReceiverName,
                DiscretionaryData = item.EDR.DiscretionaryData,
                AdrIndicator = int.Parse(item.EDR.ADRIndicator),
                TraceNumber = item.EDR.TraceNumber,
                ReturnReason = item.ADR[0].ContestedDishonouredRRC,
                AddendaInformation = item.ADR[0].AddendaInformation,
                SettlementDate = batchIn.SettlementDate.HasValue ? batchIn.SettlementDate.Value : DateTime.MinValue,
                CreationDate = DateTime.Now,
                Status = 0,
                EdrOutParent = edrOut,
                Branch = edrOut.Branch,
                BatchOut = batchIn,
                ItemType = itemType

            };

            if (DALUtilities.IsDebit(item.EDR.TransactionCode, _applicationState))
            {
                itemToAdd.AmountDr = double.Parse(item.EDR.Amount) / 100;
            }
            else
            {
                itemToAdd.AmountCr = double.Parse(item.EDR.Amount) / 100;
            }
            itemToAdd.Branch = edrOut.Branch;
            DB.EdrOuts.Add(itemToAdd);
        }
        /// <summary>
        /// Records a dishonoured return as a child EdrIn of the ItemType 11 inward row whose trace
        /// number is ReturnTraceNumber, and that row must have a parent entry. Receiver fields
        /// follow the SECC rules of ParseEFTItem, but default to empty strings and cut company IDs
        /// with subStringOurs(16). The row is only queued here; the caller's SaveAll commits it.
        /// </summary>
        private void ParseDishonouredReturn(Item item, BatchIn batchIn, IEnumerable<Branch> myBranchs, Branch defBranch,int ItemType)
        {
            var returnTraceNumber = item.ADR[0].ReturnTraceNumber;
            var edrIn = DB.EdrIns.Where(o => o.TraceNumber.Equals(returnTraceNumber) && o.ItemType == 11).FirstOrDefault();
            if (edrIn == null)
            {
                throw new EftException(string.Format("No return entry found with trace no ({0}).", returnTraceNumber));
            }
            if (edrIn.EdrInParent == null)
            {
                throw new EftException(string.Format("No Main Entry with child trace no ({0})", returnTraceNumber));
            }

          

            var itemToAdd = new EdrIn
            {
                TransactionCode = Int32.Parse(item.EDR.TransactionCode),
                ReceivingBankRt = item.EDR.ReceivingBank + item.EDR.CheckDigit,
                DfiAccountNumber = item.EDR.DFIAccountNum,
                DiscretionaryData = item.EDR.DiscretionaryData,
                AdrIndicator = int.Parse(item.EDR.ADRIndicator),
                TraceNumber = item.EDR.TraceNumber,
                ReturnReason = item.ADR[0].DishonouredReturnReason,
                AddendaInformation = item.ADR[0].AddendaInformation,
                SettlementDate = batchIn.SettlementDate,
                CreationDate = DateTime.Now,
                Status = 0,
                EdrInParent = edrIn,
                Branch = edrIn.Branch,
                BatchIn = batchIn,
                ItemType = ItemType
            };

            if (batchIn.Secc == EftSecCode.CCD.ToString())
            {
                itemToAdd.ReceiverId = string.IsNullOrEmpty(item.EDR.IdNumber) ? "" : item.EDR.IdNumber.subStringOurs(15);
                itemToAdd.ReceiverName = string.IsNullOrEmpty(item.EDR.ReceiverName) ? "" : item.EDR.ReceiverName;
            }
            else if (batchIn.Secc == EftSecCode.CIE.ToString())
            {
                itemToAdd.ReceiverName = string.IsNullOrEmpty(item.EDR.ReceiverName) ? "" : item.EDR.ReceiverName.subStringOurs(15);
                itemToAdd.ReceiverId = string.IsNullOrEmpty(item.EDR.IndividualId) ? "" : item.EDR.IndividualId;
            }
            else if (batchIn.Secc == EftSecCode.CTX.ToString())
            {
                itemToAdd.ReceiverId = string.IsNullOrEmpty(item.EDR.IdNumber) ? "" : item.EDR.IdNumber.subStringOurs(15);
                itemToAdd.ReceiverName = string.IsNullOrEmpty(item.EDR.ReceivingCompanyId) ? "" : item.EDR.ReceivingCompanyId.subStringOurs(16);
            }
            else if (batchIn.Secc == EftSecCode.PPD.ToString())
            {
                itemToAdd.ReceiverId = string.IsNullOrEmpty(item.EDR.IndividualId) ? "" : item.EDR.IndividualId.subStringOurs(15);
                itemToAdd.ReceiverName = string.IsNullOrEmpty(item.EDR.IndividualName) ? "" : item.EDR.IndividualName;
            }
            else if (batchIn.Secc == EftSecCode.TRX.ToString())
            {
                itemToAdd.ReceiverId = string.IsNullOrEmpty(item.EDR.IdNumber) ? "" : item.EDR.IdNumber.subStringOurs(15);
                itemToAdd.ReceiverName = string.IsNullOrEmpty(item.EDR.ReceivingCompanyId) ? "" : item.EDR.ReceivingCompanyId.subStringOurs(16);
            }


            if (DALUtilities.IsDebit(item.EDR.TransactionCode, _applicationState))
            {
                itemToAdd.AmountDr = double.Parse(item.EDR.Amount) / 100;
            }
            else
            {
                itemToAdd.AmountCr = double.Parse(item.EDR.Amount) / 100;
            }
            itemToAdd.Branch = edrIn.Branch;
            DB.EdrIns.Add(itemToAdd);
        }

        /// <summary>
        /// Records a return of an outgoing entry, found by OriginalTraceNumber, as a child EdrOut.
        /// The new row carries the original's branch and its receiving bank and branch names. A
        /// child of the same original with the same trace number is rejected as a duplicate, which
        /// fails only that item. Returns a line with both trace numbers and both settlement dates
        /// in dd-MM-yyyy format.
        /// </summary>
        private string ParseInwardReturn(Item item, BatchOut batchOut, int itemType)
        {
            var toRet = "";
            var originalTraceNumber = item.ADR[0].OriginalTraceNumber;
            var edrOutOriginal = DB.EdrOuts.Where(o => o.TraceNumber.Equals(originalTraceNumber)).FirstOrDefault();


            if (edrOutOriginal == null)
            {
                throw new EftException("No Original Entry Found.");
            }

            if (DB.EdrOuts.Where(o => (o.EdrOutParent.EdrOutId == edrOutOriginal.EdrOutId && o.TraceNumber == item.EDR.TraceNumber)).FirstOrDefault() != null)
            {
                throw new EftException( string.Format("Existing entry found ({0}).", originalTraceNumber));
            }


            var itemToAdd = new EdrOut
            {
                TransactionCode = Int32.Parse(item.EDR.TransactionCode),
                ReceivingBankRt = item.EDR.ReceivingBank + item.EDR.CheckDigit,
                RecvBankName = edrOutOriginal.RecvBankName,
                DfiAccountNumber = item.EDR.DFIAccountNum,
                DiscretionaryData = item.EDR.DiscretionaryData,
                AdrIndicator = int.Parse(item.EDR.ADRIndicator),
                TraceNumber = item.EDR.TraceNumber,
                ReturnReason = item.ADR[0].ReturnReason,
                AddendaInformation = item.ADR[0].AddendaInformation,
                SettlementDate = batchOut.SettlementDate.HasValue ? batchOut.SettlementDate.Value : DateTime.MinValue,
                CreationDate = DateTime.Now,
                Status = 0,
                EdrOutParent = edrOutOriginal,
                BatchOut = batchOut,
                ItemType = itemType,
                RecvBranchName = edrOutOriginal.RecvBranchName,
            };

            // Same SECC mapping and empty-string defaults as ParseDishonouredReturn.
            if (batchOut.Secc == EftSecCode.CCD.ToString())
            {
                itemToAdd.ReceiverId = string.IsNullOrEmpty(item.EDR.IdNumber) ? "" : item.EDR.IdNumber.subStringOurs(15);
                itemToAdd.ReceiverName = string.IsNullOrEmpty(item.EDR.ReceiverName) ? "" : item.EDR.ReceiverName;
            }
            else if (batchOut.Secc == EftSecCode.CIE.ToString())
            {
                itemToAdd.ReceiverName = string.IsNullOrEmpty(item.EDR.ReceiverName) ? "" : item.EDR.ReceiverName.subStringOurs(15);
                itemToAdd.ReceiverId = string.IsNullOrEmpty(item.EDR.IndividualId) ? "" : item.EDR.IndividualId;
            }
            else if (batchOut.Secc == EftSecCode.CTX.ToString())
            {
                itemToAdd.ReceiverId = string.IsNullOrEmpty(item.EDR.IdNumber) ? "" : item.EDR.IdNumber.subStringOurs(15);
                itemToAdd.ReceiverName = string.IsNullOrEmpty(item.EDR.ReceivingCompanyId) ? "" : item.EDR.ReceivingCompanyId.subStringOurs(16);
            }
            else if (batchOut.Secc == EftSecCode.PPD.ToString())
            {
                itemToAdd.ReceiverId = string.IsNullOrEmpty(item.EDR.IndividualId) ? "" : item.EDR.IndividualId.subStringOurs(15);
                itemToAdd.ReceiverName = string.IsNullOrEmpty(item.EDR.IndividualName) ? "" : item.EDR.IndividualName;
            }
            else if (batchOut.Secc == EftSecCode.TRX.ToString())
            {
                itemToAdd.ReceiverId = string.IsNullOrEmpty(item.EDR.IdNumber) ? "" : item.EDR.IdNumber.subStringOurs(15);
                itemToAdd.ReceiverName = string.IsNullOrEmpty(item.EDR.ReceivingCompanyId) ? "" : item.EDR.ReceivingCompanyId.subStringOurs(16);
            }


            if (DALUtilities.IsDebit(item.EDR.TransactionCode, _applicationState))
            {
                itemToAdd.AmountDr = double.Parse(item.EDR.Amount) / 100;
            }
            else
            {
                itemToAdd.AmountCr = double.Parse(item.EDR.Amount) / 100;
            }
            itemToAdd.Branch = edrOutOriginal.Branch;
            DB.EdrOuts.Add(itemToAdd);


            toRet = string.Format("Trace No: {0} Sett: {1}, Parent Trace No: {2}, Sett: {3}",
                                  (itemToAdd.TraceNumber), (itemToAdd.SettlementDate.ToString("dd-MM-yyyy")),
                                  (originalTraceNumber), (edrOutOriginal.SettlementDate.ToString("dd-MM-yyyy")));
          

            return toRet;
        }

        /// <summary>
        /// Records a notification of change for the outgoing entry found by OriginalEntryTN as a
        /// child EdrOut with ItemType 30 and status 1, carrying the change code and corrected data.
        /// The same duplicate rule as ParseInwardReturn applies. Receiver fields follow the
        /// original batch: when its Secc matches EftSecCode.CTX.ToWords(), IdNumber and
        /// ReceivingCompanyId are used, and otherwise the individual fields.
        /// </summary>
        private void ParseNOCItem(Item item, BatchOut batchOut)
        {

            var originalTraceNumber = item.ADR[0].OriginalEntryTN;
            var edrOutOriginal = DB.EdrOuts.Where(o => o.TraceNumber.Equals(originalTraceNumber)).FirstOrDefault();

            if (edrOutOriginal == null)
            {
                throw new EftException("No Original Entry Found.");
            }

            if (DB.EdrOuts.Where(o => (o.EdrOutParent.EdrOutId == edrOutOriginal.EdrOutId && o.TraceNumber == item.EDR.TraceNumber)).FirstOrDefault() != null)
            {
                throw new EftException(string.Format("Existing entry found ({0}).", originalTraceNumber));
            }

            var itemToAdd = new EdrOut
            {
                TransactionCode = Int32.Parse(item.EDR.TransactionCode),
                ReceivingBankRt = item.EDR.ReceivingBank + item.EDR.CheckDigit,
                DfiAccountNumber = item.EDR.DFIAccountNum,
                DiscretionaryData = item.EDR.DiscretionaryData,
                AdrIndicator = int.Parse(item.EDR.ADRIndicator),
                TraceNumber = item.EDR.TraceNumber,
                ReturnReason = item.ADR[0].ReturnReason,
                AddendaInformation = item.ADR[0].AddendaInformation,
                SettlementDate = batchOut.SettlementDate.HasValue ? batchOut.SettlementDate.Value : DateTime.MinValue,
                CreationDate = DateTime.Now,
                Status = 1,
                EdrOutParent = edrOutOriginal,
                BatchOut = batchOut,
                ItemType = 30,
                ChangeCode = item.ADR[0].ChangeCode,
                CorrectedData = item.ADR[0].CorrectedData

            };

            if (edrOutOriginal.BatchOut.Secc == EftSecCode.CTX.ToWords())
            {
                itemToAdd.ReceiverId = item.EDR.IdNumber;
                itemToAdd.ReceiverName = item.EDR.ReceivingCompanyId;
            }
            else
            {
                itemToAdd.ReceiverId = item.EDR.IndividualId;
                itemToAdd.ReceiverName = item.EDR.IndividualName;
            }

            if (DALUtilities.IsDebit(item.EDR.TransactionCode, _applicationState))
            {
                itemToAdd.AmountDr = double.Parse(item.EDR.Amount);
            }
            else
            {
                itemToAdd.AmountCr = double.Parse(item.EDR.Amount);
            }
            itemToAdd.Branch = edrOutOriginal.Branch;
            // The BatchOut is added to the context here, which is why callers that create it for
            // NOC items do not add it themselves.
            DB.BatchOuts.Add(batchOut);
            DB.EdrOuts.Add(itemToAdd);
        }

        private void ParseRefusedNOCItem(Item item, BatchIn batchOut)
        {
        }



        /// <summary>
        /// Queues an XmlProblem row with the given name, path, file name, message and settlement
        /// date. It is written now only when save is true; otherwise the next save on this context
        /// writes it.
        /// </summary>
        public void CreateXmlProblemEntry(string name, string filename, string xmlPath, string message, DateTime settlementDate, bool save = false)
        {
            XmlProblem item = new XmlProblem()
            {
                XmlName = name,
                XmlPath = xmlPath,
                Filename = filename,
                Message = message,
                SettlementDate = settlementDate
            };
            DB.XmlProblems.Add(item);
            if (save)
                DB.SaveChanges();
        }

        /// <summary>
        /// Reads a six-digit year-month-day string: digits one and two plus 2000 give the year,
        /// three and four the month, five and six the day. A null, short or out-of-range value
        /// yields DateTime.MinValue instead of throwing.
        /// </summary>
        private static DateTime DateFromStringYMD(string dateTimeStr)
        {
            try
            {
                return new DateTime(int.Parse(dateTimeStr.Substring(0, 2)) + 2000, int.Parse(dateTimeStr.Substring(2, 2)),
                    int.Parse(dateTimeStr.Substring(4, 2)));
            }
            catch
            {
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// Convert.ToInt32 turns a null string into 0, which the overload below maps to 31 December
        /// of the previous year.
        /// </summary>
        private DateTime DateFromJDate(string jDate)
        {
            return DateFromJDate(Convert.ToInt32(jDate));
        }

        /// <summary>
        /// Counts the day-of-year from 1 January of the current year, so 1 gives 1 January and 32
        /// gives 1 February. This is one day later than the offset used in CreateBatchIn and
        /// CreateBatchOut.
        /// </summary>
        private DateTime DateFromJDate(int jDate)
        {
            return new DateTime(DateTime.Now.Year, 1, 1).AddDays(jDate - 1);

        }
    }
}

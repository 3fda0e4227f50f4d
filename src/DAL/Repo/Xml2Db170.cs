/*
 * Turns parsed EFT file objects into batch and entry rows through the inherited DB context.
 * InsertEFT handles ordinary inward items, and InsertReturnItems handles returns, NOC and
 * dishonoured items. Each walks every batch and item, creates a BatchIn or BatchOut for a batch
 * only when the first item needs one, and picks a Parse method from the batch SECC and the item's
 * first addenda record. Settlement dates are set by CreateBatchIn and CreateBatchOut. Both rely on
 * GetLastWorkingDate, which uses the holiday list and the Friday/Saturday flags that the
 * constructor loads through GetHolidays. Changes are normally written by SaveAll once a file ends,
 * but ParseInwardReturn can call SaveChanges partway through a file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EFT_Proj.DAL.Entities;
using EFT_Proj.DAL.EFTModel;
using EFT_Proj.Utilities;

namespace EFT_Proj.DAL.Repo
{
    /// <summary>
    /// Keeps per-instance state that is loaded once in the constructor (bank names, holidays,
    /// weekend flags). A new instance is needed to see holiday or weekend changes made after it was
    /// built.
    /// </summary>
    public class XML2DB170 : RepositoryBase
    {
        /// <summary>
        /// Passed to DALUtilities.IsDebit in every Parse method to decide whether an amount goes to
        /// AmountDr or AmountCr.
        /// </summary>
        private readonly System.Web.HttpApplicationState _applicationState;
        /// <summary>
        /// Keyed by the first three characters of a batch header's OrigBank. CreateBatchIn and
        /// CreateBatchOut use the indexer, so a missing key throws KeyNotFoundException rather than
        /// giving null.
        /// </summary>
        private readonly Dictionary<string, BankDetail> _bankList;
        /// <summary>
        /// Holiday dates from the database, used only by GetLastWorkingDate, which narrows them
        /// further to the 30 days before its input.
        /// </summary>
        private List<DateTime> _holidays;

        /// <summary>
        /// Set by GetHolidays. When false, GetLastWorkingDate treats every Friday as closed and
        /// steps back past it.
        /// </summary>
        public bool IsFridayOpen;
        /// <summary>
        /// Same rule as IsFridayOpen, applied to Saturdays.
        /// </summary>
        public bool IsSaturdayOpen;

        /// <summary>
        /// Queries the database right away: the bank list comes from application state, and
        /// holidays and weekend settings come from DB.
        /// </summary>
        public XML2DB170(System.Web.HttpApplicationState applicationState)
        {
            _applicationState = applicationState;
            _bankList = DALUtilities.GetBankListFromApplication(applicationState);
            GetHolidays();
        }

        /// <summary>
        /// Public, so callers can reload holidays and weekend flags on an existing instance before
        /// dates are computed again.
        /// </summary>
        public void GetHolidays()
        {
            // When run in year Y, the cutoff is 1 December of Y-1. The comparison below is strict,
            // so a holiday on that exact day is not loaded.
            var lastDec1 = new DateTime(DateTime.Now.Year - 1, 12, 1);
            _holidays = DB.Holidays.Where(d => d.DateOff > lastDec1).Select(i => i.DateOff).ToList();
            // The helper repository gets this instance's DB context, so it reads through the same
            // connection and unit of work.
            var holidayRepository = new HolidayRepository {DB = DB};
            holidayRepository.GetWeeklyHoliday(out var fridayVal, out var saturdayVal);
            // Only the exact lowercase string "true" opens the day. "True", null or any other
            // value leaves it closed.
            IsFridayOpen = fridayVal == "true";
            IsSaturdayOpen = saturdayVal == "true";
        }

        /// <summary>
        /// Imports every non-return batch of a parsed file. An EftException on one item is logged
        /// and skipped. Any other exception aborts the file; its pending changes are discarded
        /// before the error is logged, so nothing from the file is saved. Returns the item errors
        /// followed by the per-item report.
        /// </summary>
        public string InsertEFT(global::EFT eft, string fileName, string userName, long branchId, int currency, int session, bool allowDuplicateTrace = false)
        {


            var ownBank = Settings.GetOwnBank();
            // Unlike InsertReturnItems, this passes all branches of all banks and rowstates.
            // GetBranchToAssign checks Rowstate itself.
            var branchList = DB.Branches;
            IEnumerable<Zone> zoneList = null;
            // Zones are loaded only when the Zone setting is exactly "true". Otherwise
            // ParseEFTItem receives null.
            if (Settings.Zone.Equals("true"))
                zoneList = DB.Zones;
            string reportItemError = "";
            string report = "";
            bool hasError = false;
            try
            {
                // batchIn and batchOut are reset for each batch, so every batch in the file gets
                // its own header rows.
                foreach (var batch in eft.Batch)
                {
                    BatchIn batchIn = null;
                    BatchOut batchOut = null;
                    foreach (var item in batch.Item)
                    {
                        try
                        {
                            // NOC items are split by the first addenda record. Indexing ADR[0]
                            // assumes every item in the batch carries at least one addenda.
                            if (batch.BHR.SECC == "NOC")//Type: 30
                            {
                                if (item.ADR[0].RefusedCORCode != null)
                                {
                                    if (batchIn == null)
                                    {
                                        // In the NOC path the batch is created without being added
                                        // to DB.BatchIns here.
                                        batchIn = CreateBatchIn(batch, fileName, currency, session);
                                    }
                                    ParseRefusedNOCItem(item, batchIn);
                                }
                                else
                                {
                                    if (batchOut == null)
                                    {
                                        batchOut = CreateBatchOut(batch, fileName, userName, branchId, currency, session);
                                    }
                                    ParseNOCItem(item, batchOut);
                                }
                            }
                            else if (batch.BHR.SECC != "RET")
                            {
                                if (batchIn == null)
                                {
                                    batchIn = CreateBatchIn(batch, fileName, currency, session);
                                    // The batch is added, and the report header written, only when
                                    // the batch's first item arrives. A batch with no items
                                    // produces neither.
                                    DB.BatchIns.Add(batchIn);
                                    report += "File: " + fileName + "\r\n" +
                                             "Batch: " + batchIn.BatchNumber + " From: " + batchIn.OrigBankName +
                                             " Sett: " + batchIn.SettlementDate.ToString("dd/MM/yyyy") + "\r\n";
                                }
                                // A duplicate trace comes back as an "ERROR::Already Parsed" line
                                // inside the normal report. It does not set hasError.
                                report += ParseEFTItem(item, fileName, batchIn, branchList, zoneList, allowDuplicateTrace);
                            }
                        }
                        catch (EftException ex)
                        {
                            // Only EftException is caught per item. Any other exception, such as a
                            // parse or key lookup failure, leaves both loops and reaches the outer
                            // catch.
                            reportItemError += "Item TN: " + item.EDR.TraceNumber + " ERROR:" + ex.Message;
                            hasError = true;
                        }
                    }
                }
                // Writes every batch and entry from the whole file in one call, so a failure here
                // goes to the outer catch and nothing from the file is kept.
                SaveAll();

                // Logging has its own empty catch, so a failed log write cannot turn an import
                // that already saved into an error.
                try
                {
                    DB.ActionLogs.Add(new ActionLog
                    {
                        ActionTime = DateTime.Now,
                        Details = report.Replace("\r\n", "<br>") + "<br>" + reportItemError.Replace("\r\n", "<br>"),
                        Type = hasError ? 100 : 0,
                        UserName = userName.subStringOurs(60)
                    });
                    SaveAll();
                }
                catch { }
                return reportItemError + "<br/>" + report;
            }
            catch (Exception ex)
            {
                DiscardChanges();
                try
                {
                    // Runs after DiscardChanges, so the following SaveAll writes only this log
                    // row. The report here keeps its raw line breaks.
                    DB.ActionLogs.Add(new ActionLog
                    {
                        ActionTime = DateTime.Now,
                        Details = report + ex.Message,
                        Type = 100,
                        UserName = userName.subStringOurs(60)
                    });
                    SaveAll();
                }
                catch { }
                // Items already added to the context were discarded above. The message carries the
                // partial report so the log shows how far parsing got.
                throw new EftException(report + " " + ex.Message + (ex.InnerException != null ? ex.InnerException.Message : ""), ex);
            }
        }

        public string InsertReturnItems(global::EFT eft, string fileName, string userName, long branchId, int currency, int session, long userId, string ownBankName)
        {
            var ownBank = Settings.GetOwnBank();
            // Only active branches (Rowstate 0) of the own bank are used, materialised once with
            // ToList for every item in the file.
            var branchList = DB.Branches.Where(o => o.Bank.BankCode == ownBank && o.Rowstate == 0).ToList();
            var defBranch = branchList.Where(o => o.BranchCode == Settings.DefaultBranch).FirstOrDefault();
            // Thrown before the try, so a missing default branch is neither wrapped nor logged and
            // no batch is read.
            if (defBranch == null) throw new EftException("Default Branch Not Found: Bank-" + ownBank + " Branch-" + Settings.DefaultBranch);
            string reportItemError = "";
            bool hasError = false;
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
                            // The NOC handling matches InsertEFT. After it, the order of the
                            // else-if checks decides the type when an addenda has more than one of
                            // these fields set.
                            if (batch.BHR.SECC == "NOC")//Type: 30
                            {
                                if (item.ADR[0].RefusedCORCode != null)
                                {
                                    if (batchIn == null)
                                    {
                                        batchIn = CreateBatchIn(batch, fileName, currency, session);
                                    }
                                    ParseRefusedNOCItem(item, batchIn);
                                }
                                else
                                {
                                    if (batchOut == null)
                                    {
                                        batchOut = CreateBatchOut(batch, fileName, userName, branchId, currency, session);
                                    }
                                    ParseNOCItem(item, batchOut);
                                }
                            }
                            else if (item.ADR[0].DishonouredReturnReason != null)
                            {
                                if (batchIn == null)
                                {
                                    batchIn = CreateBatchIn(batch, fileName, currency, session);
                                }
                                ParseDishonouredReturn(item, batchIn, branchList, defBranch, 12);
                            }
                            else if (item.ADR[0].ContestedDishonouredRRC != null)
                            {
                                if (batchOut == null)
                                {
                                    batchOut = CreateBatchOut(batch, fileName, userName, branchId, currency, session);
                                }
                                ParseContestedDishonouredInwardReturn(item, batchOut, branchList, defBranch, 3);
                            }
                            else if (item.ADR[0].ReturnReason != null)//Inward Return (EntryType: 1)
                            {
                                if (batchOut == null)
                                {
                                    batchOut = CreateBatchOut(batch, fileName, userName, branchId, currency, session,
                                        eft.FHR.CreationDate, true);
                                }
                                // The summary line for a successful return is added to the same
                                // string as the item errors, so the returned text mixes both.
                                reportItemError += ParseInwardReturn(item, batchOut, 1, userId, ownBankName);
                            }
                        }
                        catch (EftException ex)
                        {
                            reportItemError += "Item TN: " + item.EDR.TraceNumber + " ERROR:" + ex.Message;
                            hasError = true;
                        }
                    }
                }
                // Partway through, ParseInwardReturn may already have saved pending changes. This
                // call writes whatever is still pending.
                SaveAll();
                try
                {
                    DB.ActionLogs.Add(new ActionLog
                    {
                        ActionTime = DateTime.Now,
                        Details = reportItemError.Replace("\r\n", "<br>") + "<br>",
                        Type = hasError ? 101 : 5,
                        UserName = userName.subStringOurs(60)
                    });
                    SaveAll();
                }
                catch { }
                // Unlike InsertEFT, only this combined error and summary string is returned. There
                // is no separate per-item report.
                return reportItemError;
            }
            catch (Exception ex)
            {
                // This path writes no action log. It only discards pending changes and rethrows
                // the error wrapped in an EftException.
                DiscardChanges();
                throw new EftException(ex.Message + (ex.InnerException != null ? ex.InnerException.Message : ""), ex);
            }
        }

        /// <summary>
        /// Builds an outward batch header from the batch header and control records without adding
        /// it to a set. The Parse methods link their entries to it.
        /// </summary>
        private BatchOut CreateBatchOut(Batch bat, string fileName, string userName, long branchId, int currency, int session, string SettDateNew = null,bool isReturn=false)
        {
            // Checked even for returns, which take their settlement date from EffectiveEntryDate
            // instead.
            if (string.IsNullOrEmpty(bat.BHR.SettlementJDate))
                throw new Exception("SettlementJDate Empty.");

           
            // check digit should be calculated for newly created origin bank if it is own bank
            BatchOut batchOut = new BatchOut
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
                BatchNumberOut = EFT_Proj.Utilities.DALUtilities.GetBatchNumber(DB),
                OperationDate = DateTime.Now,
                UserName = userName,
                BranchIdFK = branchId,
                Currency = currency,
                SessionEft = session
            };
            // For returns, when the control record's origin bank starts with the own bank code, it
            // is replaced by the header's OrigBank plus a computed check digit.
            if (isReturn && batchOut.OrigBank.StartsWith(Settings.GetOwnBank()))
                batchOut.OrigBank = bat.BHR.OrigBank + DALUtilities.CalculateCheckDigit(bat.BHR.OrigBank);


            // In BACH1 mode a non-return batch counts SettlementJDate from 1 January minus two
            // days. For example, "60" gives 1 January plus 58 days, which is 28 February, and
            // GetLastWorkingDate then moves that back to an open day. Unlike CreateBatchIn, there
            // is no roll into the next year here.
            if (Settings.ConfigureBACH1)
            {
                if (!isReturn)
                {
                    var year = new DateTime(DateTime.Now.Year, 1, 1);
                    var naDate = year.AddDays(int.Parse(bat.BHR.SettlementJDate) - 2);
                    batchOut.SettlementDate = GetLastWorkingDate(naDate.Date);
                }
                else
                    batchOut.SettlementDate = DateFromStringYMD(bat.BHR.EffectiveEntryDate);
            }
            else
                batchOut.SettlementDate = DateFromStringYMD(bat.BHR.EffectiveEntryDate);
            // The threshold is the last working day on or before yesterday. With Fridays closed, a
            // run on Saturday checks yesterday (Friday), steps back to Thursday, and accepts
            // anything from Thursday onwards.
            if (batchOut.SettlementDate < GetLastWorkingDate(DateTime.Now.Date.AddDays(-1)))
                throw new Exception("Settlement Date Older than Last Working Date");

            return batchOut;
        }

        /// <summary>
        /// Builds an inward batch header without adding it to the context. InsertEFT adds it, and
        /// the Parse methods link entries to it.
        /// </summary>
        private BatchIn CreateBatchIn(Batch bat, string fileName, int currency, int session)
        {
            if (string.IsNullOrEmpty(bat.BHR.SettlementJDate))
                throw new Exception("SettlementJDate Empty.");
            BatchIn batchIn = new BatchIn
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
                // Julian-style day number counted from 1 January of the current year (the next year
                // when a January day is read in December), shifted by
                // two days: a SettlementJDate of "32" gives 1 Jan + 30 = 31 January. DateFromJDate
                // shifts by one, so the two conversions are not interchangeable. The result is
                // then pulled back to the nearest working day.
                batchIn.SettlementDate = new DateTime(DateTime.Now.Year, 1, 1).AddDays(int.Parse(bat.BHR.SettlementJDate) - 2);
                if (DateTime.Now.Month == 12 && batchIn.SettlementDate.Month == 1)
                    batchIn.SettlementDate = batchIn.SettlementDate.AddYears(1);
                batchIn.SettlementDate = GetLastWorkingDate(batchIn.SettlementDate.Date);
            }
            else
                batchIn.SettlementDate = string.IsNullOrEmpty(bat.BHR.EffectiveEntryDate) ? DateTime.Now : DateFromStringYMD(bat.BHR.EffectiveEntryDate);
            // Same age rule as CreateBatchOut: settlement earlier than the last working day on or
            // before yesterday throws a plain Exception, which ends the whole file.
            if (batchIn.SettlementDate < GetLastWorkingDate(DateTime.Now.Date.AddDays(-1)))
                throw new Exception("Settlement Date Older than Last Working Date");
            return batchIn;
        }

        /// <summary>
        /// Walks back one day at a time from the input until it reaches an open day. For example, a
        /// Saturday input with both weekend days closed and Thursday a holiday returns Wednesday.
        /// Fridays and Saturdays are checked before holidays, so an open Friday or Saturday counts
        /// as working even if it is listed as a holiday.
        /// </summary>
        public DateTime GetLastWorkingDate(DateTime dateTime)
        {
            var tempDate = dateTime;
            // Only holidays later than 30 days before the input are considered. If a run of closed
            // days goes back further than that, the walk stops at the first day outside the list.
            var _holidaysNew = _holidays.Where(h => h.Date > tempDate.Date.AddDays(-30)).ToList();
            var isDone = false;
            while (!isDone)
            {
                if (dateTime.DayOfWeek == DayOfWeek.Saturday)
                {
                    if (IsSaturdayOpen)
                        isDone = true;
                    else
                        dateTime = dateTime.AddDays(-1);
                }
                else if (dateTime.DayOfWeek == DayOfWeek.Friday)
                {
                    if (IsFridayOpen)
                        isDone = true;
                    else
                        dateTime = dateTime.AddDays(-1);
                }
                else if (_holidaysNew.Contains(dateTime))
                {
                    dateTime = dateTime.AddDays(-1);
                }
                else
                    isDone = true;
            }
            // Dropping the time part makes the result directly comparable with the day-only dates
            // used by the callers.
            return dateTime.Date;
        }

        /// <summary>
        /// Returns the branch for a routing prefix, the bank's default branch as a fallback, or
        /// null when neither is found.
        /// </summary>
        private Branch GetBranchToAssign(string routingNo, IEnumerable<Branch> myBranches)
        {
            try
            {
                //check if single match
                var branchFound =
                    myBranches.Where(o => o.RoutingNumber.StartsWith(routingNo)).FirstOrDefault();
                if (branchFound == null || branchFound.Rowstate != 0)
                {
                    // The fallback takes the bank code from the first three characters of the
                    // routing number and looks up that bank's default branch.
                    var bank_code = routingNo.subStringOurs(3);
                    return myBranches.Where(o => o.BankCode == bank_code && o.BranchCode == Settings.DefaultBranch).FirstOrDefault();
                    //if not found assign it to default branch
                }
                return branchFound;
            }
            catch
            {
                // Any exception during the lookup, such as a branch with a null RoutingNumber,
                // gives null. ParseEFTItem turns null into an EftException for that item.
                return null;
            }
        }

        /// <summary>
        /// Adds one inward entry of item type 10 and returns a single report line. It returns an
        /// error line, without throwing, when the trace was already imported.
        /// </summary>
        private string ParseEFTItem(Item item, string filename, BatchIn batchIn, IEnumerable<Branch> myBranches, IEnumerable<Zone> zoneList, bool allowDupTrace = false)
        {
            string strToRet = "";
            var RouteNumLast = "";
                // ADV batches are routed on the advice routing number. All other batches use the
                // receiving bank.
                RouteNumLast = batchIn.Secc == EftSecCode.ADV.ToString() ? item.EDR.AdviceRT : item.EDR.ReceivingBank;
            string bank_code = RouteNumLast.subStringOurs(3);
            var branchToAssign = GetBranchToAssign(RouteNumLast, myBranches);
            if (allowDupTrace)
            {
                // With allowDupTrace, a trace is rejected only when the same settlement date and
                // the same file name were already seen. Without it, the file name is ignored.
                if (DB.EdrIns.Any(i => i.SettlementDate == batchIn.SettlementDate && i.TraceNumber == item.EDR.TraceNumber && i.FilenameItem == filename))
                {
                    return "ERROR::Already Parsed: " + item.EDR.TraceNumber + "\r\n";
                }
            }
            else
            {
                if (DB.EdrIns.Any(i => i.SettlementDate == batchIn.SettlementDate && i.TraceNumber == item.EDR.TraceNumber))
                {
                    return "ERROR::Already Parsed: " + item.EDR.TraceNumber + "\r\n";
                }
            }

            // Checked after the duplicate test, so an already imported trace is reported as a
            // duplicate even if its branch cannot be found.
            if (branchToAssign == null)
            {
                throw new EftException("ERROR::File: " + filename + " Branch Not Found. RT: " + item.EDR.ReceivingBank + item.EDR.CheckDigit);
            }
            var edrIn = new EdrIn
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
                Status = (int)EFTInStatus.NewItem,
                BatchIn = batchIn,
                ItemType = 10
            };
            // PaymentInfo comes from the first addenda record when there is one. Missing or empty
            // text becomes "EFT Inward".
            if (item.ADR != null && item.ADR.Count() > 0)
            {
                edrIn.PaymentInfo = item.ADR[0].PaymentInfo;
            }
            if (string.IsNullOrEmpty(edrIn.PaymentInfo))
                edrIn.PaymentInfo = "EFT Inward";

            // Receiver fields depend on the SECC. CCD, CTX and TRX cut IdNumber to 15 characters,
            // while CIE cuts the name instead. Missing values become "0" or "empty", and SECCs not
            // listed, ADV for example, leave both fields unset.
            if (batchIn.Secc == EftSecCode.CCD.ToString())
            {
                edrIn.ReceiverId = string.IsNullOrEmpty(item.EDR.IdNumber) ? "0" : item.EDR.IdNumber.subStringOurs(15);
                edrIn.ReceiverName = string.IsNullOrEmpty(item.EDR.ReceiverName) ? "empty" : item.EDR.ReceiverName;
            }
            else if (batchIn.Secc == EftSecCode.CIE.ToString())
            {
                edrIn.ReceiverName = string.IsNullOrEmpty(item.EDR.ReceiverName) ? "empty" : item.EDR.ReceiverName.subStringOurs(15);
                edrIn.ReceiverId = string.IsNullOrEmpty(item.EDR.IndividualId) ? "0" : item.EDR.IndividualId;
            }
            else if (batchIn.Secc == EftSecCode.CTX.ToString())
            {
                edrIn.ReceiverId = string.IsNullOrEmpty(item.EDR.IdNumber) ? "0" : item.EDR.IdNumber.subStringOurs(15);
                edrIn.ReceiverName = string.IsNullOrEmpty(item.EDR.ReceivingCompanyId) ? "empty" : item.EDR.ReceivingCompanyId;
            }
            else if (batchIn.Secc == EftSecCode.PPD.ToString())
            {
                edrIn.ReceiverId = string.IsNullOrEmpty(item.EDR.IndividualId) ? "0" : item.EDR.IndividualId.subStringOurs(15);
                edrIn.ReceiverName = string.IsNullOrEmpty(item.EDR.IndividualName) ? "empty" : item.EDR.IndividualName;
            }
            else if (batchIn.Secc == EftSecCode.TRX.ToString())
            {
                edrIn.ReceiverId = string.IsNullOrEmpty(item.EDR.IdNumber) ? "0" : item.EDR.IdNumber.subStringOurs(15);
                edrIn.ReceiverName = string.IsNullOrEmpty(item.EDR.ReceivingCompanyId) ? "empty" : item.EDR.ReceivingCompanyId;
            }
            var isDebit = DALUtilities.IsDebit(item.EDR.TransactionCode, _applicationState);
            if (isDebit)
            {
                // Amounts arrive in minor units: "123456" becomes 1234.56. Only one of AmountDr or
                // AmountCr is set for each entry.
                edrIn.AmountDr = double.Parse(item.EDR.Amount) / 100.0;
            }
            else
            {
                edrIn.AmountCr = double.Parse(item.EDR.Amount) / 100.0;
            }
            edrIn.Branch = branchToAssign;
            // The report line shows the branch, the trace, the amount with the same division by
            // 100, and the account number.
            strToRet += "Br: " + branchToAssign.BranchName + " TN: " + edrIn.TraceNumber + " TK: " + (double.Parse(item.EDR.Amount) / 100.0) + " A/C: " + edrIn.DfiAccountNumber;
            DB.EdrIns.Add(edrIn);
            strToRet += "\r\n";

            return strToRet;
        }

        /// <summary>
        /// Records a contested dishonour as an outward entry. The parameter named batchIn is the
        /// BatchOut from InsertReturnItems.
        /// </summary>
        private void ParseContestedDishonouredInwardReturn(Item item, BatchOut batchIn, IEnumerable<Branch> myBranches, Branch defBranch, int itemType)
        {
            string dishonouredReturnTraceNumber = item.ADR[0].DishonouredRTN;
            EdrOut dishonouredReturnEntry =
             DB.EdrOuts.Where(o => o.TraceNumber.Equals(dishonouredReturnTraceNumber)).FirstOrDefault();
            if (dishonouredReturnEntry == null)
                throw new EftException($"No valid return entry found with trace no: ({dishonouredReturnTraceNumber}).");
            // The referenced entry must have a parent, that is, it must itself be a return of an
            // earlier outward entry.
            if (dishonouredReturnEntry.EdrOutParent == null)
                throw new EftException($"The return entry with trace no: ({dishonouredReturnTraceNumber}) is not valid.");
            EdrOut edrOut = new EdrOut
            {
                TransactionCode = int.Parse(item.EDR.TransactionCode),
                ReceivingBankRt = item.EDR.ReceivingBank + item.EDR.CheckDigit,
                DfiAccountNumber = item.EDR.DFIAccountNum,
                ReceiverId = item.EDR.IdNumber,
                ReceiverName = item.EDR.ReceiverName,
                DiscretionaryData = item.EDR.DiscretionaryData,
                AdrIndicator = int.Parse(item.EDR.ADRIndicator),
                TraceNumber = item.EDR.TraceNumber,
                ReturnReason = item.ADR[0].ContestedDishonouredRRC,
                AddendaInformation = item.ADR[0].AddendaInformation,
                SettlementDate = !batchIn.SettlementDate.HasValue ? DateTime.MinValue : batchIn.SettlementDate.Value,
                CreationDate = DateTime.Now,
                Status = 0,
                EdrOutParent = dishonouredReturnEntry,
                Branch = dishonouredReturnEntry.Branch,
                BatchOut = batchIn,
                ItemType = itemType
            };
            var isDebit = DALUtilities.IsDebit(item.EDR.TransactionCode, _applicationState);
            if (isDebit)
            {
                edrOut.AmountDr = double.Parse(item.EDR.Amount) / 100.0;
            }
            else
            {
                edrOut.AmountCr = double.Parse(item.EDR.Amount) / 100.0;
            }
            // The branch is inherited from the dishonoured return rather than taken from the
            // routing number, so no branch lookup can fail.
            edrOut.Branch = dishonouredReturnEntry.Branch;
            DB.EdrOuts.Add(edrOut);
        }

        /// <summary>
        /// Records a dishonoured return as an inward entry, despite the local name edrOut. It is
        /// linked to an earlier inward return of item type 11.
        /// </summary>
        private void ParseDishonouredReturn(Item item, BatchIn batchIn, IEnumerable<Branch> myBranches, Branch defBranch, int itemType)
        {
            string returnTraceNumber = item.ADR[0].ReturnTraceNumber;
            EdrIn dishonouredReturnEntry =
            DB.EdrIns.Where(o => o.TraceNumber.Equals(returnTraceNumber) && o.ItemType == 11).FirstOrDefault();
            if (dishonouredReturnEntry == null)
            {
                throw new EftException($"No return entry found with trace no " +
                    $"({returnTraceNumber}).");
            }
            // The type 11 return must itself have a parent entry, so the whole chain from original
            // to return to dishonour stays linked.
            if (dishonouredReturnEntry.EdrInParent == null)
            {
                throw new EftException($"No Main Entry with child trace no ({returnTraceNumber})");
            }
            var edrOut = new EdrIn
            {
                TransactionCode = int.Parse(item.EDR.TransactionCode),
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
                EdrInParent = dishonouredReturnEntry,
                Branch = dishonouredReturnEntry.Branch,
                BatchIn = batchIn,
                ItemType = itemType
            };
            // The mapping matches ParseEFTItem, but missing values become empty strings and
            // CTX/TRX company ids are cut to 16 characters.
            if (batchIn.Secc == EftSecCode.CCD.ToString())
            {
                edrOut.ReceiverId = string.IsNullOrEmpty(item.EDR.IdNumber) ? "" : item.EDR.IdNumber.subStringOurs(15);
                edrOut.ReceiverName = string.IsNullOrEmpty(item.EDR.ReceiverName) ? "" : item.EDR.ReceiverName;
            }
            else if (batchIn.Secc == EftSecCode.CIE.ToString())
            {
                edrOut.ReceiverName = string.IsNullOrEmpty(item.EDR.ReceiverName) ? "" : item.EDR.ReceiverName.subStringOurs(15);
                edrOut.ReceiverId = string.IsNullOrEmpty(item.EDR.IndividualId) ? "" : item.EDR.IndividualId;
            }
            else if (batchIn.Secc == EftSecCode.CTX.ToString())
            {
                edrOut.ReceiverId = string.IsNullOrEmpty(item.EDR.IdNumber) ? "" : item.EDR.IdNumber.subStringOurs(15);
                edrOut.ReceiverName = string.IsNullOrEmpty(item.EDR.ReceivingCompanyId) ? "" : item.EDR.ReceivingCompanyId.subStringOurs(16);
            }
            else if (batchIn.Secc == EftSecCode.PPD.ToString())
            {
                edrOut.ReceiverId = string.IsNullOrEmpty(item.EDR.IndividualId) ? "" : item.EDR.IndividualId.subStringOurs(15);
                edrOut.ReceiverName = string.IsNullOrEmpty(item.EDR.IndividualName) ? "" : item.EDR.IndividualName;
            }
            else if (batchIn.Secc == EftSecCode.TRX.ToString())
            {
                edrOut.ReceiverId = string.IsNullOrEmpty(item.EDR.IdNumber) ? "" : item.EDR.IdNumber.subStringOurs(15);
                edrOut.ReceiverName = string.IsNullOrEmpty(item.EDR.ReceivingCompanyId) ? "" : item.EDR.ReceivingCompanyId.subStringOurs(16);
            }
            var isDebit = DALUtilities.IsDebit(item.EDR.TransactionCode, _applicationState);
            if (isDebit)
            {
                edrOut.AmountDr = double.Parse(item.EDR.Amount) / 100.0;
            }
            else
            {
                edrOut.AmountCr = double.Parse(item.EDR.Amount) / 100.0;
            }
            edrOut.Branch = dishonouredReturnEntry.Branch;
            DB.EdrIns.Add(edrOut);
        }

        /// <summary>
        /// Records an inward return against the outward entry it returns. It copies bank, branch
        /// and branch name from that entry, may email both parties, and returns a summary line.
        /// </summary>
        private string ParseInwardReturn(Item item, BatchOut batchOut, int itemType, long userId, string ownBankName)
        {
            string strToRet = "";
            string originalTraceNumber = item.ADR[0].OriginalTraceNumber;
            var edrOutOriginal =
                DB.EdrOuts.FirstOrDefault(o => o.TraceNumber.Equals(originalTraceNumber));
            if (edrOutOriginal == null)
            {
                throw new EftException("No Original Entry Found.");
            }
            // Rejects a second return with the same incoming trace under the same original. A
            // return with a new trace is still accepted.
            var other = DB.EdrOuts.Where(o => o.EdrOutParent.EdrOutId == edrOutOriginal.EdrOutId && o.TraceNumber == item.EDR.TraceNumber).FirstOrDefault();
            if (other != null)
            {
                throw new EftException($"Existing entry found ({originalTraceNumber}).");
            }

            var edrOut = new EdrOut
            {
                TransactionCode = int.Parse(item.EDR.TransactionCode),
                ReceivingBankRt = item.EDR.ReceivingBank + item.EDR.CheckDigit,
                RecvBankName = edrOutOriginal.RecvBankName,
                DfiAccountNumber = item.EDR.DFIAccountNum,
                DiscretionaryData = item.EDR.DiscretionaryData,
                AdrIndicator = int.Parse(item.EDR.ADRIndicator),
                TraceNumber = item.EDR.TraceNumber,
                ReturnReason = item.ADR[0].ReturnReason,
                AddendaInformation = item.ADR[0].AddendaInformation,
                SettlementDate = !batchOut.SettlementDate.HasValue ? DateTime.MinValue : batchOut.SettlementDate.Value,
                CreationDate = DateTime.Now,
                Status = 0,
                EdrOutParent = edrOutOriginal,
                BatchOut = batchOut,
                ItemType = itemType,
                RecvBranchName = edrOutOriginal.RecvBranchName,
            };

            // This changes the shared batch, so every later entry in the same BatchOut also
            // carries batch number "DDI".
            if (edrOutOriginal.BatchOut.BatchNumber.Equals("DDI"))
            {
                edrOut.BatchOut.BatchNumber = "DDI";
            }
            if (batchOut.Secc == EftSecCode.CCD.ToString())
            {
                edrOut.ReceiverId = string.IsNullOrEmpty(item.EDR.IdNumber) ? "" : item.EDR.IdNumber.subStringOurs(15);
                edrOut.ReceiverName = string.IsNullOrEmpty(item.EDR.ReceiverName) ? "" : item.EDR.ReceiverName;
            }
            else if (batchOut.Secc == EftSecCode.CIE.ToString())
            {
                edrOut.ReceiverName = string.IsNullOrEmpty(item.EDR.ReceiverName) ? "" : item.EDR.ReceiverName.subStringOurs(15);
                edrOut.ReceiverId = string.IsNullOrEmpty(item.EDR.IndividualId) ? "" : item.EDR.IndividualId;
            }
            else if (batchOut.Secc == EftSecCode.CTX.ToString())
            {
                edrOut.ReceiverId = string.IsNullOrEmpty(item.EDR.IdNumber) ? "" : item.EDR.IdNumber.subStringOurs(15);
                edrOut.ReceiverName = string.IsNullOrEmpty(item.EDR.ReceivingCompanyId) ? "" : item.EDR.ReceivingCompanyId.subStringOurs(16);
            }
            else if (batchOut.Secc == EftSecCode.PPD.ToString())
            {
                edrOut.ReceiverId = string.IsNullOrEmpty(item.EDR.IndividualId) ? "" : item.EDR.IndividualId.subStringOurs(15);
                edrOut.ReceiverName = string.IsNullOrEmpty(item.EDR.IndividualName) ? "" : item.EDR.IndividualName;
            }
            else if (batchOut.Secc == EftSecCode.TRX.ToString())
            {
                edrOut.ReceiverId = string.IsNullOrEmpty(item.EDR.IdNumber) ? "" : item.EDR.IdNumber.subStringOurs(15);
                edrOut.ReceiverName = string.IsNullOrEmpty(item.EDR.ReceivingCompanyId) ? "" : item.EDR.ReceivingCompanyId.subStringOurs(16);
            }
            var isDebit = DALUtilities.IsDebit(item.EDR.TransactionCode, _applicationState);
            if (isDebit)
            {
                edrOut.AmountDr = double.Parse(item.EDR.Amount) / 100.0;
            }
            else
            {
                edrOut.AmountCr = double.Parse(item.EDR.Amount) / 100.0;
            }
            edrOut.Branch = edrOutOriginal.Branch;
            DB.EdrOuts.Add(edrOut);
            #region SendEmail

            //get childs
            var children = DB.EdrOutExtraDatas.Where(x => x.EdrOutId == edrOutOriginal.EdrOutId).FirstOrDefault();


            try
            {
                if (children != null)
                {
                    if (!string.IsNullOrEmpty(children.SenderEmail) || !string.IsNullOrEmpty(children.ReceiverEmail))
                    {
                        // This save gives edrOut its generated EdrOutId for the extra-data row. It
                        // also commits every change pending so far in the file, which
                        // DiscardChanges in the caller can no longer undo.
                        DB.SaveChanges();
                        EdrOutExtraData newExtra = new EdrOutExtraData
                        {
                            EdrOutId = edrOut.EdrOutId,
                            SenderEmail = children.SenderEmail,
                            ReceiverEmail = children.ReceiverEmail
                        };
                        DB.EdrOutExtraDatas.Add(newExtra);
                        DB.SaveChanges();

                    }
                }
            }
            catch (Exception)
            {

            }
            // Emails go out only for debit returns. The details in them describe the original
            // outward entry, not the return.
            if (edrOut.AmountDr > 0)
            {
                //insert on mailing service
                var mailObj = new Mailer.MailingModel();
                mailObj.TransactionId = edrOutOriginal.TraceNumber;
                mailObj.BankName = edrOutOriginal.RecvBankName;
                mailObj.BranchName = edrOutOriginal.RecvBranchName;
                mailObj.TransactionReceiverName = edrOutOriginal.ReceiverName;
                mailObj.TransectionAccountNumber = edrOutOriginal.DfiAccountNumber;
                mailObj.TransactionReference = edrOutOriginal.FtNo;
                mailObj.InitiationDate = edrOutOriginal.CreationDate;
                mailObj.TransactionAmount = edrOutOriginal.AmountDr;
                mailObj.TransactionCurrency = edrOutOriginal.BatchOut.Currency;
                mailObj.TransactionPaymentInfo = edrOutOriginal.PaymentInfo;
                mailObj.MailReceiverName = edrOutOriginal.SenderName;
                mailObj.MailReceiverAccountNumber = edrOutOriginal.AccountFrom;
                // Without extra data the address is an empty string. The mail is still passed to
                // the distributor.
                mailObj.MailReceiverEmailAddress = children != null ? children.SenderEmail : "";
                Mailer.MailDistributor.SendMailToSpecific(mailObj, userId, Utilities.MailingType.SenderInRetDebit);

                // The second mail starts as a copy of the first, then names the originator and
                // switches the recipient to the original receiver.
                var mailObj2 = new Mailer.MailingModel(mailObj);
                mailObj2.Originator = ownBankName;
                mailObj2.MailReceiverName = edrOutOriginal.ReceiverName;
                mailObj2.MailReceiverAccountNumber = edrOutOriginal.DfiAccountNumber;
                mailObj2.MailReceiverEmailAddress = children != null ? children.ReceiverEmail : "";
                Mailer.MailDistributor.SendMailToSpecific(mailObj2, userId, Utilities.MailingType.ReceiverInRetDebit);

            }

            #endregion
            // Dates here use dd-MM-yyyy, unlike the dd/MM/yyyy used in the InsertEFT report.
            strToRet = "Trace No: " + edrOut.TraceNumber + " Sett: " + edrOut.SettlementDate.ToString("dd-MM-yyyy") + ", Parent Trace No: " + originalTraceNumber + ", Sett: " + edrOutOriginal.SettlementDate.ToString("dd-MM-yyyy");
            return strToRet;
        }

        /// <summary>
        /// Records a notification of change as an outward entry of item type 30 with Status 1. It
        /// keeps the change code and corrected data, linked to the original outward entry.
        /// </summary>
        private void ParseNOCItem(Item item, BatchOut batchOut)
        {
            string originalTraceNumber = item.ADR[0].OriginalEntryTN;
            var edrOutOriginal =
                DB.EdrOuts.FirstOrDefault(o => o.TraceNumber.Equals(originalTraceNumber));
            if (edrOutOriginal == null)
            {
                throw new EftException("No Original Entry Found.");
            }
            // Same duplicate rule as ParseInwardReturn: one child per original for each incoming
            // trace.
            var other = DB.EdrOuts.Where(o => o.EdrOutParent.EdrOutId == edrOutOriginal.EdrOutId && o.TraceNumber == item.EDR.TraceNumber).FirstOrDefault();
            if (other != null)
            {
                throw new EftException($"Existing entry found ({originalTraceNumber}).");
            }
            EdrOut edrOut = new EdrOut
            {
                TransactionCode = int.Parse(item.EDR.TransactionCode),
                ReceivingBankRt = item.EDR.ReceivingBank + item.EDR.CheckDigit,
                DfiAccountNumber = item.EDR.DFIAccountNum,
                DiscretionaryData = item.EDR.DiscretionaryData,
                AdrIndicator = int.Parse(item.EDR.ADRIndicator),
                TraceNumber = item.EDR.TraceNumber,
                ReturnReason = item.ADR[0].ReturnReason,
                AddendaInformation = item.ADR[0].AddendaInformation,
                SettlementDate = !batchOut.SettlementDate.HasValue ? DateTime.MinValue : batchOut.SettlementDate.Value,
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
                edrOut.ReceiverId = item.EDR.IdNumber;
                edrOut.ReceiverName = item.EDR.ReceivingCompanyId;
            }
            else
            {
                edrOut.ReceiverId = item.EDR.IndividualId;
                edrOut.ReceiverName = item.EDR.IndividualName;
            }
            var isDebit = DALUtilities.IsDebit(item.EDR.TransactionCode, _applicationState);
            if (isDebit)
            {
                edrOut.AmountDr = double.Parse(item.EDR.Amount);
            }
            else
            {
                edrOut.AmountCr = double.Parse(item.EDR.Amount);
            }
            edrOut.Branch = edrOutOriginal.Branch;
            // The batch is added to BatchOuts here, once per NOC item, whereas the other Parse
            // methods only set the entry's BatchOut reference.
            DB.BatchOuts.Add(batchOut);
            DB.EdrOuts.Add(edrOut);
        }

        private void ParseRefusedNOCItem(Item item, BatchIn batchOut)
        {
        }

        /// <summary>
        /// Queues a problem record. It is written at once only when save is true. Otherwise it goes
        /// out with the next save, or is dropped if DiscardChanges runs first.
        /// </summary>
        public void CreateXmlProblemEntry(string name, string filename, string xmlPath, string message, DateTime settlementDate, bool save = false)
        {
            var xml = new XmlProblem
            {
                XmlName = name,
                XmlPath = xmlPath,
                Filename = filename,
                Message = message,
                SettlementDate = settlementDate
            };
            DB.XmlProblems.Add(xml);
            if (save) DB.SaveChanges();
        }

        /// <summary>
        /// Reads YYMMDD, with every two-digit year counted in the 2000s, so a year of 99 becomes
        /// 2099. A null or short string, or an invalid month or day, gives DateTime.MinValue
        /// instead of throwing.
        /// </summary>
        private static DateTime DateFromStringYMD(string dateTimeStr)
        {
            try
            {
                var dateToRet = new DateTime(int.Parse(dateTimeStr.Substring(0, 2)) + 2000, int.Parse(dateTimeStr.Substring(2, 2)), int.Parse(dateTimeStr.Substring(4, 2)));
                return dateToRet;
            }
            catch
            {
                return DateTime.MinValue;
            }
        }

        private DateTime DateFromJDate(string jDate)
        {
            // Convert.ToInt32 turns a null string into 0, which the overload below maps to 31
            // December of the previous year. Non-numeric text throws.
            return DateFromJDate(Convert.ToInt32(jDate));
        }

        private DateTime DateFromJDate(int jDate)
        {
            var year = DateTime.Now;
            // Day 1 is 1 January of the current year. This shifts by one day, not the two used in
            // the BACH1 settlement dates, so "32" gives 1 February here.
            return new DateTime(year.Year, 1, 1).AddDays(jDate - 1);
        }
    }
}

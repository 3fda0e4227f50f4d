/*
 * Turns a stored return entry into an EFT return file with one batch and one item, written as XML.
 * Each public method first loads the batch that holds the entry. It then checks the entry's parent
 * chain and that no file name has been recorded yet. Next it builds a file header, a batch header
 * and the entry with its addenda, totalling debits, credits, an entry hash and an entry/addenda
 * count along the way. Those totals feed the batch and file control records, so the controls can
 * only be computed after every item is built. The finished object is serialized by CreateXml, and
 * the repository's SaveAll runs only after a successful write.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using EFT_Proj.DAL;
using EFT_Proj.DAL.Entities;
using EFT_Proj.DAL.EFTModel;
using EFT_Proj.DAL.Repo;
using EFT_Proj.Utilities;
using FluentDateTime;

namespace EFT_Proj.Builder
{
    /// <summary>
    /// The public methods take a caller-supplied creation time, file id modifier, entry id, full
    /// output path and repository. The private Build helpers report failure by returning null and
    /// putting a message in their error out parameter.
    /// </summary>
    public class XMLBuilderReturn
    {

        /// <summary>
        /// Builds and writes the return file for the given inward items. It returns false when a
        /// header, an item or the XML write fails, and throws EftException for an empty list or any
        /// exception. Items are numbered from 1 in order. For example, two items whose receiving
        /// routing numbers start 12345678 and 23456789 give a hash of 35802467, and with addCount
        /// left at 1 by the last item, an entry/addenda count of 3.
        /// </summary>
        private bool CreateReturnXmlFromReturnItems(string time, string modifier, BatchIn batch, IEnumerable<EdrIn> items, string path)
        {
            try
            {
                // Reads the bank list from the captured page's application state; if _page is null
                // this throws and is wrapped by the catch below.
                var banks = DALUtilities.GetBankListFromApplication(_page.Application);
                var batchx = new Batch();
                string error;
                var itemLength = items.Count();
                // An empty sequence is rejected before any header is built.
                if (itemLength == 0)
                {
                    throw new EftException(@"No return items.");
                }
                // The file header names the own bank as origin and the bank keyed by
                // Settings.BangladeshBank as destination, in the batch's currency.
                var eft = new EFT
                {
                    FHR = BuildFHR(time, modifier, banks[Settings.GetOwnBank()],
                    banks[Settings.BangladeshBank], batch.Currency, out error)
                };
                if (eft.FHR == null)
                {
                    return false;
                }
                var ownbank = Settings.GetOwnBank();
                // This routing number comes from application state through HttpContext rather than
                // the page. It fills both the batch header's origin bank and the batch control's
                // origin bank.
                var ownBankRT =
                    DALUtilities.GetBankDetailFromAppBankList(System.Web.HttpContext.Current.Application, ownbank).RoutingNo;
                // Batch index 1 becomes batch number "0000001" in BuildBHR.
                batchx.BHR = BuildBHR(batch, ownBankRT, 1, out error);
                if (batchx.BHR == null)
                {
                    return false;
                }
                // The array is sized to the item count, so slot b always matches the item's
                // position in the sequence.
                batchx.Item = new Item[itemLength];
                var b = 0;
                long hashCount = 0;
                var addCount = 0;
                double credit = 0;
                double debit = 0;
                foreach (var item in items)
                {
                    // A null item means BuildReturnItem hit a missing parent, a missing original
                    // entry, a missing date of death or an exception; the method stops before any
                    // totals are written.
                    batchx.Item[b] = BuildReturnItem(b + 1, item, batch.Secc, ref addCount, out error);
                    if (batchx.Item[b] == null)
                    {
                        return false;
                    }
                    // IsDebit on the transaction code picks the side: debits add only AmountDr and
                    // credits add only AmountCr.
                    if (DALUtilities.IsDebit(item.TransactionCode, _page.Application))
                    {
                        debit += item.AmountDr;
                    }
                    else
                    {
                        credit += item.AmountCr;
                    }
                    // The first eight characters of the receiving routing number are parsed and
                    // summed. Eight digits always fit in an int, but non-numeric text throws and
                    // ends up as EftException.
                    hashCount += Convert.ToInt32(item.ReceivingBankRt.Substring(0, 8));
                    b++;
                    // Keeps only the text after the last backslash, so a path ending in
                    // \out\RET001.xml records RET001.xml. The name is set before the file is
                    // written; the caller saves it only on success.
                    item.FilenameItem = path.Substring(path.LastIndexOf(@"\") + 1); //original file name
                }
                // addCount holds the addenda count reported by the item builder; adding the item
                // count gives entries plus addenda.
                var batchAddCount = addCount + itemLength;
                // The controls must come after the loop because they carry the accumulated hash
                // and amounts.
                batchx.BCR = ComputeBCR(batchx.BHR, batchx.Item, hashCount.ToString(), debit, credit, batchAddCount, ownBankRT);
                eft.Batch = new Batch[1];
                eft.Batch[0] = batchx;
                eft.FCR = ComputeFCR(eft.FHR, eft.Batch, hashCount.ToString(), debit, credit, 1, batchAddCount);
                // A failed write returns false without setting any status.
                if (CreateXml(eft, path, out error))
                {
                    error = path;
                    return true;
                }
                return false;
            }
            catch (Exception exp)
            {
                // Every exception inside the try is wrapped here, including the empty-list
                // EftException and failures from bank lookups.
                throw new EftException("Return Xml creation problem.", exp);
            }
        }

        /// <summary>
        /// Generates the return file for a single inward item identified by edrId. On success it
        /// marks the item and its parent, then saves.
        /// </summary>
        public bool CreateReturnXmlFromReturnItem(string time, string modifier, long edrId, string FullFileName, InTransactionRepo _inwardRepo)
        {
            var path = FullFileName;
            var batch = _inwardRepo.GetBatchInByEdrIn(edrId);
            // The item must belong to the batch the repository returns for the same id.
            var edritem = batch.EdrIns.FirstOrDefault(e => e.EdrInId == edrId);
            // A parent is required because BuildReturnItem reads the original entry's details from
            // it.
            if (edritem == null || edritem.EdrInParent == null)
            {
                throw new EftException("Main item not found.");
            }
            // A recorded file name means a file was already produced for this item, so a second
            // one is refused.
            if (!string.IsNullOrEmpty(edritem.FilenameItem))
            {
                throw new EftException("Xml already generated. Filename:" + edritem.FilenameItem);
            }
            var items = new List<EdrIn>() { edritem };
            var result = CreateReturnXmlFromReturnItems(time, modifier, batch, items, path);
            if (result)
            {
                // The item and its parent are both set to status 27 only after the file is
                // written. SaveAll then stores these statuses together with the file name assigned
                // during building.
                edritem.EdrInParent.Status = 27;
                edritem.Status = 27;
                _inwardRepo.SaveAll();
            }
            return result;
        }


        /// <summary>
        /// Generates the file for a dishonoured return of an outward return. It requires the item,
        /// its parent and its grandparent, and it throws on every failure instead of returning
        /// false.
        /// </summary>
        public void CreateOutDisReturnXmlFromReturnItems(string time, string modifier, long edrId, string FullFileName, InTransactionRepo _inwardRepo)
        {
            
            
            var batch = _inwardRepo.GetBatchOutByEdrOut(edrId);
            var out_return_item = batch.EdrOuts.FirstOrDefault(e => e.EdrOutId == edrId);
            // These checks sit outside the try, so their EftException reaches the caller
            // unwrapped.
            if (out_return_item == null || out_return_item.EdrOutParent == null || out_return_item.EdrOutParent.EdrOutParent == null)
            {
                throw new EftException("Main item not found.");
            }
            if (!string.IsNullOrEmpty(out_return_item.FileNameItem))
            {
                throw new EftException("Xml already generated. Filename:" + out_return_item.FileNameItem);
            }

            try
            {
                var banks = DALUtilities.GetBankListFromApplication(_page.Application);
                var file = new Batch();
                string error;
                var eft = new EFT
                {
                    FHR = BuildFHR(time, modifier, banks[Settings.GetOwnBank()],
                        banks[Settings.BangladeshBank], batch.Currency, out error)
                };
                // Inside the try, each failing step throws its own EftException, which the catch
                // below wraps with "Return Xml creation problem.".
                if (eft.FHR == null)
                {
                    throw new EftException("FHR NULL");
                }
                var ownbank = Settings.GetOwnBank();
                var ownBankRT =
                    DALUtilities.GetBankDetailFromAppBankList(System.Web.HttpContext.Current.Application, ownbank)
                        .RoutingNo;

                file.BHR = BuildBHRfromOut(batch, ownBankRT, 1, out error);
                if (file.BHR == null)
                {
                    throw new EftException("BHR NULL");
                }

                // Exactly one item is written, so the hash and totals come from this single entry.
                file.Item = new Item[1];
                var b = 0;
                long hashCount = 0;
                var addCount = 0;
                // batchCount stands in for the entry count here: with addCount set to 1 by the
                // builder, the entry/addenda count becomes 2.
                const int batchCount = 1;

                double credit = 0;
                double debit = 0;
                file.Item[0] = BuildOutDisReturnItem(b + 1, out_return_item, batch.Secc, ref addCount, out error);
                if (file.Item[0] == null)
                {
                    throw new EftException("XML Item NULL");
                }

                if (DALUtilities.IsDebit(out_return_item.TransactionCode, _page.Application))
                {
                    debit += out_return_item.AmountDr;
                }
                else
                {
                    credit += out_return_item.AmountCr;
                }
                hashCount += Convert.ToInt32(out_return_item.ReceivingBankRt.Substring(0, 8));
                // Only the file name is recorded on the item; it is persisted by SaveAll after a
                // successful write.
                out_return_item.FileNameItem = FullFileName.Substring(FullFileName.LastIndexOf(@"\") + 1); //original file name

                var batchAddCount = addCount + batchCount;
                file.BCR = ComputeBCR(file.BHR, file.Item, hashCount.ToString(), debit, credit, batchAddCount, ownBankRT);
                eft.Batch = new Batch[1];
                eft.Batch[0] = file;
                eft.FCR = ComputeFCR(eft.FHR, eft.Batch, hashCount.ToString(), debit, credit, 1, batchAddCount);
                if (CreateXml(eft, FullFileName, out error))
                {
                    // No status is changed on this path; SaveAll persists the recorded file name.
                    _inwardRepo.SaveAll();
                }
                else
                {
                    throw new EftException("Create XML problem");
                }
            }
            catch (Exception exp)
            {
                throw new EftException("Return Xml creation problem.", exp);
            }
        }
        /// <summary>
        /// Returns the date one business day after the current local time, using the FluentDateTime
        /// AddBusinessDays extension.
        /// </summary>
        private DateTime GetNextWorkingDate()
        {
            return DateTime.Now.AddBusinessDays(1);
        }

        /// <summary>
        /// Builds the file control from the totals. EntryHash keeps the rightmost ten digits or
        /// left-pads with zeros, so "123456789012" becomes "3456789012" and "35802467" becomes
        /// "0035802467". Amounts are multiplied by 100 and padded to 20 digits, so 150.25 becomes
        /// "00000000000000015025". The batch count is padded to 6 digits and the entry/addenda
        /// count to 8.
        /// </summary>
        private FCR ComputeFCR(FHR fHR, Batch[] batch, String hash, double debit, double credit, int batchCount, int entryAddenda)
        {
            var fcr = new FCR
            {
                EntryHash = hash.Length <= 10 ? hash.PadLeft(10, '0') : hash.Substring(hash.Length - 10)
                ,
                CreditAmount = (credit * 100).ToString().PadLeft(20, '0')
                ,
                DebitAmount = (debit * 100).ToString().PadLeft(20, '0')
                ,
                BatchCount = batchCount.ToString().PadLeft(6, '0')
                ,
                EntryAddendaCount = entryAddenda.ToString().PadLeft(8, '0')
            };
            return fcr;
        }

        /// <summary>
        /// Copies the batch number, company id and service class code from the batch header so
        /// header and control agree. The entry/addenda count is padded to 6 digits (2 becomes
        /// "000002"), the hash and amounts use the same formatting as the file control, and the
        /// message authentication code is left empty.
        /// </summary>
        private BCR ComputeBCR(BHR bhr, Item[] item, String hash, double debit, double credit, int addCount, string ownBankRT)
        {
            var bcr = new BCR
            {
                BatchNumber = bhr.BatchNumber,
                CompanyId = bhr.CompanyId,
                EntryAddendaCount = addCount.ToString().PadLeft(6, '0'),
                OriginBank = ownBankRT,
                ServiceClassCode = bhr.ServiceClassCode,
                MsgAuthCode = "",
                EntryHash = hash.Length <= 10 ? hash.PadLeft(10, '0') : hash.Substring(hash.Length - 10),
                TotalCreditAmount = (credit * 100).ToString().PadLeft(20, '0'),
                TotalDebitAmount = (debit * 100).ToString().PadLeft(20, '0')
            };
            return bcr;
        }

        /// <summary>
        /// Builds the entry record and its single addenda for an inward return item. The amount is
        /// AmountDr when positive, otherwise AmountCr; for example, a credit of 1000.5 becomes
        /// "000000100050".
        /// </summary>
        private Item BuildReturnItem(int index, EdrIn edrReturn, String edrType, ref int addCount, out string error)
        {
            try
            {
                // The check digit is computed from the full routing number, while ReceivingBank
                // keeps only its first eight characters.
                var checkDigit = DALUtilities.CalculateCheckDigit(edrReturn.ReceivingBankRt);
                error = "";
                var amount = edrReturn.AmountDr > 0 ? edrReturn.AmountDr : edrReturn.AmountCr;
                var entry = new EDR
                {
                    Amount = (amount * 100).ToString().PadLeft(12, '0'),
                    CheckDigit = checkDigit,
                    DFIAccountNum = edrReturn.DfiAccountNumber,
                    DiscretionaryData = string.IsNullOrEmpty(edrReturn.DiscretionaryData) ? "" : edrReturn.DiscretionaryData,
                    ReceivingBank = edrReturn.ReceivingBankRt.Substring(0, 8),
                    TraceNumber = edrReturn.TraceNumber,
                    TransactionCode = edrReturn.TransactionCode.ToString().PadLeft(2, '0')
                };

                // The batch's SEC code string is compared with the EftSecCode names to choose
                // which identity fields are filled. A code not listed gets only the common fields
                // set above.
                if (edrType == EftSecCode.CCD.ToString())
                {
                    entry.IdNumber = string.IsNullOrEmpty(edrReturn.ReceiverId) ? "" : edrReturn.ReceiverId.subStringOurs(15);
                    entry.ReceiverName = string.IsNullOrEmpty(edrReturn.ReceiverName) ? "" : edrReturn.ReceiverName;
                }
                if (edrType == EftSecCode.CIE.ToString())
                {
                    entry.ReceiverName = string.IsNullOrEmpty(edrReturn.ReceiverName) ? "" : edrReturn.ReceiverName.subStringOurs(15);
                    entry.IndividualId = string.IsNullOrEmpty(edrReturn.ReceiverId) ? "" : edrReturn.ReceiverId;
                }
                if (edrType == EftSecCode.CTX.ToString())
                {
                    entry.IdNumber = string.IsNullOrEmpty(edrReturn.ReceiverId) ? "" : edrReturn.ReceiverId.subStringOurs(15);
                    entry.ReceivingCompanyId = string.IsNullOrEmpty(edrReturn.ReceiverName) ? "" : edrReturn.ReceiverName.subStringOurs(16);
                    entry.ADRCount = "000";
                }
                if (edrType == EftSecCode.PPD.ToString())
                {
                    // PPD and TRX substitute the literal placeholders "empty" or "Empty" for
                    // missing values, where the other codes use an empty string.
                    entry.IndividualId = string.IsNullOrEmpty(edrReturn.ReceiverId) ? "empty" : edrReturn.ReceiverId.subStringOurs(15);
                    entry.IndividualName = string.IsNullOrEmpty(edrReturn.ReceiverName) ? "Empty" : edrReturn.ReceiverName;
                }
                if (edrType == EftSecCode.TRX.ToString())
                {
                    entry.IdNumber = string.IsNullOrEmpty(edrReturn.ReceiverId) ? "empty" : edrReturn.ReceiverId.subStringOurs(15);
                    entry.ReceivingCompanyId = string.IsNullOrEmpty(edrReturn.ReceiverName) ? "empty" : edrReturn.ReceiverName.subStringOurs(16);
                    entry.ADRCount = "0000";
                }
                // Every item built here carries exactly one addenda record, which is why addCount
                // is 1 and ADRIndicator is "1".
                addCount = 1;
                entry.ADRIndicator = "1";
                // For CTX and TRX this overwrites the "000" or "0000" set in their blocks above.
                if (edrType == EftSecCode.CTX.ToString() || edrType == EftSecCode.TRX.ToString())
                {
                    entry.ADRCount = "001";
                }
                ADR[] ADR = null;
                // The depth of the parent chain decides which addenda shape is built.
                if (edrReturn.EdrInParent != null)
                {
                    // When the parent has no parent of its own, this item returns an original
                    // entry. The addenda takes the original routing prefix and trace from the
                    // parent and the reason from this item, and empty addenda information becomes
                    // "Test".
                    if (edrReturn.EdrInParent.EdrInParent == null)
                    {
                        var mainEntry = edrReturn.EdrInParent;
                        ADR = new[]{new ADR
			            {
                            AddendaTypeCode = "99"
                            ,AddendaInformation = string.IsNullOrEmpty(edrReturn.AddendaInformation) ? "Test" : edrReturn.AddendaInformation
                            ,DateOfDeath = ""
                            ,OriginalReceivingBank = mainEntry.ReceivingBankRt.Substring(0, 8)
                            ,OriginalTraceNumber = mainEntry.TraceNumber
                            ,ReturnReason = edrReturn.ReturnReason
                            ,TraceNumber = edrReturn.TraceNumber
                        }};
                        // Reasons R14 and R15 require the parent's date of death, written as
                        // yyMMdd. If it is missing, the item fails with an error.
                        if (edrReturn.ReturnReason.Equals("R14") || edrReturn.ReturnReason.Equals("R15"))
                        {
                            if (mainEntry.DataOfDeath == null)
                            {
                                error = "Date of death not found!";
                                return null;
                            }
                            ADR.First().DateOfDeath = mainEntry.DataOfDeath.Value.ToString("yyMMdd");
                        }
                    }
                    else
                    {
                        // When the parent itself has a parent, a great-grandparent must exist, or
                        // the item fails.
                        if (edrReturn.EdrInParent.EdrInParent.EdrInParent == null)
                        {
                            error = "Item does not have Original Entry!";
                            return null;
                        }
                        // In this chain, the great-grandparent is the original entry, the
                        // grandparent is its return, the parent is the dishonour of that return,
                        // and this item contests the dishonour.
                        var returnedEntry = edrReturn.EdrInParent.EdrInParent.EdrInParent;
                        var mainEntryReturn = edrReturn.EdrInParent.EdrInParent;
                        var mainEntry = edrReturn.EdrInParent;

                        ADR = new[]
						{
							new ADR
							{
								// Settlement dates here are day-of-year numbers padded to three
								// digits (day 32 becomes "032"), while the original return date
								// uses yyMMdd.
								AddendaTypeCode = "99",
								ContestedDishonouredRRC = edrReturn.ReturnReason,
								OriginalTraceNumber = returnedEntry.TraceNumber,
								OriginalReturnDate = string.Format("{0:yyMMdd}", mainEntryReturn.SettlementDate),
								OriginalReceivingBank = returnedEntry.ReceivingBankRt.Substring(0,8),
								OriginalSettlementDate = returnedEntry.SettlementDate.DayOfYear.ToString().PadLeft(3,'0'),
								ReturnSettlementDate = mainEntryReturn.SettlementDate.DayOfYear.ToString().PadLeft(3,'0'),
								DishonouredRSD = mainEntry.SettlementDate.DayOfYear.ToString().PadLeft(3,'0'),
								ReturnTraceNumber = mainEntryReturn.TraceNumber,
								ReturnReasonCode = mainEntryReturn.ReturnReason,
								DishonouredRTN = mainEntry.TraceNumber,
								DishonouredRRC = mainEntry.ReturnReason,
								TraceNumber = edrReturn.TraceNumber
							}
						};
                    }
                    var item = new Item
                    {
                        EDR = entry,
                        ADR = ADR
                    };
                    return item;
                }
                else
                {
                    // An item without a parent cannot produce an addenda, so it fails.
                    error = "Item has no parent!";
                    return null;
                }
            }
            catch (Exception exp)
            {
                // Any exception, such as a routing number shorter than eight characters, becomes
                // the error message and a null item.
                error = exp.Message;
                return null;
            }
        }

        /// <summary>
        /// Outward counterpart of BuildReturnItem, with only one addenda shape. The grandparent is
        /// the original entry, the parent is its return, and this item's reason is recorded as the
        /// dishonoured reason. The return settlement date is a full yyMMdd date rather than a
        /// day-of-year number, and blank addenda information becomes an empty string.
        /// </summary>
        private Item BuildOutDisReturnItem(int index, EdrOut outDisReturn, String edrType, ref int addCount, out string error)
        {
            try
            {
                var checkDigit = DALUtilities.CalculateCheckDigit(outDisReturn.ReceivingBankRt);
                error = "";
                var amount = outDisReturn.AmountDr > 0 ? outDisReturn.AmountDr : outDisReturn.AmountCr;
                var entry = new EDR
                {
                    Amount = (amount * 100).ToString().PadLeft(12, '0'),
                    CheckDigit = checkDigit,
                    DFIAccountNum = outDisReturn.DfiAccountNumber,
                    DiscretionaryData = string.IsNullOrEmpty(outDisReturn.DiscretionaryData) ? "" : outDisReturn.DiscretionaryData,
                    ReceivingBank = outDisReturn.ReceivingBankRt.Substring(0, 8),
                    TraceNumber = outDisReturn.TraceNumber,
                    TransactionCode = outDisReturn.TransactionCode.ToString().PadLeft(2, '0')
                };

                if (edrType == EftSecCode.CCD.ToString())
                {
                    entry.IdNumber = string.IsNullOrEmpty(outDisReturn.ReceiverId) ? "" : outDisReturn.ReceiverId.subStringOurs(15);
                    entry.ReceiverName = string.IsNullOrEmpty(outDisReturn.ReceiverName) ? "" : outDisReturn.ReceiverName;
                }
                if (edrType == EftSecCode.CIE.ToString())
                {
                    entry.ReceiverName = string.IsNullOrEmpty(outDisReturn.ReceiverName) ? "" : outDisReturn.ReceiverName.subStringOurs(15);
                    entry.IndividualId = string.IsNullOrEmpty(outDisReturn.ReceiverId) ? "" : outDisReturn.ReceiverId;
                }
                if (edrType == EftSecCode.CTX.ToString())
                {
                    entry.IdNumber = string.IsNullOrEmpty(outDisReturn.ReceiverId) ? "" : outDisReturn.ReceiverId.subStringOurs(15);
                    entry.ReceivingCompanyId = string.IsNullOrEmpty(outDisReturn.ReceiverName) ? "" : outDisReturn.ReceiverName.subStringOurs(16);
                    entry.ADRCount = "000";
                }
                if (edrType == EftSecCode.PPD.ToString())
                {
                    entry.IndividualId = string.IsNullOrEmpty(outDisReturn.ReceiverId) ? "empty" : outDisReturn.ReceiverId.subStringOurs(15);
                    entry.IndividualName = string.IsNullOrEmpty(outDisReturn.ReceiverName) ? "Empty" : outDisReturn.ReceiverName;
                }
                if (edrType == EftSecCode.TRX.ToString())
                {
                    entry.IdNumber = string.IsNullOrEmpty(outDisReturn.ReceiverId) ? "empty" : outDisReturn.ReceiverId.subStringOurs(15);
                    entry.ReceivingCompanyId = string.IsNullOrEmpty(outDisReturn.ReceiverName) ? "empty" : outDisReturn.ReceiverName.subStringOurs(16);
                    entry.ADRCount = "000";
                }
                addCount = 1;
                entry.ADRIndicator = "1";
                if (edrType == EftSecCode.CTX.ToString() || edrType == EftSecCode.TRX.ToString())
                {
                    entry.ADRCount = "001";
                }
                ADR[] ADR = null;
                // Without both a parent and a grandparent, the item fails with "Item has no
                // parent!".
                if (outDisReturn.EdrOutParent != null && outDisReturn.EdrOutParent.EdrOutParent != null)
                {
                    var mainEntryReturn = outDisReturn.EdrOutParent;
                    var mainEntry = outDisReturn.EdrOutParent.EdrOutParent;
                    ADR = new[]{new ADR
			                {
                                AddendaTypeCode = "99",
                                DishonouredReturnReason = outDisReturn.ReturnReason,
                                OriginalTraceNumber = mainEntry.TraceNumber,
                                OriginalReceivingBank = mainEntry.ReceivingBankRt.Substring(0,8),
                                ReturnTraceNumber = mainEntryReturn.TraceNumber,
                                ReturnSettlementDate = string.Format("{0:yyMMdd}", mainEntryReturn.SettlementDate),
                                ReturnReason = mainEntryReturn.ReturnReason,
                                AddendaInformation = string.IsNullOrWhiteSpace(outDisReturn.AddendaInformation) ? "" : outDisReturn.AddendaInformation,
                                TraceNumber = outDisReturn.TraceNumber
                            }
						};
                    var item = new Item
                    {
                        EDR = entry,
                        ADR = ADR
                    };
                    return item;
                }
                else
                {
                    error = "Item has no parent!";
                    return null;
                }
            }
            catch (Exception exp)
            {
                error = exp.Message;
                return null;
            }
        }

        /// <summary>
        /// Maps the inward batch to a batch header. The effective entry date is today's date rather
        /// than a value from the batch, OrigBank is the first eight characters of the own routing
        /// number, CompanyDescDate is empty when null, and SettlementJDate is always empty.
        /// </summary>
        private BHR BuildBHR(BatchIn batch, string ownBankRT, int batchIndex, out string error)
        {
            try
            {
                error = "";
                var bhr = new BHR
                {
                    BatchNumber = batchIndex.ToString().PadLeft(7, '0')
                ,
                    CompanyDescDate = batch.CompanyDescDate == null ? "" : string.Format("{0:yyMMdd}", batch.CompanyDescDate.Value)
                ,
                    CompanyDiscretionaryData = string.IsNullOrEmpty(batch.CompanyDiscretionaryData) ? "" : batch.CompanyDiscretionaryData
                ,
                    CompanyEntryDesc = string.IsNullOrEmpty(batch.CompanyEntryDesc) ? "" : batch.CompanyEntryDesc
                ,
                    CompanyId = batch.CompanyId
                ,
                    CompanyName = batch.CompanyName
                ,
                    EffectiveEntryDate = string.Format("{0:yyMMdd}", DateTime.Now)
                ,
                    OrigBank = ownBankRT.Substring(0, 8)
                ,
                    OrigStatusCode = batch.OrigStatusCode.ToString()
                ,
                    SECC = batch.Secc
                ,
                    ServiceClassCode = batch.ServiceClassCode
                ,
                    SettlementJDate = ""
                };
                return bhr;
            }
            catch (Exception exp)
            {
                error = exp.Message;
                return null;
            }

        }

        /// <summary>
        /// Applies the same mapping as BuildBHR to an outward batch.
        /// </summary>
        private BHR BuildBHRfromOut(BatchOut batch, string ownBankRT, int batchIndex, out string error)
        {
            try
            {
                error = "";
                var bhr = new BHR
                {
                    BatchNumber = batchIndex.ToString().PadLeft(7, '0')
                ,
                    CompanyDescDate = batch.CompanyDescDate == null ? "" : string.Format("{0:yyMMdd}", batch.CompanyDescDate.Value)
                ,
                    CompanyDiscretionaryData = string.IsNullOrEmpty(batch.CompanyDiscretionaryData) ? "" : batch.CompanyDiscretionaryData
                ,
                    CompanyEntryDesc = string.IsNullOrEmpty(batch.CompanyEntryDesc) ? "" : batch.CompanyEntryDesc
                ,
                    CompanyId = batch.CompanyId
                ,
                    CompanyName = batch.CompanyName
                ,
                    EffectiveEntryDate = string.Format("{0:yyMMdd}", DateTime.Now)
                ,
                    OrigBank = ownBankRT.Substring(0, 8)
                ,
                    OrigStatusCode = batch.OrigStatusCode.ToString()
                ,
                    SECC = batch.Secc
                ,
                    ServiceClassCode = batch.ServiceClassCode
                ,
                    SettlementJDate = ""
                };
                return bhr;
            }
            catch (Exception exp)
            {
                error = exp.Message;
                return null;
            }

        }



        /// <summary>
        /// Builds the file header. The creation date is today as yyMMdd, the time and modifier pass
        /// through unchanged, bank names go through subStringOurs with 30, and the format, priority
        /// and reference codes are fixed. Currency is null when Settings.ConfigureBACH1 is set;
        /// otherwise the integer is cast to the Currency enum and its name is used.
        /// </summary>
        private FHR BuildFHR(String time, String modifier, BankDetail origin, BankDetail dest, int currency, out string error)
        {
            try
            {
                error = "";
                var fhr = new FHR
                {
                    CreationDate = String.Format("{0:yyMMdd}", DateTime.Now)
                ,
                    CreationTime = time
                ,
                    FileIdModifier = modifier
                ,
                    FormatCode = "1"
                ,
                    ImmediateDestination = dest.RoutingNo
                ,
                    ImmediateDestinationName = dest.Name.subStringOurs(30)
                ,
                    ImmediateOrigin = origin.RoutingNo
                ,
                    ImmediateOriginName = origin.Name.subStringOurs(30)
                ,
                    PriorityCode = "01"
                ,
                    ReferenceCode = "1"
                ,
                    Currency = Settings.ConfigureBACH1 ? null : ((Currency) currency).ToString()
                };
                return fhr;
            }
            catch (Exception exp)
            {
                error = exp.Message;
                return null;
            }
        }

        /// <summary>
        /// Serializes the object to text, adjusts the markup and writes it to outputFile. It
        /// returns false with the exception message on any failure.
        /// </summary>
        private static bool CreateXml(Object xmlObject, String outputFile, out string error)
        {
            error = "";
            var xmlString = "";
            try
            {
                var stringwriter = new StringWriter(new StringBuilder());
                // XmlTextWriterFull makes empty elements get explicit end tags; the output is
                // indented.
                XmlTextWriter xmlTextWriter = new XmlTextWriterFull((stringwriter)) { Formatting = Formatting.Indented };
                var namespaces = new XmlSerializerNamespaces();
                // Supplying only a default namespace keeps the serializer from adding its usual
                // xsi and xsd prefix declarations.
                namespaces.Add("", "Aperta.AIDPS.XMLSchema.ICLImport");
                var deptObj = new XmlSerializer(xmlObject.GetType());
                deptObj.Serialize(xmlTextWriter, xmlObject, namespaces);
                xmlTextWriter.Close();
                stringwriter.Close();
                // A StringWriter makes the declaration say utf-16; it is rewritten to utf-8 to
                // match the StreamWriter below, which writes UTF-8 by default.
                xmlString = stringwriter.ToString().Replace("utf-16", "utf-8");
                // Removes the exact wrapper tags produced for the Batch and Item arrays, so their
                // child records sit directly under the enclosing element.
                xmlString = xmlString.Replace("<Batch>", "");
                xmlString = xmlString.Replace("</Batch>", "");
                xmlString = xmlString.Replace("<Item>", "");
                xmlString = xmlString.Replace("</Item>", "");
                // Opening the StreamWriter with a path replaces any existing file at that path.
                var file = new StreamWriter(outputFile);
                file.Write(xmlString);
                file.Flush();
                file.Close();
                return true;
            }
            catch (Exception e)
            {
                error = e.Message;
                return false;
            }
        }

        /// <summary>
        /// The page handling the current request, used as the source of application state for bank
        /// lookups and debit checks.
        /// </summary>
        private readonly System.Web.UI.Page _page;

        /// <summary>
        /// Must be created during a request. If the current handler is not a Page, _page is null
        /// and later lookups throw inside the builders' try blocks.
        /// </summary>
        public XMLBuilderReturn()
        {
            _page = System.Web.HttpContext.Current.CurrentHandler as System.Web.UI.Page;
        }

        /// <summary>
        /// Writes an empty element as a 'well-formed' element. That is - the element will
        /// not be self-terminated.
        /// This can happen when the XmlTextWriter created for the serializer has the 
        /// '.Formatting = Formatting.Indented;' property set.
        /// </summary>
        private class XmlTextWriterFull : XmlTextWriter
        {
            public XmlTextWriterFull(TextWriter sink)
                : base(sink)
            {
            }


            ///
            /// This is mostly useful when forcefully disabling self-terminated xml tags.
            /// Especially useful when creating readable xml input to obsolete, badly
            /// designed, non-xml-adhering, legacy software.

            public override void WriteEndElement()
            {
                // The serializer's end calls are redirected here, so values set to an empty
                // string, such as MsgAuthCode, come out as an opening and closing tag pair.
                base.WriteFullEndElement();
            }
        }
    }
}

/*
 * Builds a NOC XML file for one inward entry and stamps the entry with that file's name.
 * CreateNOCFromEdrInItem validates the entry and passes it to CreateNOCFromItems. That method
 * builds the file header, a batch header with SEC code NOC, one zero-amount item with a type 98
 * addenda for each entry, and control records derived from a routing hash and entry counts.
 * CreateXml serializes the result, removes the Batch and Item tags and writes the file. Validation
 * problems and exceptions surface as EftException, while a null from a builder gives false.
 */
using EFT_Proj.DAL;
using EFT_Proj.DAL.EFTModel;
using EFT_Proj.DAL.Entities;
using EFT_Proj.DAL.Repo;
using EFT_Proj.Utilities;
using FluentDateTime;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Xml;
using System.Xml.Serialization;

namespace EFT_Proj.Builder
{
    public class XMLNoCBuilder
    {
        /// <summary>
        /// Captured at construction from the current Page handler; it supplies the Application
        /// state for the bank list and the debit test, so the builder must be created during a Page
        /// request.
        /// </summary>
        private readonly Page _page = HttpContext.Current.CurrentHandler as Page;

        public XMLNoCBuilder()
        {
        }

        /// <summary>
        /// Writes all given entries into one NOC batch at path and records path's file name on each
        /// entry. The batch argument supplies the header fields, while the file header currency
        /// comes from the first entry's own BatchIn. An empty list throws, and every exception,
        /// that one included, is rethrown as EftException with the original as inner exception. A
        /// null from a builder returns false, and because error is local its message is not passed
        /// out.
        /// </summary>
        private bool CreateNOCFromItems(string time, string modifier, BatchIn batch, IEnumerable<EdrIn> itemsEnum, string path, InTransactionRepo _inwardRepo)
        {
            try
            {
                string error = "";
                Dictionary<string, BankDetail> bankDetails = _page.Application.GetBankListFromApplication();

                var Batch = new Batch();
                List<EdrIn> nocItems = itemsEnum.ToList();
                int items = nocItems.ToList().Count();
                if (items == 0)
                {
                    throw new EftException("No return items.");
                }

                BatchIn oldBatch = nocItems.First().BatchIn;
                var obj = new EFT();

                obj.FHR = BuildFHR(time, modifier, bankDetails[Settings.GetOwnBank()], bankDetails[Settings.BangladeshBank], oldBatch.Currency, out error);
                if (obj.FHR == null)
                {
                    return false;
                }

                string ownBankRT = Settings.GetOwnBank();
                // The originating routing number comes from the application bank list, not from
                // the stored batch.
                var OrigBank = HttpContext.Current.Application.GetBankDetailFromAppBankList(ownBankRT);
                var OrigBankRT = OrigBank.RoutingNo;
                Batch.BHR = BuildBHR(batch, OrigBankRT, 1, out error);

                if (Batch.BHR == null)
                {
                    return false;
                }
                Batch.Item = new Item[items];
                int itemIndex = 0;
                // Sum of the first eight routing digits of each entry; the control records keep at
                // most its last ten digits.
                int hashRT = 0;
                int entryAddenda = 0;
                double creditAmount = 0, debitAmount = 0;

                foreach (EdrIn edrIn in nocItems)
                {
                    // itemIndex + 1 becomes the addenda sequence number, so the first entry gets
                    // 0001.
                    Batch.Item[itemIndex] = BuildNOCItem(itemIndex + 1, edrIn, batch.Secc, edrIn.ChangeCode, edrIn.CorrectedData, ref entryAddenda, out error);

                    if (Batch.Item[itemIndex] == null)
                    {
                        return false;
                    }

                    if (edrIn.TransactionCode.IsDebit(_page.Application))
                    {
                        debitAmount += edrIn.AmountDr;
                    }
                    else
                    {
                        creditAmount += edrIn.AmountCr;
                    }
                    hashRT = hashRT + Convert.ToInt32(edrIn.ReceivingBankRt.Substring(0, 8));
                    itemIndex++;

                    // Each entry is stamped with the bare file name, and SaveAll stores the stamps
                    // before the XML is written; CreateNOCFromEdrInItem checks this field to
                    // refuse a second run.
                    edrIn.FilenameItem = path.Substring(path.LastIndexOf("\\") + 1);
                }
                _inwardRepo.SaveAll();

                // With one entry and BuildNOCItem fixing the addenda count at 1, this gives 2.
                int entryAddedaEFT = entryAddenda + items;
                // Control totals are passed as zero to match the zero amount written on every NOC
                // item.
                Batch.BCR = ComputeBCR(Batch.BHR, Batch.Item, hashRT.ToString(), 0, 0, entryAddedaEFT, OrigBankRT);
                obj.Batch = new Batch[1];
                obj.Batch[0] = Batch;
                // The batch count is the constant 1 because one batch is built.
                obj.FCR = ComputeFCR(obj.FHR, obj.Batch, hashRT.ToString(), 0, 0, 1, entryAddedaEFT);

                if (CreateXml(obj, path, out error))
                {
                    error = path;
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                throw new EftException("NOC XML creation problem", ex);
            }
        }

        /// <summary>
        /// Creates the NOC file for the single inward entry edrId. The entry must be found in its
        /// batch, must have a parent entry and must not already carry a file name; each violation
        /// throws EftException. If GetBatchInByEdrIn returns null, reading EdrIns throws.
        /// </summary>
        public bool CreateNOCFromEdrInItem(string time, string modifier, long edrId, string fullFileName, InTransactionRepo _inwardRepo)
        {
            string path = fullFileName;
            var batch = _inwardRepo.GetBatchInByEdrIn(edrId);

            EdrIn item = batch.EdrIns
                 .Where(e => e.EdrInId == edrId).FirstOrDefault();

            if (item == null || item.EdrInParent == null)
            {
                throw new EftException(string.Format("Main item not found for Item Id:{0}", edrId));
            }
            else if (!string.IsNullOrEmpty(item.FilenameItem))
            {
                throw new EftException("Xml already generated. Filename:" + item.FilenameItem);
            }

            List<EdrIn> itemList = new List<EdrIn>
                {
                    item
                };


            bool status = CreateNOCFromItems(time,
                modifier,
                batch,
                itemList,
                path,
                _inwardRepo);

            // Saves again after the build; the item file names were already saved inside
            // CreateNOCFromItems.
            _inwardRepo.SaveAll();
            return status;
        }

        /// <summary>
        /// One business day after the current local time, via FluentDateTime's AddBusinessDays;
        /// used as the NOC batch effective date.
        /// </summary>
        private DateTime GetNextWorkingDate()
        {
            DateTime currentDate = DateTime.Now;
            return currentDate.AddBusinessDays(1);
        }

        /// <summary>
        /// Formats as in the outward builder: the hash keeps at most its last ten digits and
        /// shorter hashes are zero-padded; cent amounts pad to 20 characters, so a zero total
        /// becomes twenty zeros.
        /// </summary>
        private FCR ComputeFCR(FHR fHR, Batch[] batch, string hash, double debit, double credit, int batchCount, int entryAddenda)
        {
            FCR fcr = new FCR
            {
                EntryHash = hash.Length <= 10 ? hash.PadLeft(10, '0') : hash.Substring(hash.Length - 10),
                CreditAmount = (credit * 100).ToString().PadLeft(20, '0'),
                DebitAmount = (debit * 100).ToString().PadLeft(20, '0'),
                BatchCount = batchCount.ToString().PadLeft(6, '0'),
                EntryAddendaCount = entryAddenda.ToString().PadLeft(8, '0')
            };
            return fcr;
        }

        /// <summary>
        /// Takes batch number, company id and service class from the header. OriginBank gets the
        /// full routing number passed in, while the header holds only its first eight characters.
        /// </summary>
        private BCR ComputeBCR(BHR bhr, Item[] item, string hash, double debit, double credit, int addCount, string origBankRT)
        {
            BCR bcr = new BCR
            {
                BatchNumber = bhr.BatchNumber,
                CompanyId = bhr.CompanyId,
                EntryAddendaCount = addCount.ToString().PadLeft(6, '0'),
                OriginBank = origBankRT,
                ServiceClassCode = bhr.ServiceClassCode,
                MsgAuthCode = "",
                EntryHash = hash.Length <= 10 ? hash.PadLeft(10, '0') : hash.Substring(hash.Length - 10),
                TotalCreditAmount = (credit * 100).ToString().PadLeft(20, '0'),
                TotalDebitAmount = (debit * 100).ToString().PadLeft(20, '0')
            };
            return bcr;
        }

        /// <summary>
        /// Builds a zero-amount EDR with one type 98 addenda whose shape depends on the depth of
        /// the entry's parent chain. The check digit is computed from the receiving routing number,
        /// not cut from it. Any exception, including a null parent, gives null with the message in
        /// error, as does a chain of exactly two ancestors.
        /// </summary>
        private Item BuildNOCItem(int index, EdrIn edrIn, string edrType, string changedCode, string correctedData, ref int addCount, out string error)
        {
            try
            {
                error = "";
                double Amount = 0;
                string CheckDigit = DALUtilities.CalculateCheckDigit(edrIn.ReceivingBankRt);
                EDR edr = new EDR
                {
                    Amount = (Amount * 100).ToString().PadLeft(12, '0'),
                    CheckDigit = CheckDigit,
                    DFIAccountNum = edrIn.DfiAccountNumber,
                    DiscretionaryData = string.IsNullOrEmpty(edrIn.DiscretionaryData) ? "" : edrIn.DiscretionaryData,
                    ReceivingBank = edrIn.ReceivingBankRt.Substring(0, 8),
                    TraceNumber = edrIn.TraceNumber,
                    TransactionCode = edrIn.TransactionCode.ToString().PadLeft(2, '0')
                };

                // CTX entries fill the company fields and an addenda count of 001; every other SEC
                // code fills the individual fields, and missing values become "empty".
                if (edrType == EftSecCode.CTX.ToString())
                {
                    edr.IdNumber = string.IsNullOrEmpty(edrIn.ReceiverId) ? "empty" : edrIn.ReceiverId.subStringOurs(15);
                    edr.ReceivingCompanyId = string.IsNullOrEmpty(edrIn.ReceiverName) ? "empty" : edrIn.ReceiverName.subStringOurs(16);
                    edr.ADRCount = "001";
                }
                else
                {
                    edr.IndividualId = string.IsNullOrEmpty(edrIn.ReceiverId) ? "empty" : edrIn.ReceiverId.subStringOurs(15);
                    edr.IndividualName = string.IsNullOrEmpty(edrIn.ReceiverName) ? "empty" : edrIn.ReceiverName;
                }

                // Set to 1 rather than incremented, since each call adds exactly one addenda.
                addCount = 1;
                edr.ADRIndicator = "1";

                ADR[] aDRs = null;
                // A parent with no parent of its own is the original entry: its trace number and
                // routing prefix go into a change addenda carrying changedCode.
                if (edrIn.EdrInParent.EdrInParent == null)
                {
                    EdrIn originalInEntry = edrIn.EdrInParent;

                    aDRs = new ADR[] { new ADR
                        {
                            AddendaTypeCode = "98",
                            ChangeCode = changedCode,
                            OriginalEntryTN = originalInEntry.TraceNumber,
                            OriginalReceivingBank = originalInEntry.ReceivingBankRt.Substring(0,8),
                            CorrectedData = correctedData,
                            AddendaSeqNum = string.Format("{0:0000}",index),
                            EntryDetailSeqNum = edrIn.TraceNumber,
                    } };
                }
                else if (edrIn.EdrInParent.EdrInParent.EdrInParent == null)
                {

                    error = "Item does not have Original Entry!";
                    return null;
                }
                else
                {

                    // For deeper chains the grandparent is the entry referred to; changedCode goes
                    // into RefusedCORCode and ChangeCode_RNOC is left empty.
                    EdrIn cO = edrIn.EdrInParent.EdrInParent;

                    aDRs = new ADR[] { new ADR
                        {
                            AddendaTypeCode = "98",
                            RefusedCORCode = changedCode,
                            OriginalEntryTN = cO.TraceNumber,
                            OriginalReceivingBank = cO.ReceivingBankRt.Substring(0,8),
                            CorrectedData = correctedData,
                            ChangeCode_RNOC = "",
                            CORTraceSeqNum = cO.TraceNumber, // its in chain.
                            AddendaSeqNum = string.Format("{0:0000}",index),
                            EntryDetailSeqNum = edrIn.TraceNumber,
                    } };
                }

                Item item = new Item
                {
                    EDR = edr,
                    ADR = aDRs
                };
                return item;
            }
            catch (Exception ex)
            {
                error = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Unlike the outward header, SECC is always NOC and the effective date is the next working
        /// day in yyMMdd. OrigBank is the first eight characters of the routing number passed in.
        /// </summary>
        private BHR BuildBHR(BatchIn batch, string OrigBankRT, int batchIndex, out string error)
        {
            BHR bhr;
            try
            {
                error = "";
                bhr = new BHR
                {
                    BatchNumber = batchIndex.ToString().PadLeft(7, '0'),
                    CompanyDescDate = !batch.CompanyDescDate.HasValue ? "" : string.Format("{0:yyMMdd}", batch.CompanyDescDate.Value),
                    CompanyDiscretionaryData = string.IsNullOrEmpty(batch.CompanyDiscretionaryData) ? "" : batch.CompanyDiscretionaryData,
                    CompanyEntryDesc = batch.CompanyEntryDesc,
                    CompanyId = batch.CompanyId,
                    CompanyName = batch.CompanyName,
                    EffectiveEntryDate = string.Format("{0:yyMMdd}", GetNextWorkingDate()),
                    OrigBank = OrigBankRT.Substring(0, 8),
                    OrigStatusCode = batch.OrigStatusCode.ToString(),
                    SECC = "NOC",
                    ServiceClassCode = batch.ServiceClassCode,
                    SettlementJDate = ""
                };
            }
            catch (Exception ex)
            {
                error = ex.Message;
                bhr = null;
            }
            return bhr;
        }

        /// <summary>
        /// Same as the outward file header: today's local date, the caller's time and modifier, and
        /// a Currency name unless Settings.ConfigureBACH1 is true.
        /// </summary>
        private FHR BuildFHR(string time, string modifier, BankDetail origin, BankDetail dest, int currency, out string error)
        {
            try
            {
                error = "";
                var fhr = new FHR
                {
                    CreationDate = string.Format("{0:yyMMdd}", DateTime.Now),
                    CreationTime = time,
                    FileIdModifier = modifier,
                    FormatCode = "1",
                    ImmediateDestination = dest.RoutingNo,
                    ImmediateDestinationName = dest.Name.subStringOurs(30),
                    ImmediateOrigin = origin.RoutingNo,
                    ImmediateOriginName = origin.Name.subStringOurs(30),
                    PriorityCode = "01",
                    ReferenceCode = "1",
                    Currency = Settings.ConfigureBACH1 ? null : ((Currency)currency).ToString()
                };
                return fhr;
            }
            catch (Exception ex)
            {
                error = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Serializes the same way as the outward builder's createXML, but keeps the StringWriter's
        /// default line ending and removes only the tags themselves, so the line breaks and
        /// indentation around them stay in the text.
        /// </summary>
        private static bool CreateXml(object xmlObject, string outputFile, out string error)
        {
            error = "";
            string payrollText = "";
            try
            {
                StringWriter stringWriter = new StringWriter(new System.Text.StringBuilder());

                XmlTextWriterFull xmlWriter = new XmlTextWriterFull(stringWriter);
                xmlWriter.Formatting = System.Xml.Formatting.Indented;
                XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();
                namespaces.Add("", "Aperta.AIDPS.XMLSchema.ICLImport");

                XmlSerializer xmlSerializer = new XmlSerializer(xmlObject.GetType());
                xmlSerializer.Serialize(xmlWriter, xmlObject, namespaces);
                xmlWriter.Close();
                stringWriter.Close();

                payrollText = stringWriter.ToString().Replace("utf-16", "utf-8");

                payrollText = payrollText.Replace("<Batch>", "");
                payrollText = payrollText.Replace("</Batch>", "");
                payrollText = payrollText.Replace("<Item>", "");
                payrollText = payrollText.Replace("</Item>", "");
                // Overwrites any existing file at outputFile.
                StreamWriter outfile = new StreamWriter(outputFile);
                outfile.Write(payrollText);
                outfile.Flush();
                outfile.Close();

                return true;
            }
            catch (Exception ex)
            {
                error = ex.Message;
                return false;
            }
        }

        private class XmlTextWriterFull : XmlTextWriter
        {
            public XmlTextWriterFull(System.IO.TextWriter sink) : base(sink)
            { }

            /// <summary>
            /// Forces full end tags, so empty elements are written as open and close tag pairs.
            /// </summary>
            public override void WriteEndElement()
            {
                base.WriteFullEndElement();
            }
        }
    }
}

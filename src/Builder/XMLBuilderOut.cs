/*
 * Turns one stored outward batch into a fixed-field EFT XML file and records the file name back on
 * the batch. CreateXmlFromBatch drives the flow. It loads the batch and builds the file header,
 * the batch header and one item per entry. While walking the entries it sums debit and credit
 * amounts and a routing hash, then derives the batch and file control records from those totals.
 * createXML serializes the assembled EFT object, strips the Batch and Item wrapper tags and writes
 * the text to disk. Each builder reports failure by returning null with a message in its error out
 * parameter, which the caller passes back unchanged.
 */
using EFT_Proj.DAL;
using EFT_Proj.DAL.Repo;
using EFT_Proj.DAL.EFTModel;
using EFT_Proj.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Xml;
using System.Xml.Serialization;
using EFT_Proj.DAL.Entities;

namespace EFT_Proj.Builder
{
    public class XMLBuilderOut
    {
        /// <summary>
        /// Captured when the builder is constructed, so an instance must be created while a request
        /// handled by a Page is running; it is used only to reach the Application state that holds
        /// the bank list.
        /// </summary>
        private Page dummy = HttpContext.Current.CurrentHandler as Page;

        /// <summary>
        /// Returns true with error set to the output path on success, or false with the reason in
        /// error. A batch whose FileNameBatch is already set is refused, so this method writes each
        /// batch at most once. time and modifier go into the file header unchanged.
        /// </summary>
        public bool CreateXmlFromBatch(string time, string modifier, long batchid, string filename, OutwardTransRepo outRepo, out string error)
        {
            try
            {
                // Keyed by routing number; both the own bank entry and the central bank entry must
                // exist, or the lookup throws and the catch below returns its message.
                Dictionary<string, BankDetail> bankDetails = (Dictionary<string, BankDetail>)dummy.Application["bank_details"];
                // Only one batch is written per file, so the batch number is always 1.
                int batchIndex = 1;
                BatchOut BO = outRepo.getOutwardBatch(batchid);
                if (BO == null)
                {
                    error = "Batch Not Found";
                    return false;
                }
                else if (!string.IsNullOrEmpty(BO.FileNameBatch))
                {
                    error = "Already Generated";
                    return false;
                }

                Batch Batch = new Batch();

                if (BO.EdrOuts == null || !BO.EdrOuts.Any())
                {
                    error = "Batch Empty";
                    return false;
                }
                int items = BO.EdrOuts.Count();
                EFT obj = new EFT();
                obj.FHR = buildFHR(time, modifier, bankDetails[Settings.GetOwnBank()], bankDetails[Settings.BangladeshBank], BO.Currency, out error);
                if (obj.FHR == null)
                {
                    return false;
                }
                Batch.BHR = buildBHR(BO, batchIndex, out error);
                if (Batch.BHR == null)
                {
                    return false;
                }

                // Sized to the entry count; every slot is either filled in the loop or the method
                // returns early.
                Batch.Item = new Item[items];
                int itemIndex = 0;
                long hashRT = 0;
                // Counts addenda records only; buildItem adds one for each entry that has payment
                // info.
                int entryAddenda = 0;
                double creditAmount = 0, debitAmount = 0;

                // Entries are written in trace number order, which also fixes the item order in
                // the file.
                foreach (EdrOut edrOut in BO.EdrOuts.OrderBy(a => a.TraceNumber))
                {
                    Batch.Item[itemIndex] = buildItem(edrOut, BO.Secc, ref entryAddenda, out error);
                    if (Batch.Item[itemIndex] == null)
                    {
                        return false;
                    }

                    // Debit entries add AmountDr and all others add AmountCr, so each entry
                    // contributes to only one side of the totals.
                    if (edrOut.TransactionCode.IsDebit(HttpContext.Current.Application))
                    {
                        debitAmount += edrOut.AmountDr;
                    }
                    else
                    {
                        creditAmount += edrOut.AmountCr;
                    }
                    // The hash adds the first eight digits of each receiving routing number, e.g.
                    // 12345678 and 20000000 give 32345678; the control records later keep at most
                    // its last ten digits.
                    hashRT = hashRT + Convert.ToInt32(edrOut.ReceivingBankRt.Substring(0, 8));
                    itemIndex++;
                }

                // Entries plus addenda: 3 entries of which one has payment info give 4.
                int entryAddedaEFT = entryAddenda + items;

                // Amounts are rounded to two places before the control records turn them into
                // cents.
                Batch.BCR = computeBCR(Batch.BHR, Batch.Item, hashRT.ToString(), Math.Round(debitAmount, 2), Math.Round(creditAmount, 2), entryAddedaEFT, BO.OrigBank);
                obj.Batch = new Batch[1];
                obj.Batch[0] = Batch;

                // The file control record reuses the batch hash and totals because the file holds
                // a single batch.
                obj.FCR = computeFCR(obj.FHR, obj.Batch, hashRT.ToString(), Math.Round(debitAmount, 2), Math.Round(creditAmount, 2), obj.Batch.Count(), entryAddedaEFT);

                if (createXML(obj, filename, out error))
                {
                    error = filename;
                    // Only the part after the last backslash is stored as the batch file name.
                    bool val = outRepo.UpdateFileName(BO, filename.Substring(filename.LastIndexOf("\\") + 1));
                    // If the name cannot be stored, the written file is removed (delete errors are
                    // ignored), so the batch still has no file name for a later run.
                    if (!val)
                    {
                        try
                        {
                            File.Delete(filename);
                        }
                        catch { }
                        error = "File Name Update Failed.";
                        return false;
                    }
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                error = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Formats the file control totals as zero-padded text. A hash of 123456789012 keeps its
        /// last ten digits, 3456789012. A short hash 32345678 becomes 0032345678. A credit of 12.5
        /// becomes 1250, padded to 20 characters. fHR and batch are not read.
        /// </summary>
        private FCR computeFCR(FHR fHR, Batch[] batch, string hash, double debit, double credit, int batchCount, int entryAddenda)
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
        /// Copies batch number, company id and service class from the batch header so header and
        /// control record match. The hash and cent totals are formatted as in computeFCR, but the
        /// entry-addenda count is padded to six digits instead of eight.
        /// </summary>
        private BCR computeBCR(BHR bhr, Item[] item, string hash, double debit, double credit, int addCount, string OrigBankRT)
        {
            BCR bcr = new BCR
            {
                BatchNumber = bhr.BatchNumber,
                CompanyId = bhr.CompanyId,
                EntryAddendaCount = addCount.ToString().PadLeft(6, '0'),
                OriginBank = OrigBankRT,
                ServiceClassCode = bhr.ServiceClassCode,
                MsgAuthCode = "",
                EntryHash = hash.Length <= 10 ? hash.PadLeft(10, '0') : hash.Substring(hash.Length - 10),
                TotalCreditAmount = (credit * 100).ToString().PadLeft(20, '0'),
                TotalDebitAmount = (debit * 100).ToString().PadLeft(20, '0')
            };
            return bcr;
        }

        /// <summary>
        /// Builds one EDR for the entry and, when it has payment info, a single type 05 addenda.
        /// The receiver fields filled depend on the SEC code in edrType, and a code matching none
        /// of the five branches leaves them unset. Any exception, such as a receiving routing
        /// number shorter than eight characters, gives null with the message in error.
        /// </summary>
        private Item buildItem(EdrOut edrOut, string edrType, ref int addCount, out string error)
        {
            try
            {
                error = "";
                // A positive debit amount wins, otherwise the credit amount is used; e.g. AmountDr
                // 0 and AmountCr 12.5 give 000000001250 once converted to cents.
                double Amount = edrOut.AmountDr > 0 ? edrOut.AmountDr : edrOut.AmountCr;
                EDR edr = new EDR
                {
                    Amount = (Amount * 100).ToString().PadLeft(12, '0'),
                    CheckDigit = edrOut.ReceivingBankRt.Substring(8),
                    DFIAccountNum = edrOut.DfiAccountNumber,
                    DiscretionaryData = string.IsNullOrEmpty(edrOut.DiscretionaryData) ? "" : edrOut.DiscretionaryData,
                    ReceivingBank = edrOut.ReceivingBankRt.Substring(0, 8),
                    TraceNumber = edrOut.TraceNumber,
                    TransactionCode = edrOut.TransactionCode.ToString().PadLeft(2, '0')
                };

                if (edrType == EftSecCode.CCD.ToString())
                {
                    // A missing receiver id becomes "0" and a missing name becomes "empty", here
                    // and in the branches below.
                    edr.IdNumber = string.IsNullOrEmpty(edrOut.ReceiverId) ? "0" : edrOut.ReceiverId.subStringOurs(15);
                    edr.ReceiverName = string.IsNullOrEmpty(edrOut.ReceiverName) ? "empty" : edrOut.ReceiverName.Trim();
                }
                if (edrType == EftSecCode.CIE.ToString())
                {
                    edr.ReceiverName = string.IsNullOrEmpty(edrOut.ReceiverName) ? "empty" : edrOut.ReceiverName.Trim();
                    edr.IndividualId = string.IsNullOrEmpty(edrOut.ReceiverId) ? "0" : edrOut.ReceiverId;
                }
                if (edrType == EftSecCode.CTX.ToString())
                {
                    edr.IdNumber = string.IsNullOrEmpty(edrOut.ReceiverId) ? "0" : edrOut.ReceiverId.subStringOurs(15);
                    edr.ReceivingCompanyId = string.IsNullOrEmpty(edrOut.ReceiverName) ? "empty" : edrOut.ReceiverName.Trim();
                    // Without addenda CTX carries 000 and TRX 0000; CTX is changed to 001 when an
                    // addenda is added below.
                    edr.ADRCount = "000";
                }
                if (edrType == EftSecCode.PPD.ToString())
                {
                    edr.IndividualId = string.IsNullOrEmpty(edrOut.ReceiverId) ? "0" : edrOut.ReceiverId.subStringOurs(15);
                    edr.IndividualName = string.IsNullOrEmpty(edrOut.ReceiverName) ? "empty" : edrOut.ReceiverName.Trim();
                }
                if (edrType == EftSecCode.TRX.ToString())
                {
                    edr.IdNumber = string.IsNullOrEmpty(edrOut.ReceiverId) ? "0" : edrOut.ReceiverId.subStringOurs(15);
                    edr.ReceivingCompanyId = string.IsNullOrEmpty(edrOut.ReceiverName) ? "empty" : edrOut.ReceiverName.Trim();
                    edr.ADRCount = "0000";
                }

                if (string.IsNullOrEmpty(edrOut.PaymentInfo))
                {
                    edr.ADRIndicator = "0";
                    Item item = new Item { EDR = edr };
                    return item;
                }
                else
                {
                    // Incremented through the ref parameter, so the caller's running addenda count
                    // grows by one for each entry with payment info.
                    addCount = addCount + 1;
                    edr.ADRIndicator = "1";
                    if (edrType == EftSecCode.CTX.ToString() || edrType == EftSecCode.TRX.ToString())
                    {
                        edr.ADRCount = "001";
                    }
                    Item item = new Item
                    {
                        EDR = edr,
                        ADR = new ADR[] { new ADR{
                        // The addenda sequence is fixed at 0001 because each entry carries at most
                        // one addenda; its entry sequence number is the entry's trace number.
                        AddendaTypeCode = "05",
                        PaymentInfo = edrOut.PaymentInfo.subStringOurs( 80),
                        AddendaSeqNum = "0001",
                        EntryDetailSeqNum = edrOut.TraceNumber,
                        } }
                    };
                    return item;
                }
            }
            catch (Exception ex)
            {
                error = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Fills the batch header from the stored batch. Batch number 1 becomes 0000001, dates use
        /// yyMMdd, and a missing CompanyDescDate gives an empty string. OrigBank keeps only the
        /// first eight characters of the originating routing number.
        /// </summary>
        private BHR buildBHR(BatchOut batch, int batchIndex, out string error)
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
                    EffectiveEntryDate = string.Format("{0:yyMMdd}", batch.EffectiveEntryDate),
                    OrigBank = batch.OrigBank.Substring(0, 8),
                    OrigStatusCode = batch.OrigStatusCode.ToString(),
                    SECC = batch.Secc,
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
        /// Builds the file header with today's local date and the caller's time and modifier;
        /// origin and destination names pass through subStringOurs with 30. When
        /// Settings.ConfigureBACH1 is true Currency stays null; otherwise the integer is cast to
        /// the Currency enum and its name is used.
        /// </summary>
        private FHR buildFHR(string time, string modifier, BankDetail origin, BankDetail dest, int currency, out string error)
        {
            try
            {
                error = "";
                FHR fhr = new FHR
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
        /// Serializes any object with XmlSerializer into indented XML, edits the text and writes it
        /// to outputFile. Returns false with the exception message on any error.
        /// </summary>
        public bool createXML(object xmlObject, string outputFile, out string error)
        {
            error = "";
            string payrollText = "";
            try
            {
                // Lines end in "\r\n" on every platform, so the wrapper patterns below match.
                System.IO.StringWriter stringWriter = new System.IO.StringWriter(new StringBuilder()) { NewLine = "\r\n" };

                // Writes a full end tag for every element, so empty fields appear as an open and
                // close tag pair instead of a self-closing tag.
                XmlTextWriterFull xmlWriter = new XmlTextWriterFull(stringWriter);
                xmlWriter.Formatting = System.Xml.Formatting.Indented;
                XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();
                // Registering only the empty prefix makes this the default namespace and keeps the
                // serializer from adding its usual xsi and xsd declarations.
                namespaces.Add("", "Aperta.AIDPS.XMLSchema.ICLImport");

                XmlSerializer xmlSerializer = new XmlSerializer(xmlObject.GetType());
                xmlSerializer.Serialize(xmlWriter, xmlObject, namespaces);
                xmlWriter.Close();
                stringWriter.Close();

                // A StringWriter reports UTF-16 in the XML declaration; the label is changed to
                // utf-8 to match the StreamWriter below, which writes UTF-8 by default.
                payrollText = stringWriter.ToString().Replace("utf-16", "utf-8");

                // Every Batch and Item opening and closing line is removed together with its line
                // break, so the records follow one another without blank lines.
                payrollText = payrollText.Replace("<Batch>\r\n", "");
                payrollText = payrollText.Replace("</Batch>\r\n", "");
                payrollText = payrollText.Replace("<Item>\r\n", "");
                payrollText = payrollText.Replace("</Item>\r\n", "");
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
            /// Redirects every element close to a full end tag.
            /// </summary>
            public override void WriteEndElement()
            {
                base.WriteFullEndElement();
            }
        }
    }
}

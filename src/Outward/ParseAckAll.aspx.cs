/*
 * Closes out outward batches by reading the acknowledgement files written for them, then records
 * sessions from return files. Page_Load reads three folder paths into static fields and shows how
 * many Sent batches have a file name. btnProcessAckClick takes up to the requested number of those
 * batches, looks for each one's .ack file, finalizes the batch with its session when the
 * acknowledgement shows a zero status, and mails the receivers of its debit items. A second pass
 * reads every file in the return folder, stores its session on the matching return batch and moves
 * the file to a complete subfolder.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Web;
using EFT_Proj.DAL.Repo;
using EFT_Proj.Utilities;
using EFT_Proj.DAL.Entities;
using EFT_Proj.DAL.EFTModel;
using EFT_Proj.Mailer;

namespace EFT_Proj.Outward
{
    public partial class ParseAckAll : SecuredPage
    {
        private BatchRepository batchRepo = new BatchRepository();
        private InTransactionRepo inRepo;
        /// <summary>
        /// These paths are static and so shared by all requests and users. They are filled on
        /// every load, postbacks included.
        /// </summary>
        private static string pathOutward = "";
        private static string pathOutReturn = "";
        private static string pathComplete = "";
        private int fileNameIndex = 4;
        private int batchIdIndex = 1;

        public ParseAckAll()
        {
            inRepo = new InTransactionRepo() { DB = batchRepo.DB };
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            var sRepo = new SettingsRepository() { DB = batchRepo.DB };
            // The button handler builds file paths from these fields, so they are read on
            // postbacks too; the load result is checked and reported only on the first request.
            bool pathsLoaded = sRepo.getLocalPaths(ref pathOutward, ref pathOutReturn, ref pathComplete);
            if (!IsPostBack)
            {
                if (!pathsLoaded)
                {
                    ShowMessage(true, "Configuration Loading Error.");
                    return;
                }
                ShowMessage(true, "Configuration Loaded Successfully");

                labelCount.Text = GetItems().Count() + "";
            }
        }

        private void ShowMessage(bool isVisible, string message)
        {
            PanelError.Visible = isVisible;
            labelError.Text = message;
        }

        /// <summary>
        /// Number of Sent batches with File Names to be checked
        /// </summary>
        private IEnumerable<BatchOut> GetItems()
        {
            // Batches with a null or empty FileNameBatch are left out, because their
            // acknowledgement file name is derived from it.
            return batchRepo.GetBatchOutByStatus((int)BatchOutStatus.Sent).Where(i => i.FileNameBatch != null && !i.FileNameBatch.Equals("")).ToList();
        }

        /// <summary>
        /// process button
        /// </summary>
        protected void btnProcessAckClick(object sender, EventArgs e)
        {
            // Defaults to 50 batches; text that is not an integer puts 50 back in the box so the
            // user sees the value used, and a negative number makes Take return nothing.
            int count = 50;
            try
            {
                count = Convert.ToInt32(txtCount.TrimmedText());
            }
            catch
            {
                txtCount.Text = count + "";
            }

            // Sorted by BranchIdFK before Take, so a limited run handles the lowest branch ids
            // first.
            var items = GetItems().OrderBy(i => i.BranchIdFK).Take(count).ToList();
            int errorCount = 0, noAckCount = 0, finalizedCount = 0, session = 0;

            foreach (var item in items)
            {
                // The .ack file is looked up in the complete folder under the outward path: a
                // batch file "B1.xml" becomes pathOutward + pathComplete + "B1.ack".
                var filepath = pathOutward + pathComplete + item.FileNameBatch.Replace(".xml", ".ack");

                if (File.Exists(filepath))
                {
                    using (StreamReader sr = File.OpenText(filepath))
                    {
                        // The text is HTML-encoded before searching, which is why the tag patterns
                        // use &lt; and &gt;.
                        var txt = HttpUtility.HtmlEncode(sr.ReadToEnd());
                        // The flag is true when either status element holds 0; otherwise the Ack
                        // column records that no zero status was found and the batch is counted as
                        // failed.
                        bool rejectFlag = txt.Contains("FileRejectStatus&gt;0&lt;/FileRejectStatus") || txt.Contains("Status&gt;0&lt;/Status"); ;
                        if (!rejectFlag)
                        {
                            item.Ack = "FileRejectStatus Not Found";
                        }

                        bool sessionFlag = true;
                        // When ConfigureBACH1 is set the session is not read, and -1 is passed to
                        // FinalizeOutBatch instead.
                        if (!Settings.ConfigureBACH1)
                        {
                            try
                            {
                                // The offset 15 is the length of the encoded "&lt;Session&gt;"
                                // tag. A missing tag or non-numeric text throws and marks the
                                // session invalid.
                                session = Convert.ToInt32(txt.Substring(txt.IndexOf("&lt;Session&gt;") + 15, txt.IndexOf("&lt;/Session&gt;") - txt.IndexOf("&lt;Session&gt;") - 15));
                            }
                            catch (Exception)
                            {
                                sessionFlag = false;
                                item.Ack = "Invalid Session";
                            }
                        }

                        if (rejectFlag && sessionFlag)
                        {
                            // A batch is finalized only when it has a zero status and a readable
                            // session; on success the receivers of its debit items are mailed.
                            bool result = batchRepo.FinalizeOutBatch(item.BatchOutId, (int)BatchOutStatus.Finalized, Settings.ConfigureBACH1 ? -1 : session);
                            if (result)
                            {
                                finalizedCount++;
                                item.Ack = "OK";
                                senderMailForDebitItemsOfBatch(item.BatchOutId);
                            }
                            else
                            {
                                errorCount++;
                                item.Ack = "Error:Status Update";
                            }
                        }
                        else
                        {
                            // A missing zero status and an unreadable session both end up here;
                            // the Ack text set above tells them apart.
                            errorCount++;
                        }
                    }
                }
                else
                {
                    noAckCount++;
                    item.Ack = "No ACK";
                }
            }
            ShowMessage(true, "Finalized:" + finalizedCount + " No ACK:" + noAckCount + " Failed:" + errorCount);

            // Sorting by Ack groups rows with the same outcome, and the count is recomputed so it
            // reflects the batches finalized above.
            gvBatchList.DataBindShortcut(items.OrderBy(i => i.Ack));
            labelCount.Text = GetItems().Count() + "";

            //--------------------------------------------

            string retFolderPath = pathOutReturn + pathComplete;
            string retCompleteFolderPath = System.IO.Path.Combine(retFolderPath, "complete");
            // Every file in the return folder is read and moved, whatever happened to the batches
            // above; GetFiles lists only the top folder, so files already moved into complete are
            // not read again.
            string[] files = Directory.GetFiles(retFolderPath);

            foreach (string file in files)
            {
                if (File.Exists(file))
                {
                    var _txt = HttpUtility.HtmlEncode(System.IO.File.ReadAllText(file));

                    int retSession = 0;
                    long edrInId = 0;
                    try
                    {
                        // The return item id is the 10 characters just before the last underscore
                        // in the full path, e.g. ...\R_0000012345_1.xml gives 12345; a shorter or
                        // non-numeric segment leaves 0, and the file is only moved.
                        edrInId = Convert.ToInt64(file.Substring(file.LastIndexOf('_') - 10, 10));
                    }
                    catch (Exception) { }

                    if (edrInId > 0)
                    {
                        // Only return items dated today are matched.
                        EdrIn rEdrIn = inRepo.GetReturnItem(DateTime.Now.Date, edrInId);

                        if (rEdrIn != null)
                        {
                            try
                            {
                                // Parsed like the batch session above; a failure leaves 0, and
                                // only a positive session is stored on the item's return batch.
                                retSession = Convert.ToInt32(_txt.Substring(_txt.IndexOf("&lt;Session&gt;") + 15, _txt.IndexOf("&lt;/Session&gt;") - _txt.IndexOf("&lt;Session&gt;") - 15));
                            }
                            catch (Exception) { }

                            if (retSession > 0)
                            {
                                inRepo.UpdateBatchInSession(rEdrIn.BatchIn.BatchInId, retSession);
                            }
                        }
                    }

                    // Each file is moved whether or not an item or session was found, so the next
                    // run does not read it again.
                    if (!Directory.Exists(retCompleteFolderPath))
                        Directory.CreateDirectory(retCompleteFolderPath);
                    try
                    {
                        var name = System.IO.Path.GetFileName(file);
                        System.IO.File.Move(file, System.IO.Path.Combine(retCompleteFolderPath, name));
                    }
                    catch
                    {
                        throw;
                    }
                }
            }
        }

        private void senderMailForDebitItemsOfBatch(long batchId)
        {
            var b = batchRepo.GetBatchOutById(batchId);

            // Only debit items, those with AmountDr above 0, trigger a mail; credit items and
            // batches without items send nothing.
            if (b != null && b.EdrOuts != null && b.EdrOuts.Count > 0)
            {
                foreach (var item in b.EdrOuts)
                {
                    if (item.AmountDr > 0)
                    {
                        // The extra data can be missing, in which case the receiver address
                        // becomes an empty string.
                        var eoe = batchRepo.GetEdrOutExtraDataById(item.EdrOutId);
                        Dictionary<string, BankDetail> banks = DALUtilities.GetBankListFromApplication(Application);

                        // The originator is the own bank's full name from the application bank
                        // list, keyed by the own-bank value from Settings.
                        var sendername = banks[Settings.GetOwnBank()].Name;

                        MailDistributor.SendMailToSpecific(new Mailer.MailingModel()
                        {
                            TransactionId = item.TraceNumber,
                            Originator = sendername,
                            BankName = item.RecvBankName,
                            BranchName = item.RecvBranchName,
                            TransactionReceiverName = item.ReceiverName,
                            TransectionAccountNumber = item.DfiAccountNumber,
                            TransactionReference = item.FtNo,
                            InitiationDate = item.CreationDate,
                            TransactionAmount = item.AmountDr,
                            TransactionCurrency = item.BatchOut.Currency,
                            TransactionPaymentInfo = item.PaymentInfo,
                            MailReceiverName = item.ReceiverName,
                            MailReceiverEmailAddress = eoe != null ? eoe.ReceiverEmail : ""
                        }, UserId, MailingType.ReceiverOutDebit);
                    }
                }
            }
        }
    }

    public class AckOutput
    {
        public string BatchId { get; set; }
        public string FileName { get; set; }
        public string Status { get; set; }
        public string Message { get; set; }
    }
}

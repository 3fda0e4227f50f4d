/*
 * Shows one outward batch, chosen by the id in the query string, and judges its acknowledgement
 * file. On first load it reads the local folders from settings, fills the batch labels and builds
 * the .ack path from the batch's xml file name. It shows that file's HTML-encoded text and reveals
 * the Remake button only when the file exists and carries neither zero status marker. The button's
 * handler reads the id back from the hidden field and asks the repository to send the batch to
 * remake.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using EFT_Proj.DAL.Repo;
using EFT_Proj.Utilities;
using System.IO;


namespace EFT_Proj.Outward
{
    public partial class ProcessFinalizedBatch : System.Web.UI.Page
    {

        BatchRepository _batchRepo = new BatchRepository();

        /// <summary>
        /// These paths are static, so every instance of the page shares them; each first load
        /// passes them by ref to getLocalPaths, which overwrites them.
        /// </summary>
        static string pathOutward = "";
        static string pathOutReturn = "";
        static string pathComplete = "";

        protected void Page_Load(object sender, EventArgs e)
        {
            // Without a batch id nothing loads, and the labels and hidden field keep their markup
            // defaults.
            if (Page.Request.QueryString[Settings.BATCH_ID] == null)
            { return; }

            if (!IsPostBack)
            {
                Response.Cache.SetNoStore();
                var settingsRepo = new SettingsRepository { DB = this._batchRepo.DB };
                // Loading goes on even when reading the paths fails, using whatever the paths
                // hold; a later ShowMessage on this load replaces this text.
                if (!settingsRepo.getLocalPaths(ref pathOutward, ref pathOutReturn, ref pathComplete))
                {
                    ShowMessage(true, "Settings Error.");
                }

                // A non-numeric id throws here, and Page_Load has no catch around this call.
                var batchId = Convert.ToInt64(Page.Request.QueryString[Settings.BATCH_ID]);
                // The id is kept in the hidden field so buttonRemake_Click can read it on
                // postback, when this block does not run.
                hfBatchId.Value = batchId.ToString();
                var batch = _batchRepo.GetBatchOutById(batchId);
                if (batch != null)
                {
                    labelBatchNo.Text = batch.BatchNumberOut;
                    labelFilename.Text = batch.FileNameBatch;
                    labelSecc.Text = batch.Secc;
                    labelOperationDate.Text = batch.OperationDate.ToShortDateString();
                    labelUsername.Text = batch.UserName;
                    tbsettDate.Text = string.Format("{0:dd/MM/yyyy}", batch.OperationDate);
                }

                var anyError = false;
                if (batch == null)
                {
                    ShowMessage(true, "Error: Batch not found. ID = " + batchId);
                }
                else if (batch.Status == (int)BatchOutStatus.Final)
                {
                    ShowMessage(true, "This batch is already finalized.");
                }
                else if (string.IsNullOrWhiteSpace(batch.FileNameBatch))
                {
                    ShowMessage(true, "This batch can not be finalized as no xml is generated.");
                }
                else
                {
                    try
                    {
                        // Check if ACK is valid and move on. 
                        // valid file does not have Status or FileRejectStatus non-zero.
                        ack.Text = "";
                        if (!string.IsNullOrWhiteSpace(batch.FileNameBatch))
                        {
                            // pathComplete is appended straight onto pathOutward, so it acts as a
                            // subfolder; for example "out\" + "done\" + "b7.xml" gives
                            // "out\done\b7.ack". Replace swaps every ".xml" in the name.
                            var ackFile = pathOutward + pathComplete + batch.FileNameBatch.Replace(".xml", ".ack");
                            ack.Text = ackFile;
                            if (File.Exists(ackFile))
                            {
                                var resp = HttpUtility.HtmlEncode(File.ReadAllText(ackFile));
                                ack.Text += "<br>" + resp;
                                // The text is HTML-encoded first, so the tags are matched in their
                                // encoded form; a zero in either FileRejectStatus or Status counts
                                // as accepted.
                                var respValid = resp.Contains("FileRejectStatus&gt;0&lt;/FileRejectStatus") || resp.Contains("Status&gt;0&lt;/Status");
                                if (!respValid)
                                    anyError = true;
                                else
                                {
                                    anyError = false;
                                }
                            }
                            else
                            {
                                // A missing ack file leaves the Remake button hidden.
                                anyError = false;
                                ack.Text += " doesn't exist";
                            }
                        }
                        else
                        {
                            throw new Exception("File name is NULL in DB");
                        }
                    }
                    catch (Exception ex)
                    {
                        // On an exception anyError stays false, so the Remake button stays hidden.
                        ack.Text = "Error: " + ex.Message;
                    }
                }

                buttonRemake.Visible = anyError;
            }
        }



        private void ShowMessage(bool isVisible, string message)
        {

            this.PanelError.Visible = isVisible;
            this.labelError.Text = message;
        }

        protected void buttonRemake_Click(object sender, EventArgs e)
        {
            // Only the message changes here; the labels keep the values set on the first load.
            var isSuccessful = _batchRepo.ChangeBatchOutToRemake(hfBatchId.Value);
            if (isSuccessful)
                ShowMessage(true, "Batch Sent to Remake");
            else
                ShowMessage(true, "Sent to Remake failed");
        }

    }
}

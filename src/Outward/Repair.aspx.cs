/*
 * Lets a user look up one outward batch by id and correct it by hand: change its status, clear its
 * file name, unlock it, set its effective-entry or settlement date, or delete it. A second grid
 * lists locked batches, each with its own unlock link. The selected batch lives only in the
 * labels, which keep their text across postbacks, so every action reads the LabelBatchId.Text set
 * by an earlier Find. Each successful edit writes a log entry through logRepo, shows a message and
 * reloads the batch from the repository.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using EFT_Proj.DAL.EFTModel;
using EFT_Proj.DAL.Repo;
using EFT_Proj.Utilities;


namespace EFT_Proj.Outward
{
    public partial class Repair : SecuredPage
    {
        private readonly BatchRepository batchRepo = new BatchRepository();
        private LogRepository logRepo;

        protected Repair()
        {
            // The log repository shares the batch repository's DB, so both work on the same
            // context.
            logRepo = new LogRepository { DB = batchRepo.DB };
        }

        #region -- Page Events --

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                ShowMessage(false, "");
                // Passing null clears every label and date box, so a fresh page shows no batch.
                LoadOrClearBatchInfo(null);
                LoadStatusList();
                LoadLockedBatches();
                TextBatchIdFind.Focus();
            }
        }


        /// <summary>
        /// Only these four statuses are offered, and ButtonChangeStatus_Click writes whichever one
        /// is selected.
        /// </summary>
        private void LoadStatusList()
        {
            var options = new List<Enum2NameValue>();
            options.Add(new Enum2NameValue { name = "Remake", value = (int)BatchOutStatus.Remake });
            options.Add(new Enum2NameValue { name = "ReadyToSend", value = (int)BatchOutStatus.ReadyToSend });
            options.Add(new Enum2NameValue { name = "Final", value = (int)BatchOutStatus.Final });
                options.Add(new Enum2NameValue { name = "CheckerReady", value = (int)BatchOutStatus.CheckerReady });


            ddlStatus.DataBindShortcut(options, "name", "value");
        }
        /// <summary>
        /// One panel serves every outcome, and each call replaces the previous message.
        /// </summary>
        private void ShowMessage(bool isVisible, string message)
        {
            PanelError.Visible = isVisible;
            labelError.Text = message;
        }

        #endregion


        protected void ButtonFind_Click(object sender, EventArgs e)
        {
            // An empty or non-numeric id makes Convert.ToInt64 throw; the empty catch then leaves
            // the labels and the message as they were.
            try
            {
                LoadBatchInfo(TextBatchIdFind.Text);
                // LoadOrClearBatchInfo leaves LabelBatchId empty when the repository returns null,
                // and that empty label is how a missing batch is detected.
                if (LabelBatchId.Text == "")
                {
                    ShowMessage(true, string.Format("Batch id {0} not found.", TextBatchIdFind.Text));
                }
                else
                {
                    ShowMessage(false, "");
                }
            }
            catch { /* Do nothing */ }
        }

        private void LoadBatchInfo(string batchIdTxt)
        {
            long batchId = Convert.ToInt64(batchIdTxt);
            LoadOrClearBatchInfo(batchRepo.GetBatchOutById(batchId));
        }

        /// <summary>
        /// Null clears every field. Otherwise the labels are filled from the batch and both date
        /// inputs are blanked.
        /// </summary>
        private void LoadOrClearBatchInfo(BatchOut batchOut)
        {
            if (batchOut == null)
            {
                LabelBatchId.Text = LabelBatchNo.Text = LabelLocked.Text = LabelEffectiveDate.Text = LabelSettDate.Text = LabelStatus.Text = LabelFileName.Text = LabelCount.Text = 
                TextEffDate.Text = TextSettDate.Text = "";
            }
            else
            {
                LabelBatchId.Text = batchOut.BatchOutId.ToString();
                LabelBatchNo.Text = batchOut.BatchNumberOut;
                LabelLocked.Text = batchOut.Locked ? "Yes" : "No";
                LabelFileName.Text = batchOut.FileNameBatch;
                LabelCount.Text = "" + batchOut.EdrOuts.Count;
                LabelEffectiveDate.Text = string.Format("{0:dd/MM/yyyy}", batchOut.EffectiveEntryDate);

                // The settlement date shown comes from the first EDR row only; a batch with no
                // rows shows the delete hint instead.
                if (batchOut.EdrOuts == null || batchOut.EdrOuts.Count() < 1)
                {
                    LabelSettDate.Text = "Empty Batch. Delete it.";
                }
                else
                {
                    LabelSettDate.Text = string.Format("{0:dd/MM/yyyy}", batchOut.EdrOuts.FirstOrDefault().SettlementDate);
                }

                // The stored int is cast to BatchOutStatus, and a value with no enum member prints
                // as its number.
                LabelStatus.Text = ((BatchOutStatus)batchOut.Status).ToString();
                TextEffDate.Text = TextSettDate.Text = "";
            }
        }


        protected void ButtonChangeStatus_Click(object sender, EventArgs e)
        {
            try
            {
                int batchOutStatus = Convert.ToInt32(ddlStatus.SelectedValue);
                var success = false;
                // The value 11 goes through a separate repository call, ChangeBatchOutToRemake;
                // every other choice is written directly into the Status field.
                if (batchOutStatus == 11) // Remake 
                {
                    success = batchRepo.ChangeBatchOutToRemake(LabelBatchId.Text);
                }
                else
                {
                    success = batchRepo.ChangeBatchOutFields(LabelBatchId.Text, "Status", batchOutStatus);
                }

                if (success)
                {
                    // GetBatchInfo reads the labels before LoadBatchInfo refreshes them, so the
                    // log names the batch as it was shown when the button was pressed.
                    logRepo.AddLog(string.Format("Status Changed - {0}, {1}", batchOutStatus, GetBatchInfo()), ActionType.Repair_Outward, UserName);
                    ShowMessage(true, "Success: Status");
                    LoadBatchInfo(LabelBatchId.Text);
                }
                else
                {
                    ShowMessage(true, "Failure: Status");
                }
            }
            catch (Exception)
            {
                ShowMessage(true, "Exception: Status");
            }
        }

        protected void ButtonRemoveFileName_Click(object sender, EventArgs e)
        {
            try
            {
                // Passes null as the new FileNameBatch value.
                if (batchRepo.ChangeBatchOutFields(LabelBatchId.Text, "FileNameBatch", null))
                {
                    logRepo.AddLog("File Name Removed - " + GetBatchInfo(), ActionType.Repair_Outward, UserName);
                    ShowMessage(true, "Success: File Name Removed.");
                    LoadBatchInfo(LabelBatchId.Text);
                }
                else
                {
                    ShowMessage(true, "Failure: File Name Removal.");
                }
            }
            catch (Exception)
            {
                ShowMessage(true, "Exception: File Name Removal.");
            }
        }

        protected void ButtonUnlock_Click(object sender, EventArgs e)
        {
            try
            {
                bool isDeleting = false;
                // Writes false into the Locked field.
                if (batchRepo.ChangeBatchOutFields(LabelBatchId.Text, "Locked", isDeleting))
                {
                    logRepo.AddLog("Batch Unlocked - " + GetBatchInfo(), ActionType.Repair_Outward, UserName);
                    ShowMessage(true, "Success: Unlocked");
                    LoadBatchInfo(LabelBatchId.Text);
                }
                else
                {
                    ShowMessage(true, "Failure: Unlocked");
                }
            }
            catch (Exception)
            {
                ShowMessage(true, "Exception: Unlocked");
            }
        }

        /// <summary>
        /// Builds HTML with the id and number in bold; for example id 42 and number "B7" give "ID:
        /// &lt;b&gt;42&lt;/b&gt; No: &lt;b&gt;B7&lt;/b&gt;".
        /// </summary>
        private string GetBatchInfo()
        {
            return string.Format("ID: <b>{0}</b> No: <b>{1}</b>", LabelBatchId.Text, LabelBatchNo.Text);
        }

        protected void ButtonEffDate_Click(object sender, EventArgs e)
        {
            try
            {
                DateTime date = new DateTime();
                // DateTime.MinValue is taken as the sign of unparsable input, so a bad date
                // returns before the repository is called.
                date = date.getDateFromString(TextEffDate.TrimmedText());
                if (date == DateTime.MinValue)
                {
                    ShowMessage(true, "EffectiveEntry Date Error.");
                    return;
                }

                if (batchRepo.ChangeBatchOutFields(LabelBatchId.Text, "EffectiveEntryDate", date))
                {
                    logRepo.AddLog("Effective Entry Date Changed to " + date.ToString("dd/MM/yyyy") + " - " + GetBatchInfo(), ActionType.Repair_Outward, UserName);
                    ShowMessage(true, "Success: EffectiveEntry Date");
                    LoadBatchInfo(LabelBatchId.Text);
                }
                else
                {
                    ShowMessage(true, "Failure: EffectiveEntry Date");
                }
            }
            catch (Exception x)
            {
                ShowMessage(true, "Exception: EffectiveEntry Date. " + x.Message);
            }
        }

        protected void ButtonSettDate_Click(object sender, EventArgs e)
        {
            try
            {
                DateTime date = new DateTime();
                date = date.getDateFromString(TextSettDate.TrimmedText());
                if (date == DateTime.MinValue)
                {
                    ShowMessage(true, "Settlement Date Error.");
                    return;
                }


                // This goes through UpdateOutSettlementDate rather than ChangeBatchOutFields; the
                // settlement date shown on the page is read from the batch's EDR rows.
                if (batchRepo.UpdateOutSettlementDate(LabelBatchId.Text, date))
                {
                    logRepo.AddLog("Settlement Date Changed to " + date.ToString("dd/MM/yyyy") + " - " + GetBatchInfo(), ActionType.Repair_Outward, UserName);
                    ShowMessage(true, "Success: Settlement Date");
                    LoadBatchInfo(LabelBatchId.Text);
                }
                else
                {
                    ShowMessage(true, "Failure: Settlement Date");
                }
            }
            catch (Exception x)
            {
                ShowMessage(true, "Exception: Settlement Date. " + x.Message);
            }
        }


        protected void ButtonDeleteBatch_Click(object sender, EventArgs e)
        {

        }




        #region -- Locked Batches --

        protected void UnlockBatch(object sender, EventArgs e)
        {
            try
            {
                LinkButton lnkRemove = (LinkButton)sender;
                // The hidden field hdBatchID sits in the same container as the clicked link, so
                // each row unlocks its own batch id.
                HiddenField hdBatchID = (HiddenField)lnkRemove.Parent.FindControl("hdBatchID");
                long batchId = System.Convert.ToInt64(hdBatchID.Value);
                // Passes -1 and false as given; on success the grid is rebound from
                // GetLockedOutBatch.
                if (batchRepo.UpdateBatchOutStatus(batchId, -1, false))
                {
                    ShowMessage(true, "Unlock Successful: " + batchId);
                    LoadLockedBatches();
                }
                else
                {
                    ShowMessage(true, "Unlock Error: " + batchId);
                }
            }
            catch (Exception x)
            {
                ShowMessage(true, "Unlock Error: " + x.Message);
            }
        }


        private void LoadLockedBatches()
        {
            // Passes 0, where Unlock passes BranchId.
            gridviewOpenBatches.DataBindShortcut(batchRepo.GetLockedOutBatch(0));

        }

        #endregion

        protected void ButtonDelete_Click(object sender, EventArgs e)
        {
            try
            {
                // The delete runs before the log, so the log entry uses label values that still
                // show the deleted batch.
                batchRepo.DeleteBatchOut(Convert.ToInt64(LabelBatchId.Text));
                logRepo.AddLog("Batch Deleted - " + GetBatchInfo(), ActionType.Repair_Outward, UserName);
                ShowMessage(true, "Deleted: " + LabelBatchId.Text);
                // Reloading id 0 fills or clears the panel from whatever GetBatchOutById returns
                // for that id.
                LoadBatchInfo("0");
            }
            catch (Exception x)
            {
                ShowMessage(true, "Error: " + x.Message);
            }
        }




    }
}

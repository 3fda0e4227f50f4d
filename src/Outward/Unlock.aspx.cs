/*
 * Lists locked outward batches filtered by BranchId in a grid. A click on a row unlocks that batch
 * and rebinds the grid, and every outcome appears in the single error panel.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using EFT_Proj.DAL.Repo;
using EFT_Proj.Utilities;


namespace EFT_Proj.Outward
{
    public partial class Unlock : SecuredPage
    {
        private readonly BatchRepository batchRepo = new BatchRepository();

        protected Unlock()
        {
        }

        #region -- Page Events --

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                ShowMessage(false, "");
                LoadLockedBatches();
            }
        }
        private void ShowMessage(bool isVisible, string message)
        {
            PanelError.Visible = isVisible;
            labelError.Text = message;
        }

        #endregion
        private void LoadLockedBatches()
        {
            // BranchId is a member of SecuredPage and is passed as the repository's filter.
            gridviewOpenBatches.DataBindShortcut(batchRepo.GetLockedOutBatch(BranchId));

        }

        #region -- Locked Batches --

        protected void UnlockBatch(object sender, EventArgs e)
        {
            try
            {
                LinkButton lnkRemove = (LinkButton)sender;
                // Each row's hidden hdBatchID shares a container with its link, so the id read is
                // the clicked row's. A missing or non-numeric value lands in the catch.
                HiddenField hdBatchID = (HiddenField)lnkRemove.Parent.FindControl("hdBatchID");
                long batchId = System.Convert.ToInt64(hdBatchID.Value);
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


        #endregion
    }
}

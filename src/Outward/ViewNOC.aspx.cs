/*
 * Lists inward NOC items for one settlement date. The first load fills the date box with the last
 * working date and hides the error panel. The list button parses that date and binds the matching
 * items to the grid. Items are fetched with type INOC and status MakerNew, and the batch
 * repository shares the transaction repository's DB.
 */
using EFT_Proj.DAL;
using EFT_Proj.DAL.EFTModel;
using EFT_Proj.DAL.Entities;
using EFT_Proj.DAL.Repo;
using EFT_Proj.Utilities;
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace EFT_Proj.Outward
{
    public partial class ViewNOC : SecuredPage
    {
        InTransactionRepo txrepo = new InTransactionRepo();
        BatchRepository batchRepo;

        protected ViewNOC()
        {
            batchRepo = new BatchRepository { DB = txrepo.DB, };
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                // The box is filled as dd/MM/yyyy, the text LoadNoCItems later parses back.
                tbsettDate.Text = string.Format("{0:dd/MM/yyyy}", LastWorkingDate);
                ShowMessage(false, "");
            }
        }

        private void Initiate()
        {
            LoadNoCItems();
        }

        private void ShowItemCount()
        { }

        protected void ButtonTxList_Click(object sender, EventArgs e)
        {
            Initiate();
        }

        #region NoC View
        private void LoadNoCItems()
        {
            DateTime settlementDate = tbsettDate.Text.Trim().getDateFromString();
            // MinValue is treated as an unreadable date; the method then returns and the grid
            // keeps whatever it showed before.
            if (settlementDate.Equals(DateTime.MinValue))
            {
                return;
            }
            var nocList = txrepo.InwardItemsByTypeAndStatusFromOut(settlementDate, 0, ItemType.INOC, EDROutStatus.MakerNew);
            gridviewNoCList.DataBindShortcut(nocList);
        }

        /// <summary>
        /// Sets the panel's visibility and its text together so the two always change in one call.
        /// </summary>
        private void ShowMessage(bool isVisible, string message)
        {
            PanelError.Visible = isVisible;
            labelError.Text = message;
        }

        protected void ViewNOCDetails(object sender, EventArgs e)
        {
            try
            {
                LinkButton lbtnn = (LinkButton)sender;
                HiddenField hfld = (HiddenField)lbtnn.Parent.FindControl("nocEdrInId");
                Control row = lbtnn.Parent.Parent;

            }
            catch (Exception ee)
            {
            }
        }
        #endregion
    }
}

/*
 * Shows either outward batches or inward items for a date range, chosen by the type dropdown, each
 * in its own panel. The first request sets the start date to today and hides both panels. The
 * refresh button parses the range and binds the matching grid, and row binding colours the outward
 * status cells.
 */
using System;
using EFT_Proj.DAL.Repo;
using EFT_Proj.DAL.EFTModel;
using System.Web.UI.WebControls;
using EFT_Proj.Utilities;
using System.Collections.Generic;
using System.Linq;

namespace EFT_Proj.Outward
{
    public partial class Monitor : SecuredPage
    {
        private readonly BatchRepository _batchRepo = new BatchRepository();

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                ShowMessage(false, "");
                
                tbsettDate.Text = string.Format("{0:dd/MM/yyyy}", DateTime.Now.AddDays(0));
                LoadPanels(null,null);
            }
        }

        /// <summary>
        /// A null list hides its panel, so passing one list shows that grid alone.
        /// </summary>
        private void LoadPanels(List<BatchOut> _out, List<EdrBatchIn> _in)
        {
            outwardPanel.Visible = (_out != null);
            inwardPanel.Visible = (_in != null);
            gvBatchList.DataBindShortcut(_out);
            gridviewTxList.DataBindShortcut(_in);
            
        }

        private void LoadBatchGridView()
        {
            DateTime fromDate = DateTime.MinValue;
            DateTime toDate = DateTime.MinValue;
            // Both date boxes must parse; otherwise only the message changes and the grids stay as
            // they were.
            if (!DALUtilities.GetDateFromTo(tbsettDate.Text, tbDateTo.Text, out fromDate, out toDate))
            {
                ShowMessage(true, "Date Error.");
                return;
            }

            // Type "0" loads outward batches and type "10" loads inward items, each with 0 passed
            // as the branch. Any other value leaves the page unchanged.
            if (ddlType.SelectedValue == "0")
            {
                var _outward = _batchRepo.GetBatchOutByDateAndBranch(0, fromDate, toDate);
                ShowMessage(true, (_outward.Count()) + " Batches from " + fromDate.ToString("dd-MMM-yyyy") + " to " + toDate.ToString("dd-MMM-yyyy"));
                LoadPanels(_outward.ToList(), null);
            }
            if (ddlType.SelectedValue == "10")
            {
                var _inward = _batchRepo.InwardItemsByDate(fromDate, toDate, 0);
                ShowMessage(true, (_inward.Count()) + " Items from " + fromDate.ToString("dd-MMM-yyyy") + " to " + toDate.ToString("dd-MMM-yyyy"));
                LoadPanels(null, _inward.ToList());
            }
        }

        private void ShowMessage(bool isVisible, string message)
        {
            PanelError.Visible = isVisible;
            labelError.Text = message;
        }

        protected void BtnRefreshClick(object sender, EventArgs e)
        {
            LoadBatchGridView();
        }

        /// <summary>
        /// The status text in the fourth cell is compared in lower case to pick a colour class;
        /// statuses not listed keep their default style.
        /// </summary>
        protected void gvBatchList_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                var batchStatus = e.Row.Cells[3].Text.ToLower();
                switch (batchStatus)
                {
                    case "invalid":
                        e.Row.Cells[3].CssClass = "redCell";
                        break;
                    case "checkerready":
                        e.Row.Cells[3].CssClass = "orangeCell";
                        break;
                    case "readytosend":
                        e.Row.Cells[3].CssClass = "greenCell";
                        break;
                    case "senttopbm":
                        e.Row.Cells[3].CssClass = "blueCell";
                        break;
                }
            }
        }
    }
}

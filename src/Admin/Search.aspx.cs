/*
 * Searches stored EFT items by settlement-date range, amount range, receiver name or account,
 * bank, item type and currency, and shows the results in a paged grid. The search button and the
 * page-change handler both call GetItems, which re-reads the current filter controls through
 * SearchItems and rebinds the grid. SearchItems checks and parses the inputs, reports problems
 * through the error panel, and calls the inward or outward repository search depending on the
 * chosen type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EFT_Proj.DAL.EFTModel;
using EFT_Proj.DAL.Repo;
using EFT_Proj.Utilities;
using System.Web.UI.WebControls;
using Image = System.Web.UI.WebControls.Image;

namespace EFT_Proj.Admin
{
    public partial class Search : SecuredPage
    {
        private BranchRepo branchRepository;
        private readonly BatchRepository batchRepo = new BatchRepository();

        /// <summary>
        /// The branch repository is given the batch repository's DB, so the bank list and item
        /// searches share one context.
        /// </summary>
        protected Search()
        {
            branchRepository = new BranchRepo { DB = batchRepo.DB };
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                ShowMessage(false, "");
                LoadBanks();
            }
        }

        /// <summary>
        /// The first entry, "Any Bank" with value "0", is the default; SearchItems treats the value
        /// "0" as no bank filter in its empty-form check. Each bank after it is shown as name and
        /// code, with the code as the value.
        /// </summary>
        private void LoadBanks()
        {
            ddlBanks.Items.Clear();
            ddlBanks.Items.Add(new ListItem("Any Bank", "0"));
            foreach (Bank bank in branchRepository.GetAllBanks())
            {
                ddlBanks.Items.Add(new ListItem(bank.BankName + " - " + bank.BankCode, bank.BankCode));
            }
            ddlBanks.DataBind();
        }

        private void ShowMessage(bool isVisible, string message)
        {
            PanelError.Visible = isVisible;
            labelError.Text = message;
        }

        /// <summary>
        /// Resets the bank list and every text filter and binds a null source, which empties the
        /// grid; the type and currency lists keep their selections.
        /// </summary>
        protected void BtnClear_Click(object sender, EventArgs e)
        {
            ddlBanks.SelectedIndex = 0;
            tbAmntFrom.Text = tbAmntTo.Text = tbRecvName.Text = tbRecvAcc.Text = tbsettDate.Text = tbDateTo.Text = "";
            gvItems.DataSource = null;
            gvItems.DataBind();
        }

        protected void BtnSearch_Click(object sender, EventArgs e)
        {
            GetItems(true);
        }

        private void ShowDetails(bool isVisible, string message)
        {
            PanelError.Visible = isVisible;
            labelError.Text = message;
        }

        /// <summary>
        /// reset sets the grid back to page 0 so a new search always starts on the first page;
        /// paging passes false to keep the chosen page.
        /// </summary>
        protected void GetItems(bool reset = false)
        {
            if (reset)
                gvItems.PageIndex = 0;
            gvItems.DataSource = SearchItems();
            gvItems.DataBind();
        }

        /// <summary>
        /// Paging re-runs the whole query using the filter controls as they are now, so edits made
        /// after a search apply to the new page.
        /// </summary>
        protected void gvItems_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            gvItems.PageIndex = e.NewPageIndex;
            GetItems(false);
        }

        /// <summary>
        /// Returns null, after showing a message, when the form is empty, an amount does not parse
        /// or the dates are invalid. A null source makes the grid render no rows.
        /// </summary>
        protected object SearchItems()
        {
            double amntFrom = 0, amntTo = 0;
            // The form counts as empty only if every text filter is blank and the bank is "0"; the
            // type and currency lists are not checked.
            if (string.IsNullOrWhiteSpace(tbsettDate.Text) && string.IsNullOrWhiteSpace(tbRecvName.Text) && string.IsNullOrWhiteSpace(tbRecvAcc.Text) && string.IsNullOrWhiteSpace(tbAmntTo.Text) && string.IsNullOrWhiteSpace(tbAmntFrom.Text) && ddlBanks.SelectedValue == "0")
            {
                ShowMessage(true, "Empty");
                return null;
            }
            try
            {
                if (!string.IsNullOrWhiteSpace(tbAmntFrom.Text))
                    amntFrom = Convert.ToDouble(tbAmntFrom.Text);

                // A blank upper amount copies the lower one; for example, From 500 with To blank
                // searches 500 to 500, and both blank gives 0 to 0.
                if (!string.IsNullOrWhiteSpace(tbAmntTo.Text))
                    amntTo = Convert.ToDouble(tbAmntTo.Text);
                else
                    amntTo = amntFrom;
            }
            catch
            {
                ShowMessage(true, "Invalid Amount");
                return null;
            }
            DateTime dateFrom = DateTime.MinValue, dateTo = DateTime.MinValue;
            // Dates are parsed only when a start date is entered; otherwise both stay
            // DateTime.MinValue and are passed as they are. The end-date box alone is ignored.
            if (!string.IsNullOrWhiteSpace(tbsettDate.Text) && !DALUtilities.GetDateFromTo(tbsettDate.Text, tbDateTo.Text, out dateFrom, out dateTo))
            {
                ShowMessage(true, "Date Error.");
                return null;
            }
            string recvName = string.IsNullOrWhiteSpace(tbRecvName.Text) ? "" : tbRecvName.Text;
            string recvAcc = string.IsNullOrWhiteSpace(tbRecvAcc.Text) ? "" : tbRecvAcc.Text;
            var type = Convert.ToInt32(ddlType.SelectedValue);
            // The In and IDR types search the inward batches; every other type searches the
            // outward ones.
            if (type == (int)ItemType.In || type == (int)ItemType.IDR)
            {
                var items = batchRepo.SearchInwardItems(dateFrom, dateTo, amntFrom, amntTo, recvName, ddlBanks.SelectedValue, recvAcc, type, Convert.ToInt32(ddlCurrency.SelectedValue));
                // Count() runs through the returned sequence to produce the message, and the grid
                // runs through it again when it binds.
                ShowMessage(true, items.Count() + " items found. ");
                return items;
            }

            IEnumerable<EdrBatchOut> outItems = batchRepo.SearchOutwardItems(dateFrom, dateTo, amntFrom, amntTo, recvName, ddlBanks.SelectedValue, recvAcc, type, Convert.ToInt32(ddlCurrency.SelectedValue));

            ShowMessage(true, outItems.Count() + " items found. ");
            return outItems;
        }
    }
}

/*
 * Maintains GL accounts, each keyed by a branch routing number, a currency code and a transaction
 * type, and holding an account number and a company id. The form adds or updates one account. A
 * separate search picks a branch and currency and fills the grid, and hidden fields remember that
 * last search so add and edit reload the grid only when they touch the pair on show. Selecting a
 * grid row loads the account into the form and disables the three key lists; ClearFields
 * re-enables them and restores the Add button. Rows are deleted from the grid after a browser
 * confirmation.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using EFT_Proj.Utilities;
using EFT_Proj.DAL;
using EFT_Proj.DAL.Repo;
using EFT_Proj.DAL.EFTModel;

namespace EFT_Proj.Admin
{
    public partial class ManageGlAccount : SecuredPage
    {
        BranchRepo branchRepository = new BranchRepo();
        SettingsRepository srepo;

        /// <summary>
        /// Settings repository on the same DB context as the branch repository.
        /// </summary>
        protected ManageGlAccount()
        {
            srepo = new SettingsRepository
            {
                DB = branchRepository.DB
            };
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                // Empty values mean no search has run yet, so add and edit skip the grid reload
                // until one does.
                hfLastSearchedBranchRt.Value = "";
                hfLastSearchedCurrency.Value = "";
                
                SetButtonStatus(true, false);
                LoadDropDowns();
                
            }

        }


        private void LoadDropDowns()
        {
            LoadBranches();

            // The currency list comes from CurrencyBACH1 when Settings.ConfigureBACH1 is set and
            // from Currency otherwise; the same enum feeds both currency lists, so form and search
            // values match.
            var currencyType = Settings.ConfigureBACH1 ? typeof(CurrencyBACH1) : typeof(Currency);

            DropDownListCurrency.DataBindShortcut(DALUtilities.getNameValueFromEnum(currencyType), "name", "value");
            DropDownListCurrencySearch.DataBindShortcut(DALUtilities.getNameValueFromEnum(currencyType), "name", "value");
            DropDownListTnxType.DataBindShortcut(DALUtilities.getNameValueFromEnum(typeof(GLAccTxnType)), "name", "value");
        }

        private void LoadBranches()
        {
            var branches = branchRepository.GetOwnBranchDetails();

            // One branch list feeds both the form list and the search list.
            DropDownListBranch.DataSource = DropDownListBranchSearch.DataSource = branches;
            DropDownListBranch.DataBind();
            DropDownListBranchSearch.DataBind();

            DropDownListBranch.Focus();

        }

        private void SetButtonStatus(bool add, bool edit)
        {
            btnAdd.Visible = add;
            btnEdit.Visible = edit;

        }

        private void showMessage(bool isVisible, string message)
        {
            PanelError.Visible = isVisible;
            labelError.Text = message;
        }

        protected void btnAdd_Click(object sender, EventArgs e)
        {
            string branchRt = DropDownListBranch.SelectedValue;
            // Selected values are numeric enum values; an empty list gives an empty string, and
            // Convert.ToInt32 throws FormatException on it.
            int currencyCode = Convert.ToInt32(DropDownListCurrency.SelectedValue);
            int glTxnType = Convert.ToInt32(DropDownListTnxType.SelectedValue);
            string accNumber = txtAccNum.Text.Trim();
            string companyId = txtCompanyId.Text.Trim();

            // Both text fields are required; an empty one stops the handler before the repository
            // is called.
            if (string.IsNullOrEmpty(accNumber))
            {
                showMessage(true, "Account Number Is Empty!");
                return; 
            }

            if (string.IsNullOrEmpty(companyId))
            {
                showMessage(true, "Company ID Is Empty!");
                return;
            }

            bool actionPerformed = false;

            // The repository returns a message to show and reports through actionPerformed whether
            // it changed anything.
            string result = branchRepository.AddGlAccount(branchRt, currencyCode, glTxnType, accNumber, companyId, out actionPerformed);

            // The grid is reloaded only if it shows the same branch and currency. For example,
            // after a search for branch R with currency 1, adding for R and 1 refreshes the grid,
            // while adding for R and 2 leaves it as it is.
            if (branchRt.Equals(hfLastSearchedBranchRt.Value) && DropDownListCurrency.SelectedValue.Equals(hfLastSearchedCurrency.Value))
            {
                LoadGridItems(branchRt, currencyCode);
            }

            // The form is cleared only on success, so a rejected entry stays on screen for
            // correction.
            if (actionPerformed)
            {
                ClearFields();
            }

            showMessage(true, result);
        }

        protected void btnEdit_Click(object sender, EventArgs e)
        {
            try
            {
                string branchRt = DropDownListBranch.SelectedValue;
                int currencyCode = Convert.ToInt32(DropDownListCurrency.SelectedValue);
                int glTxnType = Convert.ToInt32(DropDownListTnxType.SelectedValue);
                string accNumber = txtAccNum.Text.Trim();
                string companyId = txtCompanyId.Text.Trim();
               
                if (string.IsNullOrEmpty(accNumber))
                {
                    showMessage(true, "Account Number Is Empty!");
                    return;
                }

                if (string.IsNullOrEmpty(companyId))
                {
                    showMessage(true, "Company ID Is Empty!");
                    return;
                }

                bool actionPerformed = false;

                // Edit is visible only after a row selection has locked the key lists, so the
                // update is keyed by the loaded account's branch, currency and type.
                string result = branchRepository.UpdateGlAccount(branchRt, currencyCode, glTxnType, accNumber, companyId, out actionPerformed);

                if (branchRt.Equals(hfLastSearchedBranchRt.Value) && DropDownListCurrency.SelectedValue.Equals(hfLastSearchedCurrency.Value))
                {
                    LoadGridItems(branchRt, currencyCode);
                }

                if (actionPerformed)
                {
                    ClearFields();
                }

                showMessage(true, result);
               
            }
            catch
            {
                // Any exception, including a non-numeric list value, is reported with this fixed
                // message.
                showMessage(true, "GL Account could not be updated. Please check the account list and try again.");
            }

        }

        protected void btnClear_Click(object sender, EventArgs e)
        {
            ClearFields();
            // Clear also hides the message panel; ClearFields alone leaves it visible.
            showMessage(false, "");
        }

        private void ClearFields() 
        {
            // Re-enables the key lists that row selection disables.
            DropDownListBranch.Enabled = DropDownListCurrency.Enabled = DropDownListTnxType.Enabled = true;

            txtAccNum.Text = txtCompanyId.Text = "";
            SetButtonStatus(true, false);
        }


        protected void SearchAccount_clicked(object sender, EventArgs e)
        {
            string branchRt = DropDownListBranchSearch.SelectedValue;
            int currencyCode = Convert.ToInt32(DropDownListCurrencySearch.SelectedValue);

            // Remembered so that later adds and edits know which branch and currency the grid
            // shows; the currency is kept as its string value for direct comparison.
            hfLastSearchedBranchRt.Value = branchRt;
            hfLastSearchedCurrency.Value = DropDownListCurrencySearch.SelectedValue;
            
            LoadGridItems(branchRt, currencyCode);
        }

        private void LoadGridItems(string searchRt, int searchCurrency)
        {
            gvGlAccountList.DataBindShortcut(branchRepository.GetGlAccountByRtAndCurrency(searchRt, searchCurrency));
        }

        protected void gvPageList_SelectedIndexChanging(object sender, GridViewSelectEventArgs e)
        {
            try
            {
                GridViewRow row = gvGlAccountList.Rows[e.NewSelectedIndex];
                // One HiddenField variable is reused to read the row's branch, currency and
                // transaction type in turn.
                HiddenField hdBranchRt = (HiddenField)row.FindControl("hdBranchRt");
                string branchRt = hdBranchRt.Value;
                hdBranchRt = (HiddenField) row.FindControl("hdCurrencyCode");
                int currencyCode = Convert.ToInt32(hdBranchRt.Value);
                hdBranchRt = (HiddenField) row.FindControl("hdTnxType");
                int glTxnType = Convert.ToInt32(hdBranchRt.Value);

                GlAccount gla = branchRepository.GetGlAccByRtCurrencyAndTnxTye(branchRt, currencyCode, glTxnType);

                // Setting SelectedValue to a value that is absent from the list throws
                // ArgumentOutOfRangeException, which ends the handler through the empty catch.
                DropDownListBranch.SelectedValue = gla.RoutingNumber;
                DropDownListCurrency.SelectedValue = gla.CurrencyCode.ToString();
                DropDownListTnxType.SelectedValue = gla.GlAccountType.ToString();
                txtAccNum.Text = gla.GlAccountNumber.Trim();
                txtCompanyId.Text = gla.CompanyId.Trim();

                // Locking the key lists keeps the edit on this account's key; only the account
                // number and company id can change.
                DropDownListBranch.Enabled = DropDownListCurrency.Enabled = DropDownListTnxType.Enabled = false;

                SetButtonStatus(false, true);
            }
            catch (Exception) { }

        }

        protected void gvGlAccountList_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            try
            {
                GridViewRow row = gvGlAccountList.Rows[e.RowIndex];
                HiddenField hdBranchRt = (HiddenField)row.FindControl("hdBranchRt");
                string branchRt = hdBranchRt.Value;
                hdBranchRt = (HiddenField)row.FindControl("hdCurrencyCode");
                int currencyCode = Convert.ToInt32(hdBranchRt.Value);
                hdBranchRt = (HiddenField)row.FindControl("hdTnxType");
                int glTxnType = Convert.ToInt32(hdBranchRt.Value);

                bool actionPerformed = false;

                string result = branchRepository.DeleteGlAccByRtCurrencyAndTnxTye(branchRt, currencyCode, glTxnType, out actionPerformed);
                if (actionPerformed)
                {
                    // A disabled key list means an account is loaded in the form, and that account
                    // is cleared after a successful delete, whichever account it was.
                    if (!DropDownListBranch.Enabled || !DropDownListCurrency.Enabled || !DropDownListTnxType.Enabled)
                    {
                        ClearFields();
                        SetButtonStatus(true, false);

                    }
                }

                // Reloads the grid for the deleted row's branch and currency, so it shows the
                // state after the attempt.
                LoadGridItems(branchRt, currencyCode);

                showMessage(true, result);
            }
            catch (Exception)
            {
                showMessage(true, "GL Account could not be deleted. Please check the account list and try again.");
            }
        }


        protected void gvGlAccountList_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                // Cell 1 is expected to hold the delete LinkButton as its first control. When the
                // user declines, confirm returns false and cancels the postback, so RowDeleting
                // runs only when the user accepts.
                LinkButton lb = (LinkButton)e.Row.Cells[1].Controls[0];
                lb.OnClientClick = "return confirm('Gl Account will be deleted. Are you sure?');";
            }
        }
    }
}

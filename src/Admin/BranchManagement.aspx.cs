/*
 * Lets an administrator list, add and edit branches of the own bank. Add and Edit run the same
 * checks (required fields, routing check digit, own-bank prefix) and both call AddOwnBranch with
 * an update flag and a branch id: false and 0 for a new branch, true and the selected id for an
 * edit. Selecting a grid row loads that branch into the form, stores its id in hfSelectedBranchID
 * and swaps the visible button from Add to Edit; ClearFields undoes both. The search box filters
 * the grid by the lower-cased search text.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using EFT_Proj.Utilities;
using EFT_Proj.DAL;
using EFT_Proj.DAL.Repo;
using EFT_Proj.DAL.EFTModel;

namespace EFT_Proj.Admin
{
    public partial class BranchManagement : SecuredPage
    {
        BranchRepo branchRepository = new BranchRepo();
        SettingsRepository srepo;

        protected BranchManagement() 
        {
            // The settings repository shares the branch repository's DB context.
            srepo = new SettingsRepository
                        {
                            DB = branchRepository.DB
                        }; 
        }
        protected void Page_Load(object sender, EventArgs e)
        {
            if(!IsPostBack)
            {
                TxtSearch.Text = "";
                SetButtonStatus(true, false);
                // The count shown is one less than the number of rows GetOwnBranches returns, e.g.
                // 6 rows display Total Branches: 5; the limit is read using the Application
                // object.
                showMessage(true, string.Format("Total Branches: {0}, Limit: {1}", branchRepository.GetOwnBranches().Count()-1, srepo.BranchLimit(Application)));
            }
           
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
            string branchName = txtName.Text.Trim();
            string branchNameShort = txtNameShort.Text.Trim();
            string routeNo = txtRouting.Text.Trim();
            // The value named phone is read from txtPriCode, the field that row selection fills
            // with PrivateBranchCode.
            string phone = txtPriCode.Text.Trim();

            // The limit is checked before any field, so an over-limit add reports the limit even
            // when the fields are blank; Edit does not check it.
            if (srepo.BranchLimitExceeded(Application))
            {
                showMessage(true, "Branch Limit Exceeded!!");
                return; 
            }

            // Short name and account may be blank; only name, routing number and the txtPriCode
            // value are required.
            if (string.IsNullOrEmpty(branchName) || string.IsNullOrEmpty(routeNo) || string.IsNullOrEmpty(phone))
            {
                showMessage(true, "Field Blank");
                return;
            }

            if (!routeNo.VerifyCheckDigit())
            {
                showMessage(true, "Routing Number Verification Failed.");
                return;
            }

            // The routing number must begin with the own bank code, e.g. code 123 accepts
            // 123456789 and rejects 456123789.
            if (!(routeNo.StartsWith(Settings.GetOwnBank())))
            {
                showMessage(true, "Bank Code Error");
                return;
            }

            // false and 0 select insert mode. The repository's message is shown and the form is
            // cleared whatever the result, and the grid is not reloaded.
            string result = branchRepository.AddOwnBranch(
                branchName,
                branchNameShort,
                routeNo,
                phone,
                CheckBoxActive.Checked,
                txtAccount.TrimmedText(),
                false,
                0,
                CheckBoxADBranch.Checked
                );

            showMessage(true, result);
            ClearFields();
        }

        private void loadOwnBranches(string starts)
        {
            gvBranchList.DataBindShortcut(branchRepository.GetOwnBranches(starts));
        }


        protected void btnEdit_Click(object sender, EventArgs e)
        {
            try
            {
                string branchName = txtName.Text.Trim();
                string branchNameShort = txtNameShort.Text.Trim();
                string routeNo = txtRouting.Text.Trim();
                string phone = txtPriCode.Text.Trim();
                long hidden = 0;
                if (!string.IsNullOrEmpty(hfSelectedBranchID.Value))
                {
                    try
                    {
                        // A non-numeric id falls back to 0 and is reported as no branch selected.
                        hidden = Convert.ToInt64(hfSelectedBranchID.Value);
                    }
                    catch
                    {
                        hidden = 0;
                    }
                }

                if (hidden == 0)
                {
                    showMessage(true, "No Branch Selected");
                    return;
                }

                if (string.IsNullOrEmpty(branchName) || string.IsNullOrEmpty(routeNo) || string.IsNullOrEmpty(phone))
                {
                    showMessage(true, "Field Blank");
                    return;
                }

                if (!routeNo.VerifyCheckDigit())
                {
                    showMessage(true, "Routing Number Verification Failed.");
                    return;
                }

                if (!(routeNo.StartsWith(Settings.GetOwnBank())))
                {
                    showMessage(true, "Bank Code Error");
                    return;
                }

                // true together with the stored id selects an update of that branch.
                string result = branchRepository.AddOwnBranch(
                                branchName,
                                branchNameShort,
                                routeNo,
                                phone,
                                CheckBoxActive.Checked,
                                txtAccount.TrimmedText(),
                                true,
                                hidden,
                                CheckBoxADBranch.Checked
                                );

                showMessage(true, result);
                // Reloads the grid with the current search text so the edited row shows its new
                // values.
                loadOwnBranches(TxtSearch.TrimmedText().ToLower());
                ClearFields();

            }
            catch
            {
            }

        }

        protected void btnClear_Click(object sender, EventArgs e)
        {
            ClearFields();
        }

        private void ClearFields()
        {
            CheckBoxActive.Checked = CheckBoxADBranch.Checked = false;
            txtName.Text = "";
            txtNameShort.Text = "";
            txtRouting.Text = "";
            txtPriCode.Text = "";
            txtAccount.Text = "";
            // Clearing the id means that a later Edit without a new selection reports No Branch
            // Selected.
            hfSelectedBranchID.Value = "";
            SetButtonStatus(true, false);
        }

        protected void gvPageList_SelectedIndexChanging(object sender, GridViewSelectEventArgs e)
        {
            try
            {
                GridViewRow row = gvBranchList.Rows[e.NewSelectedIndex];
                HiddenField hdBranchID = (HiddenField) row.FindControl("hdBranchID");

                // The id comes from the row's hidden field and is copied to hfSelectedBranchID so
                // it survives to the Edit postback.
                Int64 branch_id = Convert.ToInt64(hdBranchID.Value);
                hfSelectedBranchID.Value = branch_id + "";

                Branch br = branchRepository.GetBranchById(branch_id);
                txtName.Text = br.BranchName;
                txtNameShort.Text = br.BranchShortName;
                txtRouting.Text = br.RoutingNumber;
                txtPriCode.Text = br.PrivateBranchCode;
                // A Rowstate of 0 is shown as active; any other value leaves the box unchecked.
                CheckBoxActive.Checked = (br.Rowstate == 0) ? true : false;
                txtAccount.Text = br.GLAccount;
                CheckBoxADBranch.Checked = br.IsAdBranch;

                SetButtonStatus(false, true);
            }
            catch { }
            
        }

        protected void TxtSearch_TextChanged(object sender, EventArgs e)
        {
            // The search text is lower-cased before it filters the grid.
            loadOwnBranches(TxtSearch.TrimmedText().ToLower());
        }
    }
}

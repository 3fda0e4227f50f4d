/*
 * Shows inward items for a chosen settlement date and branch in a grid. On first load, non-admin
 * users are checked against a daily cutoff setting; the date box then gets the last working date,
 * the branch list is built and the grid is bound. The button and refresh handlers rebind with the
 * current date and branch.
 */
using System;
using EFT_Proj.DAL.Repo;
using EFT_Proj.Utilities;

namespace EFT_Proj.Inward
{
    public partial class CheckItemFinal : SecuredPage
    {
        private readonly BranchRepo branchRepo;
        private InTransactionRepo txrepo = new InTransactionRepo();

        /// <summary>
        /// Field initializers run before this body, so txrepo already exists and the branch
        /// repository is created on the same DB instance.
        /// </summary>
        protected CheckItemFinal()
        {
            branchRepo = RepositoryBase.GetNew<BranchRepo>(txrepo.DB);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                // Only non-admins are held to the cutoff, and a redirect here happens before any
                // data is loaded.
                if (!IsAdmin())
                {
                    CheckOperationPermission();
                }

                tbsettDate.Text = $"{LastWorkingDate:dd/MM/yyyy}";
                LoadBranches();
                LoadItems();
            }
        }

        private void LoadBranches()
        {
            // Admins can pick any of their own active branches, with their own branch preselected;
            // everyone else gets a single entry for their own branch.
            if (IsAdmin())
            {
                var branchList = branchRepo.GetOwnActiveBranches();
                ddlBranch.DataBindShortcut(branchList, "BranchName", "BranchId");
                ddlBranch.SelectedValue = $"{BranchId}";
            }
            else
            {
                ddlBranch.Items.Clear();
                ddlBranch.Items.Add(new System.Web.UI.WebControls.ListItem(BranchName, $"{BranchId}"));
            }
        }

        private void CheckOperationPermission()
        {
            var auth = new SettingsRepository
            {
                DB = txrepo.DB
            };

            string branchOutRetTime = auth.GetSettingsValue(DALSettings.BranchOutRetTime);
            
            try
            {
                // The setting is read as hour:minute, so "17:30" gives 17 and 30; a missing colon,
                // a non-numeric part or an out-of-range value throws and is handled below as a
                // denial.
                int hour = Convert.ToInt32(branchOutRetTime.Split(':')[0]);
                int minute = Convert.ToInt32(branchOutRetTime.Split(':')[1]);
                var branchOutRetDeadline = new DateTime(1, 1, 1, hour, minute, 0);

                // Only the time of day is compared, so with a 17:30 cutoff a request at 17:31 is
                // redirected.
                if (DateTime.Now.TimeOfDay > branchOutRetDeadline.TimeOfDay)
                {
                    Response.Redirect("/UnAuthorized.aspx?type=" + DALSettings.BranchOutRetTime);
                }
            }
            catch (Exception)
            {
                Response.Redirect("/UnAuthorized.aspx?type=" + DALSettings.BranchOutRetTime);
            }
        }

        protected void ButtonTxList_Click(object sender, EventArgs e)
        {
            LoadItems();
        }

        private void LoadItems()
        {
            var setDate = tbsettDate.Text.Trim().getDateFromString();
            // A DateTime.MinValue result means no usable date, and the grid keeps what it last
            // showed.
            if (setDate.Equals(DateTime.MinValue))
            {
                return;
            }

            // Only the overload for "0" takes no branch id; any other value must parse as a long.
            if (ddlBranch.SelectedValue.Equals("0")) //all Branch
            {
                gridviewTxList.DataBindShortcut(
                    txrepo.InwardItemsByTypeAndStatusFromIn(
                        setDate,
                        ItemType.In,
                        EFTInStatus.InwardMakerReturned,
                        EFTInStatus.Default,
                        EFTInStatus.Default
                    )
                );
            }
            else
            {
                gridviewTxList.DataBindShortcut(
                    txrepo.InwardItemsByTypeAndStatusFromIn(
                        setDate,
                        Convert.ToInt64(ddlBranch.SelectedValue),
                        ItemType.In,
                        EFTInStatus.InwardMakerReturned,
                        EFTInStatus.Default,
                        EFTInStatus.Default
                    )
                );
            }
        }

        protected void refreshList(object sender, EventArgs e)
        {
            LoadItems();
        }
        
    }
}

/*
 * Lists inward items with new status for a chosen date and branch. On a first request, a non-admin
 * is checked against a cut-off time and redirected once it has passed. The date box is then set to
 * LastWorkingDate, the branches are filled and items load. Each button or postback handler reruns
 * LoadItems, which reads the date and branch back from the controls.
 */
using System;
using EFT_Proj.Utilities;
using EFT_Proj.DAL.Repo;
using EFT_Proj.DAL.EFTModel;
using EFT_Proj.Builder;



namespace EFT_Proj.Inward
{
    public partial class CheckItem : SecuredPage
    {
        private EFT_Proj.DAL.Repo.InTransactionRepo txrepo = new EFT_Proj.DAL.Repo.InTransactionRepo();
        private readonly BranchRepo branchRepo;
        protected const int PageSize = 10;

        /// <summary>
        /// Builds branchRepo over txrepo's DB object, so both repositories share it.
        /// </summary>
        protected CheckItem()
        {
            branchRepo = RepositoryBase.GetNew<BranchRepo>(txrepo.DB);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                // Admins skip the cut-off time check.
                if (!IsAdmin()) CheckOperationPermission();

                tbsettDate.Text = string.Format("{0:dd/MM/yyyy}", LastWorkingDate);
                LoadBranches();
                LoadItems();
                ShowMessage(false, "");
            }
        }

        /// <summary>
        /// Admins choose among their own active branches, starting on their own branch. Everyone
        /// else gets a single entry for their branch, so only that value can be selected.
        /// </summary>
        private void LoadBranches()
        {
            if (IsAdmin())
            {
                var _branches = branchRepo.GetOwnActiveBranches();
                ddlBranch.DataBindShortcut(_branches, "BranchName", "BranchId");
                ddlBranch.SelectedValue = BranchId + "";
            }
            else
            {
                ddlBranch.Items.Clear();
                ddlBranch.Items.Add(new System.Web.UI.WebControls.ListItem(BranchName, BranchId + ""));
            }
        }

        private void ShowMessage(bool isVisible, string message)
        {
            PanelError.Visible = isVisible;
            labelError.Text = message;
        }

        /// <summary>
        /// Reads the BranchOutRetTime setting as "hours:minutes"; with "15:30" it redirects once
        /// the current time of day passes 15:30. A value without a colon, with non-numeric parts or
        /// with out-of-range numbers throws, and that also redirects.
        /// </summary>
        private void CheckOperationPermission()
        {
            var repo = new SettingsRepository { DB = txrepo.DB };
            var time = repo.GetSettingsValue(DALSettings.BranchOutRetTime);
            try
            {
                int hours = Convert.ToInt32(time.Split(':')[0]);
                int minutes = Convert.ToInt32(time.Split(':')[1]);
                var date = new DateTime(1, 1, 1, hours, minutes, 0);
                if (DateTime.Now.TimeOfDay > date.TimeOfDay)
                {
                    Response.Redirect("/UnAuthorized.aspx?type=" + DALSettings.BranchOutRetTime);
                }

            }
            catch (Exception)
            {
                Response.Redirect("/UnAuthorized.aspx?type=" + DALSettings.BranchOutRetTime);
            }
        }

        #region Download

        protected void ButtonTxList_Click(object sender, EventArgs e)
        {
            LoadItems();
        }

        private void LoadItems()
        {
            var workingDate = CommonExtensions.getDateFromString(tbsettDate.Text.Trim());
            // An unparseable date comes back as DateTime.MinValue and leaves the grid as it was.
            if (workingDate.Equals(DateTime.MinValue)) return;

            // With OutRetMaxDay 3 the earliest accepted date is two days before LastWorkingDate,
            // giving a three-day window that ends on LastWorkingDate.
            var _minDate = LastWorkingDate.AddDays((Settings.OutRetMaxDay - 1) * -1);
            if (workingDate < _minDate)
            {
                ShowMessage(true, string.Format("Return allowed for last {0} day(s)", Settings.OutRetMaxDay));
                return;
            }

            // A branch value of "0" runs the query with no branch filter; any other value is
            // parsed as the branch id.
            if (ddlBranch.SelectedValue.Equals("0"))
            {
                gridviewTxList.DataBindShortcut(txrepo.InwardItemsByTypeAndStatusFromIn(workingDate, ItemType.In, EFTInStatus.NewItem, EFTInStatus.Default, EFTInStatus.Default));
            }
            else
            {
                gridviewTxList.DataBindShortcut(txrepo.InwardItemsByTypeAndStatusFromIn(workingDate, Convert.ToInt64(ddlBranch.SelectedValue), ItemType.In, EFTInStatus.NewItem, EFTInStatus.Default, EFTInStatus.Default));
            }
        }

        protected void forpostback_Click(object sender, EventArgs e)
        {
            LoadItems();
        }
        #endregion

        protected void pb_Click(object sender, EventArgs e)
        {
            LoadItems();
        }
    }
}

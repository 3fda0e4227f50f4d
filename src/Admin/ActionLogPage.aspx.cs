/*
 * Builds the action-log report page: on first load it fills the date boxes with today's date, the
 * type list from the ActionType enum, and the branch list limited by the session role. Choosing a
 * branch refills the user list with that branch's users. The Generate button requires a branch and
 * parses both dates. It then asks the log repository for entries of the chosen type made by the
 * selected user or by every user of the branch, and binds them to the grid with a count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EFT_Proj.DAL.EFTModel;
using EFT_Proj.DAL.Repo;
using EFT_Proj.Utilities;

namespace EFT_Proj.Admin {
	public class ActionLogPage : SecuredPage {

		#region Fields
		private BranchRepo branchRepo = new BranchRepo();
		private LogRepository logRepo;
		private UserRepository userRepo;
		protected System.Web.UI.ScriptManager ScriptManager1;
		protected System.Web.UI.UpdatePanel UpdatePanel1;
		protected System.Web.UI.WebControls.TextBox tbFromDate;
		protected AjaxControlToolkit.CalendarExtender CalendarExtender1;
		protected System.Web.UI.WebControls.Image Image1;
		protected System.Web.UI.WebControls.TextBox tbToDate;
		protected AjaxControlToolkit.CalendarExtender CalendarExtender2;
		protected System.Web.UI.WebControls.Image Image2;
		protected System.Web.UI.WebControls.DropDownList ddlBranch;
		protected System.Web.UI.WebControls.DropDownList ddlUser;
		protected System.Web.UI.WebControls.DropDownList ddlType;
		protected System.Web.UI.WebControls.Button btnGenReport;
		protected System.Web.UI.UpdateProgress UpdateProgress1;
		protected System.Web.UI.WebControls.Panel panel;
		protected System.Web.UI.WebControls.Label label;
		protected System.Web.UI.WebControls.GridView gridviewItems;
		#endregion

		#region Constructors
		protected ActionLogPage()
		{
			// Both repositories are built over branchRepo's DB, so all three repositories work
			// against the same object; field initializers run before this body, so branchRepo
			// already exists here.
			logRepo = RepositoryBase.GetNew<LogRepository>(branchRepo.DB);
			userRepo = RepositoryBase.GetNew<UserRepository>(branchRepo.DB);
        }
		#endregion

		#region Methods
		protected void Page_Load(object sender, EventArgs e) {
			if (!IsPostBack) {
				// Both boxes default to today in day/month/year order, so an untouched report
				// covers a single day.
				tbFromDate.Text = tbToDate.Text = DateTime.Now.ToString("dd/MM/yyyy");
				label.Text = "";

				LoadTypes();
				loadBranchList();
			}
		}

		private void LoadTypes() {
			ddlType.Items.Clear();
			// The "All" entry carries -1, which GetActionLog passes unchanged as the type filter;
			// the enum entries follow it.
			ddlType.Items.Add((new System.Web.UI.WebControls.ListItem("All", "-1")));
			ddlType.DataBindShortcut(DALUtilities.getNameValueFromEnum(typeof(ActionType)), "name", "value");
		}

		private void loadUserList() {
			ddlUser.Items.Clear();
			ddlUser.Items.Add(new System.Web.UI.WebControls.ListItem("All", "0"));
			ddlUser.DataBindShortcut( Session["user_role"].ToString().ToLower().StartsWith("admin")? userRepo.DB.UserEFTs: userRepo.GetUserByBranch(long.Parse(Session["branch_id"].ToString())), "Name", "Name");
		}

		private void loadBranchList() {
			ddlBranch.Items.Clear();
			ddlBranch.Items.Add(new System.Web.UI.WebControls.ListItem("Select Branch", "0"));
			// A role whose lowercased text begins with "admin", e.g. "Administrator", sees its own
			// active branches; any other role sees only the branch whose id is stored in session.
			if (Session["user_role"].ToString().ToLower().StartsWith("admin"))
			{
				ddlBranch.DataBindShortcut(branchRepo.GetOwnActiveBranches().ToList(), "BranchName", "BranchId");
			}
			else
			{
				ddlBranch.DataBindShortcut(new List<Branch>() { branchRepo.GetBranchById(long.Parse(Session["branch_id"].ToString())) }, "BranchName", "BranchId");
			}
		}

		protected void ddlBranch_SelectedIndexChanged(object sender, EventArgs e) {
			ddlUser.Items.Clear();
			ddlUser.Items.Add(new System.Web.UI.WebControls.ListItem("All", "0"));
			// SelectedValue is the BranchId, so picking the "Select Branch" placeholder parses "0"
			// and queries users for that id.
			ddlUser.DataBindShortcut(userRepo.GetUserByBranch(long.Parse(ddlBranch.SelectedValue)), "Name", "Name");
		}

		protected void btnGenReport_Click(object sender, EventArgs e) {
			// The placeholder's value "0" means no branch was chosen, so no query runs.
			if (ddlBranch.SelectedValue.Equals("0")) {
				label.Text = "Select a Branch.";
				return;
			}
			GetActionLog();
		}

		private void GetActionLog() {
			DateTime fromDate = new DateTime(), toDate = new DateTime();
			fromDate = fromDate.getDateFromString(tbFromDate.TrimmedText());
			toDate = toDate.getDateFromString(tbToDate.TrimmedText());
			// A result equal to DateTime.MinValue is treated as an unparsed date, and the grid is
			// cleared so it does not keep showing an older result.
			if (fromDate == DateTime.MinValue || toDate == DateTime.MinValue) {
				label.Text = "No Entry Found.";
				gridviewItems.DataBindShortcut(null);
				return;
			}
			List<string> userList = new List<string>();
			// A chosen user narrows the filter to that one name; with "All" the filter is every
			// user name of the selected branch, so entries by users of other branches are left
			// out.
			if (ddlUser.SelectedValue != "0") {
				userList.Add(ddlUser.SelectedValue);
			} else {
				var originalList = userRepo.GetUserByBranch(long.Parse(ddlBranch.SelectedValue));
				userList.AddRange(originalList.Select(userEft => userEft.Name));
			}
			var query = logRepo.GetLog(fromDate, toDate, Convert.ToInt32(ddlType.SelectedValue), userList);
			gridviewItems.DataBindShortcut(query);
			label.Text = query.Count() + " Entries Found.";
		}
		#endregion
	}
}

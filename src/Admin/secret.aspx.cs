/*
 * Serves an admin page that toggles a stored "Stop" setting with a message, and runs one-off batch
 * updates on bank and branch records picked by a keyword typed into TextBox2. One
 * SettingsRepository instance serves all handlers. The start/stop button's caption also records
 * the current state, so LoadValues runs after each toggle to keep the caption in step with the
 * stored flag. Each batch method edits entities in repo.DB and saves them once at its end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EFT_Proj.DAL.Repo;
using EFT_Proj.Utilities;
using Excel;

namespace EFT_Proj.Admin {
	public class secret : SecuredPage {
		#region Fields
		protected System.Web.UI.HtmlControls.HtmlHead Head1;
		protected System.Web.UI.WebControls.TextBox TextBoxMesage;
		protected System.Web.UI.WebControls.Button btnStartStop;
		protected System.Web.UI.WebControls.TextBox TextBox2;
		protected System.Web.UI.WebControls.LinkButton LinkButton1;
		private readonly SettingsRepository repo = new SettingsRepository();
		#endregion

		#region Constructors
		protected secret()
		{
		    // Set in the constructor, so the flag is already in place before any page event runs.
		    BypassChecking = true;
		}
		#endregion

		#region Methods
		protected void Page_Load(object sender, EventArgs e) {
			if (!IsPostBack) {
				// SetNoStore keeps browsers from caching the page, so the flag shown is read fresh
				// on each first load.
				Response.Cache.SetNoStore();
				LoadValues();
			}
		}

		private void LoadValues() {
			TextBoxMesage.Text = repo.GetSettingsValue("Message");
			// "0" means running, so Stop is offered, and "1" means stopped, so Start is offered.
			// Any other stored value disables the button, so no write is made from an unknown
			// state.
			if (repo.GetSettingsValue("Stop").Equals("0"))
			{
				btnStartStop.Text = "Stop";
			}
			else if (repo.GetSettingsValue("Stop").Equals("1"))
			{
				btnStartStop.Text = "Start";
			}
			else
			{
				btnStartStop.Text = "Unknown";
				btnStartStop.Enabled = false;
			}
		}

		protected void btnStartStop_Click(object sender, EventArgs e) {
			// The caption picks the write: Start stores "0", Stop stores "1" and also saves the
			// message. A disabled "Unknown" caption writes nothing.
			if (btnStartStop.Text.Equals("Start"))
			{
				repo.SetSettingsValue("Stop", "0");
			}
			else if (btnStartStop.Text.Equals("Stop"))
			{
				repo.SetSettingsValue("Stop", "1");
				repo.SetSettingsValue("Message", TextBoxMesage.Text);
			}
			// Reloads so the caption follows the new flag, e.g. after Start stores "0" the button
			// reads "Stop".
			LoadValues();
		}

		protected void LinkButton1_Click(object sender, EventArgs e) {
			// Matching is exact and case-sensitive, and text matching no keyword does nothing.
			if (TextBox2.Text == "out016") {
				UpdateEdrOutRecvBankName();

			} else if (TextBox2.Text == "in016") {
				UpdateEdrInBranchName();

			} else if (TextBox2.Text == "repairin016") {
				RepairEdrInBranchName();
			} else if (TextBox2.Text == "repairOR016") {
				RepairOutwardReturnBranchName();
			}
			else if (TextBox2.Text == "short016") {
				UpdateBranchShortName();
			} else if (TextBox2.Text.Equals("all016"))
			{
			    AllBranchesUpdate();
			} else if (TextBox2.Text == "other016") {
				UpdateOtherBranchNameAddDistrict();
			} else if (TextBox2.Text == "ours016") {
				UpdateOwnBranchNameAddDistrict();
			}
		}

		private void UpdateEdrOutRecvBankName() {
			var dict = (Dictionary<string, DAL.Entities.BankDetail>) Application["bank_details"];
			List<DAL.EFTModel.OtherBranch> others = repo.DB.OtherBranches.ToList();
			// The first three characters of ReceivingBankRt key bank_details. A missing key throws
			// outside the try, which ends the loop before SaveAll, so no edits from this run are
			// saved.
			foreach (DAL.EFTModel.EdrOut item in repo.DB.EdrOuts.Where(e => e.ItemType == 0)) {
				item.RecvBankName = dict[item.ReceivingBankRt.Substring(0, 3)].ShortName;
				try {
					DAL.EFTModel.OtherBranch branch = others.Where(i => i.RoutingNo == item.ReceivingBankRt).FirstOrDefault();
					if (branch != null) {
						item.RecvBranchName = branch.BranchName;
					}
				} catch {
				}
			}
			repo.SaveAll();
		}

		private void UpdateBranchDuplicateName(string name) {
			// Matches on name plus district, so same-named branches in different districts each
			// get their own district suffix.
			var tests = repo.DB.testzones.Where(z => z.BranchName == name);
			foreach (var t in tests) {
				var branch = repo.DB.Branches.Where(z => z.BranchName == name && z.DistrictId == t.DistrictId).FirstOrDefault();
				branch.BranchName = (branch.BranchName + "- " + t.DistrictName).subStringOurs(50);
				branch.BranchShortName = branch.BranchName;
			}
			repo.SaveChanges();
			TextBox2.Text = "success";
		}

		private void UpdateBranchDuplicateNameAll() {
			var tests = repo.DB.testzones;
			foreach (var t in tests) {
				// Matches each testzone row by routing number instead of by name.
				var branch = repo.DB.Branches.Where(z => z.RoutingNumber == t.RoutingNumber).FirstOrDefault();
				branch.BranchName =(branch.BranchName + " - " + t.DistrictName).subStringOurs(50);
				branch.BranchShortName = branch.BranchName;
			}
			repo.SaveChanges();
			TextBox2.Text = "success";
		}

		private void UpdateEdrInBranchName() {
		}

		private void RepairEdrInBranchName() {
		}

		private void RepairOutwardReturnBranchName() {
		}

		private void UpdateBranchShortName() {
			var branches = repo.DB.Branches;
			foreach (var b in branches) {
				// Fills only blank short names, so existing ones are kept and a rerun changes
				// nothing further.
				if (string.IsNullOrEmpty(b.BranchShortName)) {
					b.BranchShortName = b.BranchName;
				}
			}
			repo.DB.SaveChanges();
		}

		private void UpdateOtherBranchNameAddDistrict() {
			var branches = repo.DB.OtherBranches;
			var distric = "";
			foreach (var b in branches) {
				try {
					// Characters 3–4 of RoutingNo key the district dictionary, e.g. "123456789"
					// uses "45". A short routing number or a missing key throws, and the empty
					// catch skips only that branch.
					distric = ((Dictionary<string, string>) Application[Settings.DISTRICT])[b.RoutingNo.Substring(3, 2)];
					// The Contains check stops a rerun from appending the district a second time.
					if (!b.BranchName.Contains(distric)) {
						b.BranchName = b.BranchName + " - " + distric;
						b.BranchName = b.BranchName.subStringOurs(100);
					}
				} catch {
				}
			}
			repo.DB.SaveChanges();
		}

		private void UpdateOwnBranchNameAddDistrict() {
			var branches = repo.DB.Branches;
			var distric = "";
			foreach (var b in branches) {
				try
				{
					distric = ((Dictionary<string, string>)Application[Settings.DISTRICT])[b.RoutingNumber.Substring(3, 2)];
					// Own branches are also skipped when the name already holds a hyphen, and the
					// short name is reset to the new name.
					if (!b.BranchName.Contains(distric) && !b.BranchName.Contains("-")) {
						b.BranchName = b.BranchName + " - " + distric;
						b.BranchName = b.BranchName.subStringOurs(50);
						b.BranchShortName = b.BranchName;
					}
				}
				catch
				{
				}
			}
			repo.DB.SaveChanges();
		}

		private void AllBranchesUpdate() {
			string url = "C:\\inetpub\\wwwroot\\eft\\media\\Prime_All_10th_Jan_2011.xls";
			System.IO.FileStream stream = new System.IO.FileStream(url, System.IO.FileMode.Open, System.IO.FileAccess.Read);
			IExcelDataReader excelReader = ExcelReaderFactory.CreateBinaryReader(stream);
			var table2 =  excelReader.AsDataSet().Tables[1];
			var newList = new List<DAL.EFTModel.OtherBranch>();
			var myBranches = repo.DB.OtherBranches.ToList();
			// Reads the second sheet from row 1, skipping row 0. Column 3 is the routing number
			// and column 2 the branch name. Routing numbers are checked only against stored
			// branches, so one repeated in the sheet is added twice.
			for (int i = 1; i < table2.Rows.Count; i++) {
				var row = table2.Rows[i];				
				string RT = row[3].ToString();
				var p = myBranches.Where(b => b.RoutingNo == RT).FirstOrDefault();
				if (p == null && !string.IsNullOrWhiteSpace(RT)) {
					newList.Add(new DAL.EFTModel.OtherBranch() {
						BankCodeFK = RT.Substring(0,3),
						BranchName = row[2].ToString(),
						RoutingNo = RT

					});
				}
			}
			repo.DB.OtherBranches.AddRange(newList);
			repo.DB.SaveChanges();
		}

		private void BRIRAZO_RoutingNo() {
			var title = "INSERT [dbo].[Branch] ([BankCode], [DistrictId], [BranchCode], [CheckDigit], [RoutingNumber], [BranchName], [BranchShortName], [Rowstate], [PrivateBranchCode]) VALUES (";
			var end = ")\r\n";
			var url = @"f:\BRIRAZO.xls";
			System.IO.FileStream stream = new System.IO.FileStream(url, System.IO.FileMode.Open, System.IO.FileAccess.Read);
			IExcelDataReader excelReader = ExcelReaderFactory.CreateBinaryReader(stream);
			var itemTable = excelReader.AsDataSet().Tables[3];
			string output = "";
			for (int i = 0; i < itemTable.Rows.Count; i++) {
				var row = itemTable.Rows[i];
				string ItemId = row[1].ToString();
				// Rows with a blank column 1 are skipped. For "123456789", DistrictId is "45",
				// BranchCode "678", CheckDigit "9", and column 2 fills both name fields.
				if (!string.IsNullOrWhiteSpace(ItemId)) {
					output = output + title + (string.Format(@"N'180', N'{0}', N'{1}', N'{2}', N'{3}', N'{4}', N'{4}', 1, N'----'",
										ItemId.Substring(3, 2),
										ItemId.Substring(5, 3),
										ItemId.Substring(8),
										ItemId,
										row[2].ToString())) + end;
				}
			}
		}
		#endregion
	}
}

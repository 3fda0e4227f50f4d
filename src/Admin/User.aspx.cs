/*
 * Runs an admin page for creating, editing, searching, unlocking and reporting on EFT users, along
 * with their maker, checker and send limits in six currencies. On first load it fills the branch
 * and role dropdowns. Selecting a user in the search grid copies that user's fields and limits
 * into the form and puts the id in LabelUserID. That label is the shared state: saving inserts
 * when it is blank or zero and updates otherwise, password reset acts on it, and Clear empties it.
 * The report and unlock handlers read only their own controls, apart from the name box used by
 * unlock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.Web.Security;
using System.Web.UI.WebControls;
using EFT_Proj.Utilities;
using EFT_Proj.DAL.EFTModel;
using EFT_Proj.DAL.Entities;
using EFT_Proj.DAL;
using EFT_Proj.DAL.Repo;
using EFT_Proj.Mailer;
using System.Data;
using System.Data.Common;
using Microsoft.Reporting.WebForms;
 
namespace EFT_Proj.Admin
{
    public partial class User : SecuredPage
    {
        /// <summary>
        /// One repository per page instance; its DB is also handed to the BranchRepo in
        /// loadBranches, so both queries share one context.
        /// </summary>
        readonly UserRepository userRepository = new UserRepository();
       
        private void Page_Load(object sender, EventArgs e)
        {
           
            // The lists are filled only on the first request; postbacks keep the dropdown items
            // and their selections from view state, which a rebind here would reset.
            if (!IsPostBack)
            {
                loadBranches();
                loadRoleList();
                showMessage(false, "");               
            }
        }

        /// <summary>
        /// Both branch dropdowns use "0" as a sentinel. For the edit form it means no branch
        /// chosen, and save and search reject it; for the report it means all branches.
        /// </summary>
        private void loadBranches()
        {
           
            DropDownListBranch.Items.Clear();
            ddlBranchReport.Items.Clear();
            DropDownListBranch.Items.Add(new ListItem("Select Branch", "0"));
            ddlBranchReport.Items.Add(new ListItem("All Branch", "0"));
            var lstBranch = new BranchRepo { DB = userRepository.DB }.GetOwnActiveBranches();
            DropDownListBranch.DataBindShortcut(lstBranch, "BranchName", "BranchId");
            ddlBranchReport.DataBindShortcut(lstBranch, "BranchName", "BranchId");
        }

        
        /// <summary>
        /// Every status and error text goes through this one panel, so showing a new message
        /// replaces the previous one.
        /// </summary>
        void showMessage(bool isVisible, string message)
        {
            PanelError.Visible = isVisible;
            labelError.Text = message;
        }
        /// <summary>
        /// The "0" placeholder is kept first so the save check on ddlRole.SelectedValue can tell
        /// that no role was picked.
        /// </summary>
        private void loadRoleList()
        {
           
            ddlRole.Items.Clear();
            ddlRole.Items.Add(new ListItem("Select Role", "0"));
            ddlRole.DataBindShortcut(userRepository.GetRoles(), "RoleName", "RoleID");
        }

        protected void btnAddUser_Click(object sender, EventArgs e)
        {
            AddUpdateUser();
        }

        /// <summary>
        /// Validation runs in order and stops at the first failure: names, email, role, branch,
        /// then all eighteen limit boxes. Nothing is saved unless every check passes.
        /// </summary>
        private void AddUpdateUser()
        {
            if (string.IsNullOrEmpty(TextBoxName.Text.Trim()) ||
               string.IsNullOrEmpty(txtFullName.Text.Trim()))
            {
                showMessage(true, "Name / Full Name Required.");
                return;
            }
            if (string.IsNullOrEmpty(txtEmail.Text.Trim()))
            {
                showMessage(true, "Email Address Required.");
                return;
            }
            if (ddlRole.SelectedValue == "0")
            {
                showMessage(true, "Select A Role.");
                return;
            }
            if (DropDownListBranch.SelectedValue == "0")
            {
                showMessage(true, "Select A Branch.");
                return;
            }

            long userId = 0;
            try
            {
                // A blank label makes Convert.ToInt64 throw; the catch turns that into 0, which
                // selects the insert path below.
                userId = Convert.ToInt64(LabelUserID.Text);
            }
            catch { userId = 0; }

            // TryParse uses the current culture and fails on blank or non-numeric text, so "abc"
            // or an empty box sets the flag false.
            bool isMakerBdt = decimal.TryParse(txtMakeLimitBdt.Text.Trim(), out decimal makerBdt);
            bool isMakerUsd = decimal.TryParse(txtMakeLimitUsd.Text.Trim(), out decimal makerUsd);
            bool isMakerEur = decimal.TryParse(txtMakeLimitEur.Text.Trim(), out decimal makerEur);
            bool isMakerJpy = decimal.TryParse(txtMakeLimitJpy.Text.Trim(), out decimal makerJpy);
            bool isMakerGbp = decimal.TryParse(txtMakeLimitGbp.Text.Trim(), out decimal makerGbp);
            bool isMakerCad = decimal.TryParse(txtMakeLimitCad.Text.Trim(), out decimal makerCad);

            bool isCheckerBdt = decimal.TryParse(txtCheckLimitBdt.Text.Trim(), out decimal checkerBdt);
            bool isCheckerUsd = decimal.TryParse(txtCheckLimitUsd.Text.Trim(), out decimal checkerUsd);
            bool isCheckerEur = decimal.TryParse(txtCheckLimitEur.Text.Trim(), out decimal checkerEur);
            bool isCheckerJpy = decimal.TryParse(txtCheckLimitJpy.Text.Trim(), out decimal checkerJpy);
            bool isCheckerGbp = decimal.TryParse(txtCheckLimitGbp.Text.Trim(), out decimal checkerGbp);
            bool isCheckerCad = decimal.TryParse(txtCheckLimitCad.Text.Trim(), out decimal checkerCad);

            bool isSendBdt = decimal.TryParse(txtSendLimitBdt.Text.Trim(), out decimal sendBdt);
            bool isSendUsd = decimal.TryParse(txtSendLimitUsd.Text.Trim(), out decimal sendUsd);
            bool isSendEur = decimal.TryParse(txtSendLimitEur.Text.Trim(), out decimal sendEur);
            bool isSendJpy = decimal.TryParse(txtSendLimitJpy.Text.Trim(), out decimal sendJpy);
            bool isSendGbp = decimal.TryParse(txtSendLimitGbp.Text.Trim(), out decimal sendGbp);
            bool isSendCad = decimal.TryParse(txtSendLimitCad.Text.Trim(), out decimal sendCad);

            // All eighteen flags must be true. Clear and LoadLimitTb write "0" into every box, so
            // a freshly cleared or loaded form passes.
            if (!isMakerBdt || !isMakerUsd || !isMakerEur || !isCheckerBdt || !isCheckerUsd || !isCheckerEur ||
                !isMakerJpy || !isCheckerJpy ||
                !isMakerGbp || !isCheckerGbp ||
                !isSendBdt || !isSendUsd || !isSendEur || !isSendJpy || !isSendGbp ||
                !isMakerCad || !isCheckerCad || !isSendCad)
            {
                showMessage(true, "Invalid Make/Check/Send Limit.");
                return;
            }

            // One entry per currency, six in all, keyed by the enum name string; LoadLimitTb
            // matches on the same strings when reading limits back.
            var limitList = new List<UserLimitEntity>();
            limitList.Add(new UserLimitEntity { CheckerLimit = checkerBdt, MakerLimit = makerBdt, SendLimit = sendBdt, Currency = Currency.BDT.ToString() });
            limitList.Add(new UserLimitEntity { CheckerLimit = checkerUsd, MakerLimit = makerUsd, SendLimit = sendUsd, Currency = Currency.USD.ToString() });
            limitList.Add(new UserLimitEntity { CheckerLimit = checkerEur, MakerLimit = makerEur, SendLimit = sendEur, Currency = Currency.EUR.ToString() });
            limitList.Add(new UserLimitEntity { CheckerLimit = checkerJpy, MakerLimit = makerJpy, SendLimit = sendJpy, Currency = Currency.JPY.ToString() });
            limitList.Add(new UserLimitEntity { CheckerLimit = checkerGbp, MakerLimit = makerGbp, SendLimit = sendGbp, Currency = Currency.GBP.ToString() });
            limitList.Add(new UserLimitEntity { CheckerLimit = checkerCad, MakerLimit = makerCad, SendLimit = sendCad, Currency = Currency.CAD.ToString() });

            // Produces a 15-character password with at least 3 non-alphanumeric characters; only
            // its SHA-256 hash over the ASCII bytes is passed on below.
            string plainPassword = Membership.GeneratePassword(15, 3);
            var Name = TextBoxName.TrimmedText();
            var FullName = txtFullName.TrimmedText();
            var email = txtEmail.TrimmedText();

            // The initial value is always replaced by one of the two branches: user id 0 gives an
            // insert status, any other id an update status, each active or inactive from the
            // checkbox.
            UserStatus userStatus = UserStatus.PendingActiveUpdate;
            if (userId == 0)
            {
                userStatus = CheckBoxActive.Checked ? UserStatus.PendingActiveInsert : UserStatus.PendingInactiveInsert;
            }
            else
            {
                userStatus = CheckBoxActive.Checked ? UserStatus.PendingActiveUpdate : UserStatus.PendingInactiveUpdate;
            }

            // The int.Parse and long.Parse calls cannot meet the "0" placeholders, because those
            // were rejected above, so they only parse ids bound from the repositories.
            bool isCreated = userRepository.CreateUpdateUserEFT(userId, Name, new SHA256Managed().ComputeHash(Encoding.ASCII.GetBytes(plainPassword)),
                int.Parse(ddlRole.SelectedValue), long.Parse(DropDownListBranch.SelectedValue), (int)userStatus,
                FullName, txtPhoneNo.TrimmedText(), txtEmployee.TrimmedText(), txtEmail.TrimmedText(), UserName, limitList);

            if (isCreated)
            {
                showMessage(true, Name + " user created / updated.");
                // Clearing also blanks LabelUserID, so the next save is treated as a new user.
                Clear();
            }
            else
                showMessage(true, "User creation/update failed. Please check if already exists with same name.");
        }

        /// <summary>
        /// A non-empty search text takes precedence and ignores the branch; only an empty text
        /// falls back to listing the selected branch, and it needs one chosen.
        /// </summary>
        protected void ButtonGetUser_Click(object sender, EventArgs e)
        {
            IEnumerable<UserEFT> userList;
            string inputText = txtNameSearch.Text.Trim();
            if (string.IsNullOrEmpty(inputText))
            {
                if (DropDownListBranch.SelectedValue == "0")
                {
                    LabelBranch.Text = "Select A Branch";
                    return;
                }
                userList = userRepository.GetUserByBranch(long.Parse(DropDownListBranch.SelectedValue));
                LabelBranch.Text = "Users of " + DropDownListBranch.SelectedItem.Text;
            }
            else
            {
                userList = userRepository.SearchUser(inputText);
                LabelBranch.Text = "Users with id or name like: " + inputText;
            }

            gridviewActive.DataSource = userList;
            gridviewActive.DataBind();

        }

       

        protected void gridviewActive_SelectedIndexChanging(object sender, GridViewSelectEventArgs e)
        {
            try
            {
                // NewSelectedIndex indexes the rows currently bound to the grid, which come from
                // the last search's DataBind.
                GridViewRow grdrow = gridviewActive.Rows[e.NewSelectedIndex];

                var userIDField = (HiddenField)grdrow.FindControl("hdUserID");
                // The id is read from the hdUserID hidden field in the row template. A missing or
                // non-numeric value throws, and the catch below shows the exception text.
                long userId = Convert.ToInt64(userIDField.Value);
                var userInfo = userRepository.GetUserByUserID(userId);
                
                // The comparison is numeric on the enum, so any status at or above
                // PendingActiveInsert counts as pending and the form is left unchanged.
                if (userInfo.ActivityStatus >= (int)UserStatus.PendingActiveInsert)
                {
                    showMessage(true, "This user is in pending status.");
                    return;
                } 
                TextBoxName.Text = userInfo.Name;
                LabelUserID.Text = userInfo.UserID + "";
                txtFullName.Text = userInfo.FullName;
                txtPhoneNo.Text = userInfo.PhoneNo;
                txtEmployee.Text = userInfo.EmployeeId;
                txtEmail.Text = userInfo.EmailAddress;
                LoadLimitTb(userInfo.UserLimits.ToList());
                // Only ActiveUser ticks the box; any other settled status loads as inactive.
                CheckBoxActive.Checked = (userInfo.ActivityStatus == (int)UserStatus.ActiveUser);
                ddlRole.DropdownSelect(userInfo.RoleID.ToString());
                DropDownListBranch.DropdownSelect(userInfo.BranchID.ToString());
                              
            }
            catch (Exception ex) { showMessage(true, ex.Message); }
        }

        protected void btnClear_Click(object sender, EventArgs e)
        {
            Clear();
        }

        private void Clear()
        {
            TextBoxName.Text = LabelUserID.Text = txtPhoneNo.Text = txtFullName.Text = txtEmployee.Text = txtEmail.Text = "";
            // The branch dropdown is not reset here, so its selection remains.
            ddlRole.DropdownSelect("0");
            CheckBoxActive.Checked = false;
            // The limit boxes become "0" rather than empty, so the limit check in AddUpdateUser
            // accepts them.
            ClearLimitTb();
        }


        protected void ButtonUserReport_Click(object sender, EventArgs e)
        {
            List<ReportParameter> rptList = new List<ReportParameter>();
            ReportParameter rptPrm = new ReportParameter();

            ReportDataSource datasource = new ReportDataSource();
            // The data source name must match the dataset name defined in the RDLC, or rendering
            // fails.
            datasource.Name = "UserEFT";
            // "0" is the "All Branch" entry added in loadBranches and selects the all-users query.
            long branchId = long.Parse(ddlBranchReport.SelectedValue);
            IEnumerable<UserEFT> userEftList;
            if (branchId == 0)
            {
                userEftList = userRepository.GetUsersDetails();
            }
            else
            {
                userEftList = userRepository.GetUserByBranchDetails(branchId);
            }

            datasource.Value = userEftList;
            rptList.Add(new ReportParameter("ReportName", "User List"));
            // The path is relative to the application root.
            ReportViewer1.LocalReport.ReportPath = "Admin\\user.rdlc";

            try
            {
                ReportViewer1.LocalReport.EnableExternalImages = true;
                // Clearing first keeps repeated clicks from adding a second data source of the
                // same name.
                ReportViewer1.LocalReport.DataSources.Clear();
                ReportViewer1.LocalReport.DataSources.Add(datasource);
                // Supplies the ReportName parameter with the value "User List"; SetParameters
                // throws if the report does not declare it, and the catch reports that.
                ReportViewer1.LocalReport.SetParameters(rptList.ToArray());
                ReportViewer1.LocalReport.Refresh();
                ReportViewer1.Visible = true;
            }
            catch (Exception ex)
            {
                // The inner exception's message is appended directly after the outer one, with no
                // separator.
                showMessage(true,
                    ex.Message + (ex.InnerException == null ? "" : ex.InnerException.Message));
            }
        }

        protected void btnUnlock_Click(object sender, EventArgs e)
        {
            string message;
            // The unlock is attempted with whatever is in the name box, even an empty one; the
            // displayed text is the repository's message unless the box is blank.
            bool isUnlock = userRepository.UnlockUser(TextBoxName.Text.Trim(), out message);
            showMessage(true, !string.IsNullOrEmpty(TextBoxName.Text.Trim()) ? message : "Please select user");
            if (isUnlock)
            {
                // The mail is sent only when the unlock succeeded and the name still resolves to a
                // user.
                var userInfo = userRepository.GetUserByUserName(TextBoxName.Text.Trim());
                if (userInfo != null)
                {
                    var mailObject = new MailingModel();
                    mailObject.EFTUserName = userInfo.Name;
                    mailObject.OperationDoneBy = UserName;
                    // 24-hour hours combined with an AM/PM designator; for 14:05:09 the time part
                    // reads "14:05:09 PM".
                    mailObject.OperationDateTime = DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss tt");
                    // The transaction account field carries the operation label for this mail type
                    // rather than an account number.
                    mailObject.TransectionAccountNumber = "User-Unlocked";
                    // The user's full name fills both the transaction receiver and the mail
                    // receiver fields.
                    mailObject.TransactionReceiverName =  mailObject.MailReceiverName = userInfo.FullName;
                    mailObject.MailReceiverEmailAddress = userInfo.EmailAddress;
                    MailDistributor.SendMailToSpecific(mailObject, UserId, MailingType.EFTUserUnlock);
                }
            }
        }

        /// <summary>
        /// "0" rather than blank keeps every box parseable for the save validation.
        /// </summary>
        private void ClearLimitTb()
        {
            txtMakeLimitBdt.Text = txtCheckLimitBdt.Text = txtSendLimitBdt.Text = "0";
            txtMakeLimitUsd.Text = txtCheckLimitUsd.Text = txtSendLimitUsd.Text = "0";
            txtMakeLimitEur.Text = txtCheckLimitEur.Text = txtSendLimitEur.Text = "0";
            txtMakeLimitJpy.Text = txtCheckLimitJpy.Text = txtSendLimitJpy.Text = "0";
            txtMakeLimitGbp.Text = txtCheckLimitGbp.Text = txtSendLimitGbp.Text = "0";
            txtMakeLimitCad.Text = txtCheckLimitCad.Text = txtSendLimitCad.Text = "0";
        }


        /// <summary>
        /// Each currency is looked up by its enum name; a missing entry shows "0". Found values are
        /// rounded to two decimals, so a stored 1500.456 displays as "1500.46".
        /// </summary>
        private void LoadLimitTb(List<UserLimit> limits)
        {
            try
            {
                // Zeroing first means that if a later lookup throws, no box keeps a value from the
                // previously loaded user.
                ClearLimitTb();
                var limitBDT = limits.FirstOrDefault(a => a.Currency == Currency.BDT.ToString());
                var limitUSD = limits.FirstOrDefault(a => a.Currency == Currency.USD.ToString());
                var limitEUR = limits.FirstOrDefault(a => a.Currency == Currency.EUR.ToString());
                var limitJPY = limits.FirstOrDefault(a => a.Currency == Currency.JPY.ToString());
                var limitGBP = limits.FirstOrDefault(a => a.Currency == Currency.GBP.ToString());
                var limitCAD = limits.FirstOrDefault(a => a.Currency == Currency.CAD.ToString());

                txtCheckLimitBdt.Text = limitBDT == null ? "0" : Math.Round(limitBDT.CheckerLimit, 2).ToString();
                txtCheckLimitUsd.Text = limitUSD == null ? "0" : Math.Round(limitUSD.CheckerLimit, 2).ToString();
                txtCheckLimitEur.Text = limitEUR == null ? "0" : Math.Round(limitEUR.CheckerLimit, 2).ToString();
                txtCheckLimitJpy.Text = limitJPY == null ? "0" : Math.Round(limitJPY.CheckerLimit, 2).ToString();
                txtCheckLimitGbp.Text = limitGBP == null ? "0" : Math.Round(limitGBP.CheckerLimit, 2).ToString();
                txtCheckLimitCad.Text = limitCAD == null ? "0" : Math.Round(limitCAD.CheckerLimit, 2).ToString();

                txtMakeLimitBdt.Text = limitBDT == null ? "0" : Math.Round(limitBDT.MakerLimit, 2).ToString();
                txtMakeLimitUsd.Text = limitUSD == null ? "0" : Math.Round(limitUSD.MakerLimit, 2).ToString();
                txtMakeLimitEur.Text = limitEUR == null ? "0" : Math.Round(limitEUR.MakerLimit, 2).ToString();
                txtMakeLimitJpy.Text = limitJPY == null ? "0" : Math.Round(limitJPY.MakerLimit, 2).ToString();
                txtMakeLimitGbp.Text = limitGBP == null ? "0" : Math.Round(limitGBP.MakerLimit, 2).ToString();
                txtMakeLimitCad.Text = limitCAD == null ? "0" : Math.Round(limitCAD.MakerLimit, 2).ToString();


                txtSendLimitBdt.Text = limitBDT == null ? "0" : Math.Round(limitBDT.SendLimit, 2).ToString();
                txtSendLimitUsd.Text = limitUSD == null ? "0" : Math.Round(limitUSD.SendLimit, 2).ToString();
                txtSendLimitEur.Text = limitEUR == null ? "0" : Math.Round(limitEUR.SendLimit, 2).ToString();
                txtSendLimitJpy.Text = limitJPY == null ? "0" : Math.Round(limitJPY.SendLimit, 2).ToString();
                txtSendLimitGbp.Text = limitGBP == null ? "0" : Math.Round(limitGBP.SendLimit, 2).ToString();
                txtSendLimitCad.Text = limitCAD == null ? "0" : Math.Round(limitCAD.SendLimit, 2).ToString();
            }
            catch
            {
                // Any exception here leaves all eighteen boxes at "0" and reports it.
                ClearLimitTb();
                showMessage(true, "Limit Not Found");
            }
        }

        /// <summary>
        /// Needs a user loaded through the grid. A blank or non-numeric LabelUserID becomes 0 and
        /// raises "User not selected", which the outer catch shows.
        /// </summary>
        protected void btnReset_Click(object sender, EventArgs e)
        {
            try
            {
                long userId = 0;
                try
                {
                    userId = Convert.ToInt64(LabelUserID.Text);
                }
                catch { userId = 0; }
                if (userId == 0)
                {
                    throw new Exception("User not selected");
                }

                // Records a reset request for the selected id together with the page's UserName;
                // the password itself is not changed here.
                userRepository.ResetPasswordRequest(userId, UserName);
                showMessage(true, "Password reset request successful.");

            }
            catch(Exception ex)
            {
                showMessage(true, ex.Message);
            }
            
        }
    }
}

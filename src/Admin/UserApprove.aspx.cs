using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using EFT_Proj.DAL.EFTModel;
using EFT_Proj.DAL.Repo;
using EFT_Proj.Utilities;
using EFT_Proj.Mailer;
using System.Web.Security;



namespace EFT_Proj.Admin
{
    public partial class UserApprove : SecuredPage
    {
        #region Fields
        private readonly UserRepository userRepository = new UserRepository();
        private readonly LogRepository logRepository;
        #endregion

        #region Ctor
        protected UserApprove()
        {
            // Shares the user repository's DB, so user and log queries run against the same
            // context.
            logRepository = new LogRepository()
            {
                DB = userRepository.DB
            };
        }
        #endregion

        #region Events

        /// <summary>
        /// Page load event.
        /// Check if page is not already loaded, to perform necessary neccessities,
        /// load all users and their status.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Page_Load(object sender, EventArgs e)
        {
            // Runs only on the first request, so postbacks keep the grid selection and the filled
            // form.
            if (!IsPostBack)
            {
                showMessage(false, "");
                LoadUsers();
            }

        }

        private void showMessage(bool isVisible, string message)
        {
            PanelError.Visible = isVisible;
            labelError.Text = message;
        }


        /// <summary>
        /// Show all pending and previously approved users and their status in gridview
        /// Datasource and gridview bind.
        /// </summary>
        private void LoadUsers()
        {
            //To get the List of users, that are pending at new creation state,
            //info updation state, reset updation state 
            var userList = userRepository.SearchUserByStatus(Convert.ToInt32(UserStatus.NewUserPending))
                .Union(userRepository.SearchUserByStatus(Convert.ToInt32(UserStatus.UpdatedPending)))
                .Union(userRepository.SearchUserByStatus(Convert.ToInt32(UserStatus.ResetUserPending)))
                .Union(userRepository.SearchUserByStatus(Convert.ToInt32(UserStatus.UpdatedAciveAllPending)));

            LabelBranch.Text = "Users with Pending status";
            // Union merges the four pending-status lists, and a user appearing in more than one is
            // listed once. The merge is enumerated by DataBind.
            gridviewActive.DataSource = userList;
            gridviewActive.DataBind();
        }


        /// <summary>
        /// Show all pending details about  selected user in text boxes and also those,
        /// that have been previously modified
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void gridviewActive_SelectedIndexChanging(object sender, GridViewSelectEventArgs e)
        {
            try
            {
                //To get selected items user id from gridview 
                var row = gridviewActive.Rows[e.NewSelectedIndex];
                // The user id comes from the grid template's "hdUserID" hidden field. If it is
                // missing or unparsable, the exception ends in the catch below.
                var userIdHidden = (HiddenField)row.FindControl("hdUserID");

                long userID = Convert.ToInt64(userIdHidden.Value);

                //User Info
                var user = userRepository.GetUserByUserID(userID);

                //Getting details of changes that have been made..
                var strFindTxt = "Name:" + user.Name + ",";
                // For user "abc" the log search terms are "Name:abc," and "Password Reset:
                // Name:abc".
                var strFindAllTxt = string.Format("Password Reset: Name:{0}", user.Name);

                //Preparation to run query on action log table to search with formatting, based on users name, and user id
                var altr = logRepository.GetLogLatest((int)Logs.UpdateUser, strFindTxt, strFindAllTxt, "0").FirstOrDefault();

                // Without a matching update log the details are not shown, so nothing about the
                // change is displayed for approval.
                if (altr == null)
                {
                    showMessage(true, "Update log not found.");
                    return;
                }

                //Shows user, who made change, must not be same with user, who is accepting
                if (altr.UserName == UserName)
                {
                    // Maker-checker rule: the user who made the latest logged change cannot
                    // approve it.
                    showMessage(true, "You cannot approve this user");
                    return;
                }

                //Show changes made and user info in designated textboxes and labels
                showMessage(true, Server.HtmlEncode(altr.Details).Replace(",", "<br>"));
                // The log details were HTML-encoded before each comma became "<br>". The inserted
                // breaks are therefore the only markup in the message.
                TextBoxName.Text = user.Name;
                LabelUserID.Text = Convert.ToString(user.UserID);
                txtFullName.Text = user.FullName;
                txtPhoneNo.Text = user.PhoneNo;

                //Load the value of limits on table
                LoadLimitTb(user.UserLimits.ToList());

                // Mirrors AddUpdateUser: NewUserPending and UpdatedAciveAllPending approve to
                // Active, and other pending states approve to Inactive.
                labelStatus.Text = (user.ActivityStatus == (int)UserStatus.NewUserPending ||
                    user.ActivityStatus == (int)UserStatus.UpdatedAciveAllPending) ? "Active" : "Inactive";
                labelRole.Text = userRepository.GetRoles().Where(a => a.RoleID == user.RoleID).FirstOrDefault().RoleName;

            }
            catch (Exception excep)
            {
                showMessage(true, excep.Message);
            }

        }

        /// <summary>
        /// On add user button click event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnAddUser_Click(object sender, EventArgs e)
        {
            AddUpdateUser();
        }

        /// <summary>
        /// Update status to reflect interaction has been made with the user
        /// When First Creation is approved, it has to have a proper Email address for dispatching
        /// Randomly created password send through mail...
        /// </summary>
        private void AddUpdateUser()
        {
            // Both names are required even though approval does not write them back.
            if (string.IsNullOrEmpty(TextBoxName.Text.Trim()) || string.IsNullOrEmpty(txtFullName.Text.Trim()))
            {
                showMessage(true, "Name / Full Name Required.");
                return;
            }

            long userID = 0;
            try
            {
                userID = Convert.ToInt64(LabelUserID.Text);
            }
            catch
            {
                // An empty or non-numeric label becomes 0 and is still looked up. Only a null user
                // stops here.
                userID = 0;
            }

            var user = userRepository.GetUserByUserID(userID);
            if (user == null)
            {
                showMessage(true, "Select A User.");
                return;
            }

            // Read before any update, so the password, mail and mail-type checks below all see the
            // pending status being approved.
            var statusCode = user.ActivityStatus;

            UserStatus status;

            //Determines current avtivity status of the user
            if (statusCode == (int)UserStatus.NewUserPending ||
                statusCode == (int)UserStatus.UpdatedAciveAllPending)
                status = UserStatus.Active;

            else status = UserStatus.Inactive;

            bool isOperationDone;
            string tempPassword = string.Empty;


            //If user Created, generate password and set otherwise let be
            if (statusCode == (int)UserStatus.NewUserPending)
            {
                // Unlike .NET's, Mono's GeneratePassword may give '<' or '&', which sign-in's request
                // validation refuses and the HTML mail garbles.
                do tempPassword = Membership.GeneratePassword(15, 3);
                while (tempPassword.IndexOfAny(new[] { '<', '&' }) >= 0);
                // GeneratePassword(15, 3) gives 15 characters with at least 3 non-alphanumeric.
                // Only the SHA-256 of its ASCII bytes is passed on. The plain text survives only
                // in tempPassword, for the mail.
                isOperationDone = userRepository.UpdateStatusAndPassword(user, status,
                            new SHA256Managed().ComputeHash(Encoding.ASCII.GetBytes(tempPassword)));
            }
            else
            {
                // Approvals other than new-user creation change the status only. The password is
                // left as it is.
                isOperationDone = userRepository.UpdateStatus(user, status);
            }

            if (isOperationDone)
            {
                showMessage(true, TextBoxName.Text + " user creation / modification approved.");
                // The form is cleared and the grid reloaded before mailing, so the approved user
                // leaves the list whether or not a mail is sent.
                Clear();
                LoadUsers();



                //Logic is to prepare object for dispatcher, see if the proper email is iputted
                if (!string.IsNullOrEmpty(user.EmailAddress) && 
                    (statusCode == (int)UserStatus.NewUserPending || statusCode == (int)UserStatus.UpdatedPending))
                // If operation done, and proper email has been inputted, send mail...
                // Only if his account is created or updated..(not reset..)
                {

                    MailingModel mails = new MailingModel
                    {
                        EFTUserName = user.Name,
                        OperationDoneBy = UserName,
                        OperationDateTime = System.DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss tt"),
                        TransectionAccountNumber = "User-Approved",
                        TransactionReceiverName = user.FullName,
                        MailReceiverName = user.FullName,
                        MailReceiverEmailAddress = user.EmailAddress
                    };

                    //Tempassword is sent through this field... goes through CREATE USER
                    if (!string.IsNullOrEmpty(tempPassword))
                        mails.EFTUserPassword = tempPassword;

                    // To determine if the approved information is regarding user creation or updation
                    MailingType mailType;
                    // Uses the pre-approval status: NewUserPending gets the creation mail, and
                    // every other mailed case gets the modification mail.
                    if (statusCode == (int)UserStatus.NewUserPending)
                        mailType = MailingType.ApprovedUserCreation;
                    else
                        mailType = MailingType.ApprovedUserModification;

                    MailDistributor.SendMailToSpecific(mails, UserId, mailType);
                }

            }
            else
            {
                showMessage(true, "User creation / modification approval failed.");
            }
        }

        /// <summary>
        /// Reload page
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void ButtonGetUser_Click(object sender, EventArgs e)
        {
            LoadUsers();
        }

        /// <summary>
        /// Clear seleced input on clear button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnClear_Click(object sender, EventArgs e)
        {
            Clear();
        }

        private void Clear()
        {
            // A chained assignment, so all six fields receive the same empty string.
            TextBoxName.Text =
            LabelUserID.Text =
            txtPhoneNo.Text =
            txtFullName.Text =
            labelRole.Text =
            labelStatus.Text = "";

            ClearLimitTb();
        }

        /// <summary>
        /// Clear limit text boxes
        /// </summary>
        private void ClearLimitTb()
        {
            // Every limit box defaults to "0", the same fallback LoadLimitTb uses for a currency
            // with no limit row.
            txtMakeLimitBdt.Text = txtCheckLimitBdt.Text = txtSendLimitBdt.Text = "0";
            txtMakeLimitUsd.Text = txtCheckLimitUsd.Text = txtSendLimitUsd.Text = "0";
            txtMakeLimitEur.Text = txtCheckLimitEur.Text = txtSendLimitEur.Text = "0";
            txtMakeLimitJpy.Text = txtCheckLimitJpy.Text = txtSendLimitJpy.Text = "0";
            txtMakeLimitGbp.Text = txtCheckLimitGbp.Text = txtSendLimitGbp.Text = "0";
            txtMakeLimitCad.Text = txtCheckLimitCad.Text = txtSendLimitCad.Text = "0";
        }


        /// <summary>
        /// Add to text boxes the currency standard limits for the selected user
        /// </summary>
        /// <param name="limits"> Limit info of the user</param>
        private void LoadLimitTb(List<UserLimit> limits)
        {
            try
            {

                // Cleared first so a currency without a limit row shows "0".
                ClearLimitTb();

                // Matched on the enum name string, for example "USD", and the match is
                // case-sensitive. If a currency has several rows, only the first is used.
                var currBdt = limits.FirstOrDefault(a => a.Currency == Currency.BDT.ToString());
                var currUsd = limits.FirstOrDefault(a => a.Currency == Currency.USD.ToString());
                var currEur = limits.FirstOrDefault(a => a.Currency == Currency.EUR.ToString());
                var currJpy = limits.FirstOrDefault(a => a.Currency == Currency.JPY.ToString());
                var currGbp = limits.FirstOrDefault(a => a.Currency == Currency.GBP.ToString());
                var currCad = limits.FirstOrDefault(a => a.Currency == Currency.CAD.ToString());

                // Rounded to 2 decimals, so 1500.456 shows as "1500.46". ToString uses the current
                // culture's decimal separator.
                txtCheckLimitBdt.Text = currBdt == null ? "0" : Math.Round(currBdt.CheckerLimit, 2).ToString();
                txtCheckLimitUsd.Text = currUsd == null ? "0" : Math.Round(currUsd.CheckerLimit, 2).ToString();
                txtCheckLimitEur.Text = currEur == null ? "0" : Math.Round(currEur.CheckerLimit, 2).ToString();
                txtCheckLimitJpy.Text = currJpy == null ? "0" : Math.Round(currJpy.CheckerLimit, 2).ToString();
                txtCheckLimitGbp.Text = currGbp == null ? "0" : Math.Round(currGbp.CheckerLimit, 2).ToString();
                txtCheckLimitCad.Text = currCad == null ? "0" : Math.Round(currCad.CheckerLimit, 2).ToString();

                txtMakeLimitBdt.Text = currBdt == null ? "0" : Math.Round(currBdt.MakerLimit, 2).ToString();
                txtMakeLimitUsd.Text = currUsd == null ? "0" : Math.Round(currUsd.MakerLimit, 2).ToString();
                txtMakeLimitEur.Text = currEur == null ? "0" : Math.Round(currEur.MakerLimit, 2).ToString();
                txtMakeLimitJpy.Text = currJpy == null ? "0" : Math.Round(currJpy.MakerLimit, 2).ToString();
                txtMakeLimitGbp.Text = currGbp == null ? "0" : Math.Round(currGbp.MakerLimit, 2).ToString();
                txtMakeLimitCad.Text = currCad == null ? "0" : Math.Round(currCad.MakerLimit, 2).ToString();

                txtSendLimitBdt.Text = currBdt == null ? "0" : Math.Round(currBdt.SendLimit, 2).ToString();
                txtSendLimitUsd.Text = currUsd == null ? "0" : Math.Round(currUsd.SendLimit, 2).ToString();
                txtSendLimitEur.Text = currEur == null ? "0" : Math.Round(currEur.SendLimit, 2).ToString();
                txtSendLimitJpy.Text = currJpy == null ? "0" : Math.Round(currJpy.SendLimit, 2).ToString();
                txtSendLimitGbp.Text = currGbp == null ? "0" : Math.Round(currGbp.SendLimit, 2).ToString();
                txtSendLimitCad.Text = currCad == null ? "0" : Math.Round(currCad.SendLimit, 2).ToString();

            }
            catch
            {
                // Any failure resets all eighteen boxes to "0" instead of leaving a partial mix.
                ClearLimitTb();
                showMessage(true, "Limit Not Found");
            }
        }


        #endregion

    }


}

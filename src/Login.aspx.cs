/*
 * Serves the sign-in page. On first load it sends a visitor who already has a user id in session
 * to the home page. Otherwise it gates the Login control on the branch limit and the Stop setting,
 * and shows either the configured notice or a default text. On authenticate it checks the
 * credentials against the local user store, or against a directory server when one is configured.
 * It then loads the local user record, fills the session with identity, branch, role pages, menu,
 * limits and GL accounts, records the session in the shared active-session map and redirects.
 */
using EFT_Proj.DAL;
using EFT_Proj.DAL.EFTModel;
using EFT_Proj.DAL.Repo;
using EFT_Proj.Utilities;
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Security;
using Commlink.Security.CustomTypes;

namespace EFT_Proj
{
    public partial class Login : SecuredPage
    {
        private UserRepository userRepository = new UserRepository();
        private SettingsRepository srepo;
        private LogRepository logRepo;

        /// <summary>
        /// Both repositories are handed the user repository's DB, so settings, logs and users go
        /// through one shared context within a request.
        /// </summary>
        protected Login()
        {
            srepo = new SettingsRepository
            {
                DB = userRepository.DB
            };
            logRepo = new LogRepository
            {
                DB = userRepository.DB
            };
        }

        /// <summary>
        /// Lives only for one request, since ASP.NET builds a new page instance each time; it is
        /// filled from session on load and from the user record on authenticate.
        /// </summary>
        long userID;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Setup runs only on the first GET; on postback the Login control raises Authenticate
            // instead.
            if (!IsPostBack)
            {
                labelBankName.Text = Settings.OwnBankName;
                userID = Session.Get<long>("user_id");
                // Zero is taken to mean no signed-in user; any other id skips the login form
                // entirely.
                if (userID != 0)
                {
                    Response.Redirect("/" + Settings.HomePageLink);
                }
                else
                {
                    // The branch limit check returns early, so the Stop, Message and Notice
                    // settings are not read and the notice label keeps the limit text.
                    if (srepo.BranchLimitExceeded(Application))
                    {
                        LoginUser.Enabled = false;
                        Notice.Text = "Branch Limit Exceeded!!";
                        return;
                    }

                    // Only a Stop value of "1" disables the control and shows the configured
                    // Message; any other value re-enables it and clears the message.
                    if (srepo.GetSettingsValue("Stop").Equals("1"))
                    {
                        LoginUser.Enabled = false;
                        LabelMessage.Text = srepo.GetSettingsValue("Message");
                    }
                    else
                    {
                        LoginUser.Enabled = true;
                        LabelMessage.Text = "";
                    }

                    if (srepo.GetSettingsValue("EnableNotice").Equals("1"))
                    {
                        NotHead.Visible = true;
                        Notice.Text = srepo.GetSettingsValue("Notice");
                    }
                    else
                    {
                        NotHead.Visible = false;
                        Notice.Text = "Please sign in if you already <br />have an account." + @" <h4> Or</h4> Contact IT or Clearing department.";
                    }
                }
            }
        }

        protected void LoginUser_Authenticate(object sender, AuthenticateEventArgs e)
        {
            // Mono still posts a disabled Login control back (logins stopped or branch limit), so it is refused here.
            if (!LoginUser.Enabled) return;
            string userName = LoginUser.UserName;
            string password = LoginUser.Password;

            // An empty ADServer setting selects the local check, which also applies the password
            // policy flag; a non-empty one sends the credentials to that directory server.
            ResultBase loginResult = string.IsNullOrEmpty(Settings.ADServer)
                ? userRepository.CheckLogin(userName, password, Settings.PasswordPolicyEnforce) //normal login
                : DALUtilities.AdLogin(Settings.ADServer, userName, password); //active directory login

            // A result asking for a password change still counts as a successful login; the code
            // is kept in SecStatus further down.
            if (!loginResult.IsError || loginResult.ErrorCode == ErrorCode.PasswordChangeSuggested || loginResult.ErrorCode == ErrorCode.PasswordChangeRequired)
            {
                // The session is always built from the local user record, so credentials accepted
                // by the directory without a matching local user end in User Not Found.
                UserEFT user = userRepository.GetUserByUserName(userName);
                if (user != null)
                {
                    #region Save Used Information On Session
                    userID = user.UserID;
                    e.Authenticated = true;
                    Session["machine_ip"] = GetClientIPAddress();
                    Session["user_id"] = userID;
                    Session["user_name"] = userName;
                    // The role name is stored lowercased, so later comparisons against it must use
                    // lowercase text.
                    Session["user_role"] = user.Role.RoleName.ToLower();
                    Session["user_role_id"] = user.Role.RoleID;
                    Session["glaccount"] = user.Branch.GLAccount;
                    Session["user_full_name"] = user.FullName;
                    Session["branch_rt"] = user.Branch.RoutingNumber;
                    Session["branch_id"] = user.BranchID;
                    Session["branch_is_ad"] = user.Branch.IsAdBranch;
                    Session["branch_code"] = user.Branch.BranchCode;
                    Session["branch_name"] = user.Branch.BranchName;
                    Session["page_list"] = userRepository.GetPagesofRole(user.RoleID);
                    Session["bank_rt"] = user.Branch.Bank.DefaultRoutingNo.subStringOurs(3);
                    Session["UserLimitList"] = user.UserLimits.Select(a => new DAL.Entities.UserLimitEntity
                    {
                        Currency = a.Currency,
                        MakerLimit = a.MakerLimit,
                        CheckerLimit = a.CheckerLimit,
                        SendLimit = a.SendLimit
                    }).ToList();
                    var menulist = new PageRepository { DB = userRepository.DB }.menuBuilderCaldevio(user.RoleID, Settings.HomePageLink);
                    Session["menu"] = menulist;
                    Session["gl_accounts"] = userRepository.GetGlAccountsFromApplication(user.BranchID);
                    DefaultPage = "/" + Settings.HomePageLink;
                    // Each decryption has its own try, so a missing, non-Base64 or undecryptable
                    // setting leaves an empty string in session instead of failing the whole
                    // login.
                    try
                    {
                        string inputerEncPass = srepo.GetSettingsValue(DALSettings.CBS_Inputer_Pass);
                        byte[] inputerEncPassSAlt = Convert.FromBase64String(inputerEncPass);
                        string inputerPass = AESEncrypter.Decrypt(inputerEncPassSAlt, DALSettings.CBS_AES_Key, DALSettings.CBS_AES_IV);
                        Session[DALSettings.CBS_Inputer_Pass] = inputerPass;
                    }
                    catch (Exception ee)
                    {
                        Session[DALSettings.CBS_Inputer_Pass] = "";
                    }

                    try
                    {
                        string authorizersEncPass = srepo.GetSettingsValue(DALSettings.CBS_Authorizer_Pass);
                        byte[] authorizersEncPwSAlt = Convert.FromBase64String(authorizersEncPass);
                        string authorizersPass = AESEncrypter.Decrypt(authorizersEncPwSAlt, DALSettings.CBS_AES_Key, DALSettings.CBS_AES_IV);
                        Session[DALSettings.CBS_Authorizer_Pass] = authorizersPass;
                    }
                    catch (Exception ee)
                    {
                        Session[DALSettings.CBS_Authorizer_Pass] = "";
                    }

                    if (loginResult.ErrorCode == ErrorCode.PasswordChangeSuggested || loginResult.ErrorCode == ErrorCode.PasswordChangeRequired)
                    {
                        SecStatus = (int)loginResult.ErrorCode;
                    }
                    #endregion

                    // The map is keyed by user id, so a newer login by the same user replaces the
                    // session id stored by an earlier one.
                    DALUtilities.ActiveSession[user.UserID] = Session.SessionID;
                    logRepo.AddLog("Logged-in From IP: " + (Session["machine_ip"] ?? "") + " ", ActionType.User_Login, UserName);
                    RedirectFromLoginPage();
                }
                else
                {
                    // Credentials passed but no local user exists under that name.
                    LoginUser.FailureText = "User Not Found";
                    e.Authenticated = false;
                    return;
                }
            }
            else
            {
                LoginUser.FailureText = loginResult.ErrorMessage;
                e.Authenticated = false;
                return;
            }
        }

        private string GetClientIPAddress()
        {
            try
            {
                var heoInput = Request.ServerVariables["HTTP_X_FORWARDED_FOR"];
                if (!string.IsNullOrEmpty(heoInput))
                {
                    var ipArray = heoInput.Split(',');
                    if (ipArray.Length > 0)
                    {
                        return ipArray[0];
                    }
                }

                return Request.ServerVariables["REMOTE_ADDR"];
            }
            catch (Exception)
            {
                return "";
            }
        }
    }
}

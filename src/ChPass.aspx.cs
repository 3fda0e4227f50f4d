/*
 * Code-behind for the password change page: shows the configured password policy and lets the
 * logged-in user replace their password after confirming the current one.
 */
using Commlink.Security.CustomTypes;
using Commlink.Security.User;
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using EFT_Proj.DAL.Repo;
using EFT_Proj.DAL.EFTModel;
using EFT_Proj.Utilities;
using EFT_Proj.DAL;

namespace EFT_Proj
{
    public partial class ChPass : SecuredPage
    {
        private UserRepository userRepo = new UserRepository();

        protected ChPass()
        {
            this.BypassChecking = true;
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                lbusername.Text = UserName;
                TextBoxCurrent.Text = "";

                // The policy string is split before enforcement is checked, so it must be present
                // even when policy is off; the five fields are read only when it is on. E.g.
                // "8;3;90;LU;5" shows length 8, history 3, 90 days, lowercase and uppercase True,
                // number False, and 5 attempts.
                string policy = Application[Settings.PassPolicy] as string;
                string[] policyVariable = policy.Split(';');

                txtPassPolicy.Text = Settings.PasswordPolicyEnforce.Equals("off") ? "Password policy off" :
                     string.Format("Min Length: {0} <br/> Password History: {1}<br/>" +
                    " Password Validity: {2} Days<br/> Lowercase Required: {3}<br/>" +
                    " Uppercase Required: {4}<br/> Number Required: {5}<br/>Max Login Attempt: {6}<br/>",
                    policyVariable[0],
                    policyVariable[1],
                    policyVariable[2],
                    policyVariable[3].Contains("L"),
                    policyVariable[3].Contains("U"),
                    policyVariable[3].Contains("N"),
                    policyVariable[4]); ;
            }
        }

        private void showMessage(bool isVisible, string message)
        {
            PanelError.Visible = isVisible;
            labelResult.Text = message;
        }

        protected void ButtonChange_Click(object sender, EventArgs e)
        {
            labelResult.Text = "";
            // All three boxes are required; after this, the mismatch, old password and policy
            // checks run in that order, and each stops with its own message.
            if (string.IsNullOrEmpty(TextBoxCurrent.Text) || string.IsNullOrEmpty(TextBoxNew1.Text) || string.IsNullOrEmpty(TextBoxNew2.Text))
            {
                showMessage(true, "Input Empty");
                return;
            }

            try
            {
                if (TextBoxNew1.Text != TextBoxNew2.Text)
                {
                    showMessage(true, "New Password Mismatch");
                    return;
                }

                // The user comes from the session's user_id; the typed current password is checked
                // by comparing its GetPasswordByteArray bytes with the stored bytes.
                UserEFT user = userRepo.GetUserByUserID(Convert.ToInt64(Session["user_id"]));
                if (!DALUtilities.CompareBytes(user.Password, DALUtilities.GetPasswordByteArray(TextBoxCurrent.Text)))
                {
                    showMessage(true, "Invalid Old Password");
                    return;
                }

                if (!Settings.PasswordPolicyEnforce.Equals("off"))
                {
                    ResultBase result = UserPolicyEnforcer.DoesPasswordComplyWithPolicy(TextBoxNew1.Text, UserName, true);
                    if (result.IsError)
                    {
                        showMessage(true, result.ErrorMessage);
                        return;
                    }
                }

                var val = userRepo.UpdatePassword(user, DALUtilities.GetPasswordByteArray(TextBoxNew1.Text));

                // History is written only when policy enforcement is on, and only after the update
                // call.
                if (!Settings.PasswordPolicyEnforce.Equals("off"))
                {
                    UserPolicyEnforcer.AddPasswordHistoryInUserProfile(UserName, TextBoxNew1.Text);
                }

                if (val)
                {
                    showMessage(true, "Password Change Successful. Please Login Again.");
                }
                
            }
            catch (Exception ex)
            {
                showMessage(true, ex.Message);
            }
        }
    }
}

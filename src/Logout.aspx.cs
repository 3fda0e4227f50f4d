/*
 * Ends a user's session. It logs the logout with the stored IP and user name, removes the user
 * from the shared active-session map, abandons the session, blanks each login key and redirects to
 * the sign-in page.
 */
using EFT_Proj.DAL.Repo;
using EFT_Proj.Utilities;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace EFT_Proj
{
    public partial class Logout : System.Web.UI.Page
    {
        private LogRepository logRepo = new LogRepository();

        protected void Page_Load(object sender, EventArgs e)
        {
            // The null fallbacks let the log entry be written even when the session has already
            // expired or was never filled.
            logRepo.AddLog("Logged-out From IP: " + (Session["machine_ip"] ?? "") + " ", ActionType.User_Logout, (Session["user_name"] ?? "").ToString());

            //clearing sesson
            DALUtilities.ActiveSession.Remove(Convert.ToInt64(Session["user_id"]));
            // Abandon only takes effect when the request ends and the values stay readable until
            // then, so the keys are also cleared explicitly.
            Session.Abandon();
            Session["machine_ip"] = "";
            Session["user_id"] = "";
            Session["user_name"] = "";
            Session["user_role"] = "";
            Session["user_role_id"] = "";
            Session["glaccount"] = "";
            Session["branch_code"] = "";
            Session["branch_id"] = "";
            Session["branch_name"] = "";
            Session["page_list"] = null;
            Session["menu"] = null;
            Session["bank_rt"] = "";
            Session["gl_accounts"] = null;
            Session["user_full_name"] = "";
            Session["branch_rt"] = "";
            Session[DALSettings.CBS_Inputer_Pass] = "";
            Session[DALSettings.CBS_Authorizer_Pass] = "";

            Response.Redirect("/Login.aspx");
            Response.Cache.SetNoStore();
        }
    }
}

/*
 * Base page that gates each request during initialisation, using values kept in the ASP.NET
 * session. OnInit runs its checks in order: a signed-in user, page access from the session's page
 * list, password status, and one active session per user. A failing check redirects, and
 * Response.Redirect ends the response, so later checks do not run. Derived pages set
 * BypassChecking in their constructors to skip the access and password checks. The properties wrap
 * session keys, so pages read the user, branch and status without handling the keys themselves.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using EFT_Proj.DAL.Entities;
using EFT_Proj.DAL.Repo;
using EFT_Proj.Utilities;

namespace EFT_Proj
{
    public class SecuredPage : Page
    {
        protected string LoginUrl
        {
            get { return "~/Login.aspx"; }
        }

        private bool IsLoginPage
        {
            get
            {
                // Compares only the last path segment, ignoring case, so a Login.aspx in any
                // folder counts.
                return VirtualPathUtility.GetFileName(Request.Path).ToLower() == VirtualPathUtility.GetFileName(LoginUrl.ToLower());
            }
        }
        protected string UserFullName
        {
            get { return Convert.ToString(Session["user_full_name"]); }
            set { Session["user_full_name"] = value; }
        }
        protected string HomeUrl
        {
            get { return "~/" + Settings.HomePageLink; }
        }
        private bool IsHomePage
        {
            get { return VirtualPathUtility.GetFileName(Request.Path).ToLower() == VirtualPathUtility.GetFileName(HomeUrl.ToLower()); }
        }

        protected bool IsAdmin()
        {
            return Session["user_role"].ToString().ToLower().StartsWith("admin");
        }
        protected long UserId
        {
            get { return Convert.ToInt64(Session["user_id"]); }
            set { Session["user_id"] = value; }
        }
        protected string UserName
        {
            get { return Convert.ToString(Session["user_name"]); }
            set { Session["user_name"] = value; }
        }
        protected long BranchId
        {
            get { return Convert.ToInt64(Session["branch_id"]); }
            set { Session["branch_id"] = value; }
        }
        protected string BranchCode
        {
            get { return (string)Session["branch_code"]; }
            set { Session["branch_code"] = value; }
        }
        protected string BranchName
        {
            get { return Session["branch_name"].ToString(); }
            set { Session["branch_name"] = value; }
        }
        protected int SecStatus
        {
            get { return Convert.ToInt32(Session["SecStatus"]); }
            set { Session["SecStatus"] = value; }
        }
        /// <summary>
        /// Looks up the session's limit list for the currency. A missing list, a wrong type or no
        /// match all land in the catch, which returns limits of -1 for that currency.
        /// </summary>
        protected UserLimitEntity UserLimitValue(string currency)
        {
            try
            {
                var sessionLimit = (System.Collections.Generic.List<EFT_Proj.DAL.Entities.UserLimitEntity>)Session["UserLimitList"];
                var limit = sessionLimit.FirstOrDefault(a => a.Currency == currency);
                if (limit == null) throw new Exception();
                return limit;
            }
            catch
            {
                return new UserLimitEntity { Currency = currency, MakerLimit = -1, CheckerLimit = -1, SendLimit = -1 };
            }
        }

        protected string DefaultPage { get; set; }
        protected bool BypassChecking { get; set; }
        protected void RequestLogin()
        {
            Response.Redirect(LoginUrl);
        }

        protected void RedirectFromLoginPage(string targetUrl)
        {
            if (!string.IsNullOrEmpty(UserName))
            {
                Response.Redirect(targetUrl);
            }
        }
        protected void RedirectFromLoginPage()
        {
            RedirectFromLoginPage(DefaultPage);

        }

        protected override void OnInit(EventArgs e)
        {
            if (DesignMode)
            {
                return;
            }
            // Tells browsers and proxies not to store the response.
            Response.Cache.SetNoStore();

            // Keeps the leading slash: "/Reports/About.aspx" gives "/About.aspx".
            string currentPage = Request.Path.Substring(Request.Path.LastIndexOf("/"));

            if ((Context != null) && (Context.Session != null))
            {
                // Runs only when session state exists; an empty user name sends every page except
                // the login page to sign in.
                if (String.IsNullOrEmpty(UserName) && (!IsLoginPage))
                {
                    RequestLogin();
                }
            }

            if ((Context != null) && !IsLoginPage && !BypassChecking)
            {
                UserRepository la = new UserRepository();
                bool CansShow = la.CheckAccess(Session["page_list"], currentPage);
                if (!CansShow)
                {
                    Response.Redirect("/UnAuthorized.aspx");
                }
            }

            
            // The home page gets the password check even when it bypasses the other checks, so an
            // expired or locked user is sent to change the password from there.
            if (((Context != null) && !IsLoginPage && !BypassChecking) || ((Context != null) && IsHomePage))
            {
                if (SecStatus == (int)SecurityStatus.Expired || SecStatus == (int)SecurityStatus.Locked)
                {
                    Response.Redirect("/ChPass.aspx");
                }
            }

            // When concurrent logins are off and the stored active session differs from this one,
            // this session is abandoned and the user is sent back to login.
            var sessionId = DALUtilities.GetActiveSessionId(UserId);
            if(!Settings.ConcurrentLoginAllowed && sessionId != null && !sessionId.Equals(Session.SessionID))
            {
                Session.Abandon();
                RequestLogin();
            }

            base.OnInit(e);
        }

        /// <summary>
        /// Recomputed on every read with a new XML2DB, starting from yesterday's date; About reads
        /// it several times per request.
        /// </summary>
        protected DateTime LastWorkingDate
        {
            get
            {
                return new XML2DB(Application).GetLastWorkingDate(DateTime.Now.Date.AddDays(-1)).Date;
            }
        }
    }
}

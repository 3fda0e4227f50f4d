/*
 * Lists branch messages within a date range and offers each one as a downloadable text file. The
 * constructor resolves the site root and the local output folders. Page_Load sets a default
 * seven-day range and, for admin roles, a branch filter; btShow reruns the same query with the
 * entered dates and branch. When each row binds, the message is written into a text file under the
 * outward temp folder, and that file's path becomes a site-relative link.
 */
using EFT_Proj.DAL.Entities;
using EFT_Proj.DAL.Repo;
using EFT_Proj.Utilities;
using System;
using System.IO;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace EFT_Proj.Message
{
    public partial class ViewMessage : SecuredPage
    {
        BranchRepo branchRepository;

        EFT_Proj.DAL.Repo.MessageRepository messRepo = new EFT_Proj.DAL.Repo.MessageRepository();

        string pathOutward = "";
        string pathOutReturn = "";
        string pathComplete = "";
        string pathExcel = "";
        string siteRoot;
        public ViewMessage()
        {
            // The branch repository shares the message repository's DB instance. If the paths fail
            // to load, the label shows an error and pathExcel stays empty.
            branchRepository = new BranchRepo() { DB = messRepo.DB };
            siteRoot = Server.MapPath("~");
            if (!new SettingsRepository() { DB = messRepo.DB }.getLocalPaths(ref pathOutward, ref pathOutReturn, ref pathComplete))
            {
                lbMessageInfo.Text = "Path Loading Error.";
                return;
            }

            // File names are appended straight to this folder path, with no separator added
            // between them.
            pathExcel = Path.Combine(pathOutward, DALSettings.PATH_out_temp);

        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Skipped on postbacks and whenever the query string carries tbupgrade.
            if (!IsPostBack&&Request.QueryString["tbupgrade"] == null)
            {
                lbMessageInfo.Text = "";

                long branchID = Convert.ToInt64(Session["branch_id"]);
                // The range runs from midnight seven days ago to midnight tomorrow; the end box
                // shows today, one day before ToDate.
                DateTime FromDate = System.DateTime.Now.Date.AddDays(-7);
                DateTime ToDate = System.DateTime.Now.Date.AddDays(1);
                tbStartDate.Text = string.Format("{0:dd/MM/yyyy}", FromDate);
                tbEndDate.Text = string.Format("{0:dd/MM/yyyy}", ToDate.AddDays(-1));
                // Roles whose names start with "admin" in any case get the dropdown, with "All" as
                // id 0 first, and the first query uses branch 0. Other users query with their
                // session branch id.
                if (Session["user_role"].ToString().ToLower( ).StartsWith("admin"))
                {

                    ddlbranchlist.DataTextField = "BranchName";
                    ddlbranchlist.DataValueField = "BranchId";
                    var blist = branchRepository.GetOwnActiveBranches().ToList();

                    blist.Insert(0, new EFT_Proj.DAL.EFTModel.Branch() { BranchId = 0, BranchName = "All" });
                    ddlbranchlist.DataSource = blist;
                    ddlbranchlist.DataBind();

                    branchID = Convert.ToInt64(ddlbranchlist.Items[0].Value);
                    dvBranchList.Visible = true;
                }
                bindToGridView(branchID, FromDate, ToDate);
            }
        }

        /// <summary>
        /// toTime goes to the repository as given, and the label shows the day before it, which
        /// matches the default range where toTime is tomorrow.
        /// </summary>
        private void bindToGridView(long branchID,DateTime fromTime,DateTime toTime)
        {
            var messages = messRepo.readAllCurrentMessage(branchID, fromTime, toTime);
            if (messages.Count() > 0)
            {
                // Count() is evaluated on each call, so the query result is counted twice here.
                lbMessageInfo.Text = "Showing " + messages.Count() + " message(s) from " + fromTime.ToString("dd/MM/yyyy") + " to " + toTime.AddDays(-1).ToString("dd/MM/yyyy") + ". ";
                gvbatch.DataSource = messages;
                gvbatch.DataBind();
            }
            else
            {
                lbMessageInfo.Text = "";
                gvbatch.DataSource = null;
                gvbatch.DataBind();
            }
        }

        protected void gvbatch_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                BranchMessage message = (BranchMessage)e.Row.DataItem;

                string messageBody = string.Format("Message from Admin\n----------------------------\nDate : \t{0:dd-MM-yy hh:mm tt}\n\nSubject : \t{1}\n\nMessage : \t{2} ", message.CreationDate, message.Subject, message.Message);
                // The name is pathExcel, then the message id, then today's day, month and
                // two-digit year, then ".txt". For example, message 42 gets "42" followed by a
                // six-digit day code.
                string pathFile = pathExcel + message.MessageID + string.Format("{0:ddMMyy}.txt", DateTime.Now.Date);

                // An existing file for the same message and day is left as is, so later changes to
                // the message show up only in the next day's file.
                if (!File.Exists(pathFile))
                    File.WriteAllText(pathFile, messageBody);
                HyperLink hpSaveMessage = (HyperLink)e.Row.FindControl("hpSaveMessage");
                // Removing the site root prefix and flipping backslashes gives a site-relative
                // URL. The link resolves only when pathExcel lies under the site root.
                hpSaveMessage.NavigateUrl = "/" + pathFile.Replace(siteRoot, "").Replace("\\","/");
            }
        }
        protected void btShow_Click(object sender, EventArgs e)
        {
            DateTime fromDate; DateTime ToDate;

            DALUtilities.GetDateFromTo(tbStartDate.Text.Trim(), tbEndDate.Text.Trim(), out fromDate,  out ToDate);

            // Uses the dropdown's branch when the filter is shown, and the session branch
            // otherwise.
            long branchID = 0;
            if (dvBranchList.Visible) 
            {
                 branchID = Convert.ToInt64(ddlbranchlist.SelectedValue);
            }
            else
            {
                 branchID = Convert.ToInt64(Session["branch_id"]);
            }
            bindToGridView(branchID, fromDate, ToDate.AddDays(0));
        }
    }
}

/*
 * Sets the text of the access-denied page from the "type" query value by matching it against three
 * setting strings, with a generic message for anything else.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using EFT_Proj.Utilities;

namespace EFT_Proj
{
    public partial class UnAuthorized : Page
    {
        protected void Page_Load(object sender, EventArgs e) {
            try {
                // Get returns null when the key is absent, which matches none of the three strings
                // and so falls through to the generic message.
                string query = Request.QueryString.Get("type");
                if(query == DALSettings.IsBranchUserMakeOpen) {
                    message.Text = "EFT Inward operation for branch is not yet open.";
                }
                else if(query == DALSettings.BranchOutRetTime) {
                    message.Text = "Time for EFT Outward Return is over for today.";
                }
                else if(query == DALSettings.BranchOutMakeEndTime) {
                    message.Text = "Time for EFT Outward Make is over for today.";
                }
                else {
                    message.Text = "You don't have access to the requested page.";
                }
            }catch {
                message.Text = "Exception";
            }
        }
    }
}

/*
 * Shows the log rows of the batch whose id arrives in the query string, or "Not Found" when there
 * are none.
 */
using System;
using EFT_Proj.DAL.Repo;
using EFT_Proj.DAL.EFTModel;
using System.Linq;
using EFT_Proj.Utilities;

namespace EFT_Proj.Outward
{
    public partial class ShowLog : System.Web.UI.Page
    {
        readonly LogRepository logRepo = new LogRepository();

        protected void Page_Load(object sender, EventArgs e)
        {
            // Without an id the page returns before any binding, on postbacks as well.
            var id = Page.Request.QueryString["id"];
            if (string.IsNullOrEmpty(id))
            {
                return;
            }
            if (!IsPostBack)
            {
                var logs = logRepo.GetLogOfBatch(id);
                if (logs == null || logs.Count() < 1)
                {
                    Label1.Text = "Not Found";
                    return;
                }
                Label1.Text = ("Batch " + id);
                gridviewItems.DataBindShortcut(logs);
            }
        }
    }
}

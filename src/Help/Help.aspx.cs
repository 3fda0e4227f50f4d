/*
 * Code-behind for a SecuredPage that turns on BypassChecking when constructed and does no work on
 * load, on first request or on postback.
 */
using System;
using EFT_Proj.Utilities;
using EFT_Proj.DAL.Repo;

namespace EFT_Proj.Help
{
    public partial class Help : SecuredPage
    {
        private BranchRepo branchRepo = new BranchRepo();

        protected Help()
        {
            BypassChecking = true;
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                if (!IsPostBack)
                {
                    
                }
            }
            catch (Exception){}
        }
    }
}

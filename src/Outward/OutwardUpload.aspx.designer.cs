namespace EFT_Proj.Outward
{
    public partial class CreateOutwardXml
    {
        protected global::System.Web.UI.WebControls.DropDownList ddlBranch;
        protected global::System.Web.UI.WebControls.Button btnRefresh;
        protected global::System.Web.UI.WebControls.Button btnFtp;
        protected global::System.Web.UI.WebControls.Panel PanelError;
        protected global::System.Web.UI.WebControls.Label labelError;
        protected global::System.Web.UI.WebControls.GridView gvBatchList;
        protected global::System.Web.UI.WebControls.LinkButton PostBack;
    }
}

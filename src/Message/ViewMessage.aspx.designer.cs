namespace EFT_Proj.Message
{
    public partial class ViewMessage
    {
        protected global::System.Web.UI.ScriptManager ScriptManager1;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divAdminSearch;
        protected global::System.Web.UI.WebControls.TextBox tbStartDate;
        protected global::AjaxControlToolkit.CalendarExtender clStartDate;
        protected global::System.Web.UI.WebControls.Image imStartDate;
        protected global::System.Web.UI.WebControls.TextBox tbEndDate;
        protected global::AjaxControlToolkit.CalendarExtender clEndDate;
        protected global::System.Web.UI.WebControls.Image imEndDate;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl dvBranchList;
        protected global::System.Web.UI.WebControls.DropDownList ddlbranchlist;
        protected global::System.Web.UI.WebControls.Button btShow;
        protected global::System.Web.UI.WebControls.Label lbMessageInfo;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divbatch;
        protected global::System.Web.UI.WebControls.GridView gvbatch;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divnobatch;
        protected global::System.Web.UI.WebControls.Label bnotfound;
    }
}

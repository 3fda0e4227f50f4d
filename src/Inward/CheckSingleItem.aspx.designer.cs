namespace EFT_Proj.Inward
{
    public partial class CheckSingleItem
    {
        protected global::System.Web.UI.ScriptManager ScriptManager1;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divSearchBox;
        protected global::System.Web.UI.WebControls.Label Label1;
        protected global::System.Web.UI.WebControls.TextBox textTraceNo;
        protected global::System.Web.UI.WebControls.TextBox textSettlementDate;
        protected global::System.Web.UI.WebControls.Image Image1;
        protected global::AjaxControlToolkit.CalendarExtender CalendarExtender1;
        protected global::System.Web.UI.WebControls.Button buttonSearch;
        protected global::System.Web.UI.WebControls.GridView gridviewTxList;
        protected global::System.Web.UI.WebControls.LinkButton PostBack;
    }
}

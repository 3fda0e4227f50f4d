namespace EFT_Proj.Inward
{
    public partial class CheckIRItem170
    {
        protected global::System.Web.UI.ScriptManager ScriptManager1;
        protected global::System.Web.UI.UpdatePanel downloadICE;
        protected global::System.Web.UI.WebControls.Panel PanelError;
        protected global::System.Web.UI.WebControls.Label labelError;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divEFTItemList;
        protected global::AjaxControlToolkit.CalendarExtender CalendarExtender1;
        protected global::System.Web.UI.WebControls.TextBox tbsettDate;
        protected global::System.Web.UI.WebControls.Image Image1;
        protected global::System.Web.UI.WebControls.Button ButtonTxList;
        protected global::System.Web.UI.WebControls.GridView gridviewTxList;
        protected global::System.Web.UI.WebControls.GridView gridviewInwardDishonoredReturns;
        protected global::System.Web.UI.WebControls.LinkButton PostBack;
        protected global::System.Web.UI.UpdateProgress updateProgress;
    }
}

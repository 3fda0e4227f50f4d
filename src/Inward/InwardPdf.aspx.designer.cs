namespace EFT_Proj.Inward
{
    public partial class InwardPdf
    {
        protected global::System.Web.UI.ScriptManager ScriptManager1;
        protected global::System.Web.UI.WebControls.TextBox tbsettDate;
        protected global::AjaxControlToolkit.CalendarExtender CalendarExtender1;
        protected global::System.Web.UI.WebControls.Image Image1;
        protected global::System.Web.UI.WebControls.Panel PanelError;
        protected global::System.Web.UI.WebControls.Label labelError;
        protected global::System.Web.UI.WebControls.TextBox txtPrefix;
        protected global::System.Web.UI.WebControls.Button ButtonPrefixUpdate;
        protected global::System.Web.UI.WebControls.TextBox txtStart;
        protected global::System.Web.UI.WebControls.Button ButtonSummary;
        protected global::System.Web.UI.WebControls.GridView gridviewTxList;
        protected global::System.Web.UI.WebControls.Button ButtonGeneratePdfs;
    }

    public partial class NoCProcess140
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.ScriptManager ScriptManager2;
        protected global::System.Web.UI.UpdatePanel UPCheckItem;
        protected global::System.Web.UI.WebControls.HiddenField edrInId;
        protected global::System.Web.UI.WebControls.HiddenField roleTypeControl;
        protected global::System.Web.UI.WebControls.DropDownList comboNoC;
        protected global::System.Web.UI.WebControls.TextBox textCorrectedData;
        protected global::System.Web.UI.WebControls.Panel PanelError;
        protected global::System.Web.UI.WebControls.Label labelError;
        protected global::System.Web.UI.WebControls.Button SendNoC;
    }

    public partial class NoCProcess170
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.ScriptManager ScriptManager2;
        protected global::System.Web.UI.UpdatePanel UPCheckItem;
        protected global::System.Web.UI.WebControls.HiddenField edrInId;
        protected global::System.Web.UI.WebControls.HiddenField roleTypeControl;
        protected global::System.Web.UI.WebControls.DropDownList comboNoC;
        protected global::System.Web.UI.WebControls.TextBox textCorrectedData;
        protected global::System.Web.UI.WebControls.Panel PanelError;
        protected global::System.Web.UI.WebControls.Label labelError;
        protected global::System.Web.UI.WebControls.Button SendNoC;
    }
}

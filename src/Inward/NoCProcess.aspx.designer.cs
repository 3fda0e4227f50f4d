namespace EFT_Proj.Inward
{
    public partial class NoCProcess
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.ScriptManager ScriptManager2;
        protected global::System.Web.UI.UpdatePanel UPCheckItem;
        protected global::System.Web.UI.WebControls.HiddenField edrInId;
        protected global::System.Web.UI.WebControls.DropDownList comboNoC;
        protected global::System.Web.UI.WebControls.TextBox textCorrectedData;
        protected global::System.Web.UI.WebControls.Panel PanelError;
        protected global::System.Web.UI.WebControls.Label labelError;
        protected global::System.Web.UI.WebControls.Button SendNoC;
    }
}

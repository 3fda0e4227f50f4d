namespace EFT_Proj.DDI
{
    public partial class InsertPendingDDI170
    {
        protected global::System.Web.UI.ScriptManager ScriptManager1;
        protected global::System.Web.UI.WebControls.Panel PanelError;
        protected global::System.Web.UI.WebControls.Label labelError;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl Fieldset1;
        protected global::System.Web.UI.WebControls.Label Label2;
        protected global::System.Web.UI.WebControls.DropDownList DDBranchPending;
        protected global::System.Web.UI.WebControls.Label PendingItemCountLbl;
        protected global::System.Web.UI.WebControls.Button PendingItemBtn;
        protected global::System.Web.UI.WebControls.Button DDIItemInsertBtn;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl freeBatches;
        protected global::System.Web.UI.WebControls.Label LabelBank;
        protected global::System.Web.UI.WebControls.GridView gridviewItems;
    }
}

namespace EFT_Proj.Outward
{
    public partial class ParseAckAll
    {
        protected global::System.Web.UI.WebControls.Label labelCount;
        protected global::System.Web.UI.WebControls.TextBox txtCount;
        protected global::System.Web.UI.WebControls.Button btnParseAck;
        protected global::System.Web.UI.WebControls.Panel PanelError;
        protected global::System.Web.UI.WebControls.Label labelError;
        protected global::System.Web.UI.WebControls.GridView gvBatchList;
    }
}

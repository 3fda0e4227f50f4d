namespace EFT_Proj.Admin
{
    public partial class CBSSetting
    {
        protected global::System.Web.UI.WebControls.Panel messagePnl;
        protected global::System.Web.UI.WebControls.Label messageLbl;
        protected global::System.Web.UI.WebControls.TextBox InputerPass1;
        protected global::System.Web.UI.WebControls.TextBox InputerPass2;
        protected global::System.Web.UI.WebControls.TextBox AuthorizerPass1;
        protected global::System.Web.UI.WebControls.TextBox AuthorizerPass2;
    }
}

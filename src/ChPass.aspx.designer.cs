namespace EFT_Proj
{
    public partial class ChPass
    {
        protected global::System.Web.UI.WebControls.Label lbusername;

        protected global::System.Web.UI.WebControls.TextBox TextBoxCurrent;

        protected global::System.Web.UI.WebControls.TextBox TextBoxNew1;

        protected global::System.Web.UI.WebControls.TextBox TextBoxNew2;

        protected global::System.Web.UI.WebControls.Button ButtonChange;

        protected global::System.Web.UI.WebControls.Panel PanelError;

        protected global::System.Web.UI.WebControls.Label labelResult;

        protected global::System.Web.UI.WebControls.Label txtPassPolicy;
    }
}

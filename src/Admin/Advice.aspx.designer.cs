namespace EFT_Proj.Admin
{
    public partial class Advice
    {
        protected global::System.Web.UI.WebControls.TextBox tbFromDate;
        protected global::System.Web.UI.WebControls.Label label;
        protected global::System.Web.UI.WebControls.GridView gridviewItems;
    }
}

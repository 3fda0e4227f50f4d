namespace EFT_Proj.Admin
{
    public partial class phone
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.Panel buttons;
        protected global::System.Web.UI.WebControls.TextBox txt;
        protected global::System.Web.UI.WebControls.Button bdial;
    }
}

namespace EFT_Proj
{
    public partial class UnAuthorized
    {
        protected global::System.Web.UI.WebControls.Label message;
    }
}

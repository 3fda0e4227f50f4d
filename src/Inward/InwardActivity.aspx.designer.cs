namespace EFT_Proj.Inward
{
    public partial class InwardActivity
    {
        protected global::System.Web.UI.ScriptManager ScriptManager1;
        protected global::System.Web.UI.WebControls.TextBox tbsettDate;
        protected global::AjaxControlToolkit.CalendarExtender CalendarExtender1;
        protected global::System.Web.UI.WebControls.Image Image1;
        protected global::System.Web.UI.WebControls.Button ButtonGetItems;
        protected global::System.Web.UI.WebControls.Label output;
    }
}

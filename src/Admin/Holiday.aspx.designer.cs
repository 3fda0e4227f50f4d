namespace EFT_Proj.Admin
{
    public partial class Holiday
    {
        protected global::System.Web.UI.ScriptManager ScriptManager1;
        protected global::System.Web.UI.WebControls.TextBox txtYear;
        protected global::System.Web.UI.WebControls.Button btnGetHoliday;
        protected global::System.Web.UI.WebControls.TextBox txtDate;
        protected global::AjaxControlToolkit.CalendarExtender CalendarExtender1;
        protected global::System.Web.UI.WebControls.Image Image1;
        protected global::System.Web.UI.WebControls.Button btnAddHoliday;
        protected global::System.Web.UI.WebControls.Button btnDelHoliday;
        protected global::System.Web.UI.WebControls.Label lbHolidays;
        protected global::System.Web.UI.WebControls.RadioButtonList RadioFriday;
        protected global::System.Web.UI.WebControls.RadioButtonList RadioSaturday;
    }
}

namespace EFT_Proj.Outward
{
    public partial class OutwardEftExcel170
    {
        protected global::System.Web.UI.ScriptManager ScriptManager1;
        protected global::System.Web.UI.WebControls.Label Label4;
        protected global::System.Web.UI.WebControls.DropDownList ddlCurrency;
        protected global::System.Web.UI.WebControls.DropDownList ddInsertionType;
        protected global::System.Web.UI.WebControls.FileUpload FileUploadExcel;
        protected global::System.Web.UI.WebControls.Button btParseXlsFile;
        protected global::System.Web.UI.WebControls.Label Label1;
        protected global::System.Web.UI.WebControls.Image Image2;
        protected global::System.Web.UI.WebControls.Panel PanelError;
        protected global::System.Web.UI.WebControls.Label labelError;
        protected global::System.Web.UI.WebControls.Label lbEftApplicationType;
        protected global::System.Web.UI.WebControls.Label lbServiceClass;
        protected global::System.Web.UI.WebControls.TextBox tbsettDate;
        protected global::AjaxControlToolkit.CalendarExtender CalendarExtender1;
        protected global::System.Web.UI.WebControls.Image Image1;
        protected global::System.Web.UI.WebControls.Label tbCompanyId;
        protected global::System.Web.UI.WebControls.Label tbCompanyName;
        protected global::System.Web.UI.WebControls.Label tbDescription;
        protected global::System.Web.UI.WebControls.Label tbDiscData;
        protected global::System.Web.UI.WebControls.Label LabelCurrency;
        protected global::System.Web.UI.WebControls.Label SenderBalance;
        protected global::System.Web.UI.WebControls.Label Label2;
        protected global::System.Web.UI.WebControls.Image Image3;
        protected global::System.Web.UI.WebControls.GridView gridviewItems;
        protected global::System.Web.UI.WebControls.Button BtInsertItems;
        protected global::System.Web.UI.WebControls.Button BtnCancelItems;
    }
}

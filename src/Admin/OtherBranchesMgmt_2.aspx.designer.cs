namespace EFT_Proj.Admin
{
    public partial class OtherBranchesMgmt_2
    {
        protected global::System.Web.UI.WebControls.Panel PanelErrorAllBr;

        protected global::System.Web.UI.WebControls.Label labelErrorAllBr;

        protected global::System.Web.UI.WebControls.Label Label1;

        protected global::System.Web.UI.WebControls.Button ButtonMDB;

        protected global::System.Web.UI.WebControls.Label Label4;

        protected global::System.Web.UI.WebControls.FileUpload FileUploadExcel;

        protected global::System.Web.UI.WebControls.Button btParseXlsFile;

        protected global::System.Web.UI.WebControls.Button btReadXlsFile;

        protected global::System.Web.UI.WebControls.DropDownList DropDownListBank;

        protected global::System.Web.UI.WebControls.Button ButtonGetBranches;

        protected global::System.Web.UI.WebControls.Label LabelBank;

        protected global::System.Web.UI.WebControls.Panel Panel1;

        protected global::System.Web.UI.WebControls.GridView gridviewActive;

        protected global::System.Web.UI.WebControls.TextBox txtName;

        protected global::System.Web.UI.WebControls.TextBox txtRoutingNo;

        protected global::System.Web.UI.WebControls.CheckBox CheckBoxValidate;

        protected global::System.Web.UI.WebControls.Button btnAddRt;

        protected global::System.Web.UI.WebControls.Panel PanelError;

        protected global::System.Web.UI.WebControls.Label labelError;

        protected global::System.Web.UI.WebControls.TextBox TextBoxCalculate;

        protected global::System.Web.UI.WebControls.Button ButtonCalculate;

        protected global::System.Web.UI.WebControls.TextBox txtNewBankName;

        protected global::System.Web.UI.WebControls.TextBox txtNewBankShort;

        protected global::System.Web.UI.WebControls.TextBox txtNewBankRTNo;

        protected global::System.Web.UI.WebControls.CheckBox CheckBoxNewBank;

        protected global::System.Web.UI.WebControls.Button ButtonNewBank;

        protected global::System.Web.UI.WebControls.Panel PanelNewBank;

        protected global::System.Web.UI.WebControls.Label labelNewBank;
    }
}

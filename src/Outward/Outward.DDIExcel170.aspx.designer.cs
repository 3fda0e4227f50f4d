namespace EFT_Proj.Outward
{
    public partial class DDIExcel170
    {
        protected global::System.Web.UI.WebControls.DropDownList ddlCurrency;
        protected global::System.Web.UI.WebControls.DropDownList ddInsertionType;
        protected global::System.Web.UI.WebControls.FileUpload FileUploadExcel;
        protected global::System.Web.UI.WebControls.Panel PanelError;
        protected global::System.Web.UI.WebControls.Label labelError;
        protected global::System.Web.UI.WebControls.Label lbEftApplicationType;
        protected global::System.Web.UI.WebControls.Label lbServiceClass;
        protected global::System.Web.UI.WebControls.Label tbCompanyId;
        protected global::System.Web.UI.WebControls.Label tbCompanyName;
        protected global::System.Web.UI.WebControls.Label tbDiscData;
        protected global::System.Web.UI.WebControls.Label tbDescription;
        protected global::System.Web.UI.WebControls.Label LabelCurrency;
        protected global::System.Web.UI.WebControls.Label SenderBalance;
        protected global::System.Web.UI.WebControls.Label tbEffectiveEntryDate;
        protected global::System.Web.UI.WebControls.Label tbValidTillDate;
        protected global::System.Web.UI.WebControls.Label tbFrequency;
        protected global::System.Web.UI.WebControls.GridView gridviewItems;
        protected global::System.Web.UI.WebControls.Button BtInsertItems;
        protected global::System.Web.UI.WebControls.Button BtnCancelItems;
    }
}

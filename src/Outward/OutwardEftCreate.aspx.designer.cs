namespace EFT_Proj.Outward
{
    public partial class OutwardEftCreate
    {
        protected global::System.Web.UI.ScriptManager ScriptManager1;
        protected global::System.Web.UI.WebControls.Label Label1;
        protected global::System.Web.UI.WebControls.Image Image2;
        protected global::System.Web.UI.WebControls.Panel PanelError;
        protected global::System.Web.UI.WebControls.Label labelError;
        protected global::System.Web.UI.WebControls.DropDownList ddlCurrency;
        protected global::System.Web.UI.WebControls.DropDownList eftApplicationType;
        protected global::System.Web.UI.WebControls.DropDownList DropDownListServiceClass;
        protected global::System.Web.UI.WebControls.TextBox tbsettDate;
        protected global::AjaxControlToolkit.CalendarExtender CalendarExtender1;
        protected global::System.Web.UI.WebControls.Image Image1;
        protected global::System.Web.UI.WebControls.TextBox tbCompanyId;
        protected global::System.Web.UI.WebControls.TextBox tbCompanyName;
        protected global::System.Web.UI.WebControls.TextBox tbDescription;
        protected global::System.Web.UI.WebControls.TextBox tbDiscData;
        protected global::System.Web.UI.WebControls.Label LabelSelectedBatchID;
        protected global::System.Web.UI.WebControls.Label LabelItemCount;
        protected global::System.Web.UI.WebControls.Label Label2;
        protected global::System.Web.UI.WebControls.Image Image3;
        protected global::System.Web.UI.UpdatePanel UpdatePanel2;
        protected global::System.Web.UI.WebControls.DropDownList DropDownListBank;
        protected global::System.Web.UI.WebControls.DropDownList DropDownListBranch;
        protected global::System.Web.UI.WebControls.Label labelDist;
        protected global::System.Web.UI.WebControls.DropDownList ddlTransectionType;
        protected global::System.Web.UI.WebControls.TextBox tbRcvAccountNum;
        protected global::System.Web.UI.WebControls.TextBox tbAmount;
        protected global::System.Web.UI.WebControls.Label labelAmountWord;
        protected global::System.Web.UI.WebControls.TextBox tbRcvId;
        protected global::System.Web.UI.WebControls.TextBox tbRcvName;
        protected global::System.Web.UI.WebControls.Label Label4;
        protected global::System.Web.UI.WebControls.Image Image4;
        protected global::System.Web.UI.WebControls.Label lbMaxSenderAcc;
        protected global::System.Web.UI.WebControls.TextBox tbSenderAcc;
        protected global::System.Web.UI.WebControls.Label lbMaxSenderName;
        protected global::System.Web.UI.WebControls.TextBox tbSenderName;
        protected global::System.Web.UI.WebControls.TextBox tbPaymentInfo;
        protected global::System.Web.UI.WebControls.Button btCreateItem;
        protected global::System.Web.UI.WebControls.Panel PanelDeleteItem;
        protected global::System.Web.UI.WebControls.HiddenField DeletedItemId;
        protected global::System.Web.UI.WebControls.Label labelDeleteItem;
        protected global::System.Web.UI.WebControls.Button ButtonDeleteItemYes;
        protected global::System.Web.UI.WebControls.Button ButtonDeleteItemNo;
        protected global::System.Web.UI.WebControls.GridView gridviewItems;
        protected global::System.Web.UI.WebControls.Button ButtonCloseBatch2;
    }
}

namespace EFT_Proj.Outward
{
    public partial class OutwardCheckerOneToMany170
    {
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl freeBatches;
        protected global::System.Web.UI.WebControls.Label LabelBank;
        protected global::System.Web.UI.WebControls.DropDownList ddlBranch;
        protected global::System.Web.UI.WebControls.Button ButtonGetBatches;
        protected global::System.Web.UI.WebControls.GridView gridviewOpenBatches;
        protected global::System.Web.UI.WebControls.Panel PanelError;
        protected global::System.Web.UI.WebControls.Label labelError;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl itemList;
        protected global::System.Web.UI.WebControls.Label Label1;
        protected global::System.Web.UI.WebControls.Label LabelBatchID;
        protected global::System.Web.UI.WebControls.Label LabelBatchNumber;
        protected global::System.Web.UI.WebControls.Label LabelType;
        protected global::System.Web.UI.WebControls.Label LabelCompanyId;
        protected global::System.Web.UI.WebControls.Label LabelCompName;
        protected global::System.Web.UI.WebControls.Label LabelEntryDesc;
        protected global::System.Web.UI.WebControls.Label LabelDiscData;
        protected global::System.Web.UI.WebControls.Label LabelItemCount;
        protected global::System.Web.UI.WebControls.Label LabelCredit;
        protected global::System.Web.UI.WebControls.Label LabelCreditCurrency;
        protected global::System.Web.UI.WebControls.Label LabelDebit;
        protected global::System.Web.UI.WebControls.Label LabelDebitCurrency;
        protected global::System.Web.UI.WebControls.GridView gridviewItems;
        protected global::System.Web.UI.WebControls.Button ButtonUpdateBatch;
        protected global::System.Web.UI.WebControls.Button ButtonUnlockBatch;
    }
}

namespace EFT_Proj.DDI
{
    public partial class DDIOutRemake170
    {
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl freeBatches;
        protected global::System.Web.UI.WebControls.Label LabelBank;
        protected global::System.Web.UI.WebControls.GridView gridviewOpenBatches;
        protected global::System.Web.UI.WebControls.Panel PanelError;
        protected global::System.Web.UI.WebControls.Label labelError;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl itemList;
        protected global::System.Web.UI.WebControls.Label Label1;
        protected global::System.Web.UI.WebControls.Label LabelBatchID;
        protected global::System.Web.UI.WebControls.Label LabelBatchNumber;
        protected global::System.Web.UI.WebControls.Label LabelType;
        protected global::System.Web.UI.WebControls.Label LabelCompanyId;
        protected global::System.Web.UI.WebControls.Label LabelCompanyName;
        protected global::System.Web.UI.WebControls.TextBox tbDescription;
        protected global::System.Web.UI.WebControls.TextBox tbDiscData;
        protected global::System.Web.UI.WebControls.Button ButtonAddUpdateBatch;
        protected global::System.Web.UI.WebControls.GridView gridviewItems;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl FsRemakeForm;
        protected global::System.Web.UI.WebControls.Label Label4;
        protected global::System.Web.UI.WebControls.Image Image3;
        protected global::System.Web.UI.WebControls.Label labelItemID;
        protected global::System.Web.UI.WebControls.Label labelTrace;
        protected global::System.Web.UI.WebControls.TextBox tbReceiveBankBranch;
        protected global::System.Web.UI.WebControls.DropDownList ddlTransectionType;
        protected global::System.Web.UI.WebControls.TextBox tbRcvAccountNum;
        protected global::System.Web.UI.WebControls.TextBox tbAmount;
        protected global::System.Web.UI.WebControls.Label labelAmountWord;
        protected global::System.Web.UI.WebControls.TextBox tbRcvId;
        protected global::System.Web.UI.WebControls.TextBox tbRcvName;
        protected global::System.Web.UI.WebControls.TextBox tbPaymentInfo;
        protected global::System.Web.UI.WebControls.Label lbMaxSenderAcc;
        protected global::System.Web.UI.WebControls.Label LabelSenderAcc;
        protected global::System.Web.UI.WebControls.Label lbMaxSenderName;
        protected global::System.Web.UI.WebControls.Label LabelSenderName;
        protected global::System.Web.UI.WebControls.Button btUpdateItem;
        protected global::System.Web.UI.WebControls.Button btClose;
        protected global::System.Web.UI.WebControls.Button ButtonUpdateBatch;
        protected global::System.Web.UI.WebControls.Button ButtonUnlockBatch;
        protected global::System.Web.UI.WebControls.Panel PanelConfirmation;
        protected global::System.Web.UI.WebControls.Label label2;
        protected global::System.Web.UI.WebControls.Button ButtonYes;
        protected global::System.Web.UI.WebControls.Button ButtonNo;
    }
}

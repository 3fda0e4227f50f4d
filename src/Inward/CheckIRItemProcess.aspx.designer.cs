namespace EFT_Proj.Inward
{
    public partial class CheckIRItemProcess
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.ScriptManager ScriptManager1;
        protected global::System.Web.UI.UpdatePanel UPCheckItem;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden cheque_id;
        protected global::System.Web.UI.WebControls.Label batchno;
        protected global::System.Web.UI.WebControls.Label chequecount;
        protected global::System.Web.UI.WebControls.TextBox tbAdviceNo;
        protected global::System.Web.UI.WebControls.Label LabelItemType;
        protected global::System.Web.UI.WebControls.Label Label3;
        protected global::System.Web.UI.WebControls.Label LabelTraceNumber;
        protected global::System.Web.UI.WebControls.Label Label4;
        protected global::System.Web.UI.WebControls.Label LabelOriginalTraceNumber;
        protected global::System.Web.UI.WebControls.GridView gridviewReceiver;
        protected global::System.Web.UI.WebControls.GridView gridviewOriginator;
        protected global::System.Web.UI.WebControls.Label Label1;
        protected global::System.Web.UI.WebControls.DropDownList comboRejectReasons;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl FieldErrors;
        protected global::System.Web.UI.WebControls.CheckBox CheckBox1;
        protected global::System.Web.UI.WebControls.CheckBox CheckBox2;
        protected global::System.Web.UI.WebControls.CheckBox CheckBox3;
        protected global::System.Web.UI.WebControls.CheckBox CheckBox4;
        protected global::System.Web.UI.WebControls.CheckBox CheckBox5;
        protected global::System.Web.UI.WebControls.CheckBox CheckBox6;
        protected global::System.Web.UI.WebControls.CheckBox CheckBox7;
        protected global::System.Web.UI.WebControls.Panel PanelError;
        protected global::System.Web.UI.WebControls.Label labelError;
        protected global::System.Web.UI.WebControls.Button Return;
    }
}

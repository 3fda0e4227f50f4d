namespace EFT_Proj.Admin
{
    public partial class UserApprove
    {
        protected global::System.Web.UI.WebControls.Button ButtonGetUser;
        protected global::System.Web.UI.WebControls.Label LabelBranch;
        protected global::System.Web.UI.WebControls.Label LabelUserID;
        protected global::System.Web.UI.WebControls.TextBox TextBoxName;
        protected global::System.Web.UI.WebControls.TextBox txtFullName;
        protected global::System.Web.UI.WebControls.TextBox txtPhoneNo;
        protected global::System.Web.UI.WebControls.Label labelRole;
        protected global::System.Web.UI.WebControls.Label labelStatus;
        protected global::System.Web.UI.WebControls.TextBox txtMakeLimitBdt;
        protected global::System.Web.UI.WebControls.TextBox txtCheckLimitBdt;
        protected global::System.Web.UI.WebControls.TextBox txtSendLimitBdt;
        protected global::System.Web.UI.WebControls.TextBox txtMakeLimitUsd;
        protected global::System.Web.UI.WebControls.TextBox txtCheckLimitUsd;
        protected global::System.Web.UI.WebControls.TextBox txtSendLimitUsd;
        protected global::System.Web.UI.WebControls.TextBox txtMakeLimitEur;
        protected global::System.Web.UI.WebControls.TextBox txtCheckLimitEur;
        protected global::System.Web.UI.WebControls.TextBox txtSendLimitEur;
        protected global::System.Web.UI.WebControls.TextBox txtMakeLimitJpy;
        protected global::System.Web.UI.WebControls.TextBox txtCheckLimitJpy;
        protected global::System.Web.UI.WebControls.TextBox txtSendLimitJpy;
        protected global::System.Web.UI.WebControls.TextBox txtMakeLimitGbp;
        protected global::System.Web.UI.WebControls.TextBox txtCheckLimitGbp;
        protected global::System.Web.UI.WebControls.TextBox txtSendLimitGbp;
        protected global::System.Web.UI.WebControls.TextBox txtMakeLimitCad;
        protected global::System.Web.UI.WebControls.TextBox txtCheckLimitCad;
        protected global::System.Web.UI.WebControls.TextBox txtSendLimitCad;
        protected global::System.Web.UI.WebControls.Button btnAddUser;
        protected global::System.Web.UI.WebControls.Button btnClear;
        protected global::System.Web.UI.WebControls.Panel PanelError;
        protected global::System.Web.UI.WebControls.Label labelError;
        protected global::System.Web.UI.WebControls.GridView gridviewActive;
        protected global::System.Web.UI.ScriptManager ScriptManager1;
    }
}

namespace EFT_Proj.Admin
{
    public partial class FTPSettings
    {
        protected global::System.Web.UI.WebControls.Panel PanelError;
        protected global::System.Web.UI.WebControls.Label labelError;
        protected global::System.Web.UI.WebControls.RadioButtonList radioInMake;
        protected global::System.Web.UI.WebControls.TextBox tbORTime;
        protected global::System.Web.UI.WebControls.Button btnFtpUpdate0;
        protected global::System.Web.UI.WebControls.TextBox tbOutMakeTime;
        protected global::System.Web.UI.WebControls.Button btnOutMakeCutoff;
        protected global::System.Web.UI.WebControls.TextBox txtIPAddress;
        protected global::System.Web.UI.WebControls.TextBox txtName;
        protected global::System.Web.UI.WebControls.TextBox txtPassword;
        protected global::System.Web.UI.WebControls.TextBox txtUploadOutward;
        protected global::System.Web.UI.WebControls.TextBox txtUploadOutRet;
        protected global::System.Web.UI.WebControls.Button btnFtpConnect;
        protected global::System.Web.UI.WebControls.Button btnFtpUpdate;
        protected global::System.Web.UI.WebControls.TextBox TextBoxNotice;
        protected global::System.Web.UI.WebControls.Button btnStartStop;
        protected global::System.Web.UI.WebControls.Button btnApp;
    }
}

namespace EFT_Proj.Admin
{
    public partial class ManageGlAccount
    {
        protected global::System.Web.UI.WebControls.HiddenField hfLastSearchedBranchRt;
        protected global::System.Web.UI.WebControls.HiddenField hfLastSearchedCurrency;
        protected global::System.Web.UI.WebControls.DropDownList DropDownListCurrency;
        protected global::System.Web.UI.WebControls.DropDownList DropDownListCurrencySearch;
        protected global::System.Web.UI.WebControls.DropDownList DropDownListTnxType;
        protected global::System.Web.UI.WebControls.DropDownList DropDownListBranch;
        protected global::System.Web.UI.WebControls.DropDownList DropDownListBranchSearch;
        protected global::System.Web.UI.WebControls.Button btnAdd;
        protected global::System.Web.UI.WebControls.Button btnEdit;
        protected global::System.Web.UI.WebControls.Panel PanelError;
        protected global::System.Web.UI.WebControls.Label labelError;
        protected global::System.Web.UI.WebControls.TextBox txtAccNum;
        protected global::System.Web.UI.WebControls.TextBox txtCompanyId;
        protected global::System.Web.UI.WebControls.GridView gvGlAccountList;
    }
}

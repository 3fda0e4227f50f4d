namespace EFT_Proj
{
    public partial class About
    {
        protected global::System.Web.UI.WebControls.Label lblHeader;
        protected global::System.Web.UI.WebControls.RadioButtonList radioDate;
        protected global::System.Web.UI.WebControls.Label lbMessage;
        protected global::System.Web.UI.HtmlControls.HtmlTableCell Bdt1Summary;
        protected global::System.Web.UI.WebControls.Label LabelNetDateBdt;
        protected global::System.Web.UI.WebControls.Label LabelNetAmountBdt;
        protected global::System.Web.UI.WebControls.GridView gridviewItemsBdt;
        protected global::System.Web.UI.HtmlControls.HtmlTableCell Bdt2Summary;
        protected global::System.Web.UI.WebControls.Label LabelNetDateBdt2;
        protected global::System.Web.UI.WebControls.Label LabelNetAmountBdt2;
        protected global::System.Web.UI.WebControls.GridView gridviewItemsBdt2;
        protected global::System.Web.UI.WebControls.PlaceHolder phAdminSummary;
        protected global::System.Web.UI.WebControls.Label Label1;
        protected global::System.Web.UI.WebControls.Label labelPendingXml;
        protected global::System.Web.UI.WebControls.Label labelPendingReturn;
        protected global::System.Web.UI.WebControls.Label labelParsingError;
        protected global::System.Web.UI.WebControls.Label labelRepair;
        protected global::System.Web.UI.WebControls.PlaceHolder phBranchSummary;
        protected global::System.Web.UI.WebControls.Label Label2;
        protected global::System.Web.UI.WebControls.Label labelOutNotSent;
        protected global::System.Web.UI.WebControls.Label labelOutRetNotSent;
        protected global::System.Web.UI.HtmlControls.HtmlTableCell UsdSummary;
        protected global::System.Web.UI.WebControls.Label LabelNetDateUsd;
        protected global::System.Web.UI.WebControls.Label LabelNetAmountUsd;
        protected global::System.Web.UI.WebControls.GridView gridviewItemsUsd;
        protected global::System.Web.UI.HtmlControls.HtmlTableCell GbpSummary;
        protected global::System.Web.UI.WebControls.Label dateGbp;
        protected global::System.Web.UI.WebControls.Label netGbp;
        protected global::System.Web.UI.WebControls.GridView gridviewgbp;
        protected global::System.Web.UI.HtmlControls.HtmlTableCell EurSummary;
        protected global::System.Web.UI.WebControls.Label dateEur;
        protected global::System.Web.UI.WebControls.Label netEur;
        protected global::System.Web.UI.WebControls.GridView gridviewEur;
        protected global::System.Web.UI.HtmlControls.HtmlTableCell JpySummary;
        protected global::System.Web.UI.WebControls.Label dateJpy;
        protected global::System.Web.UI.WebControls.Label netJpy;
        protected global::System.Web.UI.WebControls.GridView gridviewJpy;
        protected global::System.Web.UI.HtmlControls.HtmlTableCell CadSummary;
        protected global::System.Web.UI.WebControls.Label dateCad;
        protected global::System.Web.UI.WebControls.Label netCad;
        protected global::System.Web.UI.WebControls.GridView gridviewCad;
    }
}

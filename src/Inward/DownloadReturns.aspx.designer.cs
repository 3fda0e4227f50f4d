namespace EFT_Proj.Inward
{
    public partial class DownloadReturns
    {
        protected global::System.Web.UI.ScriptManager ScriptManager1;
        protected global::System.Web.UI.UpdatePanel downloadICE;
        protected global::System.Web.UI.WebControls.TextBox TextBoxFileCount;
        protected global::System.Web.UI.WebControls.Button ButtonNewFile;
        protected global::System.Web.UI.WebControls.Label labelFileList;
        protected global::System.Web.UI.WebControls.Button ButtonParseFiles;
        protected global::System.Web.UI.WebControls.GridView gridviewFileList;
        protected global::System.Web.UI.WebControls.GridView gvLoadResult;
    }
}

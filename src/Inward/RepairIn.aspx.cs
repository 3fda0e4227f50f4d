/*
 * Finds one inward item by the numeric ID typed in the search box, shows its amount, account,
 * receiver name, file name, dates, branch and status, and lets a user overwrite the settlement
 * date, branch or status, or delete the item when it is an ORC item. ButtonFind_Click goes through
 * LoadBatchInfo to LoadEdrInfo, which fills the labels. The change handler writes through
 * inTxRepo, keyed by LabelItemId, and then reloads. All three repositories share one DB context.
 */
using System;
using EFT_Proj.Utilities;
using EFT_Proj.DAL.Repo;
using EFT_Proj.DAL.EFTModel;

namespace EFT_Proj.Inward
{
    public class RepairIn : SecuredPage
    {
        private readonly LogRepository logRepo;
        private readonly BranchRepo brRepo;

        protected System.Web.UI.ScriptManager ScriptManager1;
        protected System.Web.UI.WebControls.TextBox TextItemIdFind;
        protected System.Web.UI.WebControls.Button ButtonFind;
        protected System.Web.UI.WebControls.Label LabelItemId;
        protected System.Web.UI.WebControls.Label LabelTraceNo;
        protected System.Web.UI.WebControls.Label LabelAmount;
        protected System.Web.UI.WebControls.Label LabelAcc;
        protected System.Web.UI.WebControls.Label LabelName;
        protected System.Web.UI.WebControls.Label LabelEffectiveDate;
        protected System.Web.UI.WebControls.TextBox TextSettDate;
        protected System.Web.UI.WebControls.Image Image2;
        protected AjaxControlToolkit.CalendarExtender CalendarExtender2;
        protected System.Web.UI.WebControls.Button ButtonSettDate;
        protected System.Web.UI.WebControls.DropDownList ddlOperBranch;
        protected System.Web.UI.WebControls.Button ButtonOperBranch;
        protected System.Web.UI.WebControls.DropDownList ddlStatus;
        protected System.Web.UI.WebControls.Button ButtonStatus;
        protected System.Web.UI.WebControls.Label LabelFileName;
        protected System.Web.UI.WebControls.Button ButtonDeleteReturn;
        protected System.Web.UI.WebControls.Panel PanelError;
        protected System.Web.UI.WebControls.Label labelError;

        private readonly InTransactionRepo inTxRepo = new InTransactionRepo();

        protected RepairIn()
        {
            // Field initializers run before the constructor body, so inTxRepo already exists here;
            // pointing both repositories at its DB makes lookups, edits and the delete share one
            // context.
            logRepo = new LogRepository(){DB=inTxRepo.DB};
            brRepo = new BranchRepo() { DB = inTxRepo.DB };
        }

        #region Events

        protected void Page_Load(object sender, EventArgs e)
        {
            // Lists and labels are filled only on the first request, so postbacks keep the
            // dropdown choices the click handlers read.
            if (!IsPostBack)
            {
                ShowMessage(false, "");
                ClearEdrInfo();
                LoadBranches();
                LoadStatusList();

            }
        }
        private void ClearEdrInfo()
        {
            LabelItemId.Text = LabelTraceNo.Text =
            LabelEffectiveDate.Text = LabelFileName.Text =
            TextSettDate.Text = "";
        }
        private void LoadStatusList()
        {
            // ButtonChange_Click parses the selected value with Convert.ToInt32 and LoadEdrInfo
            // selects it from edrIn.Status, so each value must be a status number as a string.
            ddlStatus.DataBindShortcut(DALUtilities.getNameValueFromEnum(typeof(EFTInStatus)), "name", "value");
        }
        private void LoadBranches()
        {
            ddlOperBranch.DataBindShortcut(brRepo.GetOwnActiveBranches(), "BranchName", "BranchId");
        }
        private string GetBatchInfo()
        {
            return "ID: <b>" + LabelItemId.Text + "</b> No: <b>" + LabelTraceNo.Text + "</b>";
        }
        private void ShowMessage(bool isVisible, string message)
        {
            PanelError.Visible = isVisible;
            labelError.Text = System.Web.HttpUtility.HtmlEncode(message);
        }
        protected void ButtonFind_Click(object sender, EventArgs e)
        {
            LoadBatchInfo(TextItemIdFind.Text);
        }
        private void LoadBatchInfo(string edrIdTxt)
        {
            try
            {
                // Empty or non-numeric text such as 12a, or a number past long's range, makes this
                // throw. That and any failure in the lookup or in LoadEdrInfo end in the catch,
                // which shows the raw text.
                long edrId = Convert.ToInt64(edrIdTxt);
                LoadEdrInfo(inTxRepo.GetEdrBatchInById(edrId));
            }
            catch
            {
                ShowMessage(true, "Error : " + edrIdTxt);
            }

        }
        private void LoadEdrInfo(EdrBatchIn edrIn)
        {
            if (edrIn == null)
            {
                ShowMessage(true, "Not Found");
                ClearEdrInfo();
                return;
            }
            // Shows AmountCr when it is above zero, otherwise AmountDr: AmountCr 0 and AmountDr
            // 150 give 150 followed by the CurrencyStr in brackets.
            LabelAmount.Text = System.Web.HttpUtility.HtmlEncode((edrIn.AmountCr > 0 ? edrIn.AmountCr.ToString() : edrIn.AmountDr.ToString()) + " (" + edrIn.CurrencyStr + ")");
            LabelAcc.Text = System.Web.HttpUtility.HtmlEncode(edrIn.DfiAccountNumber);
            LabelName.Text = System.Web.HttpUtility.HtmlEncode(edrIn.ReceiverName);
            LabelItemId.Text = edrIn.EdrInId.ToString();
            LabelTraceNo.Text = System.Web.HttpUtility.HtmlEncode(edrIn.TraceNumber);
            LabelFileName.Text = System.Web.HttpUtility.HtmlEncode(edrIn.FilenameItem);
            LabelEffectiveDate.Text = string.Format("{0:dd/MM/yyyy}", edrIn.EffectiveEntryDate);
            // The settlement date goes into an editable box in dd/MM/yyyy form; GetDateTime reads
            // it back when ButtonSettDate is clicked.
            TextSettDate.Text = string.Format("{0:dd/MM/yyyy}", edrIn.SettlementDate);
            // A branch not in ddlOperBranch makes this setter throw, and LoadBatchInfo's catch
            // then shows the error.
            ddlOperBranch.SelectedValue = edrIn.BranchIdFK + "";

            // A status not in ddlStatus is dropped by the empty catch, so the earlier selection
            // stays and the item still reports found.
            try
            {
                ddlStatus.SelectedValue = edrIn.Status + "";
            }
            catch
            {

            }

            ShowMessage(true, "Item Found");
        }

        protected void ButtonChange_Click(object sender, EventArgs e)
        {
            try
            {
                DateTime dateTime;
                // One handler serves three buttons; the sender's ID picks the single field written
                // for the item in LabelItemId. An ID matching no case writes nothing yet still
                // reports success.
                switch (((System.Web.UI.WebControls.Button)sender).ID)
                {
                    case "ButtonSettDate":
                        dateTime = GetDateTime(TextSettDate);
                        // GetDateTime falls back to default(DateTime), which equals
                        // DateTime.MinValue, so the write is skipped for that value while the
                        // message still says success.
                        if (dateTime != DateTime.MinValue)
                        {
                            inTxRepo.ChangeEdrInFields(LabelItemId.Text, "SettlementDate", dateTime, UserName);
                        }
                        break;
                    case "ButtonOperBranch":
                        inTxRepo.ChangeEdrInFields(LabelItemId.Text, "BranchIdFK", Convert.ToInt64(ddlOperBranch.SelectedValue), UserName);
                        break;
                    case "ButtonStatus":
                        inTxRepo.ChangeEdrInFields(LabelItemId.Text, "Status", Convert.ToInt32(ddlStatus.SelectedValue), UserName);
                        break;
                    default:
                        break;
                }

                // Reloads from TextItemIdFind, not LabelItemId, so the refreshed labels show the
                // change only when both name the same item.
                LoadBatchInfo(TextItemIdFind.Text);
                ShowMessage(true, "Success : " + ((System.Web.UI.WebControls.Button)sender).ID);
            }
            catch (Exception ex)
            {
                ShowMessage(true, "Exception: " + ((System.Web.UI.WebControls.Button)sender).ID
                                + " : " + ex.Message);
            }
        }
        private DateTime GetDateTime(System.Web.UI.WebControls.TextBox _TextBox)
        {
            return CommonExtensions.getDateFromString(default(DateTime)
                , CommonExtensions.TrimmedText(_TextBox));
        }

        protected void ButtonDeleteReturn_Click(object sender, EventArgs e)
        {
            try
            {
                // An empty LabelItemId, before any item is loaded, makes Convert.ToInt64 throw
                // into the catch.
                long edrId = Convert.ToInt64(LabelItemId.Text);
                var edr = inTxRepo.GetEdrInById(edrId);

                // Only ORC items may be removed; any other type stops here with a message.
                if(edr.ItemType != (int)ItemType.ORC)
                {
                    ShowMessage(true, "Not Outward Return Type : " + LabelItemId.Text);
                    return;
                }
                // Removes the item through the shared context and commits at once with
                // SaveChanges.
                inTxRepo.DB.EdrIns.Remove(edr);
                inTxRepo.DB.SaveChanges();
            }
            catch (Exception ex)
            {
                ShowMessage(true, "Error : " + ex.Message +" : "+ LabelItemId.Text);
            }


        }



        #endregion


    }
}

/*
 * Lists inward IR items for a settlement date and the user's branch, and turns a chosen item into
 * a dishonour return file sent by FTP. The batch and transaction repositories share one DB
 * context. The first load fills static FTP and local-path fields, and later postbacks and file
 * sending read them. LoadItems can copy per-item error text onto the new-items list before
 * binding. Sending a return creates the return entry, names the file, builds its XML in the local
 * return folder and uploads it.
 */
using EFT_Proj.DAL.Repo;
using EFT_Proj.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using EFT_Proj;
using EFT_Proj.Builder;
using EFT_Proj.DAL.EFTModel;


namespace EFT_Proj.Inward
{
    public partial class CheckIRItem170 : SecuredPage
    {
        /// <summary>
        /// Also used as the zero-pad width of EdrOutId in the non-BACH1 file name, so 42 becomes
        /// "0000000042".
        /// </summary>
        protected const int PageSize = 10;
        private InTransactionRepo txrepo;
        private BatchRepository batchRepo = new BatchRepository();

        /// <summary>
        /// txrepo takes batchRepo's DB, so both repositories, and SettingsRepository instances
        /// built from txrepo.DB, work on one context.
        /// </summary>
        protected CheckIRItem170()
        {
            txrepo = new InTransactionRepo() { DB = batchRepo.DB };
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                tbsettDate.Text = $"{LastWorkingDate:dd/MM/yyyy}";

                SettingsRepository SRepo = new SettingsRepository() { DB = txrepo.DB };
                // || short-circuits, so local paths are not read when the FTP settings fail to
                // load; both calls write into the static fields below.
                if (!SRepo.getFtpSettings(ref ip, ref name, ref pass, ref unused, ref ftpUploadPathOutReturn) || !SRepo.getLocalPaths(ref pathOutward_, ref pathOutReturn, ref pathComplete))
                {
                    ShowMessage(true, "Path Loading Error.");
                    return;
                }

                ShowMessage(true, "Path Loaded Successfully");
                LoadItems();
                // ShowMessage replaces the label text, so after a good load only the FTP test
                // result stays visible.
                ShowMessage(true, FtpUtility.TestFtp(DALSettings.FTP_ftp + ip + ftpUploadPathOutReturn, name, pass) ? "FTP OK" : "FTP dOWn");
            }
        }
        protected void ButtonTxList_Click(object sender, EventArgs e)
        {
            LoadItems();
        }

        /// <summary>
        /// errorMessages maps EdrOutId to text shown on matching rows of the new-items grid. Null
        /// or empty leaves the rows as loaded.
        /// </summary>
        private void LoadItems(Dictionary<long, string> errorMessages = null)
        {
            DateTime date = tbsettDate.Text.Trim().getDateFromString();
            // getDateFromString signals an unparsable date with DateTime.MinValue, and the grids
            // are then left unbound.
            if (date.Equals(DateTime.MinValue))
            {
                return;
            }

            // ToList materializes the items, so the ErrorMessage values set below are on the same
            // objects that get bound. Convert.ToInt64 turns a missing branch_id into 0.
            var _btxlist = txrepo.InwardItemsByTypeAndStatusFromOut(date, Convert.ToInt64(Session["branch_id"]), ItemType.IR, EDROutStatus.IRNew).ToList();
            if (errorMessages != null && errorMessages.Keys.Count > 0 && _btxlist != null)
            {
                foreach (var edrBatchOut in _btxlist)
                {
                    // Ids without an entry keep their ErrorMessage; for example, errorMessages {7:
                    // "bad"} changes only the row with EdrOutId 7.
                    if (errorMessages.ContainsKey(edrBatchOut.EdrOutId))
                        edrBatchOut.ErrorMessage = errorMessages[edrBatchOut.EdrOutId];
                }
            }

            gridviewTxList.DataBindShortcut(_btxlist);
            // This grid shows IRDoshonored items followed by CbsError items for the same date and
            // branch.
            gridviewInwardDishonoredReturns.DataBindShortcut(txrepo.InwardItemsByTypeAndStatusFromOut(date, Convert.ToInt64(Session["branch_id"]), ItemType.IR, EDROutStatus.IRDoshonored)
                .Concat(txrepo.InwardItemsByTypeAndStatusFromOut(date, Convert.ToInt64(Session["branch_id"]), ItemType.IR, EDROutStatus.CbsError)));
        }

        protected void pb_Click(object sender, EventArgs e)
        {
            LoadItems();
        }

        private void ShowMessage(bool isVisible, string message)
        {
            PanelError.Visible = isVisible;
            labelError.Text = message;
        }


        /// <summary>
        /// Runs in order: file time and modifier from the sequence, an FTP check, the return entry
        /// for the clicked row, then the file. Each early failure shows a message and stops before
        /// the later steps.
        /// </summary>
        protected void GenerateAndSendDisReturnXml(object sender, EventArgs e)
        {
            try
            {
                SettingsRepository SRepo = new SettingsRepository() { DB = txrepo.DB };
                DateTime now = DateTime.Now;
                string creationTime = "";
                string modifier = "";
                if (!SRepo.GetFileCreationTimeAndModifier(out creationTime, out modifier))
                {
                    ShowMessage(true, "Can't get File Creation Time. Check Sequences:filetime 1-50000");
                    return;
                }

                if (!FtpUtility.TestFtp(DALSettings.FTP_ftp + ip + ftpUploadPathOutReturn, name, pass))
                {
                    ShowMessage(true, "FTP Error." + DALSettings.FTP_ftp + ip + ftpUploadPathOutReturn);
                    return;
                }

                LinkButton tbText = (LinkButton)sender;
                // The EdrOutId comes from the hidden field in the same grid row as the clicked
                // link.
                HiddenField hdEdrOutId = (HiddenField)tbText.Parent.FindControl("hdEdrOutId");
                long edrOutId = Convert.ToInt64(hdEdrOutId.Value);
                // Runs before the file is built; nothing here undoes it if XML creation or upload
                // fails.
                EdrOut edrOut = txrepo.CreateOutDisReturnEntry(edrOutId, Application);
                string filename = "";
                if (Settings.ConfigureBACH1)
                {
                    // D and T are not date format specifiers, so they stay as literal letters
                    // before the date and time parts.
                    filename = $"EFT-RET-{Settings.GetOwnBank()}-{string.Format("{0:DyyyyMMdd-THHmmss}", now)}.xml";
                }
                else
                {
                    filename = $"EFTRet_{DateTime.Now.ToString("yyyyMMdd")}_{Settings.GetOwnBank()}_{edrOut.EdrOutId.ToString().PadLeft(PageSize, '0')}_{(Currency)edrOut.BatchOut.Currency}" + ".xml";
                }

                if (!GenerateReturnXml(creationTime, modifier, edrOut.EdrOutId, filename))
                {
                    // A failed send tints the clicked link light red; GenerateReturnXml has
                    // already shown the error text.
                    tbText.BackColor = System.Drawing.Color.FromArgb(255, 200, 200);
                }
            }
            catch (Exception ex)
            {
                ShowMessage(true, ex.Message);
            }
        }

        private bool GenerateReturnXml(string time, string modifier, long returnEdrId, string filename)
        {
            XMLBuilderReturn xMLBuilderReturn = new XMLBuilderReturn();
            try
            {
                // The path is joined by plain concatenation, so pathOutReturn must already end
                // with a separator.
                xMLBuilderReturn.CreateOutDisReturnXmlFromReturnItems(time, modifier, returnEdrId, pathOutReturn + filename, txrepo);
                string strstatus = "";
                if (!FtpUtility.UploadFile(filename, pathOutReturn, pathComplete, ip, ftpUploadPathOutReturn, name, pass, out strstatus))
                    throw new Exception(strstatus);
                ShowMessage(true, "Successfully Created and Sent: " + filename);
                return true;
            }
            catch (Exception ex)
            {
                ShowMessage(true, "Error Creating/Sending File: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Static, so these values are shared by all requests and users in the app domain rather
        /// than held per page.
        /// </summary>
        private static string pathOutward_ = "";
        private static string pathOutReturn = "";
        private static string pathComplete = "";
        private static string ip = "";
        private static string name = "";
        private static string pass = "";
        private static string unused = "";
        private static string ftpUploadPathOutReturn = "";

    }
}

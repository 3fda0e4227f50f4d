/*
 * Lists the inward ONOC items ready for a NOC for a chosen date and the session branch. A link
 * button in each grid row builds a NOC XML file for that item and uploads it over FTP. FTP
 * credentials and local paths are loaded into static fields on the first page load, and later
 * postbacks reuse them. Sending first checks the file creation settings and whether FTP can be
 * reached. GenerateNoCXml then writes the file under pathOutReturn, UploadFile sends it, and each
 * result is shown in the error panel.
 */
using System;
using System.Drawing;
using System.IO;
using System.Web.UI.WebControls;
using EFT_Proj.Builder;
using EFT_Proj.DAL.Repo;
using EFT_Proj.Utilities;

namespace EFT_Proj.Inward
{
    public partial class NOC : SecuredPage
    {
        /// <summary>
        /// Static, so these values are shared by all instances of the page and keep what the first
        /// load set.
        /// </summary>
        private static string
            pathOutward_ = "",
            pathOutReturn = "",
            pathComplete = "";
        private static string ip = "", name = "", pass = "", unused = "", ftpUploadPathOutReturn = "";

        private InTransactionRepo txrepo = new InTransactionRepo();
        private BatchRepository batchRepo;

        protected NOC()
        {
            // Shares the transaction repository's DB, so both repositories use one context.
            batchRepo = new BatchRepository
            {
                DB = txrepo.DB
            };
        }
        
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                // The default settlement date is the day before today.
                tbsettDate.Text = string.Format("{0:dd/MM/yyyy}", DateTime.Now.AddDays(-1));

                // If either the FTP settings or the local paths fail to load, the item list is not
                // loaded.
                var settRepo = new SettingsRepository {DB = batchRepo.DB};
                //ftp
                if (!settRepo.getFtpSettings(ref ip, ref name, ref pass, ref unused, ref ftpUploadPathOutReturn) ||
                    !settRepo.getLocalPaths(ref pathOutward_, ref pathOutReturn, ref pathComplete))
                {
                    ShowMessage(true, "Path Loading Error.");
                    return;
                }
                ShowMessage(true, "Path Loaded Successfully");

                Initiate();
                ShowItemCount();
            }
        }

        private void Initiate()
        {
            LoadNoCItems();
        }

        private void ShowItemCount()
        {
        }

        protected void ButtonTxList_Click(object sender, EventArgs e)
        {
            Initiate();
        }

        
        private void LoadNoCItems()
        {
            var date = tbsettDate.Text.Trim().getDateFromString();
            if (date.Equals(DateTime.MinValue)) return;

            // Only ONOC items with status InwardNoCReady, for the branch id held in session, are
            // shown.
            gridviewNoCList.DataBindShortcut(txrepo.InwardItemsByTypeAndStatusFromIn(date, Convert.ToInt64(Session["branch_id"]),
                ItemType.ONOC, EFTInStatus.InwardNoCReady, EFTInStatus.Default, EFTInStatus.Default));
        }

       
        protected void GenerateAndSendNoCXml(object sender, EventArgs e)
        {
            try
            {
                //getLastFileCreationTime and modifier
                var settingsRepo = new SettingsRepository {DB = txrepo.DB};

                DateTime now = DateTime.Now;

                string time, modifier;
                // Time and modifier are passed on to the XML builder; without them no file is
                // made.
                if (!settingsRepo.GetFileCreationTimeAndModifier(out time, out modifier))
                {
                    ShowMessage(true, "Can't get File Creation Time. Check Settings:filetime 1-50000");
                    return;
                }

                if (!TestFtp())
                {
                    ShowMessage(true, "FTP Error.");
                    return;
                }

                //event must be link button
                var linkButton = (LinkButton) sender;

                // The item id is read from the nocEdrInId hidden field in the same row as the
                // clicked link.
                var hfsfItemId = (HiddenField) linkButton.Parent.FindControl("nocEdrInId");

                long nocSfItemId = Convert.ToInt64(hfsfItemId.Value);

                // D and T are not date format specifiers, so they stay literal. The name holds the
                // own bank, then D with year, month and day, then T with hour, minute and second.
                var noCXmlFile = "EFT-NOC-" + Settings.GetOwnBank() + "-" +
                                  string.Format("{0:DyyyyMMdd-THHmmss}", now) + ".xml";

                bool success = GenerateNoCXml(time, modifier, nocSfItemId, noCXmlFile);
                if (!success)
                {
                    // A failed create or send tints the clicked link light red.
                    linkButton.BackColor = Color.FromArgb(0xFF, 0xC8, 0xC8);
                }
            }
            catch (Exception)
            {
            }
        }
        
        private bool GenerateNoCXml(string time, string modifier, long returnEdrId, string filename)
        {
            var builder = new XMLNoCBuilder();

            try
            {
                // The file is written to pathOutReturn plus the name, the same folder and name
                // that UploadFile is given.
                if (!builder.CreateNOCFromEdrInItem(time, modifier, returnEdrId, pathOutReturn + filename, txrepo))
                    throw new Exception("XML not generated");
                var error = "";
                if (!UploadFile(filename, out error))
                {
                    ShowMessage(true, "Error Sending File: " + error);
                    return false;
                }
                ShowMessage(true, "Successfully Created and Sent: " + filename);
                return true;
            }
            catch (Exception e)
            {
                ShowMessage(true, "Error Creating File: " + e.Message);
                return false;
            }
        }

        private bool TestFtp()
        {
            try
            {
                var ftp = new FTP(DALSettings.FTP_ftp + ip + ftpUploadPathOutReturn, name, pass) {UseSSL = false};
                // Listing the remote folder serves as the reachability check; any exception counts
                // as failure.
                ftp.GetFileList("", "");
                return true;
            }
            catch
            {
                return false;
            }
        }

        private bool UploadFile(string filename, out string error)
        {
            return FtpUtility.UploadFile(filename, pathOutReturn, pathComplete, ip, ftpUploadPathOutReturn,
                name, pass, out error);
        }

        private void ShowMessage(bool isVisible, string message)
        {
            PanelError.Visible = isVisible;
            labelError.Text = message;
        }
    }
}

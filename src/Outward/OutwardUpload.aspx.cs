/*
 * Lists outward batches for a branch, writes a chosen batch to an XML file in a local outward
 * folder, and uploads that file over FTP, logging both generation and sending. Page_Load reads the
 * FTP settings and local folder paths into instance fields. GenerateOutwardXML builds the file
 * name, has XMLBuilderOut write the file, and puts the name into the row's fifth cell, which
 * CheckOutFolder and SendToPBM read back. A file still present in the outward folder counts as not
 * sent; UploadFile moves it into the complete folder before uploading.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using EFT_Proj.Builder;
using EFT_Proj.DAL.EFTModel;
using EFT_Proj.DAL.Repo;
using EFT_Proj.Utilities;

namespace EFT_Proj.Outward
{
    public partial class CreateOutwardXml : SecuredPage
    {
        private BatchRepository batchRepo = new BatchRepository();
        private OutwardTransRepo outRepo;
        private readonly BranchRepo branchRepo;
        /// <summary>
        /// These paths and FTP credentials belong to this request. They are loaded on every
        /// page load, first load and post back alike.
        /// </summary>
        private string pathOutward = "";
        private string pathOutReturn = "";
        private string pathComplete = "";
        private string ip = "";
        private string name = "";
        private string pass = "";
        private string ftpUploadPathOut = "";
        private string unused = "";

        protected CreateOutwardXml()
        {
            // Both repositories get batchRepo's DB, as do the settings and log repositories
            // created in the handlers.
            branchRepo = RepositoryBase.GetNew<BranchRepo>(batchRepo.DB);
            outRepo = RepositoryBase.GetNew<OutwardTransRepo>(batchRepo.DB);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            SettingsRepository repo = new SettingsRepository() {DB = batchRepo.DB};
            // The && short-circuits, so the local paths are not read when the FTP settings fail to
            // load. On postbacks a failure here is not reported.
            bool pathsLoaded = repo.getFtpSettings(ref ip, ref name, ref pass, ref ftpUploadPathOut, ref unused) &&
                               repo.getLocalPaths(ref pathOutward, ref pathOutReturn, ref pathComplete);
            if (!IsPostBack)
            {
                if (!pathsLoaded)
                {
                    ShowMessage(true, "Path Loading Error.");
                    return;
                }
                ShowMessage(true, "Path Loaded Successfully");
                loadBranchList();
                LoadBatchGridView();
            }
        }

        private void CheckOutFolder()
        {
            foreach (GridViewRow row in gvBatchList.Rows)
            {
                // Cell 4 holds the file name and cell 5 the send status. Only names starting with
                // "EFT" count as files, and both naming schemes in GenerateOutwardXML produce such
                // names.
                var fileName = row.Cells[4].Text;
                //if the file name is empty then it's labeled "-"
                if (string.IsNullOrEmpty(fileName) || (fileName.StartsWith("EFT") == false))
                {
                    row.Cells[5].Text = "-";
                    continue;
                }
                //if the file name is not "-" then it's either Not Sent or Sent
                if (File.Exists(pathOutward + fileName))
                {
                    row.Cells[5].Text = "Not Sent";
                }
                else
                {
                    // Absence from the outward folder alone marks a file Sent; the complete folder
                    // is not consulted here.
                    row.Cells[5].Text = "Sent";
                }
            }
        }

        private void LoadBatchGridView(bool isRefresh = false)
        {
            // Lists batches with the fixed status value 30 for the selected branch; an admin's
            // "All Branches" entry passes branch id 0. Each row's status is then refreshed against
            // the folder.
            gvBatchList.DataBindShortcut(batchRepo.GetBatchOutByStatusAndBranch(Convert.ToInt64(ddlBranch.SelectedValue),
                                                                      30));
            CheckOutFolder();
            if (isRefresh)
            {
                // Only an explicit refresh clears the message, so the path message from the first
                // load stays visible until then.
                ShowMessage(false, "");
            }
        }

        private void loadBranchList()
        {
            ddlBranch.Items.Clear();
            // Admins get every own active branch plus an "All Branches" entry with id 0, which is
            // selected by default; other users get only their own branch.
            if (IsAdmin())
            {
                var branchlist = branchRepo.GetOwnActiveBranches().ToList();
                var branches = branchlist != null ? branchlist.ToList() : new List<Branch>();
                branches.Insert(0, new Branch() { BranchName = "All Branches", BranchId = 0 });
                ddlBranch.DataBindShortcut(branches, "BranchName", "BranchId");
                ddlBranch.SelectedValue = "0";
            }
            else
            {
                ddlBranch.Items.Add(new ListItem(BranchName, BranchId + ""));
            }
        }

        protected void refreshList(object sender, EventArgs e)
        {
            LoadBatchGridView(true);
        }

        protected void SendToPBM(object sender, EventArgs e)
        {
            try
            {
                string message = "Sending: ";
                var item = (LinkButton) sender;
                // hdfileName holds the batch id read from hdBatchOutId. The file name comes from
                // column 4 of the link's row, so a row with no generated file stops at the check
                // below.
                var hdfileName = item.Parent.FindControl("hdBatchOutId") as HiddenField;
                var gvrow = item.Parent.Parent as GridViewRow;
                long outBatchID = Convert.ToInt64(hdfileName.Value);
                string fileName = gvrow.Cells[4].Text;
                if (string.IsNullOrEmpty(fileName) || (fileName.StartsWith("EFT") == false))
                {
                    ShowMessage(true, "No File.");
                    return;
                }
                // The FTP connection is tested before any file is moved, so an unreachable server
                // leaves the file in the outward folder.
                if (TestFtp() == false)
                {
                    ShowMessage(true, "FTP Error.");
                    return;
                }
                string msg = "";
                UploadFile(fileName, out msg);
                message += "ID: " + hdfileName.Value + " File: " + fileName + " Mess: " + msg;
                LogRepository repo = new LogRepository() {DB = batchRepo.DB};
                // The log entry is written whatever UploadFile returned, with its message
                // appended, for example "Sending: ID: 45 File: EFT_... Mess: Upload Error.".
                repo.AddLog(message, ActionType.Outward_XML, UserName);
                ShowMessage(true, msg);
                // Re-reads the folders so the row's status reflects a completed move.
                CheckOutFolder();
            }
            catch (Exception ex)
            {
                ShowMessage(true, "Fatal: " + ex.Message);
            }
        }

        protected void GenerateOutwardXML(object sender, EventArgs e)
        {
            try
            {
                string message = "Generate: ";
                var item = (LinkButton) sender;
                var hdfileName = item.Parent.FindControl("hdBatchOutId") as HiddenField;
                var gvrow = item.Parent.Parent as GridViewRow;
                long outBatchID = Convert.ToInt64(hdfileName.Value);
                XMLBuilderOut xmlOut = new XMLBuilderOut();
                string errorMsg = "";
                string timeOfFileCreation = "";
                string timeModifier = "";
                SettingsRepository repo = new SettingsRepository() {DB = batchRepo.DB};
                // Generation stops if the file creation time and modifier cannot be read from
                // settings.
                if (repo.GetFileCreationTimeAndModifier(out timeOfFileCreation, out timeModifier) == false)
                {
                    ShowMessage(true, "Can't get File Creation Time. Check Settings:filetime 1-50000");
                    return;
                }
                string filename = "";
                
                // With ConfigureBACH1 set, batch 45 becomes
                // "EFT-Out-<bank>-Batch45-D<yyyyMMdd>-T<HHmmss>.xml", where D and T are literal
                // letters. Otherwise it becomes "EFT_<yyyyMMdd>_<bank>_0000000045_<currency>.xml",
                // with the id padded to ten digits and followed by the batch's Currency name.
                if (Settings.ConfigureBACH1)
                {
                    filename = "EFT-Out-" + Settings.GetOwnBank() + "-Batch" + outBatchID + "-" + String.Format("{0:DyyyyMMdd-THHmmss}", DateTime.Now) + ".xml";
                }
                else
                {
                    BatchOut batchOut = batchRepo.GetBatchOutById(outBatchID);
                    filename = "EFT_" + DateTime.Now.ToString("yyyyMMdd") + "_" + Settings.GetOwnBank() + "_" +
                                outBatchID.ToString().PadLeft(10, '0') + "_" + ((Currency)batchOut.Currency) + ".xml";
                }
                // The file is written straight into the outward folder, where CheckOutFolder will
                // show it as Not Sent.
                bool success = xmlOut.CreateXmlFromBatch(timeOfFileCreation, timeModifier, outBatchID, pathOutward + filename, outRepo, out errorMsg);
                if (success == true)
                {
                    ShowMessage(true, "Successfully Created: " + filename);
                    message += "ID: " + hdfileName.Value + " File: " + filename;
                    // Putting the name into cell 4 lets CheckOutFolder below find the new file
                    // without rebinding the grid.
                    gvrow.Cells[4].Text = filename;
                    LogRepository repos = new LogRepository() {DB = batchRepo.DB};
                    repos.AddLog(message, ActionType.Outward_XML, UserName);
                }
                else
                {
                    ShowMessage(true, "Error Creating File: " + errorMsg);
                    // A failed generation tints the clicked link light red.
                    item.BackColor = System.Drawing.Color.FromArgb(255, 200, 200);
                }

                CheckOutFolder();
            } catch (Exception ex)
            {
                ShowMessage(true, "Fatal: " + ex.Message);
            }
        }

        private bool TestFtp()
        {
            try
            {
                // Listing the remote directory serves as the connection test; any exception
                // returns false.
                FTP u1 = new FTP(DALSettings.FTP_ftp + ip + ftpUploadPathOut, name, pass) { UseSSL = false };
                u1.GetFileList("", "");
                return true;
            }
            catch
            { return false; }
        }

        private bool UploadFile(string filename, out string error)
        {
            error = "";
            try
            {
                //File Not Found in Out XML Folder
                if (File.Exists(pathOutward + filename) == false)
                {
                    //File was already sent, so it's not in out folder
                    if (File.Exists(pathOutward + pathComplete + filename))
                    {
                        // A file found in the complete folder was already uploaded, so it is not
                        // sent a second time.
                        error = "Already Sent: " + filename;
                        return false;
                    }
                    //File is not found, in any of the folders
                    error = "File is missing: " + filename;
                    return false;
                }

                //Move to Complete Folder
                try
                {
                    // The file is moved to the complete folder before uploading. If the upload
                    // then fails, it is moved back to the out folder so it can be sent again.
                    File.Move(pathOutward + filename, pathOutward + pathComplete + filename);
                }
                catch
                {
                    error = "Could not move to Complete Folder - " + filename;
                    return false;
                }
                //Upload to FTP
                bool isUploaded = false;
                // If the FTP upload throws, the success check is skipped; the finally block still
                // runs first, and the outer catch then reports the exception.
                try
                {
                    FTP u1 = new FTP(DALSettings.FTP_ftp + ip + ftpUploadPathOut, name, pass);
                    // The complete folder's path is pathComplete appended to pathOutward, the same
                    // join used by the moves and by the already-sent check.
                    FileInfo fi = FileUtil.getFileInfo(pathOutward + pathComplete, filename);
                    isUploaded = u1.UploadFile(fi);
                }
                finally
                {
                    if (isUploaded == false)
                    {
                        File.Move(pathOutward + pathComplete + filename, pathOutward + filename);
                    }
                }

                if (isUploaded == true)
                {
                    error = "Successfully Sent " + filename;
                    return true;
                }
                error = "Upload Error.";
                return false;
            }
            catch (Exception ex)
            {
                // The exception message is followed directly by the inner exception's message, if
                // there is one.
                error = ex.Message + (ex.InnerException == null ? "" : ex.InnerException.Message);
                return false;
            }
        }

        private void ShowMessage(bool isVisible, string message)
        {
            PanelError.Visible = isVisible;
            labelError.Text = message;
        }

        protected void btnRefresh_Click(object sender, EventArgs e)
        {
            LoadBatchGridView(true);
        }

        protected void btnFtp_Click(object sender, EventArgs e)
        {
            // The same connection check that SendToPBM runs before uploading, offered here as a
            // manual button.
            if (TestFtp() == false)
            {
                ShowMessage(true, "FTP Error.");
                return;
            }
            ShowMessage(true, "FTP OK.");
        }
    }
}

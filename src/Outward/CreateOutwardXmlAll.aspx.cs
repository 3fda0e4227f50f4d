/*
 * Turns outward batches in status 30 that have no batch file name into XML files in a local
 * outward folder. It then uploads those files by FTP and moves each sent file into a completed
 * subfolder. FTP and folder settings are loaded into static fields on the first request, and later
 * postbacks rely on them. Generating reads batch ids back from the bound grid. Sending takes
 * EFT*.xml files from the outward folder whatever produced them.
 */
using System;
using System.IO;
using System.Linq;
using EFT_Proj.Builder;
using EFT_Proj.DAL.EFTModel;
using EFT_Proj.DAL.Repo;
using EFT_Proj.Utilities;
using EFT_Proj.DAL.Entities;
using System.Data.Common;

namespace EFT_Proj.Outward
{
    public partial class CreateOutwardXmlAll : SecuredPage
    {
        /// <summary>
        /// These fields are static, so values loaded on a first request survive into postbacks and
        /// are shared across requests. pathComplete is appended to pathOutward, so it names a path
        /// below the outward folder.
        /// </summary>
        private static string pathOutward = "", pathOutReturn = "", pathComplete = "";
        private static string ip = "", name = "", pass = "", ftpUploadPathOut = "", unused = "";
        private EFT_Proj.DAL.Repo.OutwardTransRepo outRepo;

        readonly BatchRepository batchRepo = new BatchRepository();
        protected CreateOutwardXmlAll()
        {
            outRepo = RepositoryBase.GetNew<OutwardTransRepo>(batchRepo.DB);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                var repo = new SettingsRepository { DB = batchRepo.DB };
                // If either the FTP or the local path settings fail to load, only an error message
                // is shown; the grid and the file count stay empty.
                if (!repo.getFtpSettings(ref ip, ref name, ref pass, ref ftpUploadPathOut, ref unused)
                    || !repo.getLocalPaths(ref pathOutward, ref pathOutReturn, ref pathComplete))
                {
                    ShowMessage(true, "Configuration Loading Error.");
                    return;
                }
                ShowMessage(true, "Configuration Loaded Successfully");

                LoadBatchGridView();
                LoadFileCount();
            }
        }

        private void LoadBatchGridView()
        {
            // The row limit comes from txtCount; text that fails to parse falls back to 50 and is
            // written back to the box. A count of zero or less makes Take return no rows.
            int count = 50;
            try
            {
                count = Convert.ToInt32(txtCount.TrimmedText());
            }
            catch
            {
                txtCount.Text = "50";
            }

            var batches = batchRepo.GetBatchOutByStatus(30)
                .Where(i => i.FileNameBatch == null || i.FileNameBatch.Equals("")) //filter already sent batches
                .OrderBy(i => i.BranchIdFK).Take(count);
            gvBatchList.DataBindShortcut(batches);
        }

        protected void refreshList(object sender, System.EventArgs e)
        {
            LoadBatchGridView();
        }

        /// <summary>
        /// Listing the remote upload folder is the connectivity test; any exception counts as
        /// failure.
        /// </summary>
        private bool TestFtp()
        {
            try
            {
                var ftp = new FTP(DALSettings.FTP_ftp + ip + ftpUploadPathOut, name, pass);
                ftp.UseSSL = false;
                ftp.GetFileList("", "");
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns true only when both the upload and the move into the completed folder succeed,
        /// and error carries the outcome text, success included. If a file exists only in the
        /// completed folder, it is reported as already sent. If the upload works but the move
        /// fails, the result is false and the file stays in the outward folder, so the next send
        /// uploads it again.
        /// </summary>
        private bool UploadFile(string filename, out string error)
        {
            error = "";
            try
            {
                if (!File.Exists(pathOutward + filename))
                {
                    if (File.Exists(pathOutward + pathComplete + filename))
                    {
                        error = "Already Sent: " + filename;
                        return false;
                    }
                    else
                    {
                        error = "File is missing: " + filename;
                        return false;
                    }
                }
                var ftp = new FTP(DALSettings.FTP_ftp + ip + ftpUploadPathOut, name, pass);
                var fi = pathOutward.getFileInfo(filename);
                var success = ftp.UploadFile(fi);
                if (success)
                {
                    try
                    {
                        File.Move(pathOutward + filename, pathOutward + pathComplete + filename);
                    }
                    catch
                    {
                        error = "Could not move to Complete Folder - " + filename;
                        return false;
                    }
                    error = "Successfully Sent " + filename;
                    return true;
                }
                else
                {
                    error = "Upload Error." + filename;
                    return false;
                }
            }
            catch (Exception ex)
            {
                error = filename + "::" + ex.Message + (ex.InnerException == null ? "" : ex.InnerException.Message);
                return false;
            }
        }

        private void ShowMessage(bool isVisible, string message)
        {
            PanelError.Visible = isVisible;
            labelError.Text = message;
        }

        private void LoadFileCount()
        {
            // Counts only the top level of the outward folder, so files moved into the completed
            // subfolder drop out of the count.
            lbXmlCount.Text = Directory.GetFiles(pathOutward, "EFT*.xml").Length + " Outward EFT Files";
        }
        protected void btnRefresh_Click(object sender, EventArgs e)
        {
            LoadBatchGridView();
            LoadFileCount();
        }

        protected void btnFtp_Click(object sender, EventArgs e)
        {
            if (!TestFtp())
            {
                ShowMessage(true, "FTP Error.");
                return;
            }
            ShowMessage(true, "FTP OK.");
        }

        protected void btnGenerateXml_Click(object sender, EventArgs e)
        {
            XMLBuilderOut bld = new XMLBuilderOut();
            int ctrError = 0;
            // The second cell of each row holds the batch id. If settings fail for a row, the loop
            // stops without a summary, and files already written stay in place.
            int count = gvBatchList.Rows.Count;
            string arrError = "";
            for (int rwIndex = 0; rwIndex < count; rwIndex++)
            {
                long batchId = Convert.ToInt64(gvBatchList.Rows[rwIndex].Cells[1].Text);
                var repo = new SettingsRepository { DB = batchRepo.DB };
                string settlement, _unused;
                if (!repo.GetFileCreationTimeAndModifier(out settlement, out _unused))
                {
                    ShowMessage(true, "Can't get File Creation Time. Check Settings:filetime 1-50000");
                    return;
                }
                string error;
                string filename = "";
                // Both name formats start with EFT, which matches the pattern used to count and
                // send files. A batch id of 42 is padded to 0000000042, and the currency is
                // written in its enum form.
                if (Settings.ConfigureBACH1)
                    filename = "EFT-Out-" + Settings.GetOwnBank() + "-Batch" + batchId + "-" + string.Format("{0:DyyyyMMdd-THHmmss}", DateTime.Now) + ".xml";
                else
                {
                    var batch = batchRepo.GetBatchOutById(batchId);
                    filename = "EFT_" + DateTime.Now.ToString("yyyyMMdd") + "_" + Settings.GetOwnBank() + "_" + batchId.ToString().PadLeft(10, '0') + "_" + (Currency)batch.Currency + ".xml";
                }

                var res = bld.CreateXmlFromBatch(settlement, _unused, batchId, pathOutward + filename, outRepo, out error);
                arrError += " :: " + error;
                if (!res) ctrError++;
            }
            // The success count is rows minus failures; every row's error text, empty or not, is
            // joined with " :: ".
            ShowMessage(true, (count - ctrError) + " XML generated. " + ctrError + " failed. " + arrError);
            LoadBatchGridView();
            LoadFileCount();
        }

        protected void btnSendAll_Click(object sender, EventArgs e)
        {
            if (!TestFtp())
            {
                ShowMessage(true, "FTP Error.");
                return;
            }

            string[] allfiles = Directory.GetFiles(pathOutward, "EFT*.xml");
            int ctr = 0;
            bool anyError = false;
            string arrError = "";
            // Sending stops at the first failure and reports only that error. Files before it are
            // already uploaded and moved; files after it wait for the next run.
            foreach (var file in allfiles)
            {
                string filename = Path.GetFileName(file);
                var success = UploadFile(filename, out string error);
                if (!success)
                {
                    anyError = true;
                    arrError = error;
                    break;
                }
                ctr++;
            }
            ShowMessage(true, ctr + " files sent. " + (anyError ? "Failed:" + arrError : ""));
        }
    }
}

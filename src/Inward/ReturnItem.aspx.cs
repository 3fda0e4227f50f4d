/*
 * Shows inward items awaiting return for a branch and a settlement date, and builds, uploads and
 * tracks return and NoC XML files over FTP. The first GET loads FTP settings and local paths into
 * static fields, and every later handler reads them. Initiate fills three grids, and the row
 * buttons call GenerateAndSendReturnXml or GenerateAndSendNoCXml. Each of these tests FTP, builds
 * the file in the out-return folder, moves it into Complete and uploads it from there. A
 * successful return upload sets the item's status to ReturnXmlFileSent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EFT_Proj.DAL;
using System.Web.UI.WebControls;
using EFT_Proj.Utilities;
using EFT_Proj.DAL.Repo;
using System.IO;
using System.Drawing;
using EFT_Proj.DAL.EFTModel;
using EFT_Proj.Builder;

namespace EFT_Proj.Inward
{
    public partial class ReturnItem : SecuredPage
    {
        /// <summary>
        /// Owns the database context that the repositories below share.
        /// </summary>
        private readonly InTransactionRepo txrepo = new InTransactionRepo();
        private BatchRepository batchRepo;
        private BranchRepo branchRepo;
        protected ReturnItem()
        {
            // Giving both repositories txrepo's DB keeps every query and update on this page on
            // one context.
            batchRepo = new BatchRepository() { DB = txrepo.DB };
            branchRepo = new BranchRepo() { DB = txrepo.DB };
        }
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                tbsettDate.Text = DateTime.Now.ToString("dd/MM/yyyy");
                SettingsRepository repo = new SettingsRepository() { DB = batchRepo.DB };
                // The || short-circuits, so local paths are not read when the FTP settings fail,
                // and either failure leaves the grids unbound.
                if (!repo.getFtpSettings(ref ip, ref name, ref pass, ref unused, ref ftpUploadPathOutReturn) ||
                    !repo.getLocalPaths(ref pathOutward_, ref pathOutReturn, ref pathComplete))
                {
                    ShowMessage(true, "Path Loading Error.");
                    return;
                }
                // ShowItemCount replaces this text soon after, because both write the same label.
                ShowMessage(true, "Path Loaded Successfully");
                LoadBranches();
                Initiate();
                ShowItemCount();
            }
        }
        private void LoadBranches()
        {
            // Admins pick from their own active branches, starting on their own branch. Other
            // users get only their branch, so every load filtered by ddlBranch uses it.
            if (IsAdmin())
            {
                IEnumerable<Branch> listBranch = branchRepo.GetOwnActiveBranches();
                ddlBranch.DataBindShortcut(listBranch, "BranchName", "BranchId");
                ddlBranch.SelectedValue = BranchId + "";
            }
            else
            {
                ddlBranch.Items.Clear();
                ddlBranch.Items.Add(new ListItem(BranchName, BranchId + ""));
            }
        }
        private void Initiate()
        {
            // These read ddlBranch.SelectedValue, so the dropdown must be filled first, and
            // ShowItemCount must run afterwards.
            LoadRejectedItems();
            LoadNoCItems();
            LoadSentItems();
        }
        /// <summary>
        /// This casts the DataSource that the load methods just bound, so it must run after
        /// Initiate in the same request, and counts a grid that was not bound as zero.
        /// </summary>
        private void ShowItemCount()
        {
            int count1 = gridviewTxList.DataSource == null ? 0 : ((IEnumerable<EdrBatchIn>)gridviewTxList.DataSource).Count();
            int count2 = gridviewSent.DataSource == null ? 0 : ((IEnumerable<EdrBatchIn>)gridviewSent.DataSource).Count();
            this.ShowMessage(true, "Items: " + count1 + ". Sent: " + count2);
        }
        private void LoadSentItems()
        {
            DateTime settlementdate = tbsettDate.Text.Trim().getDateFromString();
            // A date that getDateFromString turns into DateTime.MinValue leaves the sent grid as
            // it was.
            if (settlementdate.Equals(DateTime.MinValue))
                return;
            // Each type is sorted by branch and then appended, so every OR row comes before any
            // OCDR row: OR rows for branches B and A plus an OCDR row for A come out as OR-A,
            // OR-B, OCDR-A.
            gridviewSent.DataBindShortcut(txrepo.InwardItemsByTypeAndStatusFromIn(settlementdate, Convert.ToInt64(ddlBranch.SelectedValue), ItemType.OR,
                EFTInStatus.ReturnXmlFileSent).OrderBy(i => i.BranchName).
                Concat(txrepo.InwardItemsByTypeAndStatusFromIn(settlementdate, Convert.ToInt64(ddlBranch.SelectedValue), ItemType.OCDR,
                EFTInStatus.ReturnXmlFileSent).OrderBy(i => i.BranchName)));
        }
        protected void ButtonTxList_Click(object sender, EventArgs e)
        {
            Initiate();
            ShowItemCount();
        }
        private void LoadNoCItems()
        {
            DateTime settlementdate = tbsettDate.Text.Trim().getDateFromString();
            if (settlementdate.Equals(DateTime.MinValue))
                return;
            // No branch is passed, so NoC items are filtered by date, type and status only.
            gridviewNoCList.DataBindShortcut(txrepo.InwardItemsByTypeAndStatusFromIn(settlementdate, ItemType.ONOC, EFTInStatus.InwardNoCReady).OrderBy(i => i.BranchName));
        }
        private void LoadRejectedItems()
        {
            // There is no date filter. In and IDR items with status ReturnXmlFileGenerated or
            // InwardCheckerReturnedFinal are taken, each group sorted by branch and appended in
            // this order. These two statuses are the two cases GenerateAndSendReturnXml handles.
            gridviewTxList.DataBindShortcut(
                txrepo.InwardItemsByTypeAndStatusFromIn(Convert.ToInt64(ddlBranch.SelectedValue), ItemType.In,
                EFTInStatus.ReturnXmlFileGenerated).OrderBy(i => i.BranchName).
                Concat(txrepo.InwardItemsByTypeAndStatusFromIn(Convert.ToInt64(ddlBranch.SelectedValue), ItemType.In,
                EFTInStatus.InwardCheckerReturnedFinal).OrderBy(i => i.BranchName)).
                Concat(txrepo.InwardItemsByTypeAndStatusFromIn(Convert.ToInt64(ddlBranch.SelectedValue), ItemType.IDR,
                EFTInStatus.ReturnXmlFileGenerated).OrderBy(i => i.BranchName)).
                Concat(txrepo.InwardItemsByTypeAndStatusFromIn(Convert.ToInt64(ddlBranch.SelectedValue), ItemType.IDR,
                EFTInStatus.InwardCheckerReturnedFinal).OrderBy(i => i.BranchName)));
        }
        private bool TestFtp()
        {
            try
            {
                // Any failure to build the client or to list the remote folder counts as
                // unreachable, and the listing itself is thrown away.
                FTP ftp = new FTP(DALSettings.FTP_ftp + ip + ftpUploadPathOutReturn, name, pass);
                ftp.UseSSL = false;
                var list = ftp.GetFileList("", "");
                return true;
            }
            catch
            {
                return false;
            }
        }
        protected void GenerateAndSendReturnXml(object sender, EventArgs e)
        {
            try
            {
                SettingsRepository repo = new SettingsRepository() { DB = txrepo.DB };
                string Time, modifier;
                // Time and modifier go to the XML builder, and without them nothing is attempted.
                if (!repo.GetFileCreationTimeAndModifier(out Time, out modifier))
                {
                    ShowMessage(true, "Can't get File Creation Time. Check Sequences:filetime 1-50000");
                    return;
                }

                DateTime now = DateTime.Now;
                //FTP Connection Test First.
                if (!TestFtp())
                {
                    ShowMessage(true, "FTP Error." + DALSettings.FTP_ftp + ip + ftpUploadPathOutReturn);
                    return;
                }

                LinkButton lk = (LinkButton)(sender);
                // The item id comes from a hidden field in the same container as the clicked link.
                HiddenField hdEdrInId = (HiddenField)lk.Parent.FindControl("hdEdrInId");
                GridViewRow gr = (GridViewRow)(lk.Parent.Parent);
                long returnEdrId = Convert.ToInt64(hdEdrInId.Value);

                // The next step depends on the status of the EdrIn returned here:
                // InwardCheckerReturnedFinal builds and sends a new file, and
                // ReturnXmlFileGenerated re-sends the existing one.
                EdrIn edrItem = txrepo.CreateEdrReturnEntry(returnEdrId, this.Application);

                if (edrItem.Status == (int)EFTInStatus.InwardCheckerReturnedFinal)
                {
                    string filename = "";
                    if (Settings.ConfigureBACH1)
                    {
                        // D and T are not DateTime format specifiers, so they are copied as they
                        // are in front of the date part and the time part.
                        filename = "EFT-RET-" + Settings.GetOwnBank() + "-" + now.ToString("DyyyyMMdd-THHmmss") +
                                 ".xml";
                    }
                    else
                    {
                        // Id 123 pads to 0000000123, and the stored currency number is cast to
                        // Currency so that its enum name ends the file name.
                        filename = "EFTRet_" + System.DateTime.Now.ToString("yyyyMMdd") + "_" + Settings.GetOwnBank() +
                                   "_" + edrItem.EdrInId.ToString().PadLeft(10, '0') + "_" +
                                   (Currency)edrItem.BatchIn.Currency + ".xml";
                    }
                    if (!GenerateReturnXml(Time, modifier, edrItem.EdrInId, filename))
                    {
                        // Light red marks the failed row's link in this response.
                        lk.BackColor = Color.FromArgb(0xff, 0xc8, 0xc8);

                        txrepo.AddLog(edrItem.EdrInId + " Return XML generation Failed", ActionType.Outward_Return, this.UserName);
                    }
                    else
                    {
                        txrepo.AddLog(edrItem.EdrInId + "", ActionType.Outward_Return, this.UserName);
                    }
                }
                else if (edrItem.Status == (int)EFTInStatus.ReturnXmlFileGenerated)
                {
                    string Error;
                    // Retry mode expects the earlier file to be in Complete already and does not
                    // move it again.
                    bool success = UploadFile(edrItem.FilenameItem, out Error, true);
                    if (success)
                    {
                        // Only a successful re-upload moves the status forward, and a failure
                        // shows nothing and logs nothing here.
                        txrepo.UpdateEdrInReturnStatus(edrItem.EdrInId, EFTInStatus.ReturnXmlFileSent);
                        txrepo.AddLog(edrItem.EdrInId + "", ActionType.Outward_Return, this.UserName);
                    }
                }

                // Rebinds the grids but skips ShowItemCount, so the message set above stays
                // visible.
                Initiate();
            }
            catch (Exception ex)
            {
                ShowMessage(true, ex.Message);
            }
        }
        /// <summary>
        /// Status changes to sent only when the upload succeeds, and a failed upload shows the
        /// error and returns false.
        /// </summary>
        private bool GenerateReturnXml(string time, string modifier, long returnEdrId, string filename)
        {
            XMLBuilderReturn xmlbuilder = new XMLBuilderReturn();
            try
            {
                // The builder writes into the out-return folder, and UploadFile then moves the
                // file to Complete before sending.
                bool created = xmlbuilder.CreateReturnXmlFromReturnItem(time, modifier, returnEdrId, pathOutReturn + filename, this.txrepo);
                if (!created)
                    throw new Exception("XML not generated");
                string Error;
                bool success = UploadFile(filename, out Error);
                if (!success)
                    throw new Exception(Error);
                txrepo.UpdateEdrInReturnStatus(returnEdrId, EFTInStatus.ReturnXmlFileSent);
                ShowMessage(true, "Successfully Created and Sent: " + filename);
                return true;
            }
            catch (Exception e)
            {
                ShowMessage(true,"Error Creating/Sending File: " + e.Message);
                return false;
            }
        }
        /// <summary>
        /// Non-retry mode moves the file from pathOutReturn into pathOutReturn + pathComplete, and
        /// retry mode only checks that it is there. Paths are joined by plain concatenation, so the
        /// stored values must carry their own separators. On success, error holds a success text
        /// that the callers do not show.
        /// </summary>
        private bool UploadFile(string filename, out string error, bool retry = false)
        {
            error = "";
            try
            {
                try
                {
                    if (!retry)
                        File.Move(pathOutReturn + filename, pathOutReturn + pathComplete + filename);
                    else
                        if (!System.IO.File.Exists(pathOutReturn + pathComplete + filename))
                            throw new Exception("Not found (retry)");
                }
                catch { error = "Could not move to Complete Folder"; return false; }

                FTP ftp = new FTP(DALSettings.FTP_ftp + ip + ftpUploadPathOutReturn, name, pass);
                var files = FileUtil.getFileInfo(pathOutReturn + pathComplete, filename);
                // Uploads the copy found in the Complete folder, and false covers both a missing
                // file and a connection error.
                var uploaded = ftp.UploadFile(files);
                if (uploaded)
                {

                    error = "Successfully Sent " + filename;
                    return true;
                }
                else
                {
                    error = "Error. No File or FTP Connection Error.";
                    return false;
                }
            }
            catch (Exception e)
            {
                error = e.Message;
                return false;
            }
        }
        /// <summary>
        /// One label serves every message, so each call replaces the text of the one before.
        /// </summary>
        private void ShowMessage(bool isVisible, string message)
        {
            this.PanelError.Visible = isVisible;
            this.labelError.Text = message;
        }
        protected void GenerateAndSendNoCXml(object sender, EventArgs e)
        {
            try
            {
                SettingsRepository repo = new SettingsRepository() { DB = txrepo.DB };

                DateTime now = DateTime.Now;

                string Time, modifier;
                
                //always filetime 1-50000 for now.
                if (!repo.GetFileCreationTimeAndModifier(out Time, out modifier))
                {
                    ShowMessage(true, "Can't get File Creation Time. Check Settings:filetime 1-50000");
                    return;
                }

                //FTP Connection Test First.
                if (!TestFtp())
                {
                    ShowMessage(true, "FTP Error.");
                    return;
                }

                LinkButton lk = (LinkButton)(sender);
                HiddenField hdEdrInId = (HiddenField)lk.Parent.FindControl("nocEdrInId");
                GridViewRow gr = (GridViewRow)(lk.Parent.Parent);
                long returnEdrId = Convert.ToInt64(hdEdrInId.Value);

                // The NoC name follows this one pattern whatever the value of ConfigureBACH1.
                string filename = "EFT-NOC-" + Settings.GetOwnBank() + "-" + now.ToString("DyyyyMMdd-THHmmss") + ".xml";

                // This handler makes no status or log call of its own and does not run Initiate
                // again. GenerateNoCXml shows the outcome.
                if (!GenerateNoCXml(Time, modifier, returnEdrId, filename))
                {
                    lk.BackColor = Color.FromArgb(0xff, 0xc8, 0xc8);
                }
            }
            catch (Exception)
            {
            }
        }
        private bool GenerateNoCXml(string time, string modifier, long returnEdrId, string filename)
        {
            XMLNoCBuilder xmlbuilder = new XMLNoCBuilder();
            try
            {
                // A false result from the builder or the upload counts as failure, as does an
                // exception.
                if (!xmlbuilder.CreateNOCFromEdrInItem(time,modifier, returnEdrId, pathOutReturn + filename, txrepo))
                    throw new Exception("XML not generated");
                string Error;
                if (!UploadFile(filename, out Error))
                    throw new Exception(Error);
                ShowMessage(true, "Successfully Created and Sent: " + filename);
                return true;
            }
            catch (Exception e)
            {
                ShowMessage(true, "Error Creating File: " + e.Message);
                return false;
            }
        }
        /// <summary>
        /// These are static, so the values loaded on a first GET are kept for the whole process and
        /// shared by every page instance and user until another first GET loads them again.
        /// </summary>
        static string pathOutward_ = "", pathOutReturn = "", pathComplete = "";
        /// <summary>
        /// getFtpSettings fills these, and TestFtp and UploadFile build the FTP address from ip and
        /// ftpUploadPathOutReturn.
        /// </summary>
        static string ip = "", name = "", pass = "", unused = "", ftpUploadPathOutReturn = "";
    }
}

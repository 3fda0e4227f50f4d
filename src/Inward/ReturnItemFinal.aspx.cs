/*
 * Lists the date's inward and IDR items with return statuses, pending or sent, and builds and
 * uploads return and NOC XML files per row. Page_Load defaults the date, loads FTP and local path
 * settings into static fields and calls Initiate, which binds the pending grid for the session's
 * branch and the sent grid. The row link handlers check the file time setting and FTP, build the
 * file in pathOutReturn, and hand it to UploadFile, which moves it to the complete folder and
 * sends it. A return sent from its row is marked ReturnXmlFileSent and the grids are rebound.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;
using EFT_Proj.Utilities;
using System.Web.UI;
using System.Data.Entity.SqlServer;
using System.Data.Entity.Infrastructure;

namespace EFT_Proj.Inward
{
    public class ReturnItemFinal : SecuredPage
    {
        /// <summary>
        /// batchRepo shares txrepo's context and here only passes it on to the settings repository
        /// in Page_Load.
        /// </summary>
        private readonly DAL.Repo.InTransactionRepo txrepo = new DAL.Repo.InTransactionRepo();
        private readonly DAL.Repo.BatchRepository batchRepo;

        protected ScriptManager ScriptManager1;
        protected UpdatePanel downloadICE;
        protected System.Web.UI.HtmlControls.HtmlGenericControl divEFTItemList;
        protected AjaxControlToolkit.CalendarExtender CalendarExtender1;
        protected TextBox tbsettDate;
        protected Image Image1;
        protected Button ButtonTxList;
        protected Panel PanelError;
        protected Label labelError;
        protected GridView gridviewTxList;
        protected GridView gridviewSent;

        protected ReturnItemFinal()
        {
            batchRepo = new DAL.Repo.BatchRepository() { DB = txrepo.DB };
        }
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                // On first load the date box defaults to LastWorkingDate in dd/MM/yyyy form.
                tbsettDate.Text = string.Format("{0:dd/MM/yyyy}", LastWorkingDate);

                DAL.Repo.SettingsRepository _SettRepo = new DAL.Repo.SettingsRepository() { DB = batchRepo.DB };

                // Both calls fill the static fields by ref. The || short-circuits, so local paths
                // are not read when the FTP settings fail, and the grids stay unbound. Postbacks
                // skip this block and use the static values already loaded.
                if (!_SettRepo.getFtpSettings(ref ip, ref name, ref pass, ref unused, ref ftpUploadPathOutReturn) ||
                    !_SettRepo.getLocalPaths(ref pathOutward_, ref pathOutReturn, ref pathComplete))
                {
                    ShowMessage(true, "Path Loading Error.");
                    return;
                }

                Initiate();
                ShowItemCount();
            }
        }
        private void ShowItemCount()
        {
            // Reads back the data sources bound by Initiate. If the date text did not parse, no
            // binding happened and there is nothing to count.
            if (gridviewTxList.DataSource == null) return;
            // DataSource is not kept across requests, so this count works only right after
            // Initiate in the same request. Both Load methods parse the same date text, so
            // gridviewSent is bound whenever gridviewTxList is, and both hold EdrBatchIn
            // sequences.
            var itemCount = ((IEnumerable<DAL.EFTModel.EdrBatchIn>)gridviewTxList.DataSource).Count();
            var sentCount = ((IEnumerable<DAL.EFTModel.EdrBatchIn>)gridviewSent.DataSource).Count();
            ShowMessage(true, "Items: " + itemCount + ". Sent: " + sentCount);
        }
        protected void ButtonTxList_Click(object sender, EventArgs e)
        {
            // Rebinds both grids for whatever date is typed now.
            Initiate();
            ShowItemCount();
        }
        private void Initiate()
        {
            // Each Load method returns without binding when the date does not parse, leaving its
            // grid as it was.
            LoadRejectedItems();
            LoadSentItems();
        }
        private void LoadSentItems()
        {
            DateTime dt = tbsettDate.Text.Trim().getDateFromString();
            // DateTime.MinValue stands for a date that could not be read.
            if (dt.Equals(DateTime.MinValue))
            {
                return;
            }

            // In items by BranchName, then IDR items by BranchName; Concat keeps the two blocks
            // apart rather than sorting them together. This query takes no branch, unlike the
            // pending list.
            gridviewSent.DataBindShortcut(
                                    txrepo
                                    .InwardItemsByTypeAndStatusFromIn(dt, 
                                                    ItemType.In,
                                                    EFTInStatus.ReturnXmlFileSent, 
                                                    EFTInStatus.Default, 
                                                    EFTInStatus.Default)
                                    .OrderBy(i=>i.BranchName)
                                    .Concat(
                                        txrepo
                                        .InwardItemsByTypeAndStatusFromIn(
                                                    dt, 
                                                    ItemType.IDR,
                                                    EFTInStatus.ReturnXmlFileSent, 
                                                    EFTInStatus.Default, 
                                                    EFTInStatus.Default)
                                    .OrderBy(i => i.BranchName))
                                    );


        }

        private void LoadRejectedItems()
        {
            DateTime dt = tbsettDate.Text.Trim().getDateFromString();
            if (dt.Equals(DateTime.MinValue))
            {
                return;
            }

            // Four blocks in this order, each sorted by BranchName on its own: In generated, In
            // checker-returned final, IDR generated, IDR checker-returned final. All are limited
            // to the session's branch_id; a missing one gives Convert.ToInt64(null), which returns
            // 0.
            gridviewTxList.DataBindShortcut(
                          
                                    txrepo
                                    .InwardItemsByTypeAndStatusFromIn(
                                                            dt,
                                                            Convert.ToInt64(Session["branch_id"]), 
                                                            ItemType.In,
                                                            EFTInStatus.ReturnXmlFileGenerated,
                                                            EFTInStatus.Default, 
                                                            EFTInStatus.Default)
                                    .OrderBy(i=>i.BranchName)
                                    .Concat(
                                        txrepo
                                        .InwardItemsByTypeAndStatusFromIn(
                                                        dt,
                                                        Convert.ToInt64(Session["branch_id"]), 
                                                        ItemType.In,
                                                        EFTInStatus.InwardCheckerReturnedFinal,
                                                        EFTInStatus.Default, 
                                                        EFTInStatus.Default)
                                    .OrderBy(i => i.BranchName))
                        
                        .Concat(
                                        txrepo
                                        .InwardItemsByTypeAndStatusFromIn(
                                                        dt,
                                                        Convert.ToInt64(Session["branch_id"]),
                                                        ItemType.IDR,
                                                        EFTInStatus.ReturnXmlFileGenerated,
                                                        EFTInStatus.Default, 
                                                        EFTInStatus.Default)
                                    .OrderBy(i=>i.BranchName))
                        .Concat(
                                        txrepo
                                        .InwardItemsByTypeAndStatusFromIn(
                                                        dt,
                                                        Convert.ToInt64(Session["branch_id"]), 
                                                        ItemType.IDR,
                                                        EFTInStatus.InwardCheckerReturnedFinal,
                                                        EFTInStatus.Default, 
                                                        EFTInStatus.Default)
                                    .OrderBy(i => i.BranchName))



                    );


        }
        private bool TestFtp()
        {
            try
            {
                // Listing the upload folder is the connectivity test. The URL joins FTP_ftp, ip
                // and the folder by concatenation, and any exception counts as failure.
                FTP f = new FTP(DALSettings.FTP_ftp + ip + ftpUploadPathOutReturn, name, pass);
                f.UseSSL = false;
                f.GetFileList("", "");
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
                DAL.Repo.SettingsRepository _SettRepo = new DAL.Repo.SettingsRepository() { DB = txrepo.DB };
                DateTime creationTime = DateTime.Now;
                string _time = "";
                string _modifier = "";
                // The time and modifier from settings go to the XML builder; if they can't be
                // read, nothing is built.
                if (!_SettRepo.GetFileCreationTimeAndModifier(out _time, out _modifier))
                {
                    ShowMessage(true, "Can't get File Creation Time. Check Sequences:filetime 1-50000");
                    return;
                }
                // FTP is checked before building, so no file is written to the outgoing folder
                // while the server is out of reach.
                if (!TestFtp())
                {
                    ShowMessage(true, "FTP Error." + DALSettings.FTP_ftp + ip + ftpUploadPathOutReturn);
                    return;
                }

                LinkButton _LinkButton = (LinkButton)sender;
                // hdEdrInId sits in the same container as the clicked link and holds the item ID;
                // an empty or missing field throws into the catch.
                HiddenField hdEdrInId = (HiddenField)_LinkButton.Parent.FindControl("hdEdrInId");
                var gridRow = _LinkButton.Parent.Parent;

                long _edrInId = Convert.ToInt64(hdEdrInId.Value);

                // CreateEdrReturnEntry takes the inward ID and gives back an EdrIn whose Status
                // picks the step. ReturnXmlFileGenerated builds and sends a new file,
                // InwardCheckerReturnedFinal re-sends the file in FilenameItem, and any other
                // status only rebinds.
                DAL.EFTModel.EdrIn _EdrIn = txrepo.CreateEdrReturnEntry(_edrInId,Application);

                if (_EdrIn.Status == (int)EFTInStatus.ReturnXmlFileGenerated)
                {
                    string _fileName = "";
                    if (Settings.ConfigureBACH1)
                    {
                        // The custom format copies D and T as literal letters, giving names shaped
                        // like EFT-RET-bank-DyyyyMMdd-THHmmss.xml; names are unique only to the
                        // second.
                        _fileName = "EFT-RET-" + Settings.GetOwnBank() + "-" + string.Format("{0:DyyyyMMdd-THHmmss}", creationTime) + ".xml";
                    }
                    else
                    {
                        // Otherwise the name uses today's date, the entry ID padded to ten digits
                        // (1234 becomes 0000001234) and the Currency enum name of the batch
                        // currency.
                        _fileName = "EFTRet_" + System.DateTime.Now.ToString("yyyyMMdd")
                                + "_" + Settings.GetOwnBank()
                                + "_" + _EdrIn.EdrInId.ToString().PadLeft(10, '0')
                                + "_" + (Currency)_EdrIn.BatchIn.Currency + ".xml";
                    }

                    if (!GenerateReturnXml(_time, _modifier, _EdrIn.EdrInId, _fileName))
                    {
                        // A failed build or upload tints the link light red; GenerateReturnXml has
                        // already shown the reason.
                        _LinkButton.BackColor = System.Drawing.Color.FromArgb(255, 200, 200);
                    }
                }else if(_EdrIn.Status == (int)EFTInStatus.InwardCheckerReturnedFinal)
                {
                    string resp;
                    // Sends the file already named on the entry without rebuilding it; the status
                    // moves to sent only when the upload succeeds.
                    var uploadSuccess = UploadFile(_EdrIn.FilenameItem, out resp);

                    if (uploadSuccess)
                    {
                        txrepo.UpdateEdrInReturnStatus(_EdrIn.EdrInId, EFTInStatus.ReturnXmlFileSent);
                    }
                }


                // Rebinds both grids so status changes made above show.
                Initiate();
            }
            catch (Exception ex)
            {
                ShowMessage(true, ex.Message);
            }


        }

        private bool GenerateReturnXml(string time,
                                        string modifier,
                                        long returnEdrId,
                                        string filename)
        {
            Builder.XMLBuilderReturn returnXmlBuilder = new Builder.XMLBuilderReturn();
            try
            {
                // The builder writes straight into pathOutReturn. A false result is turned into an
                // exception, so a single catch reports every failure and returns false.
                if (!returnXmlBuilder.CreateReturnXmlFromReturnItem(time, modifier, returnEdrId, 
                        pathOutReturn + filename, txrepo))
                    throw new Exception("XML not generated");

                string param = "";
                // A failed move or FTP transfer shows the error. A return that was sent is marked
                // sent, with its original item.
                if (!UploadFile(filename, out param))
                    throw new Exception(param);
                txrepo.UpdateEdrInReturnStatus(returnEdrId, EFTInStatus.ReturnXmlFileSent);

                ShowMessage(true, "Successfully Created and Sent: " + filename);
                return true;

            }
            catch (Exception ex)
            {
                ShowMessage(true, "Error Creating/Sending File: " + ex.Message);
                return false;
            }
        }

        private bool UploadFile(string filename, out string error)
        {
            // error carries the success text or the failure reason; callers throw it as an
            // exception message on false.
            error = "";
            try
            {
                try
                {
                    // The file moves into the complete folder before uploading, so a second call
                    // for a file already sent fails at this move. Paths are joined by plain
                    // concatenation, so the configured folders must end with a separator.
                    System.IO.File.Move(pathOutReturn + filename, pathOutReturn + pathComplete + filename);
                }
                catch
                {
                    error = "Could not move to Complete Folder";
                    return false;
                }
                FTP _Ftp = new FTP(DALSettings.FTP_ftp + ip + ftpUploadPathOutReturn, name, pass);
                // The file info is read from the complete folder because the move above already
                // put it there.
                var fileInfo = FileUtil.getFileInfo(pathOutReturn + pathComplete, filename);

                // A false result covers both a missing file and an FTP connection failure. Either
                // way the file goes back to the outgoing folder for another try.
                if (_Ftp.UploadFile(fileInfo))
                {
                    error = "Successfully Sent " + filename;
                    return true;
                }
                else
                {
                    error = "Error. No File or FTP Connection Error.";
                    FtpUtility.MoveBackToOutgoing(filename, pathOutReturn, pathComplete);
                    return false;
                }

            }
            catch (Exception ex)
            {
                error = ex.Message;
                // Exceptions from creating the FTP client, reading the file info or the upload
                // also move the file back.
                FtpUtility.MoveBackToOutgoing(filename, pathOutReturn, pathComplete);
                return false;
            }
        }
        private void ShowMessage(bool isVisible, string message)
        {
            PanelError.Visible = isVisible;
            // Encoding makes file names and exception text show literally.
            labelError.Text = System.Web.HttpUtility.HtmlEncode(message);
        }


        #region NOC
        /// <summary>
        /// Repeats the return handler's settings and FTP checks, then always builds a new NOC file
        /// for the ID in the row's nocEdrInId field; there is no status check.
        /// </summary>
        protected void GenerateAndSendNoCXml(object sender, EventArgs e)
        {
            try
            {
                DAL.Repo.SettingsRepository _SettRepo = new DAL.Repo.SettingsRepository() { DB = txrepo.DB };
                DateTime creationTime = DateTime.Now;
                string _time = "";
                string _modifier = "";
                if (!_SettRepo.GetFileCreationTimeAndModifier(out _time, out _modifier))
                {
                    ShowMessage(true, "Can't get File Creation Time. Check Settings:filetime 1-50000");
                    return;
                }
                if (!TestFtp())
                {
                    ShowMessage(true, "FTP Error.");
                    return;
                }

                LinkButton _LinkButton = (LinkButton)sender;
                HiddenField hdEdrInId = (HiddenField)_LinkButton.Parent.FindControl("nocEdrInId");
                var gridRow = _LinkButton.Parent.Parent;

                long _edrInId = Convert.ToInt64(hdEdrInId.Value);

                // Named like the BACH1 return files, with EFT-NOC and the creation time to the
                // second.
                string _fileName = "EFT-NOC-" + Settings.GetOwnBank() + "-" + string.Format("{0:DyyyyMMdd-THHmmss}", creationTime) + ".xml";

                if (!GenerateNoCXml(_time, _modifier, _edrInId, _fileName))
                {
                    // On failure the link is tinted light red; GenerateNoCXml has shown the
                    // reason.
                    _LinkButton.BackColor = System.Drawing.Color.FromArgb(255, 200, 200);
                    return;
                }
            }
            catch (Exception)
            {
            }


        }
        private bool GenerateNoCXml(string time,
                                        string modifier,
                                        long returnEdrId,
                                        string filename)
        {
            Builder.XMLNoCBuilder returnXmlBuilder = new Builder.XMLNoCBuilder();
            try
            {
                // The builder gets the inward item ID directly, not a return entry, and no status
                // is updated after sending.
                if (!returnXmlBuilder.CreateNOCFromEdrInItem(time, modifier, returnEdrId,
                        pathOutReturn + filename, txrepo))
                    throw new Exception("XML not generated");

                string param = "";
                // As with returns, an upload failure shows the error.
                if (!UploadFile(filename, out param))
                    throw new Exception(param);

                ShowMessage(true, "Successfully Created and Sent: " + filename);
                return true;

            }
            catch (Exception ex)
            {
                ShowMessage(true, "Error Creating File: " + ex.Message);
                return false;
            }
        }
        #endregion

        #region Variables
        /// <summary>
        /// These fields are static, so one set of paths and FTP credentials serves every request
        /// and user in the application. The first Page_Load fills them and later requests reuse
        /// them.
        /// </summary>
        private static string pathOutward_ = "";
        private static string pathOutReturn = "";
        private static string pathComplete = "";
        private static string ip = "";
        private static string name = "";
        private static string pass = "";
        private static string unused = "";
        private static string ftpUploadPathOutReturn = "";
        #endregion
    }
}

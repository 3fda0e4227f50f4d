/*
 * Lists the XML files waiting in the inward return folder and keeps that list in session. On a
 * second button press it moves each listed file into the Complete subfolder, parses it, and
 * inserts its return items through XML2DB170. The outcome for each file is collected as a
 * ParseInfo170 and shown in the result grid. The parse step reads the list that the listing step
 * stored, so the list button has to run first in the session.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using EFT_Proj.DAL.Entities;
using EFT_Proj.DAL.Repo;
using EFT_Proj.Parser;
using EFT_Proj.Utilities;

namespace EFT_Proj.Inward
{
    public partial class DownloadReturns170:SecuredPage
    {
         private readonly LogRepository logRepo = new LogRepository();
        private string inPath;
        private XML2DB170 xml2db;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Built on every request, postbacks included, because the parse handler runs on a
            // postback and page fields are not kept between requests.
            xml2db = new XML2DB170(Application);
            if (!IsPostBack)
            {
                // The parse button appears only after a file list has been stored in session.
                ButtonParseFiles.Visible = false;
                ClearGV();
            }
        }
        private void ClearGV()
        {
            gvLoadResult.DataSource = null;
            gvLoadResult.DataBind();
        }

        protected void ButtonNewFile_Click(object sender, EventArgs e)
        {
            ClearGV();

            inPath = Settings.InwardReturnPath;

            try
            {
                int.Parse(TextBoxFileCount.Text);
            }
            catch
            {
            }

            var fileList = FileUtil.FilesInDir(inPath, "*.xml");
            labelFileList.Text = fileList.Count + " XML File(s) Found in " + inPath;
            gridviewFileList.DataSource = fileList;
            gridviewFileList.DataBind();
            // The parse handler reads this exact list back, so files that reach the folder later
            // are not parsed until the list is refreshed.
            Session[Settings.SessionIceFileList] = fileList;
            ButtonParseFiles.Visible = true;
        }

        protected void ButtonParseFiles_Click(object sender, EventArgs e)
        {
            var fileList = (List<FileInfo>) Session[Settings.SessionIceFileList];
            var parseInfos = new List<ParseInfo170>();

            inPath = Settings.InwardReturnPath;

            foreach (var file in fileList)
            {
                var info = "";
                var filename = inPath + "\\" + file.Name;
                // If a copy already exists in Complete, the file counts as handled, and the
                // incoming copy is deleted instead of being parsed again.
                var pathCompleteFile = inPath + "\\" + Settings.Complete + "\\" + file.Name;

                if (File.Exists(pathCompleteFile))
                {
                    info += "File Already Parsed.";
                    try
                    {
                        if (File.Exists(filename))
                            File.Delete(filename);
                    }
                    catch (Exception ee)
                    {
                        info += "\nCould not delete file. " + ee.Message;
                    }
                }
                else
                {
                    if (File.Exists(filename))
                    {
                        try
                        {
                            if (File.Exists(pathCompleteFile))
                                File.Delete(pathCompleteFile);

                            // The file is moved before it is parsed. A file that fails to parse
                            // still ends up in Complete and will be reported as already parsed on
                            // a later run.
                            File.Move(filename, pathCompleteFile);

                            var message = "";
                            var eft = XmlParser.parseXML(pathCompleteFile, out message);
                            info += message + "\n";

                            var sessionn = 0;
                            var currency = 0;

                            // When ConfigureBACH1 is on, session and currency stay 0 and the
                            // header values are not checked.
                            if (!Settings.ConfigureBACH1)
                            {
                                sessionn = Convert.ToInt32(eft.FHR.Session);
                                // The header session must equal one of the configured session
                                // values: "2" passes only if some entry has Value 2. Otherwise the
                                // file is reported as an exception and nothing is inserted for it.
                                if (!Settings.Sessions.Any(a => a.Value == sessionn))
                                    throw new Exception(string.Format("Invalid Session value: {0}", eft.FHR.Session));

                                currency = (int) DALUtilities.GetEnumValue<Currency>(eft.FHR.Currency);
                            }

                            var banks = DALUtilities.GetBankListFromApplication(Application);
                            // The own bank's name is recorded as the encoder of the inserted
                            // items.
                            var encBy = banks[Settings.GetOwnBank()].Name;

                            info += xml2db.InsertReturnItems(eft, file.Name, UserName, BranchId, currency, sessionn,  UserId, encBy);
                        }
                        catch (Exception ex)
                        {
                            info += "\nException: " + ex.Message;

                            logRepo.AddLog(info.Replace("\r\n", "<br>"),
                                ActionType.Inward_Parsing_Error, UserName.subStringOurs(60));
                        }

                        // Line breaks become <br> so the message shows on separate lines in the
                        // HTML grid.
                        info = info.Replace("\n", "<br>");
                    }
                    else
                    {
                        info += "File not found.";
                    }
                }

                parseInfos.Add(new ParseInfo170{fileName = file.Name, info = info});
            }

            gvLoadResult.DataSource = parseInfos;
            gvLoadResult.DataBind();
        }
    }
}

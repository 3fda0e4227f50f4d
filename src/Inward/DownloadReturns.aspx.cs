/*
 * Lists and parses files from the inward return folder in the same way as the inward download
 * page. The list click stores every *.xml file found in Session. The parse click moves each file
 * into the Complete subfolder, parses it and passes it to XML2DB.InsertReturnItems. It collects
 * one ParseInfo row per file for the result grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using EFT_Proj.Utilities;
using System.IO;
using EFT_Proj.Parser;
using EFT_Proj.DAL.Repo;

namespace EFT_Proj.Inward
{
    public partial class DownloadReturns : SecuredPage
    {
        private string inPath;
        private XML2DB xml2db;
        protected void Page_Load(object sender, EventArgs e)
        {
            xml2db = new XML2DB(Application);
            if (!IsPostBack)
            {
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
            try { int number = int.Parse(this.TextBoxFileCount.Text); }
            catch { }
            // Every matching file is listed and stored, with no count limit.
            List<FileInfo> tmp = FileUtil.FilesInDir(inPath, "*.xml");
            labelFileList.Text = tmp.Count + " XML File(s) Found in " + inPath;
            gridviewFileList.DataSource = tmp;
            gridviewFileList.DataBind();
            // ButtonParseFiles_Click reads this back as List<FileInfo>, and the parse button is
            // shown only after it is stored.
            Session[Settings.SessionIceFileList] = tmp;
            ButtonParseFiles.Visible = true;
        }
        private readonly LogRepository logRepo = new LogRepository();
        protected void ButtonParseFiles_Click(object sender, EventArgs e)
        {
            // Both download pages use the same Settings.SessionIceFileList key, so this reads
            // whichever list was stored last in the session.
            List<FileInfo> tterms = (List<FileInfo>)Session[Settings.SessionIceFileList];
            List<ParseInfo> lstPrase = new List<ParseInfo>();
            inPath = Settings.InwardReturnPath;
            foreach (FileInfo icef in tterms)
            {
                string info = "";
                string fileName = inPath + "\\" + icef.Name;
                string newFileName = inPath + "\\" + Settings.Complete + "\\" + icef.Name;
                // A copy already in Complete means only the inward copy is deleted and parsing is
                // skipped.
                if (File.Exists(newFileName))
                {
                    info += "File Already Parsed.";
                    try
                    {
                        if (File.Exists(fileName)) File.Delete(fileName);
                    }
                    catch (Exception ex) { info += "\nCould not delete file. " + ex.Message; }
                }
                else if (File.Exists(fileName))
                {
                    try
                    {
                        if (File.Exists(newFileName))
                            File.Delete(newFileName);
                        // Moved before parsing, so a file that fails stays in Complete and is
                        // later reported as already parsed.
                        File.Move(fileName, newFileName);
                        string outerror;
                        EFT newRecs = XmlParser.parseXML(newFileName, out outerror);
                        // The newline makes the insert result start on its own line, and it
                        // becomes <br> below.
                        info += outerror + "\n";
                            int session = 0;
                            int currency = 0;
                        if (!Settings.ConfigureBACH1)
                        {
                            // Outside BACH1 mode the header session must match a Settings.Sessions
                            // value, otherwise the throw is caught below and nothing is inserted.
                            session = Convert.ToInt32(newRecs.FHR.Session);
                            if (!Settings.Sessions.Any(a=>a.Value==session))
                                throw new Exception(string.Format("Invalid Session value: {0}", newRecs.FHR.Session));
                            currency = (int)newRecs.FHR.Currency.GetEnumValue<Currency>();
                        }
                        info += xml2db.InsertReturnItems(newRecs, icef.Name, UserName, BranchId,currency,session);
                    }
                    catch (Exception ex)
                    {
                        info += "\nException: " + ex.Message;
                        // The log entry holds every message gathered so far for this file.
                        logRepo.AddLog(info.Replace("\r\n", "<br>"), ActionType.Inward_Parsing_Error, UserName.subStringOurs(60));
                    }
                    info = info.Replace("\n", "<br>");
                }
                else info += "File not found.";
                lstPrase.Add(new ParseInfo() { fileName = icef.Name, info = info });
            }
            // The file list is not rebound after parsing here.
            gvLoadResult.DataSource = lstPrase;
            gvLoadResult.DataBind();
        }
        
    }
}

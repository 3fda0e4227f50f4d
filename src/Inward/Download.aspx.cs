/*
 * Lets a user list XML files in the configured inward folder and load them into the database.
 * NewFiles stores the listed FileInfo objects in Session, and ButtonParseFiles_Click reads that
 * list back, so a parse click only sees files from an earlier list click. Each file is moved into
 * the Complete subfolder, parsed from there and passed to XML2DB.InsertEFT. One ParseInfo row per
 * file collects the messages for the result grid.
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
    public partial class Download : SecuredPage
    {
        private string inPath;
        private XML2DB xml2db;
        protected void Page_Load(object sender, EventArgs e)
        {
            // Built again on every request, postbacks included, because page fields do not survive
            // between requests.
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
            NewFiles();
        }
        private readonly LogRepository logRepo = new LogRepository();
        void NewFiles(bool clear = true)
        {
            if (clear)
                ClearGV();
            inPath = Settings.inwardPath;
            int number = 10;
            // Any text that int.Parse rejects, empty text included, falls back to 10.
            try { number = int.Parse(this.TextBoxFileCount.Text); }
            catch { number = 10; }
            List<FileInfo> tmp = FileUtil.FilesInDir(inPath,"*.xml");
            // Caps the count at what exists: asking for 10 with 4 files found shows "Showing 4 of
            // 4".
            if (number > tmp.Count) number = tmp.Count;
            labelFileList.Text = "Showing " + number + " of " + tmp.Count + " XML File(s) Found in " + inPath;
            tmp = tmp.Take(number).ToList();
            gridviewFileList.DataSource = tmp;
            gridviewFileList.DataBind();
            
            // ButtonParseFiles_Click casts this entry back, and the parse button appears only
            // after it is stored.
            Session[Settings.SessionIceFileList] = tmp;
            ButtonParseFiles.Visible = true;
        }
        protected void ButtonParseFiles_Click(object sender, EventArgs e)
        {
            List<FileInfo> tterms = (List<FileInfo>)Session[Settings.SessionIceFileList];
            List<ParseInfo> lstPrase = new List<ParseInfo>();
            inPath = Settings.inwardPath;
            foreach (FileInfo icef in tterms)
            {
                string info = "";
                string fileName = inPath + "\\" + icef.Name;
                string newFileName = inPath + "\\" + Settings.Complete + "\\" + icef.Name;
                // A copy already in Complete counts as parsed, so only the inward copy is removed
                // and nothing is parsed again.
                if(File.Exists(newFileName)){
                    info += "File Already Parsed.";
                    try{
                    if (File.Exists(fileName)) File.Delete(fileName);
                    }
                    catch(Exception ex){info += "\nCould not delete file. " + ex.Message;}
                }
                else if (File.Exists(fileName))
                {
                    try
                    {
                        if(File.Exists(newFileName))
                            File.Delete(newFileName);
                        // The move comes before parsing, so a file whose parse or insert fails
                        // stays in Complete and a later run reports it as already parsed.
                        File.Move(fileName, newFileName);
                        string outerror;
                        EFT newRecs = XmlParser.parseXML(newFileName, out outerror);
                        info += outerror;
                            int session = 0;
                            int currency = 0;
                        // With ConfigureBACH1 set, session and currency stay 0 and are passed to
                        // InsertEFT that way.
                        if (!Settings.ConfigureBACH1)
                        {
                            session = Convert.ToInt32(newRecs.FHR.Session);
                            // The header session must equal one of the Settings.Sessions values,
                            // otherwise the throw goes to the catch below and nothing is inserted.
                            if (!Settings.Sessions.Any(a=>a.Value==session))
                                throw new Exception(string.Format("Invalid Session value: {0}", newRecs.FHR.Session));
                            currency = (int)newRecs.FHR.Currency.GetEnumValue<Currency>();
                        }
                        // The last argument is true when the duplicate-trace box is unchecked.
                        info += xml2db.InsertEFT(newRecs, icef.Name, UserName, BranchId,currency,session, !CheckBoxBlockDuplicateTrace.Checked);
                        
                    }
                    catch (Exception ex)
                    {
                        info += "\nException: " + ex.Message;
                        logRepo.AddLog(info.Replace("\r\n", "<br>"), ActionType.Inward_Parsing_Error, UserName.subStringOurs(60));
                    }
                    // Only this branch turns newlines into <br>, so the delete-failure text above
                    // keeps its "\n".
                    info = info.Replace("\n","<br>");
                }
                else info += "File not found.";
                lstPrase.Add(new ParseInfo() { fileName = icef.Name, info = info });
            }
            gvLoadResult.DataSource = lstPrase;
            gvLoadResult.DataBind();
            // Rebinds the file list without clearing the result grid that was just bound.
            NewFiles(false);
        }
    }
    /// <summary>
    /// One row of gvLoadResult, also used by DownloadReturns.
    /// </summary>
    public class ParseInfo
    {
        public string fileName { get; set; }
        public string info { get; set; }
    }
}

/*
 * Lists XML files from the configured inward folder and loads the chosen ones into the database.
 * NewFiles shows up to the requested number of files and stores that list in the session.
 * ButtonParseFiles_Click reads the list back, so a listing must happen before parsing in the same
 * session. Each file is moved into the Complete subfolder, parsed, and passed to
 * XML2DB170.InsertEFT. The result for each file is shown in a grid, and then the folder is listed
 * again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.IO;
using EFT_Proj.DAL.Repo;
using EFT_Proj.Utilities;

namespace EFT_Proj.Inward
{
	public class Download170 : SecuredPage
	{
		//UsedFor ICE
		string inPath;

		private XML2DB170 xml2db;
		private readonly LogRepository logRepo = new LogRepository();

		protected ScriptManager ScriptManager1;
		protected UpdatePanel downloadICE;
		protected TextBox TextBoxFileCount;
		protected Button ButtonNewFile;
		protected CheckBox CheckBoxBlockDuplicateTrace;
		protected Label labelFileList;
		protected Button ButtonParseFiles;
		protected GridView gridviewFileList;
		protected GridView gvLoadResult;
		protected UpdateProgress updateProgress;

		protected void Page_Load(object sender, EventArgs e)
		{
			// A new XML2DB170 is built on every request, postbacks included.
			xml2db = new XML2DB170(Application);

			if (!IsPostBack) {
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

		private void NewFiles(bool clear = true)
		{
			if (clear) ClearGV();

			inPath = Settings.inwardPath;
			// A blank or non-numeric count falls back to 10, and a count above the number found is
			// cut down. For example, 25 with 7 files shows "Showing 7 of 7".
			int count = 10;
			try {
				count = int.Parse(TextBoxFileCount.Text);
			} catch {
				count = 10;
			}
			List<FileInfo> listFileInfo = FileUtil.FilesInDir(inPath, "*.xml");
			if (count > listFileInfo.Count)
				count = listFileInfo.Count;
			labelFileList.Text = "Showing " + count + " of " + listFileInfo.Count
						 + " XML File(s) Found in " + inPath;
			listFileInfo = listFileInfo.Take(count).ToList();
			gridviewFileList.DataSource = listFileInfo;
			gridviewFileList.DataBind();

			// The click handler below parses this exact list and does not rescan the folder.
			Session[Settings.SessionIceFileList] = listFileInfo;
			ButtonParseFiles.Visible = true;
		}

		protected void ButtonParseFiles_Click(object sender, EventArgs e)
		{
			List<FileInfo> listFileInfo = (List<FileInfo>)Session[Settings.SessionIceFileList];
			List<ParseInfo170> pInfo = new List<ParseInfo170>();
			inPath = Settings.inwardPath;
			foreach (FileInfo fileInfo in listFileInfo) {
				string info = "";
				string it1Path = inPath + "\\" + fileInfo.Name;
				
				string completePath = inPath + "\\" + Settings.Complete + "\\" + fileInfo.Name;

				// A file already in Complete counts as parsed, and its copy in the inward folder
				// is only deleted.
				if (File.Exists(completePath)) {
					info += "File Already Parsed.";
					try {
						if (File.Exists(it1Path))
							File.Delete(it1Path);
					} catch (Exception ex) {
						info += "\nCould not delete file. " + ex.Message;
					}
				} else if (File.Exists(it1Path)) {
					try {
						if (File.Exists(completePath))
							File.Delete(completePath);
						// The move happens before parsing, so after a parse error the file stays
						// in Complete and a later run reports it as already parsed.
						File.Move(it1Path, completePath);

						string errorMsg = "";
						EFT eft = Parser.XmlParser.parseXML(completePath, out errorMsg);
						info += errorMsg;
						int session = 0;
						int currencyCode = 0;
						// With ConfigureBACH1 set, session and currency are passed as 0. Otherwise
						// both come from the file header, and the session must match one of
						// Settings.Sessions.
						if (!Settings.ConfigureBACH1) {
							session = Convert.ToInt32(eft.FHR.Session);
							if (!Settings.Sessions.Any(a => a.Value == session)) {
								throw new Exception(String.Format("Invalid Session value: {0}", eft.FHR.Session));
							}
							currencyCode = (int)DALUtilities.GetEnumValue<Currency>(eft.FHR.Currency);
						}
						// The last argument is the inverse of the block-duplicate-trace checkbox.
						info += xml2db.InsertEFT(eft, fileInfo.Name, UserName, BranchId, currencyCode, session, !(CheckBoxBlockDuplicateTrace.Checked));
					} catch (Exception ex) {
						info += "\nException: " + ex.Message;
						logRepo.AddLog(info.Replace("\r\n", "<br>"), ActionType.Inward_Parsing_Error, UserName.subStringOurs(60));
					}
					info = info.Replace("\n", "<br>");
				} else {
					info += "File not found.";
				}

				pInfo.Add(new ParseInfo170 { fileName = fileInfo.Name, info = info });
			}
			gvLoadResult.DataSource = pInfo;
			gvLoadResult.DataBind();

			//reloading files
			NewFiles(false);
		}
	}

	/// <summary>
	/// One grid row per processed file: its name and the accumulated messages.
	/// </summary>
	public class ParseInfo170
	{
		public string fileName { get; set; }
		public string info { get; set; }
	}
}

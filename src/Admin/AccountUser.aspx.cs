/*
 * Imports account numbers and names from an uploaded Excel .xls workbook into the Accounts table.
 * SettingsRepository shares the CustomerRepository database context. On click, the local folder
 * paths are loaded first and the file is saved under the outward temp folder. Its first sheet is
 * then read into a DataTable, and qualifying rows become Account entities that are all saved with
 * one SaveChanges call. Results and errors are shown in the error panel through showMessage.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Web.UI;
using System.Web.UI.WebControls;
using EFT_Proj.DAL.EFTModel;
using EFT_Proj.DAL.Repo;
using EFT_Proj.Utilities;
using Excel;

namespace EFT_Proj.Admin
{
    public class AccountUser : SecuredPage
    {
        private SettingsRepository settingsRepo;

        protected FileUpload FileUpload1;
        protected Button btParseFile;
        protected Panel PanelError;
        protected Label labelError;

        private readonly CustomerRepository custRepository = new CustomerRepository();
        protected AccountUser()
        {
            settingsRepo = new SettingsRepository() { DB = custRepository.DB };
        }

        private void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                showMessage(false, "");
            }
        }

        private void showMessage(bool isVisible, string message)
        {
            PanelError.Visible = isVisible;
            labelError.Text = message;
        }

        /// <summary>
        /// Static, so these paths belong to the class, not the request, and each click overwrites
        /// them before use.
        /// </summary>
        private static string pathOutward = "";
        private static string pathOutReturn = "";
        private static string pathComplete = "";

        private static string pathExcel = "";

        protected void btParseFile_Click(object sender, EventArgs e)
        {
            showMessage(false, "");
            string message = "";
            int index = 0;
            // Fills the three static paths by reference. If loading fails, nothing is saved or
            // parsed.
            if (!settingsRepo.getLocalPaths(ref pathOutward, ref pathOutReturn, ref pathComplete))
            {
                showMessage(true, "Path Loading Error.");
                return;
            }

            pathExcel = Path.Combine(pathOutward, DALSettings.PATH_out_temp);
            if (FileUpload1.HasFile)
            {
                try
                {
                    string fileName = Path.GetFileName(FileUpload1.FileName);

                    message = "File name: " + FileUpload1.PostedFile.FileName + ". ";

                    // The check ignores case. A file with any other extension, including .xlsx, is
                    // skipped with no message, and the binary reader below reads only the older
                    // .xls format.
                    if (fileName.ToLower().EndsWith(".xls"))
                    {
                        FileUpload1.SaveAs(Path.Combine(pathExcel, fileName));

                        string accountFilePath = pathExcel + fileName;
                        DataTable dt;
                        using (FileStream stream = new FileStream(accountFilePath, FileMode.Open, FileAccess.Read))
                        using (IExcelDataReader excelReader = ExcelReaderFactory.CreateBinaryReader(stream))
                        {
                            dt = excelReader.AsDataSet().Tables[0];
                        }
                        var accounts = new List<Account>();

                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            // One-based row counter for the error text. A failure while reading i
                            // = 2 reports "at Row: 3". An error raised after the loop reports the
                            // total row count.
                            index = i + 1;
                            DataRow row = dt.Rows[i];
                            // Rows whose column 0 or column 1 is blank are skipped and not
                            // counted. Kept values pass through subStringOurs with 20 and 50.
                            if (!string.IsNullOrWhiteSpace(row[0].ToString()) && !string.IsNullOrWhiteSpace(row[1].ToString()))
                            {
                                accounts.Add(new Account()
                                {
                                    AccountNo = row[0].ToString().subStringOurs(20),
                                    Name = row[1].ToString().subStringOurs(50)
                                });
                            }
                        }

                        // Entities reach the context only after every row has been read, so an
                        // exception inside the loop adds nothing.
                        foreach (Account item in accounts)
                        {
                            custRepository.DB.Accounts.Add(item);
                        }
                        custRepository.DB.SaveChanges();
                        showMessage(true, accounts.Count + " Accounts Added");
                    }
                }
                catch (Exception ex)
                {
                    message += " Error: " + ex.Message;
                    showMessage(true, message + " at Row: " + index);
                }
            }
        }
    }
}

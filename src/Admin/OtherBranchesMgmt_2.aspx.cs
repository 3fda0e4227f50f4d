/*
 * Code-behind for an admin page that manages banks and their other-bank branches, which are keyed
 * by nine-character routing numbers whose first three characters are the bank code. Forms add one
 * branch or one bank, with an optional check-digit test, and the bank list, branch grid and status
 * panels are refreshed from BranchRepo afterwards. An uploaded .xls sheet can be bulk-imported
 * into banks and branches, or only compared against existing Branch names. A bundled .mdb file can
 * also be read to list routing numbers not yet stored. Both repositories work through one shared
 * DB context.
 */
using System;
using System.Data;
using EFT_Proj.DAL.Repo;
using System.IO;
using EFT_Proj.Utilities;
using Excel;
using System.Linq;
using System.Data.OleDb;
using EFT_Proj.DAL.EFTModel;
using System.Collections.Generic;

namespace EFT_Proj.Admin
{
    public partial class OtherBranchesMgmt_2 : SecuredPage
    {
        /// <summary>
        /// Has no context of its own after construction: the constructor points its DB at
        /// branchRepository's, so settings reads and branch writes go through one context.
        /// </summary>
        SettingsRepository settingsRepo;

        /// <summary>
        /// Created by the field initializer, which runs before the constructor body, so
        /// branchRepository.DB already exists when the constructor copies it.
        /// </summary>
        BranchRepo branchRepository = new BranchRepo();

        protected OtherBranchesMgmt_2() : base()
        {
            settingsRepo = new SettingsRepository();
            settingsRepo.DB = branchRepository.DB;
        }

        private void Page_Load(object sender, EventArgs e)
        {
            // Fills the bank list and hides all three message panels only on the first request; on
            // postbacks the list and the selected bank come back from view state.
            if (!IsPostBack)
            {
                loadBanks();
                showMessage(false, "");
                showMessageNewBank(false, "");
                showMessageAllBranch(false, "");
            }
        }

        /// <summary>
        /// Rebuilds the dropdown with a placeholder whose value "0" is what loadBranches and
        /// btnAddRt test for "no bank chosen"; each bank's value is its BankCode and its text is
        /// "name - code".
        /// </summary>
        private void loadBanks()
        {
            DropDownListBank.Items.Clear();
            DropDownListBank.Items.Add(new System.Web.UI.WebControls.ListItem("Select a Bank", "0"));
            foreach (Bank b in branchRepository.GetAllBanks())
            {
                DropDownListBank.Items.Add(new System.Web.UI.WebControls.ListItem(b.BankName + " - " + b.BankCode, b.BankCode));
            }
            DropDownListBank.DataBind();
        }

        private void showMessage(bool isVisible, String message)
        {
            PanelError.Visible = isVisible;
            labelError.Text = message;
        }

        private void showMessageNewBank(bool isVisible, String message)
        {
            PanelNewBank.Visible = isVisible;
            labelNewBank.Text = message;
        }

        private void showMessageAllBranch(bool isVisible, String message)
        {
            PanelErrorAllBr.Visible = isVisible;
            labelErrorAllBr.Text = message;
        }

        protected void gridviewActive_SelectedIndexChanging(object sender, System.Web.UI.WebControls.GridViewSelectEventArgs e)
        {
        }
        
        protected void ButtonGetBranches_Click(object sender, EventArgs e)
        {
            loadBranches();
        }

        /// <summary>
        /// The repository is queried even when the placeholder "0" is selected; only the heading
        /// changes. For example, bank "Alpha" with code "010" and 12 rows gives "Branches of Alpha
        /// - 010 : 010 (12)".
        /// </summary>
        private void loadBranches()
        {
            var lstBranch = branchRepository.GetBranchesByBank(DropDownListBank.SelectedValue);
            gridviewActive.DataSource = lstBranch;
            gridviewActive.DataBind();

            if(DropDownListBank.SelectedValue == "0")
                LabelBank.Text = "Select A Bank";
            else
                LabelBank.Text = "Branches of " + DropDownListBank.SelectedItem.Text + " : " + DropDownListBank.SelectedValue + " (" + lstBranch.Count() + ")";
        }

        protected void btnAddRt_Click(object sender, EventArgs e)
        {
            // Checks run in order (bank chosen, name and routing number present with exactly nine
            // characters, then the optional check digit), and the first failure shows its message
            // and stops before anything is written.
            if(DropDownListBank.SelectedValue == "0")
            {
                showMessage(true, "Select A Bank.");
                return;
            }

            String nBankRTNo = txtRoutingNo.Text.Trim();

            if (string.IsNullOrEmpty(nBankRTNo) || string.IsNullOrEmpty(txtName.Text.Trim()) || nBankRTNo.Length != 9)
            {
                showMessage(true, "Invalid Name or Routing Number.");
                return;
            }

            if(CheckBoxValidate.Checked && !DALUtilities.VerifyCheckDigit(nBankRTNo))
            {
                showMessage(true, "Routing Number Verification Failed.");
                return;
            }

            // Whatever string AddOtherBranch returns is shown as-is; the grid is reloaded and the
            // inputs are cleared afterwards, whether that string reports success or not.
            String messageOutput = branchRepository.AddOtherBranch(txtName.Text.Trim(), txtRoutingNo.Text.Trim(), DropDownListBank.SelectedValue);
            showMessage(true, messageOutput);

            loadBranches();

            txtRoutingNo.Text = "";
            txtName.Text = "";
        }
        
        protected void ButtonCalculate_Click(object sender, EventArgs e)
        {
            // Passes the trimmed input through subStringOurs(8), then appends
            // CalculateCheckDigit's result for that same value, and writes the combined string
            // back into the box.
            TextBoxCalculate.Text = (TextBoxCalculate.Text.Trim().subStringOurs(8) + DALUtilities.CalculateCheckDigit(TextBoxCalculate.Text.Trim().subStringOurs(8)));
        }

        protected void ButtonNewBank_Click(object sender, EventArgs e)
        {
            String nBankName = txtNewBankName.Text.Trim();
            String nBankShort = txtNewBankShort.Text.Trim();
            String nBankRTNo = txtNewBankRTNo.Text.Trim();

            // All three fields must be non-blank; the routing number has no length check here, and
            // the check-digit test is governed by the same CheckBoxValidate box as the branch
            // form.
            if (string.IsNullOrEmpty(nBankName) || string.IsNullOrEmpty(nBankShort) || string.IsNullOrEmpty(nBankRTNo))
            {
                showMessageNewBank(true, "Field Blank");
                return;
            }

            if (CheckBoxValidate.Checked && !DALUtilities.VerifyCheckDigit(nBankRTNo))
            {
                showMessageNewBank(true, "Routing Number Verification Failed.");
                return;
            }

            String messageOutput = branchRepository.AddNewBank(nBankName, nBankShort, nBankRTNo);
            showMessageNewBank(true, messageOutput);

            // The dropdown is rebuilt so the new bank can be chosen at once; this also resets the
            // selection to the placeholder.
            loadBanks();
        }
        
        protected void btParseXlsFile_Click(object sender, EventArgs e)
        {
            string basePath = "";
            string baseGCPPath = "";
            string defaultPath = "";
            // If local paths can't be read, the click returns without any message.
            if (!settingsRepo.getLocalPaths(ref basePath, ref baseGCPPath, ref defaultPath))
            {
                return;
            }
            var _path = Path.Combine(basePath, DALSettings.PATH_out_temp);

            if (FileUploadExcel.HasFile)
            {
                try
                {
                    var mdbfilename = GetUploadPath(_path, FileUploadExcel.FileName);
                    FileUploadExcel.SaveAs(mdbfilename);

                    // Only a file whose lower-cased name does not end in "mdb" is parsed;
                    // otherwise the file is saved and nothing else happens.
                    if (!mdbfilename.ToLower().EndsWith("mdb"))
                    {
                        DataTable result;
                        using (FileStream stream = new FileStream(mdbfilename, FileMode.Open, FileAccess.Read))
                        //1. Reading from a binary Excel file ('97-2003 format; *.xls)
                        using (IExcelDataReader excelReader = ExcelReaderFactory.CreateBinaryReader(stream))
                        {
                            //3. DataSet - The result of each spreadsheet will be created in the result.Tables
                            result = excelReader.AsDataSet().Tables[0];
                        }
                        // Both database tables are loaded into memory once, and duplicate checks
                        // run against these snapshots. A routing number repeated within the same
                        // sheet therefore matches no stored row and is queued each time it
                        // appears.
                        List<Bank> banks = new List<Bank>();
                        List<OtherBranch> branches = new List<OtherBranch>();
                        List<Bank> banksDB = branchRepository.DB.Banks.ToList();
                        List<OtherBranch> branchDB = branchRepository.DB.OtherBranches.ToList();

                        // Row 0 is skipped as a header. The columns used are 0 (bank marker), 1
                        // (branch name), 2 (routing number) and 3 (bank name).
                        int rowS = 1;
                        int colS = 1;
                        int addedBank = 0;
                        string str = "";

                        for (int iRow = rowS; iRow < result.Rows.Count; iRow++)
                        {
                            DataRow r = result.Rows[iRow];

                            // A blank required cell throws and aborts the whole import. Nothing
                            // has been saved yet, because both SaveChanges calls come after the
                            // loop.
                            if (string.IsNullOrWhiteSpace(r[colS].ToString()))
                            {
                                throw new Exception("Branch name is empty at Row: " + iRow + " Col: " + colS);
                            }
                            if (string.IsNullOrWhiteSpace(r[colS + 1].ToString()))
                            {
                                throw new Exception("Routing number is empty at Row: " + iRow + " Col: " + (colS + 1));
                            }
                            if (string.IsNullOrWhiteSpace(r[colS + 2].ToString()))
                            {
                                throw new Exception("Bank name is empty at Row: " + iRow + " Col: " + (colS + 2));
                            }

                            // Left-pads to nine digits so numeric cells that lost leading zeros
                            // keep their bank code, e.g. 10203040 becomes "010203040", bank code
                            // "010".
                            String RT = r[colS + 1].ToString().PadLeft(9, '0');
                            // Remembers the first data row as "name - routing" so the summary
                            // shows where parsing started.
                            if (iRow == rowS)
                            {
                                str = (r[colS].ToString() + " - " + RT);
                            }

                            // A row whose marker column reads "000" describes a bank's head row.
                            // addedBank counts every such row, but a Bank is queued only when its
                            // three-character code is not already in the database. ShortName is
                            // the bank name with "LTD." and "LIMITED" removed.
                            if (r[colS - 1].ToString().Equals("000"))
                            {
                                addedBank++;
                                if (!banksDB.Any(x => x.BankCode.Equals(RT.Substring(0, 3))))
                                {
                                    banks.Add(new Bank
                                    {
                                        BankCode = RT.Substring(0, 3),
                                        BankName = r[colS + 2].ToString(),
                                        Rowstate = 0,
                                        DefaultRoutingNo = RT,
                                        ShortName = (r[colS + 2].ToString()).Replace("LTD.", "").Replace("LIMITED", ""),
                                    });
                                }
                            }

                            if (!branchDB.Any(b => b.RoutingNo.Equals(RT)))
                            {
                                branches.Add(new OtherBranch
                                {
                                    BankCodeFK = RT.Substring(0, 3),
                                    BranchName = r[colS].ToString(),
                                    RoutingNo = RT
                                });
                            }
                        }

                        // Banks are saved before branches, so a new branch's BankCodeFK code
                        // already exists as a saved bank when the branches are saved.
                        if (banks != null && banks.Count > 0)
                        {
                            branchRepository.DB.Banks.AddRange(banks);
                            branchRepository.DB.SaveChanges();
                        }
                        if (branches != null && branches.Count > 0)
                        {
                            branchRepository.DB.OtherBranches.AddRange(branches);
                            branchRepository.DB.SaveChanges();
                        }

                        // The "out of" total for branches is result.Rows.Count, which includes the
                        // skipped header row.
                        showMessageAllBranch(true, banks.Count + " Banks Added out of " + addedBank + " and " + branches.Count + " Branches Added out of " + result.Rows.Count + " Start: " + str);
                    }
                }
                catch (Exception exp)
                {
                    // Reports the exception message and, when present, the inner exception's
                    // message.
                    showMessageAllBranch(true, exp.Message + (exp.InnerException == null ? "" : " <===> Inner Exp: " + exp.InnerException.Message));
                }
            }
        }

        protected void btReadXlsFile_Click(object sender, EventArgs e)
        {
            string basePath = "";
            string baseGCPPath = "";
            string defaultPath = "";
            if (!settingsRepo.getLocalPaths(ref basePath, ref baseGCPPath, ref defaultPath))
            {
                return;
            }
            var _path = Path.Combine(basePath, DALSettings.PATH_out_temp);

            if (FileUploadExcel.HasFile)
            {
                try
                {
                    var mdbfilename = GetUploadPath(_path, FileUploadExcel.FileName);
                    FileUploadExcel.SaveAs(mdbfilename);

                    DataTable result;
                    using (FileStream stream = new FileStream(mdbfilename, FileMode.Open, FileAccess.Read))
                    //1. Reading from a binary Excel file ('97-2003 format; *.xls)
                    using (IExcelDataReader excelReader = ExcelReaderFactory.CreateBinaryReader(stream))
                    {
                        result = excelReader.AsDataSet().Tables[0];
                    }

                    // Read-only check: no rows are written. It counts how many sheet rows,
                    // formatted "name - routing", equal an existing Branch.BranchName, ignoring
                    // case.
                    List<Branch> branchesDb = branchRepository.DB.Branches.ToList();

                    int rowS = 1;
                    int colS = 1;
                    List<string> strBr = new List<string>();

                    for (int iRow = rowS; iRow < result.Rows.Count; iRow++)
                    {
                        DataRow r = result.Rows[iRow];
                        
                        // Rows with a blank name are skipped here rather than throwing, unlike the
                        // import path.
                        if (!string.IsNullOrWhiteSpace(r[colS].ToString()))
                        {
                            strBr.Add((r[colS] + " - " + r[colS + 1].ToString().PadLeft(9, '0')));
                        }
                    }

                    int countExists = 0;
                    foreach (var s in strBr)
                    {
                        if (branchesDb.Any(b => b.BranchName.ToLower().Equals(s.ToLower())))
                        {
                            countExists++;
                        }
                    }

                    // Shows the number of collected rows, then the number of case-insensitive
                    // matches.
                    showMessageAllBranch(true, strBr.Count + " Branches \r\n" + countExists);
                    
                }
                catch (Exception exp)
                {
                    showMessageAllBranch(true, exp.Message + (exp.InnerException == null ? "" : exp.InnerException.Message));
                }
            }
        }

        /// <summary>
        /// Keeps only the file-name part of the upload and checks that the combined path resolves
        /// to the target folder itself. Comparison is case-insensitive, with trailing separators
        /// trimmed. For example, "..\\a.xls" reduces to "a.xls" inside the folder, and an empty
        /// name throws.
        /// </summary>
        private static string GetUploadPath(string folder, string fileName)
        {
            string name = Path.GetFileName(fileName);
            string path = Path.Combine(folder, name);
            char[] separators = { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
            string baseFull = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder).TrimEnd(separators);
            string dir = (Path.GetDirectoryName(Path.GetFullPath(path)) ?? "").TrimEnd(separators);
            if (string.IsNullOrEmpty(name) || !string.Equals(dir, baseFull, StringComparison.OrdinalIgnoreCase))
            {
                throw new Exception("Invalid file name.");
            }
            return path;
        }

        /// <summary>
        /// Opens the file through the Jet OLE DB provider and reads Ac_Branch and Branch_Name from
        /// BANK_BRANCH. Routing numbers are used as stored, without the zero-padding the Excel
        /// import applies.
        /// </summary>
        private void LoadBranchedFromMDB(string filename)
        {
            string connectionString = "Provider=Microsoft.JET.OLEDB.4.0;data source=" + filename;
            OleDbConnection myConnection = new OleDbConnection(connectionString);
            myConnection.Open();
            DataSet myDataSet = new DataSet();
            OleDbDataAdapter myCommand = new OleDbDataAdapter("SELECT Ac_Branch, Branch_Name FROM BANK_BRANCH", myConnection);
            myCommand.Fill(myDataSet);
            myConnection.Close();

            List<OtherBranch> branches = new List<OtherBranch>();
            List<OtherBranch> branchesDB = branchRepository.DB.OtherBranches.ToList();
            DataTable result = myDataSet.Tables[0];

            foreach (DataRow r in result.Rows)
            {
                String RT = r["Ac_Branch"].ToString();

                // A row is queued only when its routing number is non-blank and not already in
                // OtherBranches. The queued list is only formatted into the message below and is
                // not passed to the repository here.
                OtherBranch branchex = branchesDB.Where(b => b.RoutingNo == RT).FirstOrDefault();
                if (branchex == null)
                {
                    if (!string.IsNullOrWhiteSpace(RT))
                    {
                        branches.Add(new OtherBranch
                        {
                            BankCodeFK = RT.Substring(0, 3),
                            BranchName = r["Branch_Name"].ToString(),
                            RoutingNo = RT
                        });
                    }
                }
            }
            string strOut = "";

            // Each queued branch appears as "code,name,routing" followed by "::", all on one line
            // of the status message.
            foreach (var br in branches)
            {
                strOut += br.BankCodeFK + "," + br.BranchName + "," + br.RoutingNo + "::";
            }
            showMessageAllBranch(true, "DB: " + branchesDB.Count() + " File: " + result.Rows.Count + " > " + branches.Count + " Branches Added.<br><br>" + strOut);
        }

        protected void ButtonMDB_Click(object sender, EventArgs e)
        {
            // Resolves the application root, so the file read is media/BankDB.mdb under the site
            // folder.
            string projectPath = System.Web.HttpContext.Current.Server.MapPath("~");
            LoadBranchedFromMDB(projectPath + "/media/BankDB.mdb");
        }
        protected void ButtonExcel_Click(object sender, EventArgs e)
        {
        }

        private void LoadBranchedFromExcel(string filename)
        {
        }
    }
}

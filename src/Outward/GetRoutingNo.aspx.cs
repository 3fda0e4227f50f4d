/*
 * Lets a user pick another bank, then one of its branches, and shows that branch's district. Banks
 * load on the first request. A bank change reloads the branches, and both dropdown changes look up
 * the district in an application-wide dictionary.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using EFT_Proj.DAL.EFTModel;
using EFT_Proj.DAL.Entities;
using EFT_Proj.DAL.Repo;
using EFT_Proj.Utilities;

namespace EFT_Proj.Outward
{
    public partial class GetRoutingNo : System.Web.UI.Page
    {
        private BranchRepo branchRepository = new BranchRepo();
        private void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                loadBanks();
            }
        }

       

        /// <summary>
        /// Entry "0" is a placeholder. The own bank's code is skipped, and each item shows "name -
        /// code" with the code as its value.
        /// </summary>
        private void loadBanks()
        {
            DropDownListBank.Items.Clear();
            DropDownListBank.Items.Add(new ListItem("Select a Bank", "0"));

            var self = Settings.GetOwnBank();

            IEnumerable<Bank> items = branchRepository.GetAllBanks();
            foreach (var bank in items)
            {
                if (self.Equals(bank.BankCode)) continue;
                DropDownListBank.Items.Add(new ListItem(bank.BankName + " - " + bank.BankCode, bank.BankCode));
            }
            DropDownListBank.DataBind();
        }

        private void loadBranches()
        {
            IEnumerable<OtherBranch> items = branchRepository.GetBranchesByBank(DropDownListBank.SelectedValue);
            DropDownListBranch.DataSource = items;
            DropDownListBranch.DataBind();
            ShowBranch();
            DropDownListBranch.Focus();
        }

        protected void DropDownListBank_SelectedIndexChanged(object sender, EventArgs e)
        {
            loadBranches();
        }

        protected void DropDownListBranch_SelectedIndexChanged(object sender, EventArgs e)
        {
            ShowBranch();
            DropDownListBranch.Focus();
        }

        private void ShowBranch()
        {
            try
            {
                // The district key is the two characters at index 3 and 4 of the branch value, so
                // "123456789" gives "45". A value that is too short, a missing key or a missing
                // dictionary all end in "Not Found".
                labelDist.Text = ((Dictionary<string, string>)Application[Settings.DISTRICT])[DropDownListBranch.SelectedValue.Substring(3, 2)];
            }
            catch
            {
                labelDist.Text = "Not Found";
            }
        }
    }
}

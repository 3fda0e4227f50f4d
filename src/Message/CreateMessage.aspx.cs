/*
 * Sends a message to chosen branches. On first load, the list box is filled with the active own
 * branches, and the default branch's row is replaced by an "All" entry at the top. Sending
 * collects the chosen branch ids, parses the settlement date and stores the message through the
 * message repository, then shows the result in a label.
 */
using System;
using System.Collections.Generic;
using EFT_Proj.Utilities;
using System.Linq;


namespace EFT_Proj.Message
{
    public partial class CreateMessage : SecuredPage
    {
        EFT_Proj.DAL.Repo.MessageRepository messRepo;
        EFT_Proj.DAL.Repo.BranchRepo branchRepository = new EFT_Proj.DAL.Repo.BranchRepo();

        public CreateMessage()
        {
            messRepo=new EFT_Proj.DAL.Repo.MessageRepository();
            // The message repository takes the branch repository's DB object, so both repositories
            // on this page work through the same instance.
            messRepo.DB=branchRepository.DB;
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                var defaultBranch = branchRepository.GetDefaultBranch();

                lbBranchList.DataTextField = "BranchName";
                lbBranchList.DataValueField = "BranchId";
                var blist = branchRepository.GetOwnActiveBranches().ToList();

                // The default branch's own row is removed, so it is reachable only through "All",
                // which carries the default branch's id.
                blist.RemoveAt(blist.FindIndex(delegate(EFT_Proj.DAL.EFTModel.Branch bn)
                {
                     return bn.BranchCode == defaultBranch.BranchCode;
                }));

                blist.Insert(0, new EFT_Proj.DAL.EFTModel.Branch() { BranchId = defaultBranch.BranchId, BranchName = "All" });
                lbBranchList.DataSource = blist;
                lbBranchList.DataBind();
            }
        }
        protected void btSend_Click(object sender, EventArgs e)
        {
            List<long> blist = new List<long>();
            string bText = "";
            var selected = lbBranchList.GetSelectedIndices();

            // When "All" is selected, only its id is sent and any other selected rows are ignored.
            // For example, selecting rows 0 and 3 sends only the default branch's id.
            if (selected.Contains(0))/// select all branches
            {
                blist.Add(Convert.ToInt64(lbBranchList.Items[0].Value));
                bText = bText + lbBranchList.Items[0].Text + " , ";
            }
            else
            {
                foreach (int i in selected)
                {
                    blist.Add(Convert.ToInt64(lbBranchList.Items[i].Value));
                    bText = bText + lbBranchList.Items[i].Text + " , ";
                }
            }
            
            string msg = tbMessage.Text;
            string subject = tbSubject.Text;
            DateTime seDate=EFT_Proj.Utilities.CommonExtensions.getDateFromString(tbsettDate.Text.Trim());
            if (messRepo.addNewMessage(subject, msg, blist, seDate))
            {
                MsgLabel.Visible = true;
                // bText ends with " , ", and cutting from the last comma turns "North , South , "
                // into "North , South ".
                MsgLabel.Text = "Message  has been sent to " + bText.Remove(bText.LastIndexOf(","));
                // On success the subject and message are cleared, but the date box keeps its
                // value.
                tbMessage.Text = "";
                tbSubject.Text = "";
            }
            else
            {
                MsgLabel.Visible = true;
                MsgLabel.Text = "Message can't be sent this time";
            }
        }
    }
}

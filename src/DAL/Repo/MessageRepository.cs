/*
 * Creates branch messages and links them to branches through br_rel_message rows, then reads and
 * counts them for a branch. For a positive branch id, results also include the bank's default
 * branch, the one with BranchCode "000" and the first three characters of the own-bank setting as
 * its bank code. A branch id of 0 matches every branch. Reads remove duplicates by MessageID,
 * because one message has a link row for each branch.
 */
using EFT_Proj.Utilities;
using EFT_Proj.DAL.Entities;
using EFT_Proj.DAL.EFTModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EFT_Proj.DAL.Repo
{
    public class MessageRepository : RepositoryBase
    {
        /// <summary>
        /// One branch_message instance is shared by every link row, so a single message row is
        /// inserted with one link per selected branch, all in one SaveChanges call. With an empty
        /// list nothing is added to the context, yet true is still returned.
        /// </summary>
        public bool addNewMessage(string subject, string message, List<long> selectedBranchID,DateTime validityDate)
        {
            try
            {
                branch_message brm = new branch_message();
                brm.Creation_Date = validityDate;
                brm.Subject = subject;
                brm.Message = message + " [" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "]";

                foreach (var brid in selectedBranchID)
                {
                    // A branch id with no matching row leaves Branch null on that link.
                    var b = DB.Branches.Where(br => br.BranchId == brid).FirstOrDefault();
                    br_rel_message brms = new br_rel_message();
                    brms.branch_message = brm;
                    brms.Branch = b;
                    brms.CreationDate = validityDate;
                    DB.br_rel_message.Add(brms);
                }
                DB.SaveChanges();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public IEnumerable<BranchMessage> readAllCurrentMessage(long branchID, DateTime from, DateTime to)
        {
            // Only positive ids pull in the default branch; 0 passes through and turns off the
            // branch filter entirely.
            long defaultBranchID = branchID > 0 ? GetDefaultBranch().BranchId : branchID;
            try
            {
                var msg = DB.br_rel_message.Where(brms => brms.CreationDate >= from && brms.CreationDate >= to && (branchID  == 0 || brms.BranchID == branchID || brms.BranchID == defaultBranchID ))
                    
                    .Select(brms => new BranchMessage
                    {
                        Message = brms.branch_message.Message,
                        Subject = brms.branch_message.Subject,
                        CreationDate = brms.branch_message.Creation_Date,
                        MessageID = brms.branch_message.MessageID,
                     

                    }).AsEnumerable().Distinct(new BranchMessageEqualityComparer());

                return msg.OrderByDescending(bm => bm.MessageID);
            }
            catch (Exception)
            {
                return new List<BranchMessage>().AsQueryable();
            }
        }
        internal Branch GetDefaultBranch()
        {
            // Substring(0, 3) requires the own-bank setting to be at least three characters long;
            // FirstOrDefault gives null when no "000" branch exists.
            var bcode = Settings.GetOwnBank().Substring(0, 3);
            return DB.Branches.Where(b => b.BankCode == bcode && b.BranchCode == "000").FirstOrDefault();
        }
        public int GetMessageCount(long branchID, DateTime from, DateTime to)
        {
            long defaultBranchID = branchID > 0 ? GetDefaultBranch().BranchId : branchID;

            try
            {
                // Link rows are counted, not distinct messages, so a message linked to both the
                // branch and the default branch counts twice.
                return DB.br_rel_message.Where(brms => brms.CreationDate >= from && brms.CreationDate < to && (branchID == 0 || brms.BranchID == branchID || brms.BranchID == defaultBranchID )).Count();
            }
            catch (Exception)
            {
                return 0;
            }
        }
        /// <summary>
        /// Adds a link from every existing message to the default branch, dated now, and silently
        /// swallows errors; each run adds another set of links.
        /// </summary>
        public void upgradeTable(long branchID)
        {
            Branch b = GetDefaultBranch();
            try
            {
                foreach (branch_message brm in DB.branch_message)
                {
                    br_rel_message brms = new br_rel_message();
                    brms.branch_message = brm;
                    brms.Branch = b;
                    brms.CreationDate = DateTime.Now;
                    DB.br_rel_message.Add(brms);
                }
                DB.SaveChanges();
            }
            catch (Exception)
            {

            }
        }
    }
    /// <summary>
    /// Two BranchMessage values are equal exactly when their MessageID matches; the hash uses the
    /// same field so that Distinct groups them consistently.
    /// </summary>
    class BranchMessageEqualityComparer : IEqualityComparer<BranchMessage>
    {
        public bool Equals(BranchMessage b1, BranchMessage b2)
        {
            if (b1.MessageID == b2.MessageID)
                return true;
            else
                return false;
        }

        public int GetHashCode(BranchMessage bx)
        {
            return bx.MessageID.GetHashCode();
        }
    }
}

/*
 * Holds a branch message with its id, creation date, subject and body text.
 */
using System;

namespace EFT_Proj.DAL.Entities
{
    public class BranchMessage
    {
        public long MessageID { get; set; }
        public DateTime CreationDate { get; set; }
        public string Subject { get; set; }
        public string Message { get; set; }
    }
}

/*
 * Message with a subject, body text and creation date, linked to branches through br_rel_message
 * rows. The collection starts empty, so link rows can be added at once.
 */
using System;
using System.Collections.Generic;

namespace EFT_Proj.DAL.EFTModel
{
    public class branch_message
    {
        public branch_message()
        {
            br_rel_message = new HashSet<br_rel_message>();
        }

        public long MessageID { get; set; }
        public System.DateTime Creation_Date { get; set; }
        public string Subject { get; set; }
        public string Message { get; set; }
    
        public virtual ICollection<br_rel_message> br_rel_message { get; set; }
    }
}

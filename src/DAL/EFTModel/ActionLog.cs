/*
 * Log entry of who did what and when. TypeStr shows the stored int Type as its ActionType enum
 * name.
 */
using System;
using EFT_Proj.Utilities;

namespace EFT_Proj.DAL.EFTModel
{
    public class ActionLog
    {
        public long Id { get; set; }
        public DateTime ActionTime { get; set; }
        public int Type { get; set; }
        public string Details { get; set; }
        public string UserName { get; set; }
        public string TypeStr { get { return ((ActionType)Type).ToString(); } }
    }
}

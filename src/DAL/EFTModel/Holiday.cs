/*
 * One DateOff date, identified by a long Id.
 */
namespace EFT_Proj.DAL.EFTModel
{
    using System;
    
    public partial class Holiday
    {
        public long Id { get; set; }
        public System.DateTime DateOff { get; set; }
    }
}

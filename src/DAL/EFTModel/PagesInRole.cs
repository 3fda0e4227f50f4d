namespace EFT_Proj.DAL.EFTModel
{
    public partial class PagesInRole
    {
        /// <summary>
        /// Join row that links one RoleID to one PageID under its own pkID key, with navigations to
        /// both ends.
        /// </summary>
        public int pkID { get; set; }
        public int RoleID { get; set; }
        public int PageID { get; set; }
    
        public virtual PageE PageE { get; set; }
        public virtual Role Role { get; set; }
    }
}

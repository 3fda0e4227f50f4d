/*
 * Page entry with an optional ParentPageID and a self-referencing pair of navigations, plus the
 * role links that give access to it.
 */
namespace EFT_Proj.DAL.EFTModel
{
    using System;
    using System.Collections.Generic;
    
    public partial class PageE
    {
        /// <summary>
        /// Both collections start as empty HashSets, so code can add to them before the entity is
        /// saved or loaded without checking for null.
        /// </summary>
        public PageE()
        {
            this.PageE1 = new HashSet<PageE>();
            this.PagesInRoles = new HashSet<PagesInRole>();
        }
    
        public int PageID { get; set; }
        public string PageName { get; set; }
        public string PageLink { get; set; }
        public Nullable<int> ParentPageID { get; set; }
        public string Description { get; set; }
        public string HelpText { get; set; }
        public Nullable<int> Type { get; set; }
    
        /// <summary>
        /// PageE1 and PageE2 point back to this same entity type: PageE1 is a collection and PageE2
        /// a single reference, and together they form the self-relation that goes with
        /// ParentPageID.
        /// </summary>
        public virtual ICollection<PageE> PageE1 { get; set; }
        public virtual PageE PageE2 { get; set; }
        public virtual ICollection<PagesInRole> PagesInRoles { get; set; }
    }
}

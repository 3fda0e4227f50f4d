/*
 * Named role that links to pages through PagesInRole rows and to users through UserEFTs.
 */
namespace EFT_Proj.DAL.EFTModel
{
    using System.Collections.Generic;
    
    public partial class Role
    {
        /// <summary>
        /// Both collections start as empty HashSets, so code can add pages or users to a new role
        /// without checking for null.
        /// </summary>
        public Role()
        {
            this.PagesInRoles = new HashSet<PagesInRole>();
            this.UserEFTs = new HashSet<UserEFT>();
        }
    
        public int RoleID { get; set; }
        public string RoleName { get; set; }
        public string Description { get; set; }
    
        public virtual ICollection<PagesInRole> PagesInRoles { get; set; }
        public virtual ICollection<UserEFT> UserEFTs { get; set; }
    }
}

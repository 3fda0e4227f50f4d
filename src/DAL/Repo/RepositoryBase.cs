using System.Data.Entity;
using System.Linq;
using System.Web;

using EFT_Proj.DAL.EFTModel;

namespace EFT_Proj.DAL.Repo
{
    /// <summary>
    /// Base class for all Repository classes in Project. Contains common functions
    /// </summary>
    public class RepositoryBase
    {
        private EFT_NewEntities _db = null;
        public RepositoryBase() { }
        /// <summary>
        /// With a context given, the new repository shares it, so changes from several repositories
        /// commit together in one SaveChanges. Without one, it makes its own context on first use.
        /// </summary>
        public static T GetNew<T>(EFT_NewEntities db = null) where T : RepositoryBase, new()
        {
            if (db != null) return new T() { DB = db };
            return new T();
        }

        /// <summary>
        /// Created on first access and reused after that, so every call on one repository works on
        /// the same tracked changes.
        /// </summary>
        public EFT_NewEntities DB { get { _db = _db ?? new EFT_NewEntities(); return _db; } set { _db = value; } }
        /// <summary>
        /// Lets any save exception reach the caller.
        /// </summary>
        public void SaveAll()
        {
            this.DB.SaveChanges();

        }

        /// <summary>
        /// Drops the changes tracked since the last save, so that a later save does not commit them.
        /// </summary>
        public void DiscardChanges()
        {
            foreach (var entry in DB.ChangeTracker.Entries().Where(e => e.State != EntityState.Unchanged).ToList())
                entry.State = EntityState.Detached;
        }

        /// <summary>
        /// Swallows every exception and returns false, so the caller loses the error detail.
        /// Pending changes stay tracked in the context.
        /// </summary>
        public bool SaveChanges()
        {
            try
            {
                this.DB.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}

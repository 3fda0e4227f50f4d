
/*
 * An empty class with only a parameterless constructor and no members.
 */
namespace EFT_Proj.DAL.Repo
{
    public class FileRepo
    {
        public FileRepo()
        {
        }
    }
}

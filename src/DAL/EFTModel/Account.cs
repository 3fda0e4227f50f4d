/*
 * Plain data holder for an account's id, name, number and validation flag.
 */
namespace EFT_Proj.DAL.EFTModel
{
    public class Account
    {
        public long ID { get; set; }
        public string Name { get; set; }
        public string AccountNo { get; set; }
        public bool isvalidated { get; set; }
    }
}

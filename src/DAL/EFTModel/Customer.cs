/*
 * Holds a customer's name, address, contact and a double send limit, plus the id of its Branch,
 * which is also reachable through the virtual Branch property.
 */
using EFT_Proj.DAL.EFTModel;
using EFT_Proj.Utilities;

namespace EFT_Proj.DAL.EFTModel
{
    public  class Customer
    {
        public long Customer_Id { get; set; }
        public string Name { get; set; }
        public string Address { get; set; }
        public double Limit_Send { get; set; }
        public long Branch_Id_FK { get; set; }
        public string Contact { get; set; }
        public virtual Branch Branch { get; set; }
    }
}

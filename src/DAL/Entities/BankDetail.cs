/*
 * Describes a bank for display.
 */
using EFT_Proj.Utilities;

namespace EFT_Proj.DAL.Entities
{
    public class BankDetail
    {
        public string Name { get; set; }
        public string ShortName { get; set; }
        public string RoutingNo { get; set; }
        public override string ToString()
        {
            // Joins Name with the first three RoutingNo characters, so "Alpha" and "123456789"
            // give "Alpha-123"; a RoutingNo shorter than three characters throws.
            return Name + "-" + RoutingNo.Substring(0, 3);
        }
    }
}

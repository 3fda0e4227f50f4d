/*
 * Key-value setting row: a string Value found by its LookupKey.
 */
namespace EFT_Proj.DAL.EFTModel
{
    public class CbsProxySetting
    {
        public string LookupKey { get; set; }
        public string Value { get; set; }
    }
}

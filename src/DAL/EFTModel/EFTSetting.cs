/*
 * Holds one named setting whose value is stored as a string.
 */
namespace EFT_Proj.DAL.EFTModel
{
    public partial class EFTSetting
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
    }
}

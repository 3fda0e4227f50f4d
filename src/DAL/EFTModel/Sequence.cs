/*
 * Named counter row that GetTraceSequence advances and wraps when it would pass MaxValue.
 */
namespace EFT_Proj.DAL.EFTModel
{
    public partial class Sequence
    {
        public string Name { get; set; }
        public long Value { get; set; }
        public long MaxValue { get; set; }
    }
}

namespace EFT_Proj.DAL.EFTModel
{
    public partial class ReturnReason
    {
        /// <summary>
        /// Message row keyed by code, with a Group label and an IsActive flag.
        /// </summary>
        public string Code { get; set; }
        public string Message { get; set; }
        public string Group { get; set; }
        public bool IsActive { get; set; }
    }
}

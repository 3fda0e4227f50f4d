namespace EFT_Proj.DAL.Entities
{
    /// <summary>
    /// All values are preformatted strings for display, so they cannot be sorted or compared as
    /// numbers or dates.
    /// </summary>
    public class FileInfoDetails
    {
        /// <summary>
        /// File length with its appropriate unit. like Mb, kb etc.
        /// </summary>
        public string Length { get; set; }
        /// <summary>
        /// Name of the file
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// File date for user
        /// </summary>
        public string Date { get; set; }
        /// <summary>
        /// File time for user
        /// </summary>
        public string Time { get; set; }
        /// <summary>
        /// status of the file. if writable then Normal otherwise ReadOnly
        /// </summary>
        public string status { get; set; }

    }
}
